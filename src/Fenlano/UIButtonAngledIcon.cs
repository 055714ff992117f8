/*
 * Angled button showing one sprite centred on it. Refresh reapplies the icon and sizes it from the
 * rect's height before RefreshVerticalSize in the base Refresh updates that height. When
 * autoSizeHorizontally is set, it also widens the button around the icon. The UIButtonAngled
 * Refresh then sets the height and style.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;

namespace Fenlano
{
	public class UIButtonAngledIcon : UIButtonAngled 
	{
		public Image imageIcon;
		public Sprite icon;
		public bool autoSizeHorizontally = true;
		public float iconVSizeRatio = 0.7f;

		public void SetIcon(Sprite icon)
		{
			this.icon = icon;
			this.imageIcon.sprite = icon;
		}

		protected override void Init()
		{
			base.Init();
		}

		public override void Refresh()
		{
			SetIcon(icon);

			RefreshIcon();

			base.Refresh ();
		}

		void RefreshIcon()
		{
			this.imageIcon.rectTransform.anchorMin = new Vector2(0.5f, 0.5f);
			this.imageIcon.rectTransform.anchorMax = new Vector2(0.5f, 0.5f);
			this.imageIcon.rectTransform.pivot = new Vector2(0.5f, 0.5f);
            this.imageIcon.rectTransform.anchoredPosition = Vector2.zero;

            // Using the sprite's width over height keeps the icon's proportions; with no sprite
            // the icon is drawn square.
            float iconRatio = icon == null ? 1f : (icon.rect.width / icon.rect.height);
			this.imageIcon.rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.y * iconVSizeRatio * iconRatio, rectTransform.sizeDelta.y * iconVSizeRatio);

			if(this.autoSizeHorizontally)
			{
				// Adds padding of 0.6 of the height on each side. For Medium with a square icon
				// and ratio 0.7, the width is 29.4 + 50.4 = 79.8.
				this.rectTransform.sizeDelta = new Vector2(this.imageIcon.rectTransform.sizeDelta.x + 2f * GetHeight(this.verticalSize) * 0.6f, this.rectTransform.sizeDelta.y);
			}			
		}

		protected override void RefreshStyle()
		{
			Color iconColor = Color.white;

			switch(style)
			{
			case Style.Disabled:
				iconColor = ColorUtils.FromHex("dddddd");
				break;
			}

			this.imageIcon.color = iconColor;

			base.RefreshStyle();
		}
	}
}
