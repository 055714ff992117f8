/*
 * At Start, activates the assigned EventSystem and makes it current, but only when no EventSystem
 * is current already.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class EventSystemHandler : MonoBehaviour
{
    public EventSystem handledEventSystem = null;

    void Start()
    {
        if (EventSystem.current == null)
        {
            handledEventSystem.gameObject.SetActive(true);
            EventSystem.current = handledEventSystem;
        }
    }
}
