/*
 * Base for UI elements. Init, which Awake calls, caches optional show/hide transition and
 * highlight animation components from the same GameObject, and the RectTransform is cached lazily.
 * Show and Hide track visibility in isVisible and either animate through the transition component
 * or, without one, toggle the GameObject. Highlights stop whenever the item hides or is disabled.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Fenlano
{
	public class UIItem : MonoBehaviour 
	{
		private RectTransform _rectTransform;

		protected UIShowHideTransition shTransition;
		protected UIHighlightAnimation highlightAnimation;
		/// <summary>
		/// Starts true, so Show on an item that was never hidden does nothing; Hide must come
		/// first.
		/// </summary>
		public bool isVisible = true;
		// ----------------------------------------------
		// properties

		public RectTransform rectTransform
		{
			get
			{
				// GetComponent runs once, on the first access, and the result is reused
				// afterwards.
				if(this._rectTransform == null)
				{
					this._rectTransform = this.GetComponent<RectTransform>();
				}

				return this._rectTransform;
			}
		}

		// ----------------------------------------------
		// MonoBehaviour functions

		void Awake()
		{
			Init();
		}

		void OnDisable()
		{
			StopHightlight();
		}

		protected virtual void Init()
		{
			this.shTransition = this.GetComponent<UIShowHideTransition>();
			this.highlightAnimation = this.GetComponent<UIHighlightAnimation>();
		}

		public virtual void Refresh()
		{
		}

		public virtual void Show(bool instant = false)
		{
			if(!this.isVisible)
			{
				this.isVisible = true;

				if(this.shTransition == null)
				{
					this.gameObject.SetActive(true);
				}
				else
				{
					// An instant show jumps straight to fully shown with no tween, so no start or
					// finish events fire.
					if(instant)
					{
						this.shTransition.SetTransitionValue(1f);
					}
					else
					{
						this.shTransition.Show();	
					}
				}				
			}
		}

		public virtual void Hide(bool instant = false)
		{
			if(this.isVisible)
			{
				this.isVisible = false;

				StopHightlight();

				if(this.shTransition == null)
				{
					this.gameObject.SetActive(false);
				}
				else
				{
					if(instant)
					{
						this.shTransition.SetTransitionValue(0f);
					}
					else
					{
						this.shTransition.Hide();	
					}
				}	
			}
		}

		public void StartHightlight()
		{
			// Only visible items highlight, and a missing animation component makes this a no-op.
			if (this.isVisible && this.highlightAnimation != null) {
				this.highlightAnimation.Play ();
			}
		}

		public void StopHightlight()
		{
			if (this.highlightAnimation != null) {
				this.highlightAnimation.Stop ();
			}
		}
	}
}
