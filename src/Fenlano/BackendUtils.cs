/*
 * Helpers that build a raw JSON POST request with a buffered reply, and a pass-through to the
 * shared ID generator used for new install IDs.
 */
using UnityEngine.Networking;

namespace Fenlano
{
    public static class BackendUtils
    {
        public static UnityWebRequest PostJson(string url, string json)
        {
            UnityWebRequest webRequest = new UnityWebRequest(url, "POST");
            byte[] jsonToSend = new System.Text.UTF8Encoding().GetBytes(json);
            webRequest.uploadHandler = new UploadHandlerRaw(jsonToSend);
            webRequest.downloadHandler = new DownloadHandlerBuffer();
            webRequest.SetRequestHeader("Content-Type", "application/json");
            // Sends the body with a fixed length rather than in chunks.
            webRequest.chunkedTransfer = false;

            return webRequest;
        }

        public static string GenerateUniqueID()
        {
            return CaltaLia.Utils.GenerateUniqueID();
        }

    }
}
