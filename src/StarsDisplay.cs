using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// <para>Component for representing a collection of star UI images which can appear animated and filled according to a score.</para>
/// </summary>
/// <remarks>
/// The visibility of a set of stars can be controlled with a fill method, meaning that each star can gradually appear based on a percentage amount from 0 to 1.
/// This self filling feature of control the visibility amount of the stars meant for instance to be used when showing the sum of collected stars from all levels
/// without being animated.
/// </remarks>
public class StarsDisplay : MonoBehaviour {

	// The vector containing the stars collection.
	public List<Star> starList;


	#region SHOW / HIDE METHODS

	// Gets a star by the star number. The first star has number 1.
	public Star GetStar (int starNumber)
	{
		// Star numbers start at 1, so number 3 maps to list index 2; 0 or a number above the count
		// throws.
		return starList [starNumber - 1];
	}

	// Shows a number of n stars in an animated way. The delay and interval parameters determine the timings between the animated component appearance.
	public void ShowAnimated (int n, float duration, float interval)
	{

		// Reset stars visibility.
		HideAll ();

		// Set initial delay.
		float delay = 0;

		// For each of the n stars.
		for (int i = 0; i < n; i++) {

			// Call the Star component method for animating its appearance.
			starList [i].ShowAnimated (duration, delay);

			// Increment delay for the next star.
			delay += duration + interval;
		}
	}

	// Sets the number of stars to be shown.
	public void SetNumberOfStars (int n)
	{

		// Clamp the n value in order to avoid errors.
		n = Mathf.Clamp (n, 0, starList.Count);

		// Show the stars.
		ShowStars (n);
	}

	// Sets the number of stars to be shown. A star that doen't fit inside the number, will get displayed with the portion fitting.
	public void SetNumberOfStars (float n)
	{
		// Not clamped like the int overload; ShowStars(float) clamps each star's fill on its own,
		// so out of range values just fill all or none.
		ShowStars (n);
	}

	// Shows the star components according to the input.
	private void ShowStars (int n)
	{

		// Set the visibility state of all the stars.
		HideAll ();

		// For each of the n stars.
		for (int i = 0; i < n; i++) {

			// Show the star.
			starList [i].Show ();
		}
	}

	// Shows the star components according to the input.
	private void ShowStars (float n)
	{
		// Each star gets the part of n beyond its index, clamped to 0..1. Example: n = 2.4 with
		// three stars gives fills 1, 1 and 0.4.
		for (int i = 0; i < starList.Count; i++) {
			float amount = Mathf.Clamp (n - i, 0, 1);
			starList [i].Show (amount);

		}
	}

	// Hides all the stars.
	private void HideAll ()
	{
		for (int i = 0; i < starList.Count; i++) {
			starList [i].Hide ();
		}
	}

	// Sets the active state of the stars display element.
	public void SetActive (bool state)
	{
		gameObject.SetActive (state);
	}

	#endregion
}
