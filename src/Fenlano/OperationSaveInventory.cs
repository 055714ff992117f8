/*
 * Uploads the inventory string, wrapped as InventoryJson, to the save endpoint. There is no
 * ProcessResponse override, so the caller learns only about the user data passed to the finish
 * callback.
 */
using UnityEngine;

namespace Fenlano
{
    #region Data Types

    [System.Serializable]
    public class RequestSaveInventory : BackendDefaultRequest
    {
        public RequestSaveInventoryData OperationData;
    }

    [System.Serializable]
    public class RequestSaveInventoryData
    {
        /// <summary>
        /// Embedded as a JSON string value, so its own quotes are escaped rather than nested as an
        /// object.
        /// </summary>
        public string InventoryJson;
    }

    #endregion

    public class OperationSaveInventory : BackendOperation
    {
        public OperationSaveInventory(BackendLoginData loginData, OnFinishDelegate onFinishCallback, string inventory)
            : base(loginData, onFinishCallback)
        {
            RequestSaveInventory request = new RequestSaveInventory();
            request.UserData = loginData;
            request.OperationData = new RequestSaveInventoryData();
            request.OperationData.InventoryJson = inventory;

            postJson = JsonUtility.ToJson(request, prettyPrintJsons);
            postUrl = "https://play.gamebackend.example/FenlanoSphereEvolutionBackend/api/saveinventory";
        }        
    }
}
