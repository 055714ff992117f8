/*
 * Sends a race record under OperationData.Race to the save-race endpoint. The reply is used only
 * for the user data the base extracts.
 */
using UnityEngine;

namespace Fenlano
{
    #region Data Types 

    [System.Serializable]
    public class RequestSaveRace : BackendDefaultRequest
    {
        public RequestSaveRaceData OperationData;
    }

    [System.Serializable]
    public class RequestSaveRaceData
    {
        public BackendRace Race;
    }
    #endregion

    public class OperationSaveRace : BackendOperation
    {
        /// <summary>
        /// The race is serialized here in the constructor, so changes made to it afterwards are not
        /// sent.
        /// </summary>
        public OperationSaveRace(BackendLoginData loginData, OnFinishDelegate onFinishCallback, BackendRace race)
            : base(loginData, onFinishCallback)
        {
            RequestSaveRace request = new RequestSaveRace();
            request.UserData = loginData;
            request.OperationData = new RequestSaveRaceData();
            request.OperationData.Race = race;

            postJson = JsonUtility.ToJson(request, prettyPrintJsons);
            postUrl = "https://play.gamebackend.example/FenlanoSphereEvolutionBackend/api/saverace";
        }        
    }
}
