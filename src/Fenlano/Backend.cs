/*
 * Acts as the Unity component front end for backend calls. Each public request method reads the
 * current login data from a BackendCredentials instance, wraps it in an operation object and runs
 * that object's coroutine. Only one operation runs at a time, because StartOperation stops any
 * running one, so a replaced request never reaches its callbacks. When an operation ends,
 * OnOperationFinish stores any user data the server returned and hides the loading indicator. The
 * private response handlers pass parsed results on to the public events. Awake must run before any
 * call, since it creates the credentials.
 */
using System.Collections;
using UnityEngine;

namespace Fenlano
{
    public class Backend : MonoBehaviour
    {
        /// <summary>
        /// Created in Awake, which loads the saved values, and read by every request method to
        /// build its login data.
        /// </summary>
        BackendCredentials backendCredentials;
        GameObject loadingIndicator;

        /// <summary>
        /// Handle of the single running operation coroutine, or null when idle.
        /// StopCurrentOperation checks it to decide whether there is anything to stop and an
        /// indicator to hide.
        /// </summary>
        Coroutine currentOperation;

        #region Events

        /// <summary>
        /// Listeners of the race, fastest-race, PVP and challenge events receive null when the
        /// server's operation status is not OK. The inventory event is raised only for non-null
        /// data.
        /// </summary>
        public event System.Action<ResponseContentGetPVPData> OnGetPVPResponse;
        public event System.Action<ResponseContentGetPVPChallengeData> OnGetPVPChallengeResponse;
        public event System.Action<ResponseContentGetFastestRaceData> OnGetFastestRaceResponse;
        public event System.Action<ResponseContentGetRaceData> OnGetRaceResponse;
        public event System.Action<ResponseContentGetInventoryData> OnGetInventoryResponse;

        #endregion

        void Awake()
        {
            Init();
        }

        void Init()
        {
            backendCredentials = new BackendCredentials();
        }

        /// <summary>
        /// Kept in memory only. Save writes the GUID, install IDs and player name, but not the
        /// segment.
        /// </summary>
        public void SetSegment(int segment)
        {
            backendCredentials.SetSegment(segment);
        }

        public void SetLoadingIndicator(GameObject loadingIndicator)
        {
            this.loadingIndicator = loadingIndicator;
        }


        #region Player Data

        /// <summary>
        /// Takes effect on the next request's login data. It is persisted only when
        /// OnOperationFinish later receives user data and calls Save.
        /// </summary>
        public void SetPlayerName(string playerName)
        {
            backendCredentials.SetPlayerName(playerName);
        }

        public string GetPlayerName()
        {
            return backendCredentials.GetPlayerName();
        }

        #endregion

        /// <summary>
        /// Called by every operation after its response processing. It receives the user data from
        /// a 200 response whose operation status is OK or UserDataOnly, and null otherwise.
        /// Non-null data overwrites the GUID and remote install ID and saves all credentials, so a
        /// later IsInventoryConflict compares the local install ID with the server's. The indicator
        /// is hidden whether or not data arrived.
        /// </summary>
        void OnOperationFinish(BackendLoginData receivedUserData)
        {
            if (receivedUserData != null)
            {
                backendCredentials.SetGUID(receivedUserData.GUID);
                backendCredentials.SetRemoteInstallID(receivedUserData.InstallID); //assume installID is the same as server said...
                backendCredentials.Save();
            }

            StopCurrentOperation();
        }

        #region Debug

        public BackendCredentials DebugGetCredentials()
        {
            return backendCredentials;
        }

        #endregion

        #region Operations 

        void StartOperation(BackendOperation operation)
        {
            // Replaces rather than queues: the previous coroutine is stopped, so its finish and
            // response callbacks never run.
            StopCurrentOperation();
            currentOperation = StartCoroutine(operation.Operation());

            ShowLoadingIndicator(true);
        }

        void StopCurrentOperation()
        {
            if (currentOperation != null)
            {
                StopCoroutine(currentOperation);
                currentOperation = null;

                ShowLoadingIndicator(false);
            }
        }

        /// <summary>
        /// Does nothing when no indicator was set, so calling SetLoadingIndicator is optional.
        /// </summary>
        void ShowLoadingIndicator(bool state)
        {
            if (loadingIndicator != null)
                loadingIndicator.SetActive(state);
        }
        #endregion

        #region Public API

        #region Inventory
        public void GetInventory()
        {
            // The login data is a new snapshot taken at this moment, so later changes to the
            // credentials don't reach this request.
            var operation = new OperationGetInventory(backendCredentials.GetBackendLoginData(), OnOperationFinish, GetInventoryResponse);
            StartOperation(operation);
        }

