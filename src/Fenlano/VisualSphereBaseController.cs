/*
 * Holds the sphere view it controls and shows or hides it by toggling the view's GameObject, so a
 * view must be set first.
 */
using UnityEngine;

namespace Fenlano
{
	public class VisualSphereBaseController : MonoBehaviour
	{
		public VisualSphereView view;

		public virtual void Hide()
		{
			view.gameObject.SetActive(false);
		}

		public void Show()
		{
			view.gameObject.SetActive(true);
		}

		public virtual void SetView(VisualSphereView view)
		{
			this.view = view;
		}
	}
}
