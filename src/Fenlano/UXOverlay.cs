/*
 * Sets up a translucent angled overlay. Construct adds a UIAngledImage, and Refresh gives it a
 * fixed background colour and an alpha chosen by overlay type, then asks the image to redraw.
 */
using UnityEngine;
using CaltaLia;

namespace Fenlano {
	public class UXOverlay : UXItem {
		
		[Space(3)]
		[Header("- Properties -")]
		[Space(3)]
		public OverlayType overlayType = OverlayType.light;
		public UIAngledImage angledImage;
		public enum OverlayType {
			dark,
			light
		}

		public override void Construct(){
			// An existing UIItem is picked up, but none is added for an overlay.
			autoCreateTargetItem		= false;
			
			gameObject.GetOrAddComponent_<CanvasRenderer>();
			angledImage			= gameObject.GetOrAddComponent_<UIAngledImage>();
			
			if(gameObject.name == "GameObject"){
				gameObject.name			= "Overlay";
			}

			base.Construct();
		}
		
		protected override void Clean(){
			// Unlike the other builders, Clean leaves components and children in place and only
			// marks the overlay unbuilt.
			constructed	= false;
		}
		
		public override void Refresh(){
			if(constructed){
				switch(overlayType){
					// Both types share one colour and differ only in alpha: 220 for dark, 170 for
					// light.
					case OverlayType.dark: SetColorAndAlpha(ColorUtils.FromHex("181B26"), 220); break;
					case OverlayType.light: SetColorAndAlpha(ColorUtils.FromHex("181B26"), 170); break;
				}
			}

			base.Refresh();
		}
		
		private void SetColorAndAlpha(Color color, int alpha){
			angledImage.backgroundColor	= color;
			angledImage.color			= angledImage.color.SetAlpha(alpha);
			angledImage.Refresh();
		}
	}
}
