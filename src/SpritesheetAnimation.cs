/*
 * Cycles an Image through a sprite array at fps frames per second using unscaled time, so time
 * scale changes do not affect it.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpritesheetAnimation : MonoBehaviour
{
	[Space(10)]
	public Sprite[] sprites;

	public int fps = 8;

	private Image target;
	private int currentSprite;
	private float frameTime;

	private void Awake()
	{
		target = GetComponent<Image>();
		target.sprite = sprites[currentSprite];
	}

	private void Update()
	{
		frameTime += Time.unscaledDeltaTime;
		if (frameTime >= 1.0f / fps)
		{
			frameTime = 0f;

			// Wraps back to the first sprite after the last.
			currentSprite = (currentSprite + 1) % sprites.Length;
			target.sprite = sprites[currentSprite];
		}
	}
} 
