/*
 * Same request shape as the inventory save but sent to a separate update endpoint: login data plus
 * the inventory string as InventoryJson. There is no response handling beyond the base.
 */
using UnityEngine;

namespace Fenlano
{
    #region Data Types

    [System.Serializable]
    public class RequestUpdateInventory : BackendDefaultRequest
    {
        public RequestUpdateInventoryData OperationData;
    }

    [System.Serializable]
    public class RequestUpdateInventoryData
    {
        /// <summary>
        /// Embedded as a string value in the body, not as a nested object.
        /// </summary>
        public string InventoryJson;
    }

    #endregion

    public class OperationUpdateInventory : BackendOperation
    {
        public OperationUpdateInventory(BackendLoginData loginData, OnFinishDelegate onFinishCallback, string inventory)
            : base(loginData, onFinishCallback)
        {
            RequestUpdateInventory request = new RequestUpdateInventory();
            request.UserData = loginData;
            request.OperationData = new RequestUpdateInventoryData();
            request.OperationData.InventoryJson = inventory;

            postJson = JsonUtility.ToJson(request, prettyPrintJsons);
            postUrl = "https://play.gamebackend.example/FenlanoSphereEvolutionBackend/api/updateinventory";
        }

    }
}
