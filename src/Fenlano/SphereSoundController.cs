/*
 * Drives the ball's audio from gameplay state. ConfigureSphereSoundSources adds one set of 2D
 * AudioSources to this GameObject, and a SphereSoundsHolder then supplies their clips, volumes,
 * pitches and curves. While running, each LateUpdate reads fenlanoTarget's relative speed and air
 * state. It sets the rolling, engine and acceleration loops, eases the music source, and passes
 * ground/air transitions through Jump and Land, which share isInAir, framesSinceJump and the
 * landing volume boost. Collisions handed to HandleSphereCollision play a one-shot scaled by the
 * impact speed along the contact normal.
 */
using UnityEngine;
using UnityEngine.Audio;
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine.UI;

namespace Fenlano {
	/// <summary>
	/// Mixes the ball's loops and one-shot sounds each frame from fenlanoTarget's speed and air state.
	/// Call ConfigureSphereSoundSources, SetFenlanoTarget, SetMusicLoopSource and setTopSpeed before
	/// LoadSphereSounds or LateUpdate, since those use the sources, target and top speed without
	/// null checks.
	/// </summary>
	public class SphereSoundController : MonoBehaviour {
		private AudioSource rollingLoopSource; // ground rolling volume
		private AudioSource engineLoopSource; // calm hum when moving
		private AudioSource accelerateLoopSource; // big sound for fast burst of acceleration
		private AudioSource jumpSource;
		private AudioSource groundCollisionSource;
		private AudioSource landingSource1;
		private AudioSource landingSource2;
		private AudioSource landingSource3;
		private AudioSource trampolineSource;
		private AudioSource musicLoopSource;

		private float musicPitch = 1;

		private FenlanoSphereData currentSphere;
		private FenlanoSphereModels currentSphereModel;
		private FenlanoTarget fenlanoTarget;
		private SphereSoundsHolder currentSphereSoundsHolder;

		private float sphereTopSpeed;
		private float sphereAcceleration;
		private SoundTestData soundTestData;

		/// <summary>
		/// Volumes saved by MuteSphereSounds(true) and written back by MuteSphereSounds(false);
		/// they stay 0 until the first mute.
		/// </summary>
		private float engineLoopSourceVolume;
		private float airflowLoopSourceVolume;
		private float rollingLoopSourceVolume;
		private float accelerateLoopSourceVolume;

		private float velocityMagnitude;
		private float lastVelocityMagnitude;
		/// <summary>
		/// Absolute change in speed since the previous LateUpdate, per frame rather than per
		/// second.
		/// </summary>
		private float acceleration;
		/// <summary>
		/// Holds Time.unscaledDeltaTime, so every time-based Lerp here keeps running when timeScale
		/// is changed.
		/// </summary>
		private float fixedDeltaTime;
		private float currentVelocityPercent;
		private float squaredVelocityClamped;

		private bool isRunning;


		/// <summary>
		/// Counts LateUpdate frames spent in the air after the first airborne frame; Land sets it
		/// back to 0 on every grounded frame.
		/// </summary>
		public int framesSinceJump;
		/// <summary>
		/// Measured in frames: after 100 descending frames the music pitch starts dropping, and
		/// after 200 the music volume heads to 0 instead of 0.15.
		/// </summary>
		private int musicPitchDownDelay = 100;

		/// <summary>
		/// Compared with the dot product divided by 20, so 0.05 means about 1 unit/s of closing
		/// speed along the contact normal.
		/// </summary>
		private float minCollisionIntensity = 0.05f;

