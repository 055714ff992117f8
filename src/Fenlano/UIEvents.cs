/*
 * Global UI settings and a static event hub. UIConfig.PriceColors holds the colors for affordable
 * and unaffordable prices as mutable static fields, so a change applies to every reader.
 * UIPublicEvents pairs each static event with a Fire method that raises it with a null-conditional
 * call, so firing with no subscribers does nothing.
 */
namespace Fenlano {
	using UnityEngine;
	using CaltaLia;

	public static class UIConfig {
		public static class PriceColors {
			public static Color notEnoughCurency = Color.red;
			public static Color enoughCurency = Color.white;
		}
	}
	
	public static class UIPublicEvents {

		/// <summary>
		/// Static events keep a reference to each subscriber until that subscriber removes its
		/// handler.
		/// </summary>
		public static event System.Action OnUIButtonClicked;
		public static void FireOnUIButtonClicked() {
			OnUIButtonClicked?.Invoke();
		}

		/// <summary>
		/// The window open and close events pass the window's type, so listeners can filter by
		/// kind.
		/// </summary>
		public static event System.Action<UIWindow.WindowType> OnUIWindowOpen;
		public static void FireOnUIWindowOpen(UIWindow.WindowType windowType) {
			OnUIWindowOpen?.Invoke(windowType);
		}

		public static event System.Action<UIWindow.WindowType> OnUIWindowClose;
		public static void FireOnUIWindowClose(UIWindow.WindowType windowType) {
			OnUIWindowClose?.Invoke(windowType);
		}
		
		public static event System.Action OnUIStarAppeared;
		public static void FireUIStarAppeared() {
			OnUIStarAppeared?.Invoke();
		}

		public static event System.Action OnUICoinsAdded;
		public static void FireUICoinsAdded() {
			OnUICoinsAdded?.Invoke();
		}
		
		public static event System.Action OnUITicketsAdded;
		public static void FireUITicketsAdded() {
			OnUITicketsAdded?.Invoke();
		}

		public static event System.Action OnUIXpAdded;
		public static void FireUIXpAdded() {
			OnUIXpAdded?.Invoke();
		}

		public static event System.Action OnUISphereUnlocked;
		public static void FireUISphereUnlocked() {
			OnUISphereUnlocked?.Invoke();
		}

		public static event System.Action OnUIStarCountNo;
		public static void FireUIStarCountNo() {
			OnUIStarCountNo?.Invoke();
		}

		public static event System.Action OnUIStarCountGo;
		public static void FireUIStarCountGo() {
			OnUIStarCountGo?.Invoke();
		}

		public static event System.Action OnUIButtonHighlight;
		public static void FireUIButtonHighlight() {
			OnUIButtonHighlight?.Invoke();
		}
	}
}
