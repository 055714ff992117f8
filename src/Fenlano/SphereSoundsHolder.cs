/*
 * Per-ball sound asset that SphereSoundController reads for its loop and one-shot clips, volume
 * and pitch settings, and the curves that map speed and acceleration to sound.
 */
using UnityEngine;

namespace Fenlano {
	[CreateAssetMenu(fileName = "SphereSoundsHolder_", menuName = "Gyrosphere/Ball Sound Holder", order = 1)]
	public class SphereSoundsHolder : ScriptableObject {
		[Range(0,1)]public float RollingVolume = 0.5f;
		[Range(0,1)]public float EngineVolume = 0.5f;
		/// <summary>
		/// Engine pitch is EngineBasePitch plus speed fraction times EnginePitchAmmount.
		/// </summary>
		[Range(0,1)]public float EngineBasePitch = 0.6f;
		[Range(0,1)]public float EnginePitchAmmount = 0.6f;
		[Header("Engine loop")]
		public AudioClip RollingLoop;
		public AudioClip EngineLoop;

		[Range(0,1)]public float AccelerateVolume = 0.5f;
		[Range(0.1f,2)]public float AcceleratePitchMultiplier = 1f;
		public AudioClip AccelerateLoop;
		[Tooltip("Acceleration and speed pitch")]
		public AnimationCurve VelocityToPitch;
		[Tooltip("Needs to start at 0 to cut engine when sphere is static!")]
		public AnimationCurve VelocityToVolume;
		[Tooltip("Instant acceleration to acceleration volume")]
		public AnimationCurve AccelerationToAccelerationVolume;

		[Range(0,1)]public float MaxCollisionVolume = 0.5f;
		[Range(0,1.5f)]public float CollisionPitch = 1f;
		[Header("Collisions")]
		public AudioClip GroundCollision;

		[Header("Jump")]
		public AudioClip Jump;
		public AudioClip LandShort1;
		public AudioClip LandShort2;
		public AudioClip LandLong;
		[Header("Landing")]
		[Range(0,1)]public float LandingVolume = 0.5f;
	}
}
