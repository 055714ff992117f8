/*
 * Sets up an info window as a UXItem. Construct adds a UIWindowInfo, a Content child and a
 * UIAngledWindow, and renames a default-named object to InfoWindow with 300 by 300 content. Once
 * constructed, Refresh marks the window as a registered Info type that always closes on an outside
 * click. Clean strips the components and resets the constructed flag.
 */
namespace Fenlano {
	using UnityEngine;

	public class UXWindowInfo : UXItem
	{
		#region "- Properties -"
		[Space(3), Header("- Properties -"), Space(3)]
		#endregion

		[HideInInspector]
		public UIWindowInfo uiWindowInfo = null;

		public override void Construct() {
			uiWindowInfo = gameObject.GetOrAddComponent_<UIWindowInfo>();
			GameObject contentObject = transform.Find("Content")?.gameObject ?? new GameObject("Content");
			contentObject.transform.SetParent(rectTransform, false);
			uiWindowInfo.content = contentObject.GetOrAddComponent_<RectTransform>();
			UIAngledWindow uiAngledWindow = gameObject.GetOrAddComponent_<UIAngledWindow>();
			if(gameObject.name == "GameObject") {
				gameObject.name = "InfoWindow";
				uiWindowInfo.content.sizeDelta = Vector2.one * 300;
			}
			base.Construct();
		}
		/* Removes all the Components and GameObjects added by the Construct method */
		protected override void Clean() {
			CaltaLia.Utils.DestroyAllComponents(gameObject, true, typeof(UXWindowInfo), typeof(UIWindowInfo));
			constructed = false;
        }

		public override void Refresh() {
			if(constructed) {
				uiWindowInfo.type = UIWindow.WindowType.Info;
				uiWindowInfo.registeredWindow = true;
				uiWindowInfo.closeWithClickOutside = true;
			}
			base.Refresh();
        }
	}
}
