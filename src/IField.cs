/// <summary>
/// A settings control that SettingsHolder reads and writes as one float.
/// </summary>
public interface IField
{
    float GetValue();
    void SetValue(float amount);
}
