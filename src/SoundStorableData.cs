/*
 * Stores the music and sound volumes as JSON under one UserPrefs key, writing only after
 * markForSaving has flagged a change.
 */
using UnityEngine;
using System;

[System.Serializable]
public class SoundStorableData : Fenlano.IStorable {

    /// <summary>
    /// Private and without SerializeField, so JsonUtility never writes or reads it.
    /// </summary>
    private bool someValueChanged;
    public float musicVolume = 1.0f;
    public float soundVolume = 1.0f;

    public SoundStorableData() {
        
    }

    public void markForSaving() {
        someValueChanged = true;
    }

    public void Save() {
        if (!someValueChanged) {
            return;
        }
        // The flag is cleared before writing.
        someValueChanged = false;
        var dataAsJson = JsonUtility.ToJson(this, true);
        UserPrefs.SetString("StoredSoundData", dataAsJson);
    }

    public void Load() {
        if (UserPrefs.HasKey("StoredSoundData")) {
            var loadedData = UserPrefs.GetString("StoredSoundData", String.Empty);
            // Overwrites only the fields present in the JSON; missing ones keep their 1.0
            // defaults.
            JsonUtility.FromJsonOverwrite(loadedData, this);
            this.someValueChanged = false;
        }
    }
}
