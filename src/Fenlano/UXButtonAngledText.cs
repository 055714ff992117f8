/*
 * Extends the angled button builder with a single-line text label. Construct adds
 * UIButtonAngledText and reuses or creates a "Text" child using a font loaded from Resources.
 * Refresh reapplies font, horizontal autosizing and text before the base copies style and size.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using CaltaLia;

namespace Fenlano {
	public class UXButtonAngledText : UXButtonAngled {
		public string text	= "Text";
		public bool autoSizeHorizontally;
		[HideInInspector]
		public UIButtonAngledText uiButtonAngledText;

		TMP_FontAsset _fontAsset;
		/// <summary>
		/// Cached after the first successful load; a missing asset leaves it null, so the load is
		/// retried on each access.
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
			uiButtonAngledText	= gameObject.GetOrAddComponent_<UIButtonAngledText>();
			
			GameObject textField;
			Transform textTransform		= transform.Find("Text");

			if(textTransform == null){
				textField				= new GameObject("Text");
			} else {
				textField				= textTransform.gameObject;
			}

			textField.transform.SetParent(rectTransform, false);
			uiButtonAngledText.textField	= textField.GetOrAddComponent_<TextMeshProUGUI>();
			uiButtonAngledText.textField.font	= fontAsset;
			// The container fits the text and wrapping is off, so long text widens the label
			// instead of breaking lines.
			uiButtonAngledText.textField.autoSizeTextContainer		= true;
			uiButtonAngledText.textField.enableWordWrapping			= false;

			base.Construct();
		}
		
		protected override void Clean(){
			transform.DestroyImmediateChildren();

			Utils.DestroyAllComponents(gameObject, true,
				typeof(UXButtonAngledText),
				typeof(UIShowHideTransition));
			
			constructed	= false;
		}
		
		public override void Refresh(){
			if(constructed){
				// The font is reassigned on every refresh, so a font set by hand on the text field
				// does not last.
				uiButtonAngledText.textField.font	= fontAsset;
				uiButtonAngledText.autoSizeHorizontally	= autoSizeHorizontally;
				uiButtonAngledText.SetText(text);				
			}
			
			base.Refresh();
		}
	}
}
