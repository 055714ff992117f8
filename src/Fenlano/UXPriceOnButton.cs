/*
 * Builds a price tag that sits on an angled button. Construct gives the object an angled
 * background with no right cut, a dark UXOverlay, a ResizablePrice and a centred "Price Field"
 * text child, and records the parent's UIButtonAngled. Refresh sets font, icon and price, then
 * reparents the tag to that button and sizes it from tables indexed by the button's vertical size.
 */
using UnityEngine;
using TMPro;
using CaltaLia;

namespace Fenlano {
	public class UXPriceOnButton : UXItem {

		[Space(3)]
		[Header("- Properties -")]
		[Space(3)]
		public UIButtonAngled parentButton;
		public ResizablePrice resizablePrice;
		public ResizablePrice.IconType iconType	= ResizablePrice.IconType.COIN;
		public int price	= 88;
		/// <summary>
		/// All three arrays are indexed by the button's vertical size cast to int, so only values 0
		/// to 2 work; any other throws IndexOutOfRangeException.
		/// </summary>
		private float[] fontSizes	= new float[]{26, 28, 38};
		private float[] leftPaddings = new float[]{26, 32, 42};
		private float[] rightPaddings = new float[]{22, 21, 29};


		TMP_FontAsset _fontAsset;
		TMP_FontAsset fontAsset {
			get {
				if(_fontAsset == null){
					_fontAsset	= Resources.Load<TMP_FontAsset>("Fonts/Archivo");
				}
				
				return _fontAsset;
			}
		}


		public override void Construct(){
			UIAngledImage angledImage	= gameObject.GetOrAddComponent_<UIAngledImage>();
			angledImage.cutSizeRight	= 0;
			angledImage.cutFromCornerRight	= false;

			// The overlay is a UXItem itself and builds through its own Start or inspector
			// actions.
			UXOverlay overlay			= gameObject.GetOrAddComponent_<UXOverlay>();
			overlay.overlayType			= UXOverlay.OverlayType.dark;
						
			if(gameObject.name == "GameObject"){
				gameObject.name			= "Price";
			}
			
			resizablePrice			= gameObject.GetOrAddComponent_<ResizablePrice>();
			
			GameObject textField;
			Transform textTransform		= transform.Find("Price Field");

			if(textTransform == null){
				textField				= new GameObject("Price Field");
			} else {
				textField				= textTransform.gameObject;
			}
			
			textField.transform.SetParent(rectTransform, false);
			resizablePrice.textField	= textField.GetOrAddComponent_<TextMeshProUGUI>();
			resizablePrice.textField.font	= fontAsset;
			resizablePrice.textField.alignment						= TextAlignmentOptions.Center;
			resizablePrice.textField.autoSizeTextContainer			= true;
			resizablePrice.textField.enableWordWrapping				= false;
			
			// Needs a parent: with none, transform.parent is null and this throws. A parent
			// without UIButtonAngled leaves parentButton null, and Refresh then skips sizing.
			parentButton				= transform.parent.gameObject.GetComponent<UIButtonAngled>();

			base.Construct();
		}
		
		protected override void Clean(){
			transform.DestroyImmediateChildren();
			
			Utils.DestroyAllComponents(gameObject, true,
				typeof(UXPriceOnButton));
			
			constructed	= false;
		}

		public override void Refresh(){
			if(constructed){
				resizablePrice.textField.font	= fontAsset;
				resizablePrice.textField.fontStyle	= FontStyles.Bold;
				resizablePrice.iconType	= iconType;
				resizablePrice.SetPrice(price);
				RefreshSizeAndPosition();
			}
			
			base.Refresh();
		}

		private void RefreshSizeAndPosition(){
			if(parentButton != null){
				rectTransform.SetParent(parentButton.rectTransform);
				// Anchored at the button's top-right with a top-left pivot, so the tag extends
				// right from that corner.
				rectTransform.anchorMin		= new Vector2(1, 1);
				rectTransform.anchorMax		= new Vector2(1, 1);
				rectTransform.pivot			= new Vector2(0, 1);
				
				// Example: a size that casts to 1 gives font size 28 and paddings of 32 and 21.
				int paddingIDX = (int)parentButton.verticalSize;
				// The tag is 10% taller than the button's height for that size.
				resizablePrice.height				= (parentButton.GetHeight(parentButton.verticalSize)) * 1.1f;
				resizablePrice.leftPadding  = leftPaddings[paddingIDX];
				resizablePrice.rightPadding = rightPaddings[paddingIDX];
				resizablePrice.SetFontSize(fontSizes[paddingIDX]);
				
				
				// Moves the tag left by half the button's current height: on a button 60 high it
				// shifts 30 units back over the button.
				rectTransform.anchoredPosition	= new Vector2(-parentButton.rectTransform.sizeDelta.y * 0.5f, 0);
			}
		}
	}
}
