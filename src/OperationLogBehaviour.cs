/*
 * Copies BackendTest's static URL, request and response strings into UI texts every frame.
 */
#pragma warning disable CS0618 // Disable warning about obsolete FindObjectOfType (works with the Unity version we have)

using UnityEngine;
using UnityEngine.UI;

public class OperationLogBehaviour : MonoBehaviour
{
	public Text textURL;
	public Text textRequest;
	public Text textResponse;

	private void Update()
	{
		if (BackendTest.isPresent)
		{
			textURL.text = BackendTest.operationUrl;

			// Assigns the text and forces a layout rebuild only when the text changed. Growing
			// content then resizes its container in the same frame, without a rebuild on every
			// frame.
			if (textRequest.text != BackendTest.operationRequest)
			{
				textRequest.text = BackendTest.operationRequest;
				LayoutRebuilder.ForceRebuildLayoutImmediate(textRequest.rectTransform);
			}
			if (textResponse.text != BackendTest.operationResponse)
			{
				textResponse.text = BackendTest.operationResponse;
				LayoutRebuilder.ForceRebuildLayoutImmediate(textResponse.rectTransform);
			}
		}
	}
}
