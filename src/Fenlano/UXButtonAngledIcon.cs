/*
 * Extends the angled button builder with an icon. Construct adds UIButtonAngledIcon and an "Icon"
 * child image before the base builds the button parts. Refresh pushes the sprite and horizontal
 * autosize flag before the base copies style and size.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using CaltaLia;

namespace Fenlano {
	public class UXButtonAngledIcon : UXButtonAngled {
		public Sprite icon;
		public bool autoSizeHorizontally;
		[HideInInspector]
		public UIButtonAngledIcon uiButtonAngledIcon;

		public override void Construct(){
			uiButtonAngledIcon			= gameObject.GetOrAddComponent_<UIButtonAngledIcon>();
			
			GameObject goIcon;
			Transform iconTransform		= transform.Find("Icon");
			
			if(iconTransform == null){
				goIcon					= new GameObject("Icon");
			} else {
				goIcon					= iconTransform.gameObject;
			}
			
			goIcon.transform.SetParent(transform, false);			
			uiButtonAngledIcon.imageIcon		= goIcon.GetOrAddComponent_<Image>();
			// Keeps the sprite's proportions inside the icon's rect.
			uiButtonAngledIcon.imageIcon.preserveAspect	= true;
			
			base.Construct();
		}
		
		protected override void Clean(){
			// Replaces the base Clean without calling it, passing this class's type instead of
			// UXButtonAngled.
			transform.DestroyImmediateChildren();

			Utils.DestroyAllComponents(gameObject, true,
				typeof(UXButtonAngledIcon),
				typeof(UIShowHideTransition));
			
			constructed	= false;
		}
		
		public override void Refresh(){
			if(constructed){
				uiButtonAngledIcon.autoSizeHorizontally	= autoSizeHorizontally;
				uiButtonAngledIcon.SetIcon(icon);
			}
			
			base.Refresh();
		}
	}
}
