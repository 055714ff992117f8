/*
 * Window that closes from an optional close button and reports opening and closing through
 * UIPublicEvents. When registeredWindow is set, it registers with UIWindowManager while open. With
 * a transition component, registration and the open and close events follow the transition's start
 * events. Without one, Show does that work itself.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Fenlano
{
	public class UIWindow : UIItem 
	{
		public enum WindowType
		{
			Unknown,
			Dialog,
			Info,
			Bubble,
			Screen
		}

		public event System.Action OnWindowClose;

		// ----------------------------------------------
		// properties

		public WindowType type = UIWindow.WindowType.Unknown;

		public bool registeredWindow = false;
        public bool closeWithClickOutside = false;

		public UIButton closeButton;

		// ----------------------------------------------
		// MonoBehaviour functions

		protected override void Init()
		{
			base.Init();

			if(this.closeButton != null)
			{
				this.closeButton.AddListener(CloseWindow);
				this.closeButton.AddListener(UIPublicEvents.FireOnUIButtonClicked);
			}

			if (this.shTransition != null)
			{
				this.shTransition.OnShowStarted += OnShowStarted;
				this.shTransition.OnHideStarted += OnHideStarted;
			}
		}
		
		// ----------------------------------------------
		// custom functions

		public void CloseWindow()
		{
			Hide();

			// Subscribers hear of the close right after Hide begins, not when a transition ends.
			if (OnWindowClose != null) {
				OnWindowClose ();
			}
		}

		public override void Show(bool instant = false)
		{
			// Without a transition nothing raises OnShowStarted, so it is called here, but only
			// when the window was hidden.
			if(this.shTransition == null)
			{
				if(!this.isVisible)
				{
					OnShowStarted();
				}
			}
			else if(this.registeredWindow && instant && !this.isVisible)
			{
				// An instant show only sets the transition value, which raises no start event, so
				// registration happens directly here.
				UIWindowManager.Instance.RegisterOpenedWindow(this);
			}

			base.Show (instant);
		}

		public override void Hide(bool instant = false)
		{
			// This runs before base.Hide clears isVisible, so only a window that was open is
			// deregistered.
			if(this.isVisible && this.registeredWindow)
			{
				UIWindowManager.Instance.DeregisterOpenedWindow(this);
			}

			base.Hide (instant);
		}

		void OnShowStarted()
		{
			if(this.registeredWindow)
			{
				UIWindowManager.Instance.RegisterOpenedWindow(this);
			}

            UIPublicEvents.FireOnUIWindowOpen(this.type);
		}

		void OnHideStarted()
		{
			UIPublicEvents.FireOnUIWindowClose(this.type);
		}
	}
}
