/*
 * Price label that sizes itself to its number. SetPrice writes the price followed by an optional
 * currency sprite tag, then resizes both the text rect and its own rect. It can also color the
 * text by comparing the last set price with an available amount. ExecuteInEditMode lets the
 * component run in the editor as well.
 */
using DG.Tweening;
using CaltaLia;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Fenlano
{
    [ExecuteInEditMode]
    public class ResizablePrice : UIItem
    {
        public TextMeshProUGUI textField;

        public IconType iconType = IconType.NONE;

        public float leftPadding = 0f;
        public float rightPadding = 0f;
        public float height = 10f;

        private int price = 0;

        public enum IconType
        {
            NONE,
            COIN,
            DIAMOND,
            ENERGY,
            TICKET
        }

        public void SetFontSize(float fontSize)
        {
            textField.fontSize = fontSize;
        }

        public void SetPrice(int price)
        {
            this.price = price;
            string iconTag = GetIconTag();

            textField.text = price + iconTag;
            textField.alignment = TextAlignmentOptions.Left;

            // Only the digits are measured, without the sprite tag, so the icon does not count
            // toward the width; the text is anchored and pivoted at its left middle and offset by
            // leftPadding.
            Vector2 textValues = textField.GetPreferredValues(price.ToString());
            textField.rectTransform.anchorMax = textField.rectTransform.anchorMin = new Vector2(0f, 0.5f);
            textField.rectTransform.pivot = new Vector2(0f, 0.5f);
            textField.rectTransform.sizeDelta = textValues;
            textField.rectTransform.anchoredPosition = new Vector2(leftPadding, 0);

            // Own width is the digit width plus both paddings, e.g. 60 + 8 + 20 = 88; the height
            // comes from the height field.
            rectTransform.sizeDelta = new Vector2(textValues.x + leftPadding + rightPadding, height);
        }

        public void SetColor(Color color)
        {
            textField.color = color;
        }

        public void SetColorFromAvailableCurrency(int availableCurrency)
        {
            // Uses the price from the last SetPrice call, and an amount equal to the price counts
            // as enough.
            textField.color = availableCurrency >= price ? UIConfig.PriceColors.enoughCurency : UIConfig.PriceColors.notEnoughCurency;
        }

        /// <summary>
        /// NONE gives an empty tag; every other type maps to a sprite name in the icons sprite
        /// asset.
        /// </summary>
        string GetIconTag()
        {
            string iconTag = string.Empty;

            if (iconType != IconType.NONE)
            {
                string iconName = string.Empty;

                switch (iconType)
                {
                    case IconType.COIN:
                        iconName = "coin_price";
                        break;
                    case IconType.DIAMOND:
                        iconName = "diamond_price";
                        break;
                    case IconType.ENERGY:
                        iconName = "energy_price";
                        break;
                    case IconType.TICKET:
                        iconName = "ticket_price";
                        break;
                }

                iconTag = string.Format("<sprite=\"icons\" name=\"{0}\">", iconName);
            }

            return iconTag;
        }
    }
}
