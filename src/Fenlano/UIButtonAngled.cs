/*
 * Angled button that sets its own height, corner cuts and background colour from the style and
 * verticalSize fields. Refresh runs ConfigureButton, RefreshVerticalSize and RefreshStyle, then
 * the UIButton Refresh, so the hotspot is sized from the new height.
 * UIPublicEvents.FireOnUIButtonClicked stays on the click event even after RemoveAllListeners.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;

namespace Fenlano
{
	public class UIButtonAngled : UIButton 
	{
		[Space(5)]		
		public UIAngledImage angledImage;

		[Space(5)]		
		public Style style = Style.Default;

		// ----------------------------------------------
		// properties

		public VerticalSize verticalSize = VerticalSize.Medium;

		/// <summary>
		/// Pixel heights indexed by VerticalSize: Small 36, Medium 42, Big 58. The array is built
		/// on first use and is not serialized.
		/// </summary>
		[System.NonSerialized]protected float[] heights;

		// ----------------------------------------------
		// custom functions

		public virtual float GetHeight(VerticalSize size)
		{
			if(heights == null)
			{
				heights = new float[]{36f, 42f, 58f};
			}

			// Returns the entry for the verticalSize field, so the enum's order must match the
			// array's order.
			return heights[(int)verticalSize];
		}

		protected override void Init()
		{
			this.angledImage = this.gameObject.GetComponent<UIAngledImage>();

			base.Init();
		}

		public override void Refresh()
		{
			ConfigureButton();
			RefreshVerticalSize();
			RefreshStyle();

			base.Refresh ();
		}

		public override void RemoveAllListeners()
		{
			base.RemoveAllListeners();

			// Re-adds the shared click event, so clearing the listeners leaves it in place.
			AddListener(UIPublicEvents.FireOnUIButtonClicked);
		}

		void ConfigureButton()
		{
			this.button.transition = Selectable.Transition.None;

			AddListener(UIPublicEvents.FireOnUIButtonClicked);
		}

		void RefreshVerticalSize()
		{
			this.rectTransform.sizeDelta = new Vector2(this.rectTransform.sizeDelta.x, GetHeight(this.verticalSize));
		}

		protected virtual void RefreshStyle()
		{
			Color backgroundColor = Color.white;

			// A style outside these cases keeps the white default.
			switch(style)
			{
			case Style.Default:
				backgroundColor = ColorUtils.FromHex("FA4610");
				break;
			case Style.Primary:
				backgroundColor = ColorUtils.FromHex("00C619");
				break;
			case Style.Disabled:
				backgroundColor = ColorUtils.FromHex("AE8B80");
				break;
			}

			this.angledImage.backgroundColor = backgroundColor;
			this.angledImage.cutFromCornerLeft = this.angledImage.cutFromCornerRight = false;
			// Both corners get a cut of 30% of the height; for Medium this is 42 × 0.3 = 12.6.
			this.angledImage.cutSizeLeft = this.angledImage.cutSizeRight = GetHeight(this.verticalSize) * 0.3f;

			this.angledImage.Refresh();
		}

		public enum Style
		{
			Default,
			Primary,
			Disabled
		};

		public enum VerticalSize
		{
			Small,
			Medium,
			Big
		};
	}
}
