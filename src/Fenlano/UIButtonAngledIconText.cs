/*
 * Angled button with an icon followed by a text label, laid out as one centred group. Refresh
 * pushes the icon and text fields into their components and sizes the icon from the rect's current
 * height. It sets the font from verticalSize, then positions both items and, if
 * autoSizeHorizontally is set, fits the button width. The base Refresh then applies height and
 * style, and the Disabled style greys the icon and text together.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;

namespace Fenlano
{
	public class UIButtonAngledIconText : UIButtonAngled 
	{
		[Space(5)]		
		public TextMeshProUGUI textField;
		public Image imageIcon;
		public Sprite icon;

		[Space(5)]		
		public float iconVSizeRatio = 0.8f;
		public bool autoSizeHorizontally = true;

		public string text = "Text";

		/// <summary>
		/// Font sizes per VerticalSize: Small 25, Medium 28, Big 36.
		/// </summary>
		[System.NonSerialized]float[] fontSizes = new float[]{25f, 28f, 36f};

		public void SetIcon(Sprite icon)
		{
			this.icon = icon;
			this.imageIcon.sprite = icon;
		}

		public void SetText(string text)
		{
			this.text = text;
			this.textField.text = text;
		}

		protected override void Init()
		{			
			// Takes the first TextMeshProUGUI found on this object or its children, replacing any
			// reference assigned in the Inspector.
			this.textField = this.GetComponentInChildren<TextMeshProUGUI>();

			base.Init();
		}

		public override void Refresh()
		{
			SetIcon(icon);
			SetText(text);

			RefreshIcon();
			RefreshText();
			RefreshLayout();

			base.Refresh ();
		}

		void RefreshIcon()
		{
			this.imageIcon.rectTransform.anchorMin = new Vector2(0.5f, 0.5f);
			this.imageIcon.rectTransform.anchorMax = new Vector2(0.5f, 0.5f);
			this.imageIcon.rectTransform.pivot = new Vector2(0.5f, 0.5f);

			float iconRatio = icon == null ? 1f : (icon.rect.width / icon.rect.height);
			this.imageIcon.rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.y * iconVSizeRatio * iconRatio, rectTransform.sizeDelta.y * iconVSizeRatio);
		}

		void RefreshText()
		{			
			this.textField.rectTransform.anchorMin = new Vector2(0.5f, 0.5f);
			this.textField.rectTransform.anchorMax = new Vector2(0.5f, 0.5f);
			this.textField.rectTransform.pivot = new Vector2(0.5f, 0.5f);
			this.textField.fontStyle = FontStyles.Bold;
			this.textField.alignment = TextAlignmentOptions.Capline;
			float fontSize = this.fontSizes[(int)this.verticalSize];
			this.textField.fontSize = fontSize;
		}

		void RefreshLayout()
		{
			float icWidth = this.imageIcon.rectTransform.sizeDelta.x;
			// This is the preferred width of the text at the font size RefreshText has just set,
			// so RefreshText must run first.
			float textWidth = this.textField.GetPreferredValues().x;
			// The group's width is the icon plus the text plus a gap of 0.4 of the height. For
			// Medium (42), a 33.6 icon and 100 of text give 150.4.
			float width = icWidth + textWidth + GetHeight(this.verticalSize) * 0.4f;

			// The icon sits at the group's left edge and the text at its right edge, around the
			// button centre. With width 150.4 the icon is at -58.4 and the text at 25.2.
			this.imageIcon.rectTransform.anchoredPosition = new Vector2(-width / 2f + icWidth / 2f, 0f);			
			this.textField.rectTransform.anchoredPosition = new Vector2(width / 2f - textWidth / 2f, 0f);

			if(this.autoSizeHorizontally)
			{
				// Adds padding of 0.6 of the height on each side, so 150.4 + 50.4 = 200.8.
				this.rectTransform.sizeDelta = new Vector2(width + 2f * GetHeight(this.verticalSize) * 0.6f, this.rectTransform.sizeDelta.y);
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
			this.textField.color = iconColor;

			base.RefreshStyle();
		}
	}
}
