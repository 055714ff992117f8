/*
 * Stores a list of float samples as JSON and plots them for inspection. PersistendSoundSampleSaver
 * writes SoundTestData to a fixed file under Application.persistentDataPath and reads it back,
 * falling back to an empty list. VariationHistoryTest loads that data once in Start and draws
 * three sets of Debug lines. Red shows the absolute samples, green a smoothed average, and a
 * magenta-blue blend the samples mapped through accelerationToVolume.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class SoundTestData
{
    public List<float> accelerationSamplesList;
}



public class PersistendSoundSampleSaver: MonoBehaviour
{
    private const string fileName = "soundTestValues.dat";


    public static void SaveSoundTestData(SoundTestData data)
    {

        // JsonUtility serializes the public list field. WriteAllText creates the file or replaces
        // its entire content.
        string json = JsonUtility.ToJson(data);

        //If the file does not exist it will create on here
        System.IO.File.WriteAllText(Application.persistentDataPath + "/" + fileName, json);
    }



    public static SoundTestData LoadSoundTestData()
    {
        //Check if the file exists
        if (System.IO.File.Exists(Application.persistentDataPath + "/" + fileName))
        {
            //Loading the player data

            string json = System.IO.File.ReadAllText(Application.persistentDataPath + "/" + fileName);

            try
            {
                SoundTestData data = JsonUtility.FromJson<SoundTestData>(json);

                // Parsed data without a list is treated like a missing file, so callers never
                // receive a null list.
                if (data != null && data.accelerationSamplesList != null)
                    return data;
            }
            catch (System.ArgumentException)
            {
            }
        }

        // Returned when the file is missing, fails to parse with an ArgumentException, or has no
        // list.
        SoundTestData emptyData = new SoundTestData();
        emptyData.accelerationSamplesList = new List<float>();

        return emptyData;
    }

}



public class VariationHistoryTest : MonoBehaviour
{
    SoundTestData soundTestData;

    public AnimationCurve accelerationToVolume;

    float numberOfFramesInHistory;
    float variationHistorySum;
    float firstFrameInSeriesValue;



    // Use this for initialization
    void Start()
    {
        soundTestData = PersistendSoundSampleSaver.LoadSoundTestData();

        graphAccelerationData();
    }


    private void graphAccelerationData()
    {

        // A blue x-axis as long as the sample count, shown for 100 seconds, while the data lines
        // last 1000 seconds.
        Debug.DrawLine(Vector3.zero, new Vector3(soundTestData.accelerationSamplesList.Count, 0, 0), Color.blue, 100f);

        Vector3 prevSampleValue = Vector3.zero;

        //draw imput values
        for (int i = 0; i < soundTestData.accelerationSamplesList.Count; i++)
        {


            float variation = Mathf.Abs(soundTestData.accelerationSamplesList[i]);

            // x is computed with integer division before becoming a float: i = 61 gives 6100 / 60
            // = 101. y is the absolute sample scaled by 100.
            Vector3 sampleValue = new Vector3(i * 100 / 60, variation * 100, 0);

            //draw accelerationline
            Debug.DrawLine(prevSampleValue, sampleValue, Color.red, 1000f);
            prevSampleValue = sampleValue;
        }


        //draw curve output

        float numberOfFramesInHistory01 = 10;
        float lerpValue = 0.1f;

        prevSampleValue = Vector3.zero;
        Vector3 variationSampleValue = Vector3.zero;

        numberOfFramesInHistory = 0;
        variationHistorySum = 0;

        Color bestColor01 = Color.Lerp(Color.magenta, Color.blue, 0.3f);


        //draw variationLine
        for (int i = 0; i < soundTestData.accelerationSamplesList.Count; i++)
        {
            float variation = Mathf.Abs(soundTestData.accelerationSamplesList[i]);


            // The count grows by one per sample up to 10 and then stays there.
            numberOfFramesInHistory = Mathf.Clamp(numberOfFramesInHistory + 1, 0, numberOfFramesInHistory01);
            variationHistorySum += variation;

            float averVariation = variationHistorySum / numberOfFramesInHistory;
            // Subtracting the average after adding the sample gives a running average weighted
            // toward recent samples. Constant samples of 1 give averages 1, 0.5, 0.5 and so on.
            // Once the count is fixed at 10, each step keeps nine tenths of the sum, so the
            // average climbs toward 1 as the sum nears 9.
            variationHistorySum -= averVariation;


            Vector3 variationValue = new Vector3(i * 100 / 60, averVariation * 100, 0);
            Debug.DrawLine(variationSampleValue, variationValue, Color.green, 1000f);

            variationSampleValue = variationValue;



            // This line plots the curve's output for the raw absolute sample, not for the smoothed
            // average.
            float volumeTarget = accelerationToVolume.Evaluate(variation);
            lerpValue = volumeTarget;

            Vector3 sampleValue = new Vector3(i * 100 / 60, lerpValue * 100, 0);
            Debug.DrawLine(prevSampleValue, sampleValue, bestColor01, 1000f);
            prevSampleValue = sampleValue;

        }



    }



    // Update is called once per frame
    void Update()
    {

    }
}
