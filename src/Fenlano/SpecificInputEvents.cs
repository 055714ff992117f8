namespace Fenlano
{
    /// <summary>
    /// Input kinds the gameplay can be set to.
    /// </summary>
    public static class SpecificInputEvents
    {
        /// <summary>
        /// Values for Gameplay.SetInputType, which stores them in GameConfig.INPUT_TYPE. The code
        /// knows 1 as the mouse, touch and keyboard steering (touch drag moves the sphere) and 2
        /// and 3 as the d-pad (Control), so touch and mouse are both 1.
        /// </summary>
        public static class InputType
        {
            public const int Touch_Moving = 1;
            public const int Mouse = 1;
        }
    }
}
