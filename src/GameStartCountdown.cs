/*
 * Caches its RectTransform and TextMeshPro label in Awake, so SetText and SetTransition work only
 * after that; SetTransition maps progress from 0 to 1 onto a rise, growth and fade.
 */
using UnityEngine;
 using TMPro;
 
 public class GameStartCountdown : MonoBehaviour
 {
     RectTransform rectTransform;
     TextMeshProUGUI label;
 
     private void Awake()
     {
         rectTransform = GetComponent<RectTransform>();
         label = GetComponent<TextMeshProUGUI>();
     }
 
     public void SetText(string text)
     {
         label.text = text;
     }
 
     public void SetTransition(float value)
     {
         rectTransform.anchoredPosition = Vector2.Lerp(new Vector2(0, 150), new Vector2(0, 200), value);
         rectTransform.localScale = new Vector3(1 + value, 1 + value, 1);
 
         // The label fades in over the first 5% and out over the last 10%: value 0.95 gives alpha
         // 0.5.
         if (value < 0.05f) label.alpha = value / 0.05f;
         else if (value > 0.9f) label.alpha = 1 - ((value - 0.9f) / 0.1f);
         else label.alpha = 1;
     }
 }
