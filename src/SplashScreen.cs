/*
 * Shows a splash image with a loading bar driven by StateLoading.OnLoadProgressUpdate. Progress
 * values up to 1 resize and move the bar. The first value above 1 starts a coroutine that hides
 * the bar, fades the splash out, unloads its sprite, unsubscribes and destroys this object.
 */
using UnityEngine;
using System.Collections;

public class SplashScreen : MonoBehaviour {

	public Camera loadCamera;

	public SpriteRenderer splashGreyLeft;
	public SpriteRenderer splashGreyRight;
	public SpriteRenderer splash;
	public SpriteRenderer loading;
	public SpriteRenderer loadingBG;

    private Sprite splashSprite;

	private bool finishLoadingStarted = false;

	void Awake()
	{
        splashSprite = Resources.Load<Sprite>("Splash/Splash");
        splash.sprite = splashSprite;
        splashGreyLeft.color = new Color(splashGreyLeft.color.r, splashGreyLeft.color.g, splashGreyLeft.color.b, 1f);
        splashGreyRight.color = new Color(splashGreyRight.color.r, splashGreyRight.color.g, splashGreyRight.color.b, 1f);

		// The handler is removed only at the end of finishedLoading, just before this object is
		// destroyed.
		Fenlano.StateLoading.OnLoadProgressUpdate += SetLoading;
	}

    IEnumerator finishedLoading()
    {
		// Waits ten rendered frames before starting the fade.
		int waitFrames = 10;
		for (int i = 0; i < waitFrames; i++) 
		{
			yield return null;
		}

		loading.gameObject.SetActive(false);
		loadingBG.gameObject.SetActive(false);

		float alpha = 1f;
		// Alpha drops by 3 per second, so the fade lasts about a third of a second.
		float speed = 3f;
		while (alpha > 0f) 
		{
			splash.color = new Color(splash.color.r, splash.color.g, splash.color.b, alpha);
			splashGreyLeft.color = new Color(splashGreyLeft.color.r, splashGreyLeft.color.g, splashGreyLeft.color.b, alpha);
			splashGreyRight.color = new Color(splashGreyRight.color.r, splashGreyRight.color.g, splashGreyRight.color.b, alpha);
			
			alpha -= Time.deltaTime * speed;
			yield return null;
		}

		// The loop exits on the frame alpha reaches zero or less, and the last color it applied
		// was still positive; these lines force full transparency.
		splash.color = new Color(splash.color.r, splash.color.g, splash.color.b, 0f);
		splashGreyLeft.color = new Color(splashGreyLeft.color.r, splashGreyLeft.color.g, splashGreyLeft.color.b, 0f);
		splashGreyRight.color = new Color(splashGreyRight.color.r, splashGreyRight.color.g, splashGreyRight.color.b, 0f);

		yield return null;

		splash.sprite = null;
		DestroyImmediate(splash.gameObject);
		yield return null;

        // The sprite is unloaded only after the renderer that used it has been destroyed.
        Resources.UnloadAsset(splashSprite);
        splashSprite = null;
        
		Fenlano.StateLoading.OnLoadProgressUpdate -= SetLoading;
		Destroy (this.gameObject);
    }

	private void SetLoading(float value)
	{
		if (value > 1f) 
		{
			// Later values above 1 just return, so the finishing coroutine starts only once.
			if (finishLoadingStarted == false) 
			{
				finishLoadingStarted = true;
				StartCoroutine("finishedLoading");
			}
			return;
		}

		Vector3 scale = loading.transform.localScale;
		Vector3 position = loading.transform.position;

		// Example: a value of 0.5 gives an x scale of 100 and an x position halfway between
		// -0.26041666 and 0, about -0.1302.
		scale.x = ( value * 200f);
		position.x = Mathf.Lerp (-0.26041666f, 0f, value );

		loading.transform.position = position;
		loading.transform.localScale = scale;
	}

}
