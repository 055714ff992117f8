/*
 * Builds a floating name tag that stays upright and turns away from the camera. Each LateUpdate
 * puts the name text into a TextMeshPro label and reads back its preferred width. It then
 * stretches a centre background piece to fit that width and places the left cap, centre and right
 * cap end to end, with the label centred over them. The camera comes from the CameraOperator
 * singleton when the component is enabled.
 */
using UnityEngine;

namespace Fenlano
{
	[ExecuteInEditMode]
	public class PlayerNameSphereDisplay : MonoBehaviour
	{
		public string name = "PlayerName";
		public GameObject container;
		public GameObject bgLeft;
		public GameObject bgCenter;
		public GameObject bgRight;
		public TMPro.TextMeshPro nameLabel;
		public Vector2 labelSize;
		public Camera theCamera;
		private const float offsetL = 0.12f;
		private const float sizeL = 0.35f;
		private const float sizeC = 0.18f;
		private const float sizeR = 0.17f;

		private void OnEnable()
		{
			transform.rotation = Quaternion.identity;
			if ((bool) Singleton<CameraOperator>.Instance)
		        theCamera = Singleton<CameraOperator>.Instance.theCamera;
		}

		/// <summary>
		/// Layout example, for a label 0.5 wide: the centre scale is (0.5-0.08)/0.18 ≈ 2.33, so the
		/// centre piece is 0.42 wide. Left sits at x 0.175, centre at 0.56 and right at 0.855. The
		/// label goes at (0.35+0.42+0.17+0.12)*0.5 = 0.53. The 0.08 floor keeps the centre scale
		/// from going negative. LookRotation(position - camera) points the tag's forward axis away
		/// from the camera.
		/// </summary>
		private void LateUpdate()
		{
			nameLabel.text = name;
			labelSize = nameLabel.GetPreferredValues();
			if (labelSize.x < 0.08f)
		        labelSize.x = 0.08f;
			bgCenter.transform.localScale = new Vector3((labelSize.x - 0.08f) / sizeC, 1f, 1f);
			bgLeft.transform.localPosition = Vector3.right * sizeL * 0.5f;
			bgCenter.transform.localPosition = bgLeft.transform.localPosition + Vector3.right * (sizeL * 0.5f + bgCenter.transform.localScale.x * sizeC * 0.5f);
			bgRight.transform.localPosition = bgCenter.transform.localPosition + Vector3.right * (bgCenter.transform.localScale.x * sizeC * 0.5f + sizeR * 0.5f);
			nameLabel.transform.localPosition = new Vector3((sizeL + bgCenter.transform.localScale.x * sizeC + sizeR + offsetL) * 0.5f, 0.045f, 0.0f);
			if (theCamera)
				transform.rotation = Quaternion.LookRotation(transform.position - theCamera.transform.position);
		}
	}
}
