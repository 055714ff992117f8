/*
 * Asks the backend for the fastest stored race on one track version. The constructor serializes
 * the login data plus the track and version into the POST body. After the base coroutine posts it,
 * ProcessResponse parses the reply into this call's response type. The race data is passed on only
 * when the operation status is OK, and null is passed otherwise.
 */
using UnityEngine;

namespace Fenlano
{
    #region Data Types

    [System.Serializable]
    public class RequestGetFastestRace : BackendDefaultRequest
    {
        public RequestGetFastestRaceData OperationData;
    }

    [System.Serializable]
    public class RequestGetFastestRaceData
    {
        public int Track;
        public int TrackVersion;
    }

    [System.Serializable]
    public class ResponseGetFastestRace : BackendResponseBase
    {
        public ResponseContentGetFastestRace Content;
    }

    [System.Serializable]
    public class ResponseContentGetFastestRace : BackendPayloadBase
    {
        public ResponseContentGetFastestRaceData OperationData;
    }

    [System.Serializable]
    public class ResponseContentGetFastestRaceData
    {
        public BackendRace Race;
    }

    #endregion

    public class OperationGetFastestRace : BackendOperation
    {
        public delegate void OnResponse(ResponseContentGetFastestRaceData receivedData);

        OnResponse onResponseCallback;

        /// <summary>
        /// levelID and levelVersion become the request's Track and TrackVersion. The login data is
        /// embedded as UserData as well as being kept by the base.
        /// </summary>
        public OperationGetFastestRace(BackendLoginData loginData, OnFinishDelegate onFinishCallback, int levelID, int levelVersion, OnResponse onResponseCallback)
            : base(loginData, onFinishCallback)
        {
            this.onResponseCallback = onResponseCallback;

            RequestGetFastestRace request = new RequestGetFastestRace();
            request.UserData = loginData;
            request.OperationData = new RequestGetFastestRaceData();
            request.OperationData.Track = levelID;
            request.OperationData.TrackVersion = levelVersion;

            postJson = JsonUtility.ToJson(request, prettyPrintJsons);
            postUrl = "https://play.gamebackend.example/FenlanoSphereEvolutionBackend/api/getfastestrace";
        }

        protected override void ProcessResponse(string responseBody)
        {
            ResponseGetFastestRace receivedData = JsonUtility.FromJson<ResponseGetFastestRace>(responseBody);
            
            Log("json response: " + JsonUtility.ToJson(receivedData, true));

            // Any status other than OK, including UserDataOnly, yields null here, even though the
            // base may still pass user data to the finish callback.
            if (receivedData.OperationStatus == OperationStatus.OK)
                onResponseCallback(receivedData.Content.OperationData);
            else
                onResponseCallback(null);
        }
    }
}
