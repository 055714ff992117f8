/*
 * Scroll item holding a RectTransform, an Image and a distance that starts at infinity; its
 * methods have empty bodies, so calling them changes nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class SphereSelectScrollItem : MonoBehaviour
{
    public RectTransform rectTransform;
    public Image mainImage;

    public float distanceToCenter = Mathf.Infinity;

    void Awake()
    {
    }

    public void Update()
    {
    }

    public void OnScrollArrived()
    {
    }

    public void OnScrollStarted()
    {
    }

    public void SetTransition(float t)
    {
    }
}
