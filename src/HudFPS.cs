using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class HudFPS : MonoBehaviour
{
    public float updateInterval = 0.5f;
    float accum; // FPS accumulated over the interval
    int frames; // Frames drawn over the interval
    float timeleft; // Left time for current interval
    float fps;
    Text uiText;
    void Start()
    {
        uiText = GetComponent<Text>();
        // Vsync off and a high target let the readout show uncapped frame rates.
        Application.targetFrameRate = 600;
        QualitySettings.vSyncCount = 0;
        timeleft = updateInterval;
    }
    void Update()
    {
        timeleft -= Time.unscaledDeltaTime;
        // Averages per-frame fps rather than frames over time: frames at 10 ms and 30 ms average
        // 66.7, not 50.
        accum += 1f / Time.unscaledDeltaTime;
        ++frames;

        // Interval ended - update GUI text and start new interval
		if( timeleft <= 0.0 )
        {
            fps = (accum / frames);
            timeleft = updateInterval;
            accum = 0.0f;
            frames = 0;
			uiText.text = fps.ToString("00.0")+" FPS";
        }
    }
}
