/*
 * Writes tuning values straight onto the physical sphere of the Gameplay singleton. Top speed also
 * goes to a SoundController on an object named "SoundController" when one exists.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Fenlano
{
	public class PropertySetter : MonoBehaviour
	{
		public void SetJumpPower(float value)
		{
			Singleton<Gameplay>.Instance.physicalSphere.jumpPower = value;
		}

		public void SetGrip(float value)
		{
			Singleton<Gameplay>.Instance.physicalSphere.gripNormal = value;
		}

		public void SetTopSpeed(float value)
		{
			Singleton<Gameplay>.Instance.physicalSphere.topSpeed = value;

			var gameObject = GameObject.Find("SoundController");
			if(gameObject != null)
			{
				var soundController = gameObject.GetComponent<SoundController>();
				if(soundController != null)
				{
					soundController.SetTopSpeed(value);
				}
			}
		}

		public void SetHandling(float value)
		{
			Singleton<Gameplay>.Instance.physicalSphere.handling = value;
		}
		void Update()
		{
		}
	}
}
