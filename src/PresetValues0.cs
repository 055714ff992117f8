/// <summary>
/// Default tuning that PersistentSettings.LoadPresetValues(0) copies field by field onto itself.
/// </summary>
public class PresetValues0
{
    public static float topSpeed = 35f;
    public static float acceleration = 0.25f;
    public static float jumpPower = 5f;
    public static float bounciness = 0.5f;
    public static float magnetPower = 80f;
    public static float grip = 0.9f;
}
