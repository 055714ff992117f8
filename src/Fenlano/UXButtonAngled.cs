/*
 * Sets up an angled button from inspector values while editing. Construct attaches the runtime
 * UIButtonAngled, its angled image and Button, plus a transparent child that catches clicks as the
 * hotspot. Refresh copies style, vertical size and hotspot autosizing onto that component, and
 * Clean strips the object back so it can be rebuilt.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using CaltaLia;

namespace Fenlano {
	public class UXButtonAngled : UXItem {
		
		[Space(3)]
		[Header("- Properties -")]
		[Space(3)]
		public UIButtonAngled.Style style;
		public UIButtonAngled.VerticalSize verticalSize	= UIButtonAngled.VerticalSize.Medium;
		[HideInInspector]
		public UIButtonAngled uiButtonAngled;
		public bool autoSizeHotspot	= true;

		public override void Construct(){
			// Only a fresh object with Unity's default name is renamed, so a name chosen by hand
			// survives a rebuild.
			if(gameObject.name == "GameObject"){
				gameObject.name		= "Button";
			}

			uiButtonAngled			= gameObject.GetOrAddComponent_<UIButtonAngled>();
			gameObject.GetOrAddComponent_<CanvasRenderer>();
			
			uiButtonAngled.angledImage	= gameObject.GetOrAddComponent_<UIAngledImage>();
			uiButtonAngled.button		= gameObject.GetOrAddComponent_<Button>();

			GameObject goHotspot;
			// An existing child named "Hotspot" or "hotspot" is reused, so rebuilding does not add
			// a second hotspot.
			Transform hotspotTransform	= transform.Find("Hotspot");
			
			if(hotspotTransform == null){
				hotspotTransform	= transform.Find("hotspot");
			}

			if(hotspotTransform == null){
				goHotspot			= new GameObject("Hotspot");
			} else {
				goHotspot			= hotspotTransform.gameObject;
			}
			
			// Passing false keeps the child's local values, so it sits relative to the button
			// instead of keeping its old world position.
			goHotspot.transform.SetParent(rectTransform, false);			
			goHotspot.GetOrAddComponent_<CanvasRenderer>();
			
			uiButtonAngled.hotspot		= goHotspot.GetOrAddComponent_<Image>();
			// Alpha zero hides the image while raycastTarget keeps it catching clicks.
			uiButtonAngled.hotspot.color	= uiButtonAngled.hotspot.color.SetAlpha(0);
			uiButtonAngled.hotspot.raycastTarget = true;

			// Called last, so constructed becomes true only after every reference above is
			// assigned.
			base.Construct();
		}
		
		protected override void Clean(){
			transform.DestroyImmediateChildren();
			
			Utils.DestroyAllComponents(gameObject, true,
				typeof(UXButtonAngled),
				typeof(UIShowHideTransition));
			
			constructed	= false;
		}
		
		public override void Refresh(){
			// uiButtonAngled is only assigned by Construct, so the copy waits for construction.
			if(constructed){
				uiButtonAngled.verticalSize		= verticalSize;
				uiButtonAngled.style			= style;
				uiButtonAngled.autosizeHotspot	= autoSizeHotspot;
			}
			
			base.Refresh();
		}
	}
}