		private bool isInAir;
		/// <summary>
		/// Set to 1 on landing and eased back toward 0. At 1 it doubles the acceleration fed into
		/// the acceleration volume curve.
		/// </summary>
		private float landingAccelerationVolumeBoost = 0;
		public SphereSoundController() {
		}
		public void SetFenlanoTarget(FenlanoTarget fenlanoTarget) {
			this.fenlanoTarget = fenlanoTarget;
		}
		/// <summary>
		/// Each call adds a new set of sources, since AddComponent never reuses existing ones.
		/// Every looping and one-shot source is 2D (spatialBlend 0) and centred. The three landing
		/// sources keep their default loop and blend settings.
		/// </summary>
		public void ConfigureSphereSoundSources(SoundConfigurationHolder configurationHolder) {
			rollingLoopSource = gameObject.AddComponent<AudioSource>();
			rollingLoopSource.outputAudioMixerGroup = configurationHolder.ballGroup;
			rollingLoopSource.loop = true;
			rollingLoopSource.spatialBlend = 0;
			rollingLoopSource.panStereo = 0;

			engineLoopSource = gameObject.AddComponent<AudioSource>();
			engineLoopSource.outputAudioMixerGroup = configurationHolder.engineGroup;
			engineLoopSource.loop = true;
			engineLoopSource.spatialBlend = 0;
			engineLoopSource.panStereo = 0;

			accelerateLoopSource = gameObject.AddComponent<AudioSource>();
			accelerateLoopSource.outputAudioMixerGroup = configurationHolder.revGroup;
			accelerateLoopSource.loop = true;
			accelerateLoopSource.spatialBlend = 0;
			accelerateLoopSource.panStereo = 0;

			jumpSource = gameObject.AddComponent<AudioSource>();
			jumpSource.outputAudioMixerGroup = configurationHolder.ballGroup;
			jumpSource.loop = false;
			jumpSource.spatialBlend = 0;
			jumpSource.panStereo = 0;

			groundCollisionSource = gameObject.AddComponent<AudioSource>();
			groundCollisionSource.outputAudioMixerGroup = configurationHolder.ballGroup;
			groundCollisionSource.loop = false;
			groundCollisionSource.spatialBlend = 0;
			groundCollisionSource.panStereo = 0;

			trampolineSource = gameObject.AddComponent<AudioSource>();
			trampolineSource.outputAudioMixerGroup = configurationHolder.ballGroup;
			trampolineSource.loop = false;
			trampolineSource.spatialBlend = 0;
			trampolineSource.panStereo = 0;

			landingSource1 = gameObject.AddComponent<AudioSource>();
			landingSource1.outputAudioMixerGroup = configurationHolder.ballGroup;
			landingSource2 = gameObject.AddComponent<AudioSource>();
			landingSource2.outputAudioMixerGroup = configurationHolder.ballGroup;
			landingSource3 = gameObject.AddComponent<AudioSource>();
			landingSource3.outputAudioMixerGroup = configurationHolder.ballGroup;

			// Debug builds are capped at 60 fps, which also fixes how fast framesSinceJump counts,
			// since it counts frames.
			if (Debug.isDebugBuild) {
				Application.targetFrameRate = 60;
			}
		}
		//Call this function at first and when changing ball type
		public void LoadSphereSounds(FenlanoSphereData sphere) {
			currentSphere = sphere;
			if (currentSphere != null) {
				// With a null sphere only currentSphere changes; the loaded clips stay as they
				// were.
				LoadSphereSounds(currentSphere.model);
			}
		}
		//Call this function at first and when changing ball type
		public void LoadSphereSounds(FenlanoSphereModels sphereModel) {
			currentSphereModel = sphereModel;
			// The resource name is built from the enum value's name after the fixed prefix.
			var sphereSoundsHolder = (SphereSoundsHolder)Resources.Load("Prefabs/_Sound/SphereSounds_" + currentSphereModel.ToString());
			LoadSphereSounds(sphereSoundsHolder);
		}

		public void LoadSphereSounds(SphereSoundsHolder sphereSoundHolder) {
			currentSphereSoundsHolder = sphereSoundHolder;
			rollingLoopSource.clip = currentSphereSoundsHolder.RollingLoop;
			engineLoopSource.clip = currentSphereSoundsHolder.EngineLoop;
			accelerateLoopSource.clip = currentSphereSoundsHolder.AccelerateLoop;
			jumpSource.clip = currentSphereSoundsHolder.Jump;
			
			landingSource1.volume = currentSphereSoundsHolder.LandingVolume;
			landingSource1.clip = currentSphereSoundsHolder.LandShort1;
			landingSource2.volume = currentSphereSoundsHolder.LandingVolume;
			landingSource2.clip = currentSphereSoundsHolder.LandShort2;
			landingSource3.volume = currentSphereSoundsHolder.LandingVolume;
			landingSource3.clip = currentSphereSoundsHolder.LandLong;

			groundCollisionSource.clip = currentSphereSoundsHolder.GroundCollision;

			// The engine loop restarts on every load. If a run is in progress, the rolling and
			// acceleration loops restart too, so swapping holders mid-run keeps all loops going
			// with the new clips.
			SphereStartEngine();
			if (isRunning) {
				SphereStartRunning();
			}
		}
		public void SetMusicLoopSource(AudioSource source){
			musicLoopSource = source;
		}
		public void setTopSpeed(float speed){
			sphereTopSpeed = speed;
		}

