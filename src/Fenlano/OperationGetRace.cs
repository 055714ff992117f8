/*
 * Fetches one stored race by its ID. The request holds the login data and the race ID. On an OK
 * operation status the parsed race data goes to the callback, otherwise null does, and Backend
 * raises its race event in both cases.
 */
using UnityEngine;

namespace Fenlano
{
    #region Data Types

    [System.Serializable]
    public class RequestGetRace : BackendDefaultRequest
    {
        public RequestGetRaceData OperationData;
    }

    [System.Serializable]
    public class RequestGetRaceData
    {
        /// <summary>
        /// A long, matching the underlying type of BackendRace.Id and the parameter of Backend's
        /// GetRace.
        /// </summary>
        public long RaceId;
    }

    [System.Serializable]
    public class ResponseGetRace : BackendResponseBase
    {
        public ResponseContentGetRace Content;
    }

    [System.Serializable]
    public class ResponseContentGetRace : BackendPayloadBase
    {
        public ResponseContentGetRaceData OperationData;
    }

    [System.Serializable]
    public class ResponseContentGetRaceData
    {
        public BackendRace Race;
    }

    #endregion

    public class OperationGetRace : BackendOperation
    {
        public delegate void OnResponse(ResponseContentGetRaceData receivedData);

        OnResponse onResponseCallback;

        public OperationGetRace(BackendLoginData loginData, OnFinishDelegate onFinishCallback, long raceID, OnResponse onResponseCallback)
            : base(loginData, onFinishCallback)
        {
            this.onResponseCallback = onResponseCallback;

            RequestGetRace request = new RequestGetRace();
            request.UserData = loginData;
            request.OperationData = new RequestGetRaceData();
            request.OperationData.RaceId = raceID;

            postJson = JsonUtility.ToJson(request, prettyPrintJsons);
            postUrl = "https://play.gamebackend.example/FenlanoSphereEvolutionBackend/api/getrace";
        }

        protected override void ProcessResponse(string responseBody)
        {
            ResponseGetRace receivedData = JsonUtility.FromJson<ResponseGetRace>(responseBody);

            Log("json response: " + JsonUtility.ToJson(receivedData, true));

            // The callback runs inside the coroutine before the finish callback, so listeners act
            // while the loading indicator is still shown.
            if (receivedData.OperationStatus == OperationStatus.OK)
                onResponseCallback(receivedData.Content.OperationData);
            else
                onResponseCallback(null);
        }
    }
}
