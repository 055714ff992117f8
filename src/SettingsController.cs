/*
 * Creates PersistentSettings in Awake so that SettingsHolder.Start and this Start, which both read
 * the instance, find it ready. Showing the panel pauses the game. Hiding it saves the panel
 * fields, pushes four of the values to the property setter and resumes.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SettingsController : MonoBehaviour {
// PUBLIC FIELDS
    public GameObject settingsPanel;
    public SettingsHolder settingsHolder;
    public Fenlano.PropertySetter propertySetter;

    public void Awake()
    {
        //initialize the persistent settings object.
        PersistentSettings.Init();
    }

    public void Start()
    {
        UpdateProperties();
    }

    public void ShowSettingsPanel()
    {
        settingsPanel.SetActive(true);
        Time.timeScale = 0;
    }

    public void HideSettingsPanel()
    {
        settingsPanel.SetActive(false);
        settingsHolder.SaveSettings();
        UpdateProperties();
        // Time.timeScale is global, so it must be restored here, and also in LoadLevel, or play
        // would stay frozen.
        Time.timeScale = 1;
    }

    private void UpdateProperties()
    {
        propertySetter.SetTopSpeed(PersistentSettings.instance.topSpeed);
        propertySetter.SetHandling(PersistentSettings.instance.acceleration);
        propertySetter.SetGrip(PersistentSettings.instance.grip);
        propertySetter.SetJumpPower(PersistentSettings.instance.jumpPower);
    }

    public void LoadLevel(string levelName)
    {
        Time.timeScale = 1;
        SceneManager.LoadScene(levelName);
    }
}