		/// <summary>
		/// Muting also sets isRunning false so LateUpdate stops overwriting the zeroed volumes.
		/// Music pitch is reset to 1 while muted and restored afterwards. Unmuting always sets
		/// isRunning true.
		/// </summary>
		public void MuteSphereSounds(bool mute){
			if(mute){
				isRunning = false;
				engineLoopSourceVolume = engineLoopSource.volume;
				rollingLoopSourceVolume = rollingLoopSource.volume;
				accelerateLoopSourceVolume = accelerateLoopSource.volume;

				musicPitch = musicLoopSource.pitch;

				engineLoopSource.volume = 0f;
				rollingLoopSource.volume = 0f;
				accelerateLoopSource.volume = 0f;

				musicLoopSource.pitch = 1f;
			}else{
				isRunning = true;
				engineLoopSource.volume = engineLoopSourceVolume;
				rollingLoopSource.volume = rollingLoopSourceVolume;
				accelerateLoopSource.volume = accelerateLoopSourceVolume;

				musicLoopSource.pitch = musicPitch;
			}
		}
		#region update sounds on various events
		public void SphereStartEngine(){
			// DOTween runs the listener move 0.1 s later rather than right away.
			DOVirtual.DelayedCall(0.1f, () => {
				UpdateListenerPosition();
			});
			engineLoopSource.Play();
			var volume = (currentSphereSoundsHolder.VelocityToVolume.Evaluate(currentVelocityPercent)) * currentSphereSoundsHolder.EngineVolume;
			engineLoopSource.volume = volume;

			onePointUpdateEnginePitch();
		}
		public void SphereStopEngine(){
			engineLoopSource.Stop();
		}
		void onePointUpdateEnginePitch(){
			// Linear in speed fraction: with EngineBasePitch 0.6 and EnginePitchAmmount 0.6, half
			// of top speed gives 0.6 + 0.5 × 0.6 = 0.9.
			engineLoopSource.pitch = (currentVelocityPercent * currentSphereSoundsHolder.EnginePitchAmmount) + currentSphereSoundsHolder.EngineBasePitch;
		}
		public void SphereStartRunning() {
			soundTestData = new SoundTestData();
			soundTestData.accelerationSamplesList = new List<float>();

			isRunning = true;
			// Kills any music fade still running, such as the 3 s fade started by
			// SphereStopRunning, before forcing full volume.
			musicLoopSource.DOKill();
			musicLoopSource.volume = 1;
			rollingLoopSource.Play();
			AccelerationHandleStart();
		}

		public void SphereStopRunning() {
			isRunning = false;
			// Zeroing the speed fraction first makes the engine volume and pitch below fall to
			// their at-rest values.
			velocityMagnitude = 0f;
			currentVelocityPercent = 0;

			var volume = (currentSphereSoundsHolder.VelocityToVolume.Evaluate(currentVelocityPercent)) * currentSphereSoundsHolder.EngineVolume;
			engineLoopSource.volume = volume;
			onePointUpdateEnginePitch();
			musicLoopSource.pitch = 1;
			musicLoopSource.DOFade(1, 3f);
			rollingLoopSource.Stop();
			AccelerationHandleStop();

		}
		#endregion

