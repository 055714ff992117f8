using UnityEngine;
using UnityEngine.Events;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using ImageType = UnityEngine.RenderTextureFormat;
using StoreImageType = UnityEngine.TextureFormat;
using SceneManager = UnityEngine.SceneManagement.SceneManager;
using Scene = UnityEngine.SceneManagement.Scene;

public class ScreenShotMultiRes : MonoBehaviour
{
	private static event Action ShotScreenEvent;
	
	public static void ShotScreen ()
	{
		if (ShotScreenEvent != null) {
			ShotScreenEvent ();
		}
	}

	public List<Camera> cameras;

	[HeaderAttribute ("-Cameras-")]
	[SpaceAttribute (5)]
	public bool automaticCameraDetection = true;

	[HeaderAttribute ("-Output-")]
	[SpaceAttribute (5)]
	public Vector2[] resolutions;

	[HeaderAttribute ("-Settings-")]
	[SpaceAttribute (5)]
	public int antiAliasing = 4;
	public FilterMode filterMode = FilterMode.Trilinear;
	public int anisoLevel = 16;
	public float mipMapBias = -0.1f;

	[SpaceAttribute (20)]
	public bool doCapture;

	private bool isCapturing;
	private string sessionID;
	private Camera captureCamera;
	private int captureCount;

	private void Start ()
	{
		bool isEditor = false;
        #if UNITY_EDITOR
			isEditor = true;
        #endif

        if (!isEditor) {
			Destroy (gameObject);
		} else {
			sessionID = DateTime.Now.ToString ("yyyyMMddHHmmss");
		}
	}

	private void OnEnable ()
	{
		ShotScreenEvent += OnShotScreenEvent;
	}

	private void OnDisable ()
	{
		ShotScreenEvent -= OnShotScreenEvent;
	}

	private void OnShotScreenEvent ()
	{
		StartCapturing ();
	}

	private void LateUpdate ()
	{
        if (Input.GetKeyDown("space"))
        {
            doCapture = true;
        }
        if (doCapture)
        {
            doCapture = false;
            StartCapturing();
        }
	}

	private void DetectCameras ()
	{
		//Creer une liste si elle n'existe pas
		if (cameras == null) {
			cameras = new List<Camera> ();
		}

		cameras.Clear ();

		Camera[] foundCameras = Resources.FindObjectsOfTypeAll<Camera> ();
		for (int i = 0; i < foundCameras.Length; i++) {
            
            if (foundCameras [i] != captureCamera && foundCameras [i].hideFlags == HideFlags.None && foundCameras [i].gameObject.activeInHierarchy) {
				cameras.Add (foundCameras [i]);
			}
		}

		cameras.Sort ((Camera camera1, Camera camera2) => {
			return camera1.depth.CompareTo (camera2.depth);
		});

	}

	private void InitCaptureCamera ()
	{
		if (captureCamera == null) {
			//Creer un nouvelle gameobkect
			GameObject captureCameraObject = new GameObject ("Capture Camera", typeof(Camera));
			//Recupere le component camera
			captureCamera = captureCameraObject.GetComponent<Camera> ();
			//Desactive la camera
			captureCamera.enabled = false;
		}
	}

	private void StartCapturing ()
	{
		if (!isCapturing && resolutions.Length > 0) {
			Debug.Log (string.Format ("[{0}] Starting Screen Capture ...", GetType ()));
			isCapturing = true;
			if (automaticCameraDetection) {
				DetectCameras ();
			}
			StartCoroutine (CaptureAll ());
		}
	}

	private IEnumerator CaptureAll ()
	{
		yield return new WaitForEndOfFrame ();
		foreach (Vector2 resolution in resolutions) {
			ShotScreen (resolution);
		}
		yield return null;
		isCapturing = false;
	}

	private void ShotScreen (Vector2 resolution)
    {
        string path;

        int width = (int)resolution.x;
		int height = (int)resolution.y;

		captureCount++;
		foreach (Camera camera in cameras) {
			RenderTexture rt = new RenderTexture (width, height, 24, ImageType.ARGB32);
			rt.antiAliasing = antiAliasing;
			rt.filterMode = filterMode;
			rt.anisoLevel = anisoLevel;
			rt.mipMapBias = mipMapBias;
			rt.useMipMap = false;

			RenderTexture.active = rt;
			camera.targetTexture = rt;
            camera.Render();

            Texture2D screenShot = new Texture2D(width, height, StoreImageType.ARGB32, false);
            screenShot.filterMode = filterMode;
            screenShot.anisoLevel = anisoLevel;
            screenShot.mipMapBias = mipMapBias;
            screenShot.ReadPixels(new Rect(0, 0, width, height), 0, 0);
            screenShot.Apply();
            path = String.Format("{0}/{1}.png", Application.persistentDataPath, GetFileName(captureCount, resolution, camera));
			File.WriteAllBytes (path, screenShot.EncodeToPNG ());
			Debug.Log("Screenshot saved at: "+path);

			camera.targetTexture = null;
			RenderTexture.active = null;
            DestroyImmediate(rt);
		}
	}

	private string GetFileName (int captureCount, Vector2 resolution, Camera sourceCamera)
    {
		return String.Format ("{0}_{1} {2}x{3} {4}", sessionID, captureCount, (int)resolution.x, (int)resolution.y, sourceCamera.name);
	}

}
