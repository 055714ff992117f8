using UnityEngine;
using System;

public class SinSoundGenerator : MonoBehaviour
{
    
    public double startFrequency = 440;

    [Range(0, 200)]
    public float fVariationSpeed;
    [Range(0.001f, 1)]
    public float fVariationAmplitude;
    private double increment;
    private double phase;
    private double sampling_frequency = 48000;

    [Range(0, 1)]
    public double gain = 0.05;

    /// <summary>
    /// Runs on the audio thread. data interleaves channels, so the loop steps one sample frame at a
    /// time.
    /// </summary>
    void OnAudioFilterRead(float[] data, int channels)
    {
        double dspTime = AudioSettings.dspTime;
        // dspTime is read once, so the per-sample phase step is fixed for the whole buffer and
        // lies within ±fVariationAmplitude radians.
        double sinusValue = Math.Sin(dspTime * fVariationSpeed) * fVariationAmplitude;
        for (var i = 0; i < data.Length; i += channels)
        {
            phase = phase + sinusValue;
            // this is where we copy audio data to make them “available” to Unity
            data[i] = (float)(gain * Math.Sin(phase));

            // if we have stereo, we copy the mono data to each channel
            if (channels == 2) data[i + 1] = data[i];

            if (phase > Math.PI * 2)
            {
                phase = 0;
            }
        }
    }

    void _OnAudioFilterRead(float[] data, int channels)
    {

        double dspTime = AudioSettings.dspTime;
        double sinusValue = startFrequency + Math.Sin(dspTime * fVariationSpeed) * fVariationAmplitude;
        // Radians per sample; 440 Hz at 48000 Hz gives about 0.0576.
        increment = sinusValue * 2 * Math.PI / sampling_frequency;

        for (var i = 0; i < data.Length; i += channels)
        {
            phase = phase + increment;
            // this is where we copy audio data to make them “available” to Unity
            data[i] = (float)(gain * Math.Sin(phase));

            // if we have stereo, we copy the mono data to each channel
            if (channels == 2) data[i + 1] = data[i];

            if (phase > Math.PI * 2)
                phase = 0;
        }
    }
}