		void LateUpdate() {
			if (isRunning) {
				velocityMagnitude = fenlanoTarget.relativeVelocityMagnitude;
				currentVelocityPercent = velocityMagnitude / sphereTopSpeed;
				// Example: speed 15 with top speed 30 gives a fraction of 0.5 and a squared value
				// of 0.25. The squared value is clamped to 0–1, but the fraction itself is not
				// clamped.
				squaredVelocityClamped = Mathf.Clamp01( currentVelocityPercent * currentVelocityPercent );
				fixedDeltaTime = Time.unscaledDeltaTime;

				acceleration = Mathf.Abs(velocityMagnitude - lastVelocityMagnitude);
				lastVelocityMagnitude = velocityMagnitude;

				UpdateListenerPosition();

				switch (fenlanoTarget.stateAir) {
					case FenlanoTarget.StatesAir.GROUND:
						// Lerp with t equal to the frame time eases gradually toward the target.
						// Pitch uses a factor of 11, so it recovers from a descent much faster
						// than volume.
						musicLoopSource.volume = Mathf.Lerp(musicLoopSource.volume, 1, fixedDeltaTime);
						musicLoopSource.pitch = Mathf.Lerp(musicLoopSource.pitch, 1f, fixedDeltaTime * 11f);

						UpdateSphereGround();
						break;
					case FenlanoTarget.StatesAir.AIR_ASCENDING:
						musicLoopSource.volume = Mathf.Lerp(musicLoopSource.volume, 1, fixedDeltaTime);

						UpdateSphereAirAscending();
						break;
					case FenlanoTarget.StatesAir.AIR_DESCENDING:
						UpdateSphereAirDescending();
						if (framesSinceJump > musicPitchDownDelay) {
							musicLoopSource.pitch = Mathf.Lerp(musicLoopSource.pitch, 0, fixedDeltaTime * 1.5f);
						}
						// Between 100 and 200 descending frames the music only ducks to 0.15; past
						// 200 frames it fades toward silence.
						if (framesSinceJump > musicPitchDownDelay * 2) {
							musicLoopSource.volume = Mathf.Lerp(musicLoopSource.volume, 0, fixedDeltaTime);
						} else {
							musicLoopSource.volume = Mathf.Lerp(musicLoopSource.volume, 0.15f, fixedDeltaTime);
						}
						break;
				}
			}
		}

		private void UpdateListenerPosition(){
			// Keeps this object at the ball's position and turned like the camera operator's
			// transform.
			transform.SetPositionAndRotation(fenlanoTarget.position, Singleton<Gameplay>.Instance.cameraOperator.transform.rotation);
		}
		public void UpdateSphereGround() {
			//rolling background stone sound
			rollingLoopSource.volume = (currentVelocityPercent * 0.9f + 0.1f) * (currentSphereSoundsHolder.RollingVolume);
			rollingLoopSource.pitch = 0.5f * currentVelocityPercent + 0.4f;

			var volume = (currentSphereSoundsHolder.VelocityToVolume.Evaluate(currentVelocityPercent)) * currentSphereSoundsHolder.EngineVolume;
			engineLoopSource.volume = volume;
			onePointUpdateEnginePitch();

			// Called on every grounded frame; only the first one after being airborne triggers the
			// landing boost and sounds.
			Land();

			AccelerationHandleGround();
		}
		public void UpdateSphereAirAscending() {
			rollingLoopSource.volume = 0;
			engineLoopSource.volume = (currentSphereSoundsHolder.VelocityToVolume.Evaluate(currentVelocityPercent)) * currentSphereSoundsHolder.EngineVolume;
			onePointUpdateEnginePitch();

			Jump();

			AccelerationHandleAirUp();
		}
		public void UpdateSphereAirDescending() {
			rollingLoopSource.volume = 0;
			//engine anticipation
			engineLoopSource.volume = Mathf.Lerp(engineLoopSource.volume, currentSphereSoundsHolder.EngineVolume * 0.10f, fixedDeltaTime/2);
			engineLoopSource.pitch = Mathf.Lerp(engineLoopSource.pitch, currentSphereSoundsHolder.VelocityToPitch.Evaluate(0.1f), fixedDeltaTime/2);

			Jump();

			AccelerationHandleAirDown();
		}

		/// <summary>
		/// The first airborne frame only clears the landing boost; later airborne frames advance
		/// framesSinceJump.
		/// </summary>
		void Jump() {
			if (!isInAir) {
				isInAir = true;
				AccelerationHandleJump();
			}else{
				framesSinceJump++;
			}
		}

		void Land() {
			if (isInAir) {
				isInAir = false;
				AccelerationHandleLand();
				HandleLandingSounds();
			}
			framesSinceJump = 0;
		}
		/// <summary>
		/// Stopping all three first makes a quick second landing restart the clips instead of
		/// layering them. The second short clip starts after a random 0.1–0.3 s delay.
		/// </summary>
		void HandleLandingSounds(){
			landingSource1.Stop();
			landingSource2.Stop();
			landingSource3.Stop();

			var randomStart = Random.value * 0.2f + 0.1f;

			landingSource1.Play();
			landingSource3.Play();
			landingSource2.PlayDelayed(randomStart);
		}

