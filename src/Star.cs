using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// <para>Component for representing a star UI image which can appear animated and filled according to a score.</para>
/// <para>NOTE: The StarsDisplay component, for instance, contains the collection of Stars and uses the public methods of the Star component for controlling the star elements.</para> 
/// </summary>
/// <remarks>
/// There is a fill method, meaning that each star can gradually appear based on a percentage amount from 0 to 1.
/// To decrease the quantity of the star being filled use the hiddenColor, so the star can get to a hidden state and then appear back.
/// </remarks>
public class Star : MonoBehaviour {

	// The image of the star.
	private Image image;

	// Sequence used for showing stars animated.
	private Sequence showSequence;

	// The color to be used when the star is not active.
	public Color hiddenColor = new Vector4 (0.07f, 0.07f, 0.07f, 1f);


	#region SHOW / HIDE METHODS

	// Shows the star in an animated way. Call this from the star number 1 in the series.
	public void ShowAnimated (float duration, float delay)
	{

		// Stop the show sequeunce if needed.
		StopShowSequence ();

		// Set the initial state.
		image.color = hiddenColor;
		// The whole star is shown in the hidden color first, then the callback switches it to
		// white and pops the scale from 0.3 up to 1.
		image.fillAmount = 1f;

		// Create an appearance sequence for the star.
		showSequence = DOTween.Sequence ();
		// Each star gets its own delay; StarsDisplay staggers them so stars pop in one after
		// another.
		showSequence.AppendInterval (delay);
		showSequence.AppendCallback (() => {
			image.color = Color.white;
			transform.localScale = Vector3.one * 0.3f;

			// Register star appearance event so all the subscribers know about it.
			Fenlano.UIPublicEvents.FireUIStarAppeared ();
		});
		// OutBack overshoots past scale 1 before settling, giving the pop effect.
		showSequence.Append (transform.DOScale (Vector3.one, duration).SetEase (Ease.OutBack));
		showSequence.Play ();
	}

	// Stops the show sequence if needed.
	private void StopShowSequence ()
	{

		// Check if the sequence has been initialized.
		if (showSequence != null) {

			// Stop the sequence.
			showSequence.Kill ();
			// Nulled so later calls to StopShowSequence do not kill an already finished sequence
			// and reset scale again.
			showSequence = null;

			// Set normal scale.
			transform.localScale = Vector3.one;
		}
	}

	// Shows the star.
	public void Show (float amount = 1)
	{

		// Check if initialized.
		if (image == null) {
			// The image is fetched lazily here and in Hide; ShowAnimated, SetAlpha and
			// SetHiddenAmount do not fetch it, so one of Show or Hide must run first.
			image = GetComponent<Image> ();
		}

		// Call stop the show sequence.
		StopShowSequence ();

		// Show the star.
		gameObject.SetActive (true);
		image.color = Color.white;
		image.fillAmount = amount;
		transform.localScale = Vector3.one;
	}

	// Hides the star.
	public void Hide ()
	{

		// Check if initialized.
		if (image == null) {
			image = GetComponent<Image> ();
		}

		// Call stop the show sequence.
		StopShowSequence ();

		// Hide the star.
		gameObject.SetActive (true);
		// A hidden star stays active and fully filled, only tinted with hiddenColor, so it still
		// shows as a dark placeholder.
		image.color = hiddenColor;
		image.fillAmount = 1;
		transform.localScale = Vector3.one;
	}

	// Sets the alpha of the star.
	public void SetAlpha (float alpha)
	{
		image.color = image.color.SetAlpha (alpha);
	}

	// Sets the hidden amount [0-1].
	public void SetHiddenAmount (float amount)
	{
		// amount 0 gives white, 1 gives hiddenColor; 0.5 gives the midpoint between them.
		image.color = Color.Lerp (Color.white, hiddenColor, amount);
	}

	#endregion

}
