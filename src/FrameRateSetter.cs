using UnityEngine;

public class FrameRateSetter : MonoBehaviour
{

	// Use this for initialization
	void Awake()
	{
		Application.targetFrameRate = 60;
		QualitySettings.vSyncCount = 0;
		Destroy(this);
	}
}
