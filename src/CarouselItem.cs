using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Carousel item with helpers to read and move its anchored x position.
/// </summary>
public class CarouselItem : MonoBehaviour {

	// Caching vars.
	private RectTransform _rectTransform;

	/// <summary>
	/// Gets the rect transform.
	/// </summary>
	public RectTransform rectTransform {
		get {
			// The RectTransform is looked up once and then cached.
			if (_rectTransform == null) {
				_rectTransform = GetComponent<RectTransform> ();
			}
			return _rectTransform;
		}
	}
	
	/// <summary>
	/// Gets the width.
	/// </summary>
	public float GetWidth ()
	{
		return rectTransform.sizeDelta.x;
	}

	/// <summary>
	/// Gets the position x.
	/// </summary>
	public float GetPositionX ()
	{
		return rectTransform.anchoredPosition.x;
	}

	/// <summary>
	/// Sets the position x.
	/// </summary>
	public void SetPositionX (float newPositionX)
	{
		var pos = rectTransform.anchoredPosition;
		pos.x = newPositionX;
		rectTransform.anchoredPosition = pos;
	}

	/// <summary>
	/// Only the x of delta is used; vertical drag is ignored.
	/// </summary>
	public void UpdatePosition (Vector2 delta)
	{
		SetPositionX (GetPositionX () + delta.x);
	}
}
