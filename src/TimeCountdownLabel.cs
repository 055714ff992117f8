/*
 * Shows the time left until a finish time on a TextMeshPro label, framed by prefix and suffix
 * strings, and refreshes it every frame from a coroutine. When time runs out it invokes the
 * optional callback and deactivates the object. Disabling the component drops the callback and
 * stops the countdown, and StartCountdown re-enables it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using CaltaLia;
using Fenlano;

public class TimeCountdownLabel : MonoBehaviour
{
    public string prefix = string.Empty;
    public string sufix = string.Empty;
    TextMeshProUGUI label;

    Action OnCountdownFinished;
    System.DateTime finishTime;

    void Awake()
    {
        label = gameObject.GetComponent<TextMeshProUGUI>();
    }

    void OnDisable()
    {
        OnCountdownFinished = null;

        StopAllCoroutines();

        enabled = false;
    }

    public void StartCountdown(System.DateTime finishTime, Action OnCountdownFinished = null)
    {
        // Awake must have found a TextMeshProUGUI on this object.
        if (this.label == null)
        {
            Debug.LogError("TimeCountdownLabel: label not found");
            return;
        } 

        this.finishTime = finishTime;
        this.OnCountdownFinished = OnCountdownFinished;
        UpdateLabel();

        enabled = true;
        gameObject.SetActive(true);
        StopAllCoroutines();
        StartCoroutine(RunCountdown());
    }

    float remainingTimeInSeconds
    {
        get
        {
            // Measured against TimeUtils.CurrentTime; negative once the finish time has passed.
            return (float)(finishTime - TimeUtils.CurrentTime).TotalSeconds;
        }
    }

    IEnumerator RunCountdown()
    {
        int labelSeconds = -1;
        while (remainingTimeInSeconds > 0)
        {
            if ((int)remainingTimeInSeconds != labelSeconds)
            {
                labelSeconds = (int)remainingTimeInSeconds;
                UpdateLabel();
            }

            UpdateLabel();

            yield return null;
        }

        // If the finish time has already passed, this runs at once inside StartCountdown, because
        // the loop ends before its first yield.
        OnCountdownFinished?.Invoke();

        gameObject.SetActive(false);
    }

    private void UpdateLabel()
    {
        label.text = string.Format("{0}{1}{2}", prefix, GameCommon.FormatTime(remainingTimeInSeconds, false, true), sufix);
    }
}
