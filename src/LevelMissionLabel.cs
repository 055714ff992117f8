/*
 * Sets a TextMeshPro label's text and sizes its RectTransform width to fit the text or to the
 * minimum.
 */
using UnityEngine;
using TMPro;

[ExecuteInEditMode]
public class LevelMissionLabel : MonoBehaviour {

    public TextMeshProUGUI label;
    public string text;
    RectTransform rectTransform;

    public float minWitdh = 256f;
    public float maxWidth = 800f;
    public float padding = 25f;

    public void SetLabel(string text, bool adjustWidth = false)
    {
        label.text = text;
        if (rectTransform == null)
            rectTransform = GetComponent<RectTransform>();

        if (adjustWidth)
        {
            // Preferred width plus padding on both sides, clamped: 300 becomes 350, 100 becomes
            // 150 then 256, and 900 becomes 800. Height is kept.
            Vector2 textValues = label.GetPreferredValues();
            float textWidth = textValues.x + 2 * padding;
            textWidth = Mathf.Clamp(textWidth, minWitdh, maxWidth);
            rectTransform.sizeDelta = new Vector2(textWidth, rectTransform.sizeDelta.y);
        }
        else
        {
            rectTransform.sizeDelta = new Vector2(minWitdh, rectTransform.sizeDelta.y);
        }
    }

}
