/*
 * Sets up a full-screen window as a UXItem, with no title and no default content size. Construct
 * adds a UIWindowScreen, a Content child and a UIAngledWindow. Refresh adds or removes the close
 * button prefab to match hasCloseButton and marks the window as a registered Screen type. Clean
 * strips the components and resets the constructed flag.
 */
namespace Fenlano {
	using System;
	using UnityEngine;
	using UnityEngine.UI;
	using TMPro;
	using CaltaLia;

	public class UXWindowScreen : UXItem
	{
		[HideInInspector]
		public UIWindowScreen uiWindow = null;

		[HideInInspector]
		public UXButtonAngledIcon uxCloseButton;
		[HideInInspector]
		public RectTransform hotspotCloseButton;

		#region "- Properties -"
		[Space(3), Header("- Properties -"), Space(3)]

		public bool hasCloseButton = true;
		#endregion

		public override void Construct() {
			uiWindow = gameObject.GetOrAddComponent_<UIWindowScreen>();
			// A new Content object is created with a RectTransform from the start, while an
			// existing child named Content is reused.
			GameObject contentObject = transform.Find("Content")?.gameObject ?? new GameObject("Content", typeof(RectTransform));
			contentObject.transform.SetParent(rectTransform, false);
			uiWindow.content = contentObject.GetOrAddComponent_<RectTransform>();
			UIAngledWindow uiAngledWindow = gameObject.GetOrAddComponent_<UIAngledWindow>();
			// Only a default-named object is renamed, and no content size is set here.
			if(gameObject.name == "GameObject") {
				gameObject.name = "WindowScreen";
			}
			base.Construct();
        }
		/* Removes all the Components and GameObjects added by the Construct method */
		protected override void Clean() {
			CaltaLia.Utils.DestroyAllComponents(gameObject, true, typeof(UXWindowScreen));
			constructed = false;
        }

		#region UX Helpers

		private UIButton CreateCloseButton() {
			UnityEngine.Object closeButtonPrefab = Resources.Load("Prefabs/_Windows/_UX/ScreenCloseButton");
			GameObject newInstance = Instantiate(closeButtonPrefab) as GameObject;
			newInstance.name = "CloseButton";
			newInstance.transform.SetParent(rectTransform, false);
			return newInstance.GetComponent<UIButton>();
		}

		private RectTransform GetHotspotCloseButton() {
			// Looks up the close button's Hotspot or hotspot child once and caches it; it returns
			// null when there is no close button.
			if(hotspotCloseButton == null && hasCloseButton && uiWindow.closeButton != null) {
				Transform hotspotTransform = uiWindow.closeButton.transform.Find("Hotspot");
				if(hotspotTransform == null) {
					hotspotTransform = uiWindow.closeButton.transform.Find("hotspot");
				}
				if(hotspotTransform != null) {
					hotspotCloseButton = (RectTransform)hotspotTransform;
				}
			}
			return hotspotCloseButton;
		}
		#endregion

		public override void Refresh() {
			if(constructed) {
				// Set up close button
				if(hasCloseButton && uiWindow.closeButton == null) {
					uiWindow.closeButton = CreateCloseButton();
				}
				if(!hasCloseButton && uiWindow.closeButton != null) {
					// After DestroyImmediate, Unity's null check treats the button as null, so the
					// sibling step below is skipped.
					DestroyImmediate(uiWindow.closeButton.gameObject);
				}
				if(uiWindow.closeButton != null) {
					// Kept as the last sibling so it is drawn above the content.
					uiWindow.closeButton.rectTransform.SetAsLastSibling();
				}

				// Auto configurations
				uiWindow.type = UIWindow.WindowType.Screen;
				uiWindow.registeredWindow = true;
			}
			base.Refresh();
        }
	}
}
