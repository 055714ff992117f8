/*
 * Extends the angled button builder with an icon and a single-line text label. Construct adds
 * UIButtonAngledIconText, reuses or creates "Icon" and "Text" children, and gives the label a
 * TextMeshPro font loaded from Resources. Refresh reapplies the font, a fixed icon ratio,
 * autosizing, icon and text before the base copies style and size.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using CaltaLia;

namespace Fenlano {
	public class UXButtonAngledIconText : UXButtonAngled {
		public Sprite icon;
		public bool autoSizeHorizontally;
		public string text	= "Text";
		[HideInInspector]
		public UIButtonAngledIconText uiButton;

		TMP_FontAsset _fontAsset;
		/// <summary>
		/// Loads the font on first use and caches it; Resources.Load returns null when the asset is
		/// missing, and then the load is retried on every access.
		/// </summary>
		TMP_FontAsset fontAsset {
			get {
				if(_fontAsset == null){
					_fontAsset	= Resources.Load<TMP_FontAsset>("Fonts/BITSUMIS SDF");
				}
				
				return _fontAsset;
			}
		}

		public override void Construct(){
			uiButton			= gameObject.GetOrAddComponent_<UIButtonAngledIconText>();
			
			GameObject goIcon;
			Transform iconTransform		= transform.Find("Icon");
			
			if(iconTransform == null){
				goIcon					= new GameObject("Icon");
			} else {
				goIcon					= iconTransform.gameObject;
			}
			
			goIcon.transform.SetParent(transform, false);			
			uiButton.imageIcon		= goIcon.GetOrAddComponent_<Image>();
			uiButton.imageIcon.preserveAspect	= true;
			
			GameObject textField;
			Transform textTransform		= transform.Find("Text");

			if(textTransform == null){
				textField				= new GameObject("Text");
			} else {
				textField				= textTransform.gameObject;
			}

			textField.transform.SetParent(rectTransform, false);
			uiButton.textField			= textField.GetOrAddComponent_<TextMeshProUGUI>();
			uiButton.textField.font		= fontAsset;
			// The text container resizes to its content and wrapping is off, so the label stays on
			// one line and grows sideways.
			uiButton.textField.autoSizeTextContainer					= true;
			uiButton.textField.enableWordWrapping						= false;

			base.Construct();
		}
		
		protected override void Clean(){
			transform.DestroyImmediateChildren();

			Utils.DestroyAllComponents(gameObject, true,
				typeof(UXButtonAngledIconText),
				typeof(UIShowHideTransition));
			
			constructed	= false;
		}
		
		public override void Refresh(){
			if(constructed){
				// Font and the 0.6 icon ratio are set on every refresh, so values changed directly
				// on the runtime component are overwritten.
				uiButton.textField.font	= fontAsset;
				uiButton.iconVSizeRatio	= 0.6f;
				uiButton.autoSizeHorizontally	= autoSizeHorizontally;
				uiButton.SetIcon(icon);
				// Icon is set before text on every refresh.
				uiButton.SetText(text);
			}
			
			base.Refresh();
		}
	}
}
