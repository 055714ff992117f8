/*
 * Posts only the login data, which includes the local install ID, to the install-ID update
 * endpoint. Backend then saves the install ID the server reports back.
 */
using UnityEngine;

namespace Fenlano
{
    public class OperationUpdateInstallID : BackendOperation
    {
        public OperationUpdateInstallID(BackendLoginData loginData, OnFinishDelegate onFinishCallback)
            : base(loginData, onFinishCallback)
        {
            BackendDefaultRequest request = new BackendDefaultRequest();
            request.UserData = loginData;

            postJson = JsonUtility.ToJson(request, prettyPrintJsons);
            postUrl = "https://play.gamebackend.example/FenlanoSphereEvolutionBackend/api/updateinstallguid";
        }
    }
}
