/*
 * Holds the identity sent with every backend request and persists it through UserPrefs.
 * Constructing an instance loads the saved values at once and creates a new install ID on first
 * run. GetBackendLoginData then packs the current values, plus the platform's Game Center ID, into
 * a new object for each request. Backend updates the GUID and remote install ID from server
 * replies and calls Save. A difference between the local and remote install IDs is what
 * IsInventoryConflict reports.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace Fenlano
{
    public class BackendCredentials : IStorable
    {
        /// <summary>
        /// A signed-in local user with exactly this ID is treated as having no ID.
        /// </summary>
        const string ignoreGameCenterId = "1000";

        #region Members 

        /// <summary>
        /// Neither saved nor loaded, so it is zero in each session until SetSegment is called.
        /// </summary>
        int Segment;

        string guid = string.Empty;
        string installID = string.Empty;
        string playerName = string.Empty;
        /// <summary>
        /// The install ID most recently returned by the server, compared with installID to detect a
        /// conflict.
        /// </summary>
        string remoteInstallID = string.Empty;

        #endregion
        #region Construction

        public BackendCredentials()
        {
            Load();
        }

        #endregion

        #region Login

        public BackendLoginData GetBackendLoginData()
        {
            return new BackendLoginData()
            {
                GUID = guid,
                InstallID = installID,
                PlayerName = playerName,
                Segment = Segment,
                GameCenterId = GetGameCenterID()
            };
        }

        #endregion

        #region Debug

        public void DebugGetCredentials(out string guid, out string installID, out string playerName, out int segment, out string gameCenterID, out string remoteInstallID)
        {
            guid = this.guid;
            installID = this.installID;
            playerName = this.playerName;
            segment = Segment;
            remoteInstallID = this.remoteInstallID;
            gameCenterID = GetGameCenterID();
        }

        public void DebugSetInstallID(string installID)
        {
            this.installID = installID;
            this.remoteInstallID = installID;
        }

        #endregion

        #region Inventory conflict

        /// <summary>
        /// True whenever the stored server install ID differs from the local one. Right after a
        /// first-run Load, both hold the same generated ID, so this is false.
        /// </summary>
        public bool IsInventoryConflict()
        {
            return installID != remoteInstallID;
        }

        #endregion

        public void SetGUID(string guid)
        {
            this.guid = guid;
        }

        public void SetRemoteInstallID(string remoteInstallID)
        {
            this.remoteInstallID = remoteInstallID;
        }

        public void SetPlayerName(string playerName)
        {
            this.playerName = playerName;
        }

        public void SetSegment(int segment)
        {
            this.Segment = segment;
        }

        public string GetPlayerName()
        {
            return playerName;
        }

        /// <summary>
        /// Returns an empty string both when the local user isn't authenticated and when the user
        /// has the ignored ID, so the server receives an empty string rather than null.
        /// </summary>
        string GetGameCenterID()
        {
            if (Social.localUser.authenticated)
            {
                if (Social.localUser.id == ignoreGameCenterId)
                    return string.Empty;

                return Social.localUser.id;
            }
            else
            {
                return string.Empty;
            }
        }

        #region Save & Load

        const string ppKeyGUID = "UserGUID";
        const string ppKeyInstallID = "UserInstallID";
        const string ppKeyPlayerName = "UserPlayerName";
        const string ppKeyRemoteInstallID = "UserRemoteInstallID";

        public void Save()
        {
            UserPrefs.SetString(ppKeyGUID, guid);
            UserPrefs.SetString(ppKeyInstallID, installID);
            UserPrefs.SetString(ppKeyPlayerName, playerName);
            UserPrefs.SetString(ppKeyRemoteInstallID, remoteInstallID);
        }

        /// <summary>
        /// An empty stored install ID means first run. One generated ID then fills both the local
        /// and remote slots, so no conflict is reported until the server returns a different one.
        /// The new ID is written only when Save runs.
        /// </summary>
        public void Load()
        {
            guid = UserPrefs.GetString(ppKeyGUID, string.Empty);
            installID = UserPrefs.GetString(ppKeyInstallID, string.Empty);
            playerName = UserPrefs.GetString(ppKeyPlayerName, string.Empty);
            remoteInstallID = UserPrefs.GetString(ppKeyRemoteInstallID, string.Empty);

            if (installID == string.Empty)
            {
                installID = remoteInstallID = BackendUtils.GenerateUniqueID();
            }
        }

        #endregion
    }
}
