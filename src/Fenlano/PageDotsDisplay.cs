/*
 * Paints the dot at the current page index with the highlight color and every other dot in a row
 * of page-indicator images with the normal color.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Fenlano
{
    [ExecuteInEditMode]
    public class PageDotsDisplay : UIItem
    {
        public Image[] pageDots;

        public int currentPageIndex;

        [Space(10)]
        public Color normalPageColor = Color.gray;
        public Color currentPageColor = Color.white;

        public void SetPageIndex(int index)
        {
            currentPageIndex = index;

            // update page indicator dots
            UpdatePageDots();
        }

        private void UpdatePageDots()
        {
            if (pageDots != null && pageDots.Length > 0)
            {
                for (int i = 0; i < pageDots.Length; i++)
                {
                    // An index outside the array range leaves every dot in the normal color.
                    pageDots[i].color = (i == currentPageIndex) ? currentPageColor : normalPageColor;
                }
            }
        }
    }
}
