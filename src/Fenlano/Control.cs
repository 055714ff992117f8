namespace Fenlano
{
    /// <summary>
    /// GameConfig.INPUT_TYPE values that steer with the d-pad; 1 is mouse, touch and keyboard.
    /// </summary>
    public static class Control
    {
        public const int DPAD_BUTTONS = 2;
        public const int DPAD_SLIDERS = 3;
    }
}
