/*
 * Base for every backend call. A subclass constructor fills postUrl and postJson, and the
 * Operation coroutine posts them, reads the reply and hands it on. The reply is parsed twice: once
 * here against the shared envelope to extract user data, then in the subclass's ProcessResponse
 * against its own response type. ProcessResponse runs before the finish callback, so response
 * events fire before the caller saves credentials and hides the indicator.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

namespace Fenlano
{
    public class BackendOperation
    {
        public delegate void OnFinishDelegate(BackendLoginData receivedUserData);

        protected bool prettyPrintJsons = false;

        protected OnFinishDelegate onFinishCallback;

        protected BackendLoginData loginData;

        protected bool showLogs = true;

        //some "default" initial values
        protected string postUrl = string.Empty;
        protected string postJson = string.Empty;

        public BackendOperation(BackendLoginData loginData, OnFinishDelegate onFinishCallback)
        {
            this.loginData = loginData;
            this.onFinishCallback = onFinishCallback;
            // Overrides the field initializer, so logging is off for every operation unless a
            // subclass turns it back on.
            this.showLogs = false;
        }

        public virtual IEnumerator Operation()
        {
            Log(" url: " + postUrl);
            Log(" request: " + postJson);

            using (UnityWebRequest request = BackendUtils.PostJson(postUrl, postJson))
            {
                Log("request was created, sending...");

                yield return request.SendWebRequest();

                Log("raw response: " + request.downloadHandler.text);

                bool isValidResponse = false;
                BackendDefaultResponse response = null;
                BackendLoginData responseUserData = null;

                try
                {
                    // An empty or non-JSON body, such as after a network error, parses to null or
                    // ends up in the catch. The finish callback then gets null.
                    response = JsonUtility.FromJson<BackendDefaultResponse>(request.downloadHandler.text);
                    isValidResponse = response != null;
                }
                catch
                {
                    Debug.LogError("Backend response could not be parsed: " + request.downloadHandler.text);
                }

                // A non-200 status still reaches ProcessResponse; only the extraction of user data
                // depends on the status.
                if (isValidResponse)
                {
                    if (response != null && response.Status == 200)
                    {
                        if (response.OperationStatus == OperationStatus.OK || response.OperationStatus == OperationStatus.UserDataOnly)
                            responseUserData = response.Content.UserData;
                    }

                    ProcessResponse(request.downloadHandler.text);
                }

                // Reached after both a parsed and an unparsable reply. In the unparsable case it
                // passes null, so the caller still clears its running-operation state.
                onFinishCallback(responseUserData);
            }
        }

        /// <summary>
        /// Empty by default, for operations that need only the finish callback.
        /// </summary>
        protected virtual void ProcessResponse(string responseBody)
        {
            
        }

        protected void Log(string text)
        {
             if (showLogs)
                Debug.Log(string.Format("[{0}] {1}", GetType().ToString(), text));
        }
    }
}
