/*
 * Draws diagonal corner lines around an angled button as a separate object. On Refresh it copies
 * the parent button's parent, layout rect and sibling position, then lays out four thin line
 * images. Each side has a diagonal along the cut corner with a horizontal line parented to its far
 * end, so the pair moves together.
 */
using UnityEngine;
using UnityEngine.UI;
using CaltaLia;

namespace Fenlano {
	public class UXButtonDecoration : UXItem {

		[Space(3)]
		[Header("- Properties -")]
		[Space(3)]
		public UIButtonAngled parentButton;
		public Image rightLineVertical;
		public Image rightLineHorizontal;
		public Image leftLineVertical;
		public Image leftLineHorizontal;

		public override void Construct(){
			// Set before base.Construct so an existing UIItem is picked up but none is added.
			autoCreateTargetItem		= false;

			// Each call makes four new line objects instead of looking up children; Clean is what
			// removes earlier ones.
			rightLineVertical			= CreateLineImage("rightLineVertical", false);
			rightLineHorizontal			= CreateLineImage("rightLineHorizontal", true);
			leftLineVertical			= CreateLineImage("leftLineVertical", false);
			leftLineHorizontal			= CreateLineImage("leftLineHorizontal", true);
			
			base.Construct();
		}
		
		protected override void Clean(){
			transform.DestroyImmediateChildren();

			Utils.DestroyAllComponents(gameObject, true,
				typeof(UXButtonDecoration));
			
			constructed	= false;
		}
		
		public override void Refresh(){
			if(constructed){
				// Without a parent button nothing is moved or laid out; only the base refresh
				// runs.
				if(parentButton != null){
					gameObject.name			= parentButton.name + "(decoration)";
					// Becoming a sibling and copying pivot, anchors, size and position makes this
					// rect cover the same area as the button.
					rectTransform.SetParent(parentButton.rectTransform.parent);
					rectTransform.pivot 	= parentButton.rectTransform.pivot;
					rectTransform.anchorMin = parentButton.rectTransform.anchorMin;
					rectTransform.anchorMax = parentButton.rectTransform.anchorMax;
					rectTransform.sizeDelta = parentButton.rectTransform.sizeDelta;
					rectTransform.anchoredPosition     = parentButton.rectTransform.anchoredPosition;
					
					// Placed right after the button among its siblings so it draws on top of it.
					rectTransform.SetSiblingIndex(parentButton.rectTransform.GetSiblingIndex() + 1);

					RefreshLines();
				}
			}

			base.Refresh();
		}

		private void RefreshLines(){
			// Both values scale with the button's height: for a height of 50 the diagonal is 29
			// long and starts 10 in from the corner.
			float lineLength			= parentButton.rectTransform.sizeDelta.y * 0.58f;
			float lineCut				= parentButton.rectTransform.sizeDelta.y / 5f;
			
			// Pivot at the line's left-middle, anchored at the top-right corner and pulled lineCut
			// left, so the -45 degree turn swings it down and right from there.
			rightLineVertical.rectTransform.pivot		= new Vector2(0f, 0.5f);
			rightLineVertical.rectTransform.anchorMin	= Vector2.one;
			rightLineVertical.rectTransform.anchorMax	= Vector2.one;
			rightLineVertical.rectTransform.anchoredPosition		= new Vector2(-lineCut, 0f);
			rightLineVertical.rectTransform.sizeDelta		= new Vector2(lineLength, 2f);
			rightLineVertical.rectTransform.localEulerAngles = new Vector3(0, 0, -45f);

			// As a child anchored at the diagonal's far end, the horizontal line's +45 turn
			// cancels the parent's -45, so it runs level; the -0.4, 0.4 offset nudges it slightly
			// off that end.
			rightLineHorizontal.rectTransform.SetParent(rightLineVertical.rectTransform);
			rightLineHorizontal.rectTransform.pivot = new Vector2(0f, 0.5f);
			rightLineHorizontal.rectTransform.anchorMin = new Vector2(1f, 0.5f);
			rightLineHorizontal.rectTransform.anchorMax = new Vector2(1f, 0.5f);
			rightLineHorizontal.rectTransform.anchoredPosition = new Vector2(-0.4f, 0.4f);
			// Strokes are 2 units thick; the horizontal parts are a fixed 100 long whatever the
			// button size.
			rightLineHorizontal.rectTransform.sizeDelta = new Vector2(100f, 2f);
			rightLineHorizontal.rectTransform.localEulerAngles = new Vector3(0f, 0f, 45f);


			// Mirrors the right side: anchored at bottom-left and pushed lineCut right, a 135
			// degree turn points it up and left. The child's extra 45 totals 180, so its
			// horizontal line runs level to the left.
			leftLineVertical.rectTransform.pivot		= new Vector2(0f, 0.5f);
			leftLineVertical.rectTransform.anchorMin	= Vector2.zero;
			leftLineVertical.rectTransform.anchorMax	= Vector2.zero;
			leftLineVertical.rectTransform.anchoredPosition		= new Vector2(lineCut, 0f);
			leftLineVertical.rectTransform.sizeDelta		= new Vector2(lineLength, 2f);
			leftLineVertical.rectTransform.localEulerAngles = new Vector3(0, 0, 135f);
			
			leftLineHorizontal.rectTransform.SetParent(leftLineVertical.rectTransform);
			leftLineHorizontal.rectTransform.pivot = new Vector2(0f, 0.5f);
			leftLineHorizontal.rectTransform.anchorMin = new Vector2(1f, 0.5f);
			leftLineHorizontal.rectTransform.anchorMax = new Vector2(1f, 0.5f);
			leftLineHorizontal.rectTransform.anchoredPosition = new Vector2(-0.4f, 0.4f);
			leftLineHorizontal.rectTransform.sizeDelta = new Vector2(100f, 2f);
			leftLineHorizontal.rectTransform.localEulerAngles = new Vector3(0, 0, 45f);
		}

		private Image CreateLineImage(string name, bool faded){
			GameObject go				= new GameObject(name);
			
			RectTransform rect			= go.AddComponent<RectTransform>();

			// SetParent keeps world position by default, so local scale, position and rotation are
			// reset to put the line at the decoration's origin.
			rect.SetParent(transform);
			rect.localScale				= Vector3.one;
			rect.localPosition			= Vector3.zero;
			rect.localRotation			= Quaternion.identity;
			
			Image image					= go.AddComponent<Image>();

			return image;
		}
	}
}
