namespace Fenlano
{
    /// <summary>
    /// NOVA9 contains a space, so it differs from the FenlanoSphereModels member name.
    /// </summary>
    public static class FenlanoSphereNames
    {
        public const string HORNET = "Hornet";
        public const string HEXADRONE = "Hexadrone";
        public const string FIREBALL = "Fireball";
        public const string SPEEDRAY = "SpeedRay";
        public const string EVO = "Evo";
        public const string NOVA9 = "Nova 9";
    }
}
