/*
 * Full-area click catcher whose Button forwards clicks to a callback given in Show and cleared in
 * Hide. SetColor runs Init lazily, so the tint can be set before Awake has run.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class Overlay : MonoBehaviour
{
    bool initialized;
    private Button button;

    Action OnClick;


    void Awake()
    {
        Init();
    }

    void Init()
    {
        button = GetComponent<Button>();
        button.transition = Selectable.Transition.None;
        button.onClick.AddListener(OnButton);

        initialized = true;
    }

    void OnButton()
    {
        OnClick?.Invoke();
    }

    public void SetColor(Color color)
    {
        if (!initialized)
        {
            Init();
        }

        // Tints the button's target graphic; with the button transition set to None, the button
        // does not change this color.
        button.targetGraphic.color = color;
    }

    public void Show(Action OnClick = null)
    {
        this.OnClick = OnClick;

        gameObject.SetActive(true);
    }

    public void Hide()
    {
        OnClick = null;

        gameObject.SetActive(false);
    }
}
