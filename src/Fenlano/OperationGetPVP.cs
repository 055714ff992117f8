/*
 * Requests a PVP opponent for a track. The request bundles the login data with the track, version,
 * sphere tier, a time and an average result. When the status is OK, the reply's operation data
 * gives a PVP ID and a race. Callers pass that ID back through Backend's SaveRace overload and
 * CompletePVP, which send it in the PVP update.
 */
using UnityEngine;

namespace Fenlano
{
    #region Data Types

    [System.Serializable]
    public class RequestGetPVP : BackendDefaultRequest
    {
        public RequestGetPVPData OperationData;
    }

    [System.Serializable]
    public class RequestGetPVPData
    {
        public int Track;
        public int TrackVersion;
        public byte SphereTier;
        public int Time;
        public float AverageResult;
    }

    [System.Serializable]
    public class ResponseGetPVP : BackendResponseBase
    {
        public ResponseContentGetPVP Content;
    }

    [System.Serializable]
    public class ResponseContentGetPVP : BackendPayloadBase
    {
        public ResponseContentGetPVPData OperationData;
    }

    [System.Serializable]
    public class ResponseContentGetPVPData
    {
        /// <summary>
        /// The ID later sent back by the PVP update calls, both while playing and on completion.
        /// </summary>
        public int PVPId;
        public BackendRace Race;
    }

    #endregion

    public class OperationGetPVP : BackendOperation
    {
        public delegate void OnResponse(ResponseContentGetPVPData receivedData);

        OnResponse onResponseCallback;

        public OperationGetPVP(BackendLoginData loginData, OnFinishDelegate onFinishCallback, int levelID, int levelVersion, byte sphereTier, int timeInMilliseconds, float averageResult, OnResponse onResponseCallback)
            : base(loginData, onFinishCallback)
        {
            this.onResponseCallback = onResponseCallback;

            RequestGetPVP request = new RequestGetPVP();
            request.UserData = loginData;
            request.OperationData = new RequestGetPVPData();
            request.OperationData.Track = levelID;
            request.OperationData.TrackVersion = levelVersion;
            request.OperationData.SphereTier = sphereTier;
            request.OperationData.Time = timeInMilliseconds;
            request.OperationData.AverageResult = averageResult;

            postJson = JsonUtility.ToJson(request, prettyPrintJsons);
            postUrl = "https://play.gamebackend.example/FenlanoSphereEvolutionBackend/api/getpvp";
        }

        protected override void ProcessResponse(string responseBody)
        {
            ResponseGetPVP receivedData = JsonUtility.FromJson<ResponseGetPVP>(responseBody);

            Log("json response: " + JsonUtility.ToJson(receivedData, true));

            // The base has already parsed the envelope. This second parse into ResponseGetPVP
            // gives typed access to the PVP data.
            if (receivedData.OperationStatus == OperationStatus.OK)
                onResponseCallback(receivedData.Content.OperationData);
            else
                onResponseCallback(null);
        }
    }
}
