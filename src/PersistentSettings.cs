using System;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Holds the player tuning values in one shared instance. Field names must match the public static
/// fields of the PresetValues types and the UserPrefs keys used below.
/// </summary>
public class PersistentSettings
{
    public static PersistentSettings instance;
 
    //The player topSpeed setting
    public float topSpeed = 35f;
    //The player acceleration setting
    public float acceleration = 0.25f;
    //The player jumpPower setting
    public float jumpPower = 5f;
    //The player bounciness setting
    public float bounciness = 0.5f;
     //The player Paintball Trigger Radius
    public float magnetPower = 80f;
    //The player grip setting
    public float grip = 0.9f;

    /// <summary>
    /// Creates a new instance of persistent settings
    /// Call this to initialize PersistentSettings.instance
    /// </summary>
    public static void Init()
    {
        instance = new PersistentSettings();

        //init is where we want to load all data from storage
        //into the persistent settings object.
        instance.LoadSettings();
    }

    /// <summary>
    /// load preset values
    /// </summary>
    public void LoadPresetValues(int version)
    {
        Debug.Log("Load Settings "+version);

        // The preset type is found by name, so version 2 looks up a type named PresetValues2. Each
        // of its public static fields is copied onto the field here with the same name.
        Type presetValuesType = Type.GetType("PresetValues" + version);


        var fieldInfos = presetValuesType.GetFields(BindingFlags.Public | BindingFlags.Static);
        Type pragmaType = this.GetType();

        for (int i = 0; i < fieldInfos.Length; i++)
        {
            var fieldInfo = fieldInfos[i];

            var fieldInfoInScript = pragmaType.GetField(fieldInfo.Name);
            fieldInfoInScript.SetValue(this, fieldInfo.GetValue(null));
        }
    }


    /// <summary>
    /// Should load saved settings from native storage,
    /// such as PlayerPrefs.
    /// </summary>
    public void LoadSettings()
    {
        // The RanOnceV2 marker separates a device with stored settings from a first run. On a
        // first run every stored pref is cleared before preset 0 is written.
        if (UserPrefs.HasKey("RanOnceV2"))
        {
            //load user defaults
            this.topSpeed = (float)UserPrefs.GetFloat("topSpeed", -1);
            // A missing key yields -1, not the field default shown above.
            this.acceleration = UserPrefs.GetFloat("acceleration", -1);
            this.grip = UserPrefs.GetFloat("grip", -1);
            this.jumpPower = UserPrefs.GetFloat("jumpPower", -1);
            this.bounciness = UserPrefs.GetFloat("bounciness", -1);
            this.magnetPower = UserPrefs.GetFloat("magnetPower", -1);
        }
        else
        {
            UserPrefs.DeleteAll();
            UserPrefs.SetFloat("RanOnceV2", 1);

            LoadPresetValues(0);

            //We fail to load! So creating new instead
            SaveSettings();
        }
    }

    /// <summary>
    /// Save settings to storage such as playerprefs
    /// </summary>
    public void SaveSettings()
    {
        UserPrefs.SetFloat("topSpeed", topSpeed);
        UserPrefs.SetFloat("acceleration", acceleration);
        UserPrefs.SetFloat("grip", grip);
        UserPrefs.SetFloat("jumpPower", jumpPower);
        UserPrefs.SetFloat("bounciness", bounciness);
        UserPrefs.SetFloat("magnetPower", magnetPower);
    }

}
