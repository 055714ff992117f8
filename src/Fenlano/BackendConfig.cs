/*
 * Holds the backend's base address and the relative paths of its endpoints, covering inventory,
 * races, PvP, fastest race and install ID. urlBase ends with a slash and no path starts with one,
 * so the two join by plain concatenation.
 */
namespace Fenlano
{
    public static class BackendConfig
    {
        public const string urlBase = "https://play.studio.example/SphereGameBackend/";

        public const string urlGetInventory = "api/getinventory";
        public const string urlSaveInventory = "api/saveinventory";
        public const string urlUpdateInventory = "api/updateinventory";

        public const string urlSaveRace = "api/saverace";
        public const string urlGetRace = "api/getrace";

        public const string urlGetPVP = "api/getpvp";
        public const string urlGetPVPChallenge = "api/getpvpchallenge";

        public const string urlGetFastestRace = "api/getfastestrace";

        public const string urlUpdatePVP = "api/updatepvp";

        /// <summary>
        /// The constant is named InstallID, but its path segment reads installguid.
        /// </summary>
        public const string urlUpdateInstallID = "api/updateinstallguid";
    }
}
