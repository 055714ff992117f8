/*
 * Requests a PVP challenge race for a track. It sends the same fields as the PVP lookup (track,
 * version, sphere tier, time and average result) to a different endpoint. Its reply carries only a
 * race with no PVP ID, so nothing here feeds the PVP update calls. ProcessResponse forwards the
 * race data on an OK status and null otherwise, and Backend raises its challenge event with either
 * value.
 */
using UnityEngine;

namespace Fenlano
{
    #region Data Types

    [System.Serializable]
    public class RequestGetPVPChallenge : BackendDefaultRequest
    {
        public RequestGetPVPChallengeData OperationData;
    }

    [System.Serializable]
    public class RequestGetPVPChallengeData
    {
        public int Track;
        public int TrackVersion;
        public byte SphereTier;
        public int Time;
        public float AverageResult;
    }

    [System.Serializable]
    public class ResponseGetPVPChallenge : BackendResponseBase
    {
        public ResponseContentGetPVPChallenge Content;
    }

    [System.Serializable]
    public class ResponseContentGetPVPChallenge : BackendPayloadBase
    {
        public ResponseContentGetPVPChallengeData OperationData;
    }

    [System.Serializable]
    public class ResponseContentGetPVPChallengeData
    {
        public BackendRace Race;
    }

    #endregion

    public class OperationGetPVPChallenge : BackendOperation
    {
        public delegate void OnResponse(ResponseContentGetPVPChallengeData receivedData);

        OnResponse onResponseCallback;

        public OperationGetPVPChallenge(BackendLoginData loginData, OnFinishDelegate onFinishCallback, int levelID, int levelVersion, byte sphereTier, int timeInMilliseconds, float averageResult, OnResponse onResponseCallback)
            : base(loginData, onFinishCallback)
        {
            this.onResponseCallback = onResponseCallback;

            RequestGetPVPChallenge request = new RequestGetPVPChallenge();
            request.UserData = loginData;
            request.OperationData = new RequestGetPVPChallengeData();
            request.OperationData.Track = levelID;
            request.OperationData.TrackVersion = levelVersion;
            request.OperationData.SphereTier = sphereTier;
            request.OperationData.Time = timeInMilliseconds;
            request.OperationData.AverageResult = averageResult;

            postJson = JsonUtility.ToJson(request, prettyPrintJsons);
            postUrl = "https://play.gamebackend.example/FenlanoSphereEvolutionBackend/api/getpvpchallenge";
        }

        protected override void ProcessResponse(string responseBody)
        {
            ResponseGetPVPChallenge receivedData = JsonUtility.FromJson<ResponseGetPVPChallenge>(responseBody);

            Log("json response: " + JsonUtility.ToJson(receivedData, true));

            // UserDataOnly counts as failure here and gives null.
            if (receivedData.OperationStatus == OperationStatus.OK)
                onResponseCallback(receivedData.Content.OperationData);
            else
                onResponseCallback(null);
        }
    }
}
