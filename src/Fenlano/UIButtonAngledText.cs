/*
 * Angled button with a single centred bold label whose font size follows verticalSize. Refresh
 * copies text into the text component, formats it and optionally fits the button width to it, then
 * runs the UIButtonAngled Refresh. RefreshStyle greys the label for Disabled before the base class
 * colours the background.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;

namespace Fenlano
{
	public class UIButtonAngledText : UIButtonAngled 
	{
		[Space(5)]		
		public TextMeshProUGUI textField;

		[Space(5)]		
		public bool autoSizeHorizontally = false;

		public string text = "Text";

		/// <summary>
		/// Font sizes per VerticalSize: Small 25, Medium 28, Big 36.
		/// </summary>
		[System.NonSerialized]float[] fontSizes = new float[]{25f, 28f, 36f};
		
		public void SetText(string text)
		{
			this.text = text;
			this.textField.text = text;
		}

		protected override void Init()
		{			
			// Takes the first TextMeshProUGUI on this object or its children, overriding the
			// Inspector reference.
			this.textField = this.GetComponentInChildren<TextMeshProUGUI>();

			base.Init();
		}

		public override void Refresh()
		{
			SetText(text);

			RefreshText();

			base.Refresh ();
		}

		void RefreshText()
		{
			this.textField.rectTransform.anchorMin = new Vector2(0.5f, 0.5f);
			this.textField.rectTransform.anchorMax = new Vector2(0.5f, 0.5f);
			this.textField.rectTransform.pivot = new Vector2(0.5f, 0.5f);
			this.textField.rectTransform.anchoredPosition = Vector2.zero;
			this.textField.fontStyle = FontStyles.Bold;
			this.textField.alignment = TextAlignmentOptions.Capline;
			float fontSize = this.fontSizes[(int)this.verticalSize];
			this.textField.fontSize = fontSize;

			if(this.autoSizeHorizontally)
			{
				// The width is the text's preferred width plus 0.6 of the height on each side, so
				// 120 of text at Medium (42) gives 120 + 50.4 = 170.4. This is off by default,
				// which keeps the width from the layout.
				this.rectTransform.sizeDelta = new Vector2(this.textField.GetPreferredValues(this.text).x + 2f * GetHeight(this.verticalSize) * 0.6f, this.rectTransform.sizeDelta.y);
			}
		}

		protected override void RefreshStyle()
		{
			Color textColor = Color.white;

			switch(style)
			{
			case Style.Disabled:
				textColor = ColorUtils.FromHex("dddddd");
				break;
			}

			this.textField.color = textColor;

			base.RefreshStyle();
		}
	}
}
