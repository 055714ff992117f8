/*
 * Builds and maintains a dialog window on its GameObject as a UXItem. Construct adds the
 * UIWindowDialog, a Content child and a UIAngledWindow, reusing any that already exist. Refresh
 * then brings the close button and title in line with the hasCloseButton and hasTitle flags, sizes
 * the close button's hotspot, and writes the window type, title and flags. Clean removes what
 * Construct and Refresh added and clears the constructed flag.
 */
namespace Fenlano {
	using System;
	using UnityEngine;
	using UnityEngine.UI;
	using TMPro;
	using CaltaLia;

	public class UXWindowDialog : UXItem
	{
		[HideInInspector]
		public UIWindowDialog uiWindowDialog = null;

		[HideInInspector]
		public UXButtonAngledIcon uxCloseButton;
		[HideInInspector]
		public RectTransform hotspotCloseButton;

		#region "- Properties -"
		[Space(3), Header("- Properties -"), Space(3)]

		public bool hasCloseButton = true;
		public bool hasTitle = true;
		public string title = "title";
		#endregion

		public override void Construct() {
			uiWindowDialog = gameObject.GetOrAddComponent_<UIWindowDialog>();
			// An existing child named Content is reused, so running Construct again does not add a
			// second one.
			GameObject contentObject = transform.Find("Content")?.gameObject ?? new GameObject("Content");
			// Passing false keeps the child's local position and scale instead of preserving its
			// world placement.
			contentObject.transform.SetParent(rectTransform, false);
			uiWindowDialog.content = contentObject.GetOrAddComponent_<RectTransform>();
			UIAngledWindow uiAngledWindow = gameObject.GetOrAddComponent_<UIAngledWindow>();
			// A GameObject still carrying the default name is treated as new: it is renamed and
			// its content gets a 400 by 400 size. Objects with other names keep their size.
			if(gameObject.name == "GameObject") {
				gameObject.name = "DialogWindow";
				uiWindowDialog.content.sizeDelta = Vector2.one * 400;
			}
			base.Construct();
        }
		/* Removes all the Components and GameObjects added by the Construct method */
		protected override void Clean() {
			CaltaLia.Utils.DestroyAllComponents(gameObject, true, typeof(UXWindowDialog));
			// Destroy all children we added
			Transform closeButtonTransform = transform.Find("CloseButton");
			if(closeButtonTransform != null) {
				DestroyImmediate(closeButtonTransform.gameObject);
			}
			Transform titleTransform = transform.Find("Title");
			if(titleTransform != null) {
				DestroyImmediate(titleTransform.gameObject);
			}
			constructed = false;
		}

		#region UX Helpers

		private UIButton CreateCloseButton() {
			UnityEngine.Object closeButtonPrefab = Resources.Load("Prefabs/_Windows/_UX/DialogCloseButton");
			GameObject newInstance = Instantiate(closeButtonPrefab) as GameObject;
			newInstance.name = "CloseButton";
			newInstance.transform.SetParent(rectTransform, false);
			return newInstance.GetComponent<UIButton>();
		}

		private RectTransform GetHotspotCloseButton() {
			// The found hotspot is cached, so later calls return it without searching; both
			// capitalisations of the child name are accepted.
			if(hotspotCloseButton == null && hasCloseButton && uiWindowDialog.closeButton != null) {
				Transform hotspotTransform = uiWindowDialog.closeButton.transform.Find("Hotspot");
				if(hotspotTransform == null) {
					hotspotTransform = uiWindowDialog.closeButton.transform.Find("hotspot");
				}
				if(hotspotTransform != null) {
					hotspotCloseButton = (RectTransform)hotspotTransform;
				}
			}
			return hotspotCloseButton;
		}

		private TextMeshProUGUI CreateTitle() {
			GameObject titleObject = new GameObject("Title");
			titleObject.transform.SetParent(rectTransform, false);
			TextMeshProUGUI titleComp = titleObject.GetOrAddComponent_<TextMeshProUGUI>();
			var font = Resources.Load<TMP_FontAsset>("Fonts/BITSUMIS SDF");
			titleComp.font = font;
			titleComp.autoSizeTextContainer = true;
			titleComp.enableWordWrapping = false;
			return titleComp;
		}
		#endregion

		public override void Refresh() {
			if(constructed) {
				// Set up close button
				if(hasCloseButton && uiWindowDialog.closeButton == null) {
					uiWindowDialog.closeButton = CreateCloseButton();
				}
				if(!hasCloseButton && uiWindowDialog.closeButton != null) {
					// After DestroyImmediate, Unity's null check treats the button as null, so the
					// sibling step below is skipped.
					DestroyImmediate(uiWindowDialog.closeButton.gameObject);
				}
				if(uiWindowDialog.closeButton != null) {
					// As the last sibling, the button draws above the window's other children.
					uiWindowDialog.closeButton.rectTransform.SetAsLastSibling();
				}

				// Set up title
				if(hasTitle && uiWindowDialog.titleField == null) {
					uiWindowDialog.titleField = CreateTitle();
				}
				if(!hasTitle && uiWindowDialog.titleField != null) {
					DestroyImmediate(uiWindowDialog.titleField.gameObject);
				}

				// Set up Close button hotspot size
				if(GetHotspotCloseButton() != null) {
					// Gives the close button a 120 by 120 touch area, whatever its visible size.
					GetHotspotCloseButton().sizeDelta = Vector2.one * 120;
				}

				// Auto configurations
				uiWindowDialog.SetTitle(title);
				uiWindowDialog.type = UIWindow.WindowType.Dialog;
				uiWindowDialog.registeredWindow = true;
				// A dialog without a close button also cannot be closed by clicking outside it.
				uiWindowDialog.closeWithClickOutside = hasCloseButton;
			}
			base.Refresh();
        }
	}
}