		#region Acceleration sound
		void AccelerationHandleStart(){
			accelerateLoopSource.volume = 0f;
			accelerateLoopSource.pitch = 0.7f;

			accelerateLoopSource.Play();
		}
		void AccelerationHandleStop() {
			accelerateLoopSource.Stop();
		}
		void singlePointUpdateAccelerationVolume(){
			// The landing boost fades with a third of the frame time, so it lingers for several
			// seconds after touchdown.
			landingAccelerationVolumeBoost = Mathf.Lerp(landingAccelerationVolumeBoost, 0f, fixedDeltaTime / 3f);
			var accelerationBoosted = acceleration + acceleration * landingAccelerationVolumeBoost;

			// The target is curve(acceleration × (1 + boost)) × AccelerateVolume × squared speed
			// fraction. Example: a change of 0.2 right after landing is evaluated at 0.4. The
			// fixed 0.05 Lerp step is applied per frame, so the smoothing depends on frame rate.
			accelerateLoopSource.volume = Mathf.Lerp(accelerateLoopSource.volume, currentSphereSoundsHolder.AccelerationToAccelerationVolume.Evaluate(accelerationBoosted) * currentSphereSoundsHolder.AccelerateVolume * squaredVelocityClamped, 0.05f);
		}
		void AccelerationHandleGround() {
			accelerateLoopSource.pitch = Mathf.Lerp(accelerateLoopSource.pitch, currentSphereSoundsHolder.VelocityToPitch.Evaluate(currentVelocityPercent) * currentSphereSoundsHolder.AcceleratePitchMultiplier, fixedDeltaTime);
			singlePointUpdateAccelerationVolume();
		}
		void AccelerationHandleAirUp() {
			accelerateLoopSource.pitch = Mathf.Lerp(accelerateLoopSource.pitch, currentSphereSoundsHolder.VelocityToPitch.Evaluate(currentVelocityPercent) * currentSphereSoundsHolder.AcceleratePitchMultiplier, fixedDeltaTime);
			singlePointUpdateAccelerationVolume();
		}
		void AccelerationHandleAirDown() {
			// When descending, the pitch target uses a third of the speed fraction and the volume
			// fades out instead of following acceleration.
			accelerateLoopSource.pitch = Mathf.Lerp(accelerateLoopSource.pitch, currentSphereSoundsHolder.VelocityToPitch.Evaluate(currentVelocityPercent / 3f) * currentSphereSoundsHolder.AcceleratePitchMultiplier, fixedDeltaTime);
			accelerateLoopSource.volume = Mathf.Lerp(accelerateLoopSource.volume, 0, fixedDeltaTime / 3f);
		}
		void AccelerationHandleJump() {
			landingAccelerationVolumeBoost = 0f;
		}
		void AccelerationHandleLand() {
			landingAccelerationVolumeBoost = 1f;
		}
		#endregion
		/// <summary>
		/// Hits below the threshold are ignored. Surfaces with a SoundEmitter use the raw
		/// intensity, and all others are raised by 20%; both are clamped to 0–1. Example: a dot
		/// product of 10 gives 0.5, or 0.6 without a SoundEmitter.
		/// </summary>
		public void HandleSphereCollision(Collision collisionInfo) {
			var intensity = CollisionIntensity(collisionInfo);
			if (intensity < minCollisionIntensity){
				return;
			}
			if (collisionInfo.gameObject.GetComponent<SoundEmitter>() != null) {
				PlayGroundCollisionSound(Mathf.Clamp01(intensity));
			} else {
				PlayGroundCollisionSound(Mathf.Clamp01(intensity * 1.2f));
			}
		}
		float CollisionIntensity(Collision collisionInfo) {
			// Dot product of the first contact's normal with the relative velocity. A negative
			// result is below the threshold and plays nothing.
			var dotProduct = collisionInfo.contacts[0].normal.x * collisionInfo.relativeVelocity.x +
				collisionInfo.contacts[0].normal.y * collisionInfo.relativeVelocity.y +
				collisionInfo.contacts[0].normal.z * collisionInfo.relativeVelocity.z;
			return dotProduct/20;
		}
		void PlayGroundCollisionSound(float intensity) {
			// Stopping first makes a new hit restart the clip from the beginning, with the new
			// volume.
			if (groundCollisionSource.isPlaying) {
				groundCollisionSource.Stop();
			}
			groundCollisionSource.volume = intensity * currentSphereSoundsHolder.MaxCollisionVolume;
			groundCollisionSource.pitch = currentSphereSoundsHolder.CollisionPitch;

			groundCollisionSource.Play();
		}
	}
}
