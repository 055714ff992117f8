/*
 * Reports PVP progress or its end for the ID returned by the PVP lookup. Backend uses it in two
 * ways: with a race, result Unknown and status Playing during a run, and with no race, the final
 * result and status Completed at the end.
 */
using UnityEngine;

namespace Fenlano
{
    #region Data Types

    [System.Serializable]
    public class RequestUpdatePVP : BackendDefaultRequest
    {
        public RequestUpdatePVPData OperationData;
    }

    [System.Serializable]
    public class RequestUpdatePVPData
    {
        public BackendRace Race;
        public int PVPId;
        public int Retries;
        public BackendPVPResult Result;
        public BackendPVPStatus Status;
    }

    #endregion

    public class OperationUpdatePVP : BackendOperation
    {
        public OperationUpdatePVP(BackendLoginData loginData, OnFinishDelegate onFinishCallback, int pvpID, int retries, BackendPVPResult result, BackendPVPStatus status, BackendRace race)
            : base(loginData, onFinishCallback)
        {
            RequestUpdatePVP request = new RequestUpdatePVP();
            request.UserData = loginData;
            request.OperationData = new RequestUpdatePVPData();
            request.OperationData.PVPId = pvpID;
            request.OperationData.Retries = retries;
            request.OperationData.Result = result;
            request.OperationData.Status = status;
            request.OperationData.Race = race;

            postJson = JsonUtility.ToJson(request, prettyPrintJsons);
            // Logs the body unconditionally, unlike the base's Log, which is off by default.
            Debug.Log(postJson);
            postUrl = "https://play.gamebackend.example/FenlanoSphereEvolutionBackend/api/updatepvp";
        }        
    }
}