        void GetInventoryResponse(ResponseContentGetInventoryData receivedData)
        {
            // Unlike the other handlers, this one filters out null, so a non-OK operation status
            // raises no inventory event at all.
            if (receivedData != null)
            {
                if (OnGetInventoryResponse != null)
                    OnGetInventoryResponse(receivedData);
            }
        }

        /// <summary>
        /// Sends only the login data. The finish handler then saves whatever install ID the server
        /// reports back.
        /// </summary>
        public void UpdateInstallID()
        {
            var operation = new OperationUpdateInstallID(backendCredentials.GetBackendLoginData(), OnOperationFinish);
            StartOperation(operation);
        }

        public void UpdateInventory(string inventory)
        {
            var operation = new OperationUpdateInventory(backendCredentials.GetBackendLoginData(), OnOperationFinish, inventory);
            StartOperation(operation);
        }

        public void SaveInventory(string inventory)
        {
            var operation = new OperationSaveInventory(backendCredentials.GetBackendLoginData(), OnOperationFinish, inventory);
            StartOperation(operation);
        }

        #endregion

        #region Race and PVP

        public void GetRace(long raceID)
        {
            var operation = new OperationGetRace(backendCredentials.GetBackendLoginData(), OnOperationFinish, raceID, GetRaceResponse);
            StartOperation(operation);
        }

        void GetRaceResponse(ResponseContentGetRaceData receivedData)
        {
            if (OnGetRaceResponse != null)
                OnGetRaceResponse(receivedData);
        }

        public void SaveRace(BackendRace race)
        {
            var operation = new OperationSaveRace(backendCredentials.GetBackendLoginData(), OnOperationFinish, race);
            StartOperation(operation);
        }

        /// <summary>
        /// Overload for PVP runs: it sends the race through the PVP update with result Unknown and
        /// status Playing, instead of using the plain race save.
        /// </summary>
        public void SaveRace(BackendRace race, int pvpID, int pvpRetries)
        {
            var operation = new OperationUpdatePVP(backendCredentials.GetBackendLoginData(), OnOperationFinish, pvpID, pvpRetries, BackendPVPResult.Unknown, BackendPVPStatus.Playing, race);
            StartOperation(operation);
        }

        /// <summary>
        /// Sends no race, only the final result with status Completed.
        /// </summary>
        public void CompletePVP(int pvpID, int pvpRetries, BackendPVPResult pvpResult)
        {
            var operation = new OperationUpdatePVP(backendCredentials.GetBackendLoginData(), OnOperationFinish, pvpID, pvpRetries, pvpResult, BackendPVPStatus.Completed, null);
            StartOperation(operation);
        }

        public void GetPVP(int levelID, int levelVersion, byte sphereTier, int timeInMilliseconds, float averageResult)
        {
            var operation = new OperationGetPVP(backendCredentials.GetBackendLoginData(), OnOperationFinish, levelID, levelVersion, sphereTier, timeInMilliseconds, averageResult, GetPVPResponse);
            StartOperation(operation);
        }

        void GetPVPResponse(ResponseContentGetPVPData receivedData)
        {
            // The event is raised from a separate coroutine 0.5 s later, after OnOperationFinish
            // has already run. That coroutine is not stored in currentOperation, so a later
            // StartOperation does not cancel it. The 3 s default delay applies only when no delay
            // is passed.
            StartCoroutine(DebugDelayedPVPResponse(receivedData, 0.5f));
        }

        IEnumerator DebugDelayedPVPResponse(ResponseContentGetPVPData receivedData, float delay = 3f)
        {
            yield return new WaitForSeconds(delay);

            if (OnGetPVPResponse != null)
                OnGetPVPResponse(receivedData);
        }

        public void GetPVPChallenge(int levelID, int levelVersion, byte sphereTier, int timeInMilliseconds, float averageResult)
        {
            var operation = new OperationGetPVPChallenge(backendCredentials.GetBackendLoginData(), OnOperationFinish, levelID, levelVersion, sphereTier, timeInMilliseconds, averageResult, GetPVPChallengeResponse);
            StartOperation(operation);
        }

        void GetPVPChallengeResponse(ResponseContentGetPVPChallengeData receivedData)
        {
            if (OnGetPVPChallengeResponse != null)
                OnGetPVPChallengeResponse(receivedData);
        }

        public void GetFastestRace(int levelID, int levelVersion)
        {
            var operation = new OperationGetFastestRace(backendCredentials.GetBackendLoginData(), OnOperationFinish, levelID, levelVersion, GetFastestRaceResponse);
            StartOperation(operation);
        }

        void GetFastestRaceResponse(ResponseContentGetFastestRaceData receivedData)
        {
            if (OnGetFastestRaceResponse != null)
                OnGetFastestRaceResponse(receivedData);
        }

        #endregion
        #endregion
    }
}
