using UnityEngine;
using System;
using UnityEngine.UI;
using System.Collections.Generic;
using CaltaLia;
using UnityEngine.EventSystems;

/// <summary>
/// Horizontal carousel: items sit in a row, drags move them, and on release they spring to the item
/// nearest the center. In circular mode items past an edge wrap to the other end.
/// </summary>
public class Carousel : MonoBehaviour,
    IBeginDragHandler, IDragHandler, IEndDragHandler,
    IPointerClickHandler, IPointerDownHandler {

	public bool isCircular = true;
	public float itemWidth = 450;
	public float itemHeight = 310;
	public System.Action<int> OnIndexSet;

	// Handling click.
	public System.Action OnTargetClick;
	public Camera theCamera;
	public RectTransform clickTarget;

	// Dictionaries.
	private List<CarouselItem> items;
	/// <summary>
	/// Maps keep each item's original index, while the items list is reordered in place by circular
	/// wrapping.
	/// </summary>
	private Dictionary<CarouselItem, int> carouselItemToIndex;
	private Dictionary<int, CarouselItem> indexToCarouselItem;

	// Caching variables.
	private RectTransform rectTransform;
	private bool isDragging;
	/// <summary>
	/// Distance still to travel by the spring in Update; GoLeft and GoRight add one item width to
	/// it.
	/// </summary>
	private float remainingOffset;
	private int currentIndex;

	// Pointer handling.
	private bool pointerDownInsideTarget;
	/// <summary>
	/// Used with pointerDownInsideTarget to count only short taps that began on the click target as
	/// clicks.
	/// </summary>
	private int pointerDownFrameCount;


	#region METHODS

	/// <summary>
	/// Goes left.
	/// </summary>
	public void GoLeft ()
	{

		// Sound.
		Fenlano.UIPublicEvents.FireOnUIButtonClicked ();

		// Check if we can go left.
		bool leftEnabled = true;
		// At the ends of a non-circular carousel the step is ignored, though the click sound still
		// plays.
		if (!isCircular && currentIndex == 0) {
			leftEnabled = false;
		}

		// If we can go left, do it.
		if (leftEnabled) {

			// Update index.
			int newIndex = CycleIndex (currentIndex - 1);
			SetCurrentIndex (newIndex);

			// Add offset.
			remainingOffset += itemWidth;
		}
	}

	/// <summary>
	/// Goes the right.
	/// </summary>
	public void GoRight ()
	{
		// Sound.
		Fenlano.UIPublicEvents.FireOnUIButtonClicked ();

		// Check if we can go right.
		bool rightEnabled = true;
		if (!isCircular && currentIndex == items.Count - 1) {
			rightEnabled = false;
		}


		if (rightEnabled) {

			// Update index.
			int newIndex = CycleIndex (currentIndex + 1);
			SetCurrentIndex (newIndex);

			// Add offset.
			remainingOffset -= itemWidth;
		}
	}

	/// <summary>
	/// Jumps to the specified index.
	/// </summary>
	public void SetIndex (int index, bool instant = true)
	{
		SnapToIndex (index, instant);
	}

	/// <summary>
	/// Gets the current index.
	/// </summary>
	public int GetIndex ()
	{
		return currentIndex;
	}

	/// <summary>
	/// Snaps to the specified index.
	/// </summary>
	private void SnapToIndex (int index, bool instant = false)
	{

		// Get the target item.
		var foundItem = indexToCarouselItem [index];

		// Set the index.
		SetCurrentIndex (index);

		// Perform snap animation.
		PerformSnapping (foundItem, instant);
	}

	/// <summary>
	/// Ensures an index is inside of the circular nature of the carousel.
	/// </summary>
	private int CycleIndex (int index)
	{
		// C# % keeps the sign, so a negative result is moved up: -1 with 5 items gives 4. Empty
		// items divides by zero.
		int newIndex = index % (items.Count);
		if (newIndex < 0) {
			newIndex += items.Count;
		}
		return newIndex;
	}

	/// <summary>
	/// Sets the current index.
	/// </summary>
	private void SetCurrentIndex (int index)
	{
		currentIndex = index;
		if (OnIndexSet != null) {
			OnIndexSet (currentIndex);
		}
	}

	/// <summary>
	/// Called by Unity during early initialization phase.
	/// </summary>
	private void Awake ()
	{

		// Interactions.
		rectTransform = GetComponent<RectTransform> ();
	}

	/// <summary>
	/// Gets a carousel item by its index.
	/// </summary>
	public CarouselItem GetItem (int itemIndex)
	{
		return indexToCarouselItem [itemIndex];
	}

	/// <summary>
	/// Sets the carousel items. The carousel will parent all passed items, so any parenting performed by the owner will be overruled.
	/// </summary>
	public void SetItems (List<CarouselItem> itemsList)
	{

		// Destroy previous items.
		TransformUtils.DestroyChildren (transform);

		// Initialize stuff.
		items = itemsList;
		// Rebuilt on every SetItems, so indices always match the order of the list given.
		carouselItemToIndex = new Dictionary<CarouselItem, int> ();
		indexToCarouselItem = new Dictionary<int, CarouselItem> ();

		// Work out the x-positions of the items.
		float offset = itemWidth / 2;
		for (int i = 0; i < itemsList.Count; i++) {

			// Set parent.
			items [i].rectTransform.SetParent (transform, false);
			items [i].rectTransform.pivot = new Vector2 (0.5f, 0.5f);
			items [i].rectTransform.sizeDelta = new Vector2 (itemWidth, itemHeight);
			items [i].rectTransform.anchorMin = new Vector2 (0, 0.5f);
			items [i].rectTransform.anchorMax = new Vector2 (0, 0.5f);

			// Ensure the items are neatly aligned and match the specified size.
			items [i].rectTransform.anchoredPosition = new Vector2 (offset, 0);

			// Items are laid out left to right one width apart, so item i is centered at itemWidth
			// * (i + 0.5).
			offset += itemWidth;

			// Dictionaries.
			carouselItemToIndex [items [i]] = i;
			indexToCarouselItem [i] = items [i];
		}
	}

	/// <summary>
	/// Start this instance.
	/// </summary>
	private void Start ()
	{
		remainingOffset = 0;
		isDragging = false;
	}

	/// <summary>
	/// Update this instance.
	/// </summary>
	private void Update ()
	{

		// If we're not dragging ...
		if (!isDragging && Mathf.Abs (remainingOffset) > 0.00001f) {

			// Unleash spring in us.
			var deltaOffset = Mathf.Lerp (0, remainingOffset, 0.1f) * Time.deltaTime * 60;

			// Update remaining offset.
			remainingOffset -= deltaOffset;

			// Update positions.
			UpdatePositions (new Vector2 (deltaOffset, 0));
		}
	}

	/// <summary>
	/// Updates the positions.
	/// </summary>
	private void UpdatePositions (Vector2 delta)
	{

		var count = items.Count;

		// Offset all items.
		for (int i = 0; i < count; i++) {
			var item = items [i];
			item.UpdatePosition (delta);
		}

		// Circular logic.
		if (isCircular) {
			// Which direction?
			var dir = Mathf.Sign (delta.x);
			// When moving right the list is walked from the end and each wrapped item goes to the
			// front; i++ checks the same slot again, which now holds the next item.
			if (dir > 0) {
				for (int i = count - 1; i >= 0; i--) {
					var item = items [i];

					if (CheckIfItemNeedsRepositioning (dir, item)) {
						i++;
					}
				}
			} else {
				// Leftward mirror: wrapped items go to the end and i-- checks the same slot again.
				for (int i = 0; i < count; i++) {
					var item = items [i];

					if (CheckIfItemNeedsRepositioning (dir, item)) {
						i--;
					}
				}
			}
		}
	}


	#region TOUCH EVENTS

	/// <summary>
	/// Raises the pointer down event.
	/// </summary>
	/// <param name="pointerEventData">The event data for the pointer down event.</param>
	public void OnPointerDown (PointerEventData pointerEventData)
	{

		// Check for clickable properties.
		if (clickTarget != null) {

			// Cache down event.
			pointerDownInsideTarget = RectTransformUtility.RectangleContainsScreenPoint (clickTarget, pointerEventData.position, theCamera);
			pointerDownFrameCount = Time.frameCount;
		}
	}

	/// <summary>
	/// Raises the pointer click event.
	/// </summary>
	/// <param name="pointerEventData">The event data for the pointer click event.</param>
	public void OnPointerClick (PointerEventData pointerEventData)
	{

		// Only if we haven't been dragging, and pointer down and up are within the click target.
		if (!pointerEventData.dragging && pointerDownInsideTarget && Time.frameCount - pointerDownFrameCount < 15) {

			// Toggle side.
			if (OnTargetClick != null) {
				OnTargetClick ();
			}
		}
	}

	/// <summary>
	/// Raises the begin drag event.
	/// </summary>
	public void OnBeginDrag (PointerEventData eventData)
	{
		isDragging = true;
	}

	/// <summary>
	/// Raises the drag event.
	/// </summary>
	public void OnDrag (PointerEventData data)
	{

		// Calculate magic.
		var deltaX = CalculateSpringFactor ();

		// Update positions.
		UpdatePositions (data.delta * deltaX);
	}

	/// <summary>
	/// Calculates the spring factor.
	/// </summary>
	private float CalculateSpringFactor ()
	{

		// Default factor.
		var factor = 1f;

		// If non-circular, some magic effect.
		if (!isCircular) {

			// Rect.
			var rect = rectTransform.rect;

			// Compare against first and last.
			if (items [0].GetPositionX () > rect.width / 2f) {

				// First is a lot over.
				factor = (1f - ((items [0].GetPositionX () - (rect.width / 2f)) / (rect.width * 0.25f)));

			} else if (items [items.Count - 1].GetPositionX () < rect.width / 2f) {

				// Last is a lot over.
				factor = (1f - ((rect.width / 2f - items [items.Count - 1].GetPositionX ()) / (rect.width * 0.25f)));
			}

			// Clamp.
			factor = Mathf.Clamp01 (factor);
		}
		// Done.
		return factor;
	}

	/// <summary>
	/// Checks if item needs repositioning.
	/// </summary>
	/// <returns><c>true</c>, if if item needs repositioning was checked, <c>false</c> otherwise.</returns>
	private bool CheckIfItemNeedsRepositioning (float dir, CarouselItem item)
	{
		if (dir > 0) {

			// Check if too right.
			if (item.GetPositionX () > rectTransform.rect.width + itemWidth / 2f) {

				// Update position.
				var firstPositionX = items [0].GetPositionX ();
				// A wrapped item is placed one width left of the current first item so the spacing
				// stays even.
				item.SetPositionX (firstPositionX - itemWidth);

				// Remove from list.
				items.Remove (item);

				// Insert first.
				items.Insert (0, item);

				// Done.
				return true;
			}
			return false;

		} else {

			// Check if too left.
			if (item.GetPositionX () < -itemWidth / 2f) {

				// Update position.
				var last = items [items.Count - 1];
				var lastPositionX = last.GetPositionX ();
				item.SetPositionX (lastPositionX + itemWidth);

				// Remove from list.
				items.Remove (item);

				// Add last.
				items.Add (item);

				// Done.
				return true;
			}
			return false;
		}
	}

	/// <summary>
	/// Raises the end drag event.
	/// </summary>
	public void OnEndDrag (PointerEventData eventData)
	{

		// Apply spring to closest item.
		var targetItem = GetSnapTarget (items, SetCurrentIndex);
		PerformSnapping (targetItem);

		// Cleared after the snap target is set so Update starts the spring on the next frame.
		isDragging = false;
	}

	/// <summary>
	/// Performs the snapping of the given carousel item
	/// </summary>
	/// <param name="snapTarget">Snap target.</param>
	/// <param name="instant">Tells if the item has to placed instantly or with a lerp transition.</param>
	private void PerformSnapping (CarouselItem snapTarget, bool instant = false)
	{
		// Set remaining offset.
		if (instant) {
			// Instant snaps shift all items at once, and any running spring is cleared.
			remainingOffset = 0;
			UpdatePositions (new Vector2 (-GetOffsetFromCenter (snapTarget), 0));
		} else {
			remainingOffset = -GetOffsetFromCenter (snapTarget);
		}

	}

	/// <summary>
	/// Gets the item closest to the center
	/// </summary>
	private CarouselItem GetSnapTarget (List<CarouselItem> items, Action<int> indexSetCallback = null)
	{
		//update current item
		float closestDistance = float.MaxValue;
		CarouselItem target = null;
		for (int i = 0; i < items.Count; i++) {
			var item = items [i];

			// Get offset.
			var offset = GetOffsetFromCenter (items [i]);

			offset = Mathf.Abs (offset);

			if (offset < closestDistance) {
				closestDistance = offset;
				target = item;
			}
		}

		if (indexSetCallback != null && target != null) {
			indexSetCallback (carouselItemToIndex [target]);
		}

		//target found!
		return target;
	}

	/// <summary>
	/// Gets the offset from center.
	/// </summary>
	private float GetOffsetFromCenter (CarouselItem item)
	{
		// Positive when the item center is right of the carousel center; this assumes the items'
		// left anchors line up with the carousel's left edge.
		return -rectTransform.rect.width / 2f + item.rectTransform.anchoredPosition.x;
	}
	#endregion

	/// <summary>
	/// Gets the title for the given model.
	/// </summary>
	/// <param name="model">Model.</param>
	private string GetTitleForModel (Fenlano.FenlanoSphereModels model)
	{
		switch (model) {

		// Show unlock.
		case Fenlano.FenlanoSphereModels.none:
			return "Locked";

		// Show common name.
		default:
			return Fenlano.FenlanoSphereDetails.GetName (model);
		}
	}

	#endregion
}
