/*
 * Moves the PersistentSettings values to and from child UI fields. Each field is a direct child
 * found by the names below and must carry an IField component.
 */
using UnityEngine;

public class SettingsHolder : MonoBehaviour {
    private const string TOP_SPEED = "TopSpeed";
    private const string ACCELERATION = "Acceleration";
    private const string GRIP = "Grip";
    private const string JUMP_POWER = "JumpPower";
    private const string BOUNCINESS = "Bounciness";
    private const string MAGNET_POWER = "MagnetPower";

    // Use this for initialization
    public void Start () {
        LoadSettings();
    }

    /// <summary>
    /// Preset 0 is the same preset PersistentSettings applies on a first run.
    /// </summary>
    public void ReturnToDefaults()
    {
        PersistentSettings.instance.LoadPresetValues(0);
        LoadSettings();
    }


    /// <summary>
    /// Overwrites the in-memory settings from the chosen preset and refreshes the fields, but
    /// nothing is stored until SaveSettings runs.
    /// </summary>
    public void LoadPresets(int version)
    {
        PersistentSettings.instance.LoadPresetValues(version);
        LoadSettings();
    }

    public void LoadSettings() {
        setFieldValue(TOP_SPEED, PersistentSettings.instance.topSpeed);
        setFieldValue(ACCELERATION, PersistentSettings.instance.acceleration);
        setFieldValue(GRIP, PersistentSettings.instance.grip);
        setFieldValue(JUMP_POWER, PersistentSettings.instance.jumpPower);
        setFieldValue(BOUNCINESS, PersistentSettings.instance.bounciness);
        setFieldValue(MAGNET_POWER, PersistentSettings.instance.magnetPower);
    }

    /// <summary>
    /// Copies each field into the shared instance and then writes them through
    /// PersistentSettings.SaveSettings.
    /// </summary>
    public void SaveSettings() {
        PersistentSettings.instance.topSpeed = getFieldValue(TOP_SPEED);
        PersistentSettings.instance.acceleration = getFieldValue(ACCELERATION);
        PersistentSettings.instance.grip = getFieldValue(GRIP);
        PersistentSettings.instance.jumpPower = getFieldValue(JUMP_POWER);
        PersistentSettings.instance.bounciness = getFieldValue(BOUNCINESS);
        PersistentSettings.instance.magnetPower = getFieldValue(MAGNET_POWER);
        PersistentSettings.instance.SaveSettings();
    }

    private float getFieldValue(string field) {
        // Find looks up a direct child by name, so renaming a child GameObject breaks this lookup.
        Transform fieldTransform = transform.Find(field);
        IField fieldInput = fieldTransform.gameObject.GetComponent<IField>();
        return fieldInput.GetValue();
    }

    private void setFieldValue(string field, float val) {
        Transform fieldTransform = transform.Find(field);
        IField fieldInput = fieldTransform.gameObject.GetComponent<IField>();
        fieldInput.SetValue(val);
    }
}
