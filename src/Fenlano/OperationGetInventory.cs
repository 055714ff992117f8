/*
 * Fetches the stored inventory string. The request carries only the login data. ProcessResponse
 * hands the reply's inventory data to the callback when the operation status is OK, and null
 * otherwise; Backend drops the null case.
 */
using UnityEngine;

namespace Fenlano
{
    #region Data Types

    [System.Serializable]
    public class ResponseGetInventory : BackendResponseBase
    {
        public ResponseContentGetInventory Content;
    }

    [System.Serializable]
    public class ResponseContentGetInventory : BackendPayloadBase
    {
        public ResponseContentGetInventoryData OperationData;
    }

    [System.Serializable]
    public class ResponseContentGetInventoryData
    {
        /// <summary>
        /// Lower-case, unlike the other fields. JsonUtility matches field names exactly, so the
        /// reply's JSON key must use this spelling.
        /// </summary>
        public string inventory;
    }

    #endregion

    public class OperationGetInventory : BackendOperation
    {
        public delegate void OnResponse(ResponseContentGetInventoryData receivedData);

        OnResponse onResponseCallback;

        public OperationGetInventory(BackendLoginData loginData, OnFinishDelegate onFinishCallback, OnResponse onResponseCallback)
            : base(loginData, onFinishCallback)
        {
            this.onResponseCallback = onResponseCallback;

            BackendDefaultRequest request = new BackendDefaultRequest();
            request.UserData = loginData;

            postJson = JsonUtility.ToJson(request, prettyPrintJsons);
            postUrl = "https://play.gamebackend.example/FenlanoSphereEvolutionBackend/api/getinventory";
        }

        protected override void ProcessResponse(string responseBody)
        {
            ResponseGetInventory receivedData = JsonUtility.FromJson<ResponseGetInventory>(responseBody);
            
            Log("json response: " + JsonUtility.ToJson(receivedData, true));

            if (receivedData.OperationStatus == OperationStatus.OK)
                onResponseCallback(receivedData.Content.OperationData);
            else
                onResponseCallback(null);
        }
    }
}
