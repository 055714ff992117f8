/*
 * Plays positional physics sounds for one object: collision hits, angular jolts, trigger hits and
 * a looping roll or hover sound. The Enable methods pick clips from a sounds holder and set up the
 * audio sources, and the static SoundEmitterCreated event announces the emitter on each level
 * init. FixedUpdate compares the rigidbody's velocities with those of the previous step to get hit
 * strength and loop targets, and Update smooths the loop source toward those targets. Sounds play
 * only between level start and the next reset or init, and the first qualifying hit after each
 * reset is skipped.
 */
namespace Fenlano {
	using System;
	using UnityEngine;
	using UnityEngine.Audio;

	public class SoundEmitter : MonoBehaviour {
		const bool loggingEnabled = false;

		/// <summary>
		/// Only level start sets this; reset and init clear it, which silences every sound.
		/// </summary>
		bool emitterEnabled;

		public SoundEmitterType type;
		SoundEmitterSoundsHolder emitterSoundsHolder;

		// Needed for rolling:
		Rigidbody rigidbody;

		// Needed for collision:
		AudioClip soundCollision;
		AudioClip soundAngularCollision;
		public bool playOnCollision;
		public bool playOnTriggerCollision;
		public bool playOnAngularCollision;
		public bool playRoll;
		public bool playHover;

		/// <summary>
		/// Set by the enable methods that read velocities; from then on, FixedUpdate needs a
		/// Rigidbody on this object.
		/// </summary>
		bool needsToTrackVelocity;
		float mass;

		/// <summary>
		/// Loudness of the last hit played, so a quieter hit cannot cut off a louder one that is
		/// still sounding.
		/// </summary>
		float currentCollisionVolume;

		// Needed for rolling:
		float soundRollPitch = 1;

		// Needed for collision:
		float collisionThreshold = 0.1f;
		/// <summary>
		/// Compared with the squared change in angular velocity, so it means a change above 2.
		/// </summary>
		float angularCollisionThreshold = 4;
		AudioSource sourceCollision;
		bool firstCollision = true;
		bool firstAngularCollision = true;

		// Needed for rolling:
		AudioSource sourceRoll;
		float soundRollVolume;
		/// <summary>
		/// Counts contacts only while the rigidbody is non-kinematic and never drops below zero;
		/// rolling is silent at zero.
		/// </summary>
		int contactsCount;

		Vector3 prevVelocity;
		Vector3 prevAngularVelocity;

		public static event Action<SoundEmitter> SoundEmitterCreated;

		void Awake () {

			emitterEnabled = false;

			rigidbody = GetComponent<Rigidbody>();
			if ( rigidbody != null ) {
				mass = rigidbody.mass;
			}

			Level.OnLevelInit += Level_OnLevelInit;
			Level.OnLevelReset += Level_OnLevelReset;
			Level.OnLevelStart += Level_OnLevelStart;
			Level.OnLevelPause += Level_OnLevelPause;
		}

		void OnDestroy () {
			Level.OnLevelInit -= Level_OnLevelInit;
			Level.OnLevelReset -= Level_OnLevelReset;
			Level.OnLevelStart -= Level_OnLevelStart;
			Level.OnLevelPause -= Level_OnLevelPause;
		}

		void OnCollisionEnter () {
			if ( rigidbody != null && !rigidbody.isKinematic ) {
				contactsCount += 1;

				HandleCollision();
			}
		}

		void OnCollisionExit () {
			if ( rigidbody != null && !rigidbody.isKinematic && contactsCount > 0 ) {
				contactsCount -= 1;
			}
		}

		void Update () {
			UpdateSourceRoll();
			UpdateSourceHover();
		}

		void FixedUpdate () {
			if ( needsToTrackVelocity ) {
				if ( !rigidbody.isKinematic ) {
					HandleAngularCollision();
					HandleRoll();
				} else {
					HandleHover();
				}

				// Stored after the handlers run, so each handler compares this step with the
				// previous one.
				prevVelocity = rigidbody.velocity;
				prevAngularVelocity = rigidbody.angularVelocity;
			}
		}

		void SetupSourceCollision ( AudioMixerGroup audioMixerGroup ) {

			// A single one-shot source, falling off logarithmically to 20 units, serves collision,
			// angular and trigger sounds.
			if ( sourceCollision == null ) {
				sourceCollision = gameObject.AddComponent<AudioSource>();
			}

			sourceCollision.rolloffMode = AudioRolloffMode.Logarithmic;
			sourceCollision.spatialBlend = 1;
			sourceCollision.spread = 0;
			sourceCollision.maxDistance = 20;
			sourceCollision.dopplerLevel = 0;
			sourceCollision.loop = false;
			sourceCollision.bypassReverbZones = true;
			sourceCollision.outputAudioMixerGroup = audioMixerGroup;
		}

		void SetupSourceRoll ( AudioMixerGroup audioMixerGroup ) {
			
			// The looping source is shared by roll and hover, and the latest enable call picks its
			// clip.
			if ( sourceRoll == null ) {
				sourceRoll = gameObject.AddComponent<AudioSource>();
			}

			sourceRoll.rolloffMode = AudioRolloffMode.Logarithmic;
			sourceRoll.spatialBlend = 1;
			sourceRoll.spread = 0;
			sourceRoll.maxDistance = 17;
			sourceRoll.dopplerLevel = 0;
			sourceRoll.loop = true;
			sourceRoll.outputAudioMixerGroup = audioMixerGroup;
		}

		public void EnableCollisionSound ( SoundEmitterSoundsHolder soundsHolder, AudioMixerGroup audioMixerGroup ) {
			this.emitterSoundsHolder = soundsHolder;
			SetupSourceCollision( audioMixerGroup );
			soundCollision = soundsHolder.CollisionClip;

			playOnCollision = true;
			needsToTrackVelocity = true;
		}

		public void EnableAngularCollisionSound ( SoundEmitterSoundsHolder soundsHolder, AudioMixerGroup audioMixerGroup ) {
			this.emitterSoundsHolder = soundsHolder;
			SetupSourceCollision( audioMixerGroup );
			soundAngularCollision = soundsHolder.AngularCollisionClip;
			
			playOnAngularCollision = true;
			needsToTrackVelocity = true;
		}

		public void EnableOnTriggerCollisionSound ( SoundEmitterSoundsHolder soundsHolder, AudioMixerGroup audioMixerGroup ) {
			this.emitterSoundsHolder = soundsHolder;
			SetupSourceCollision( audioMixerGroup );
			soundCollision = soundsHolder.CollisionClip;

			// Trigger sounds use no velocities, so velocity tracking stays off.
			playOnTriggerCollision = true;
			
		}

		public void EnableRollSound ( SoundEmitterSoundsHolder soundsHolder, AudioMixerGroup audioMixerGroup ) {
			this.emitterSoundsHolder = soundsHolder;
			SetupSourceRoll( audioMixerGroup );
			sourceRoll.clip = emitterSoundsHolder.RollingLoopClip;
			// The loop starts silent, and Update raises the volume toward the computed target.
			sourceRoll.volume = 0;
			sourceRoll.Play();

			playRoll = true;
			needsToTrackVelocity = true;
		}

		public void EnableHoverSound ( SoundEmitterSoundsHolder soundsHolder, AudioMixerGroup audioMixerGroup ) {
			this.emitterSoundsHolder = soundsHolder;
			SetupSourceRoll( audioMixerGroup );
			sourceRoll.clip = emitterSoundsHolder.PlatformLoopClip;
			sourceRoll.volume = 0;
			sourceRoll.Play();

			playHover = true;
			needsToTrackVelocity = true;
		}

		#region Event Management

		void Level_OnLevelInit () {
			Log( "level init" );
			emitterEnabled = false;

			if ( SoundEmitterCreated != null ) {
				SoundEmitterCreated( this );
			}
		}

		void Level_OnLevelReset () {
			Log( "level reset" );
			emitterEnabled = false;

			// Hack: to ignore first collision after reset:
			firstCollision = true;
			firstAngularCollision = true;
		}

		void Level_OnLevelStart () {
			Log( "level start" );
			emitterEnabled = true;
		}

		void Level_OnLevelPause ( bool state ) {
		}

		void HandleCollision () {

			if ( emitterEnabled && playOnCollision ) {

				// Hit strength is the change in velocity since the last physics step.
				Vector3 v = rigidbody.velocity - prevVelocity;
				float velocity = v.magnitude;

				if ( velocity > collisionThreshold ) {
					// Example: a change of 2, factor 0.5 and mass 3 give 2 * 0.5 * 3 / 3 = 1, so
					// the hit plays at full CollisionVolume; stronger hits clamp at 1.
					velocity = Mathf.Clamp01( velocity * emitterSoundsHolder.CollisionSpeedToVolumeFactor * mass / 3 );
					float volume = velocity * emitterSoundsHolder.CollisionVolume;
					// Plays when the source is idle or when this hit is louder than the last one
					// started.
					if ( !sourceCollision.isPlaying || ( sourceCollision.isPlaying && currentCollisionVolume < volume ) ) {

						// The first loud-enough hit after a reset only clears the flag and makes
						// no sound.
						if ( !firstCollision ) {
							currentCollisionVolume = volume;

							sourceCollision.PlayOneShot( soundCollision, volume );
							Log( string.Format( "collision sound: {0} volume: {1}", soundCollision, volume ) );

						} else {
							firstCollision = false;
						}
					}
				}
			}
		}

		void HandleAngularCollision () {

			if ( emitterEnabled && playOnAngularCollision ) {

				float velocity = (rigidbody.angularVelocity - prevAngularVelocity).sqrMagnitude;
				if ( velocity > angularCollisionThreshold ) {
					velocity = (rigidbody.angularVelocity - prevAngularVelocity).magnitude;

					velocity = Mathf.Clamp01( velocity * emitterSoundsHolder.AngularCollisionSpeedToVolumeFactor * mass / 3 );
					float volume = velocity * emitterSoundsHolder.AngularCollisionVolume;
					if ( !sourceCollision.isPlaying || ( sourceCollision.isPlaying && currentCollisionVolume < volume ) ) {
						if ( !firstAngularCollision ) {
							currentCollisionVolume = volume;

							sourceCollision.PlayOneShot( soundAngularCollision, volume );
							Log( string.Format( "angular collision sound: {0} volume: {1}", soundAngularCollision, volume ) );
						} else {
							firstAngularCollision = false;
						}
					}
				}
			}
		}

		public void HandleTrigger () {

			if ( emitterEnabled && playOnTriggerCollision ) {

				float volume = emitterSoundsHolder.CollisionVolume;
				sourceCollision.PlayOneShot( soundCollision, volume );
				Log( string.Format( "trigger sound: {0} volume: {1}", soundCollision, volume ) );
			}
		}

		void HandleRoll () {

			if ( playRoll ) {
				if ( contactsCount > 0 ) {
					// Example: speed 4 gives 16 / 40 = 0.4 times RollingVolume; pitch rises from
					// 0.8 at rest to 1 at speed 10.
					soundRollVolume = rigidbody.velocity.sqrMagnitude / 40 * emitterSoundsHolder.RollingVolume;
					soundRollVolume = Mathf.Clamp( soundRollVolume, 0, 1 );
					soundRollPitch = Mathf.Lerp( 0.8f, 1, rigidbody.velocity.magnitude / 10 );
				} else {
					// With no contacts, the target volume is zero, so the loop fades out.
					soundRollVolume = 0;
				}
			}
		}

		void UpdateSourceRoll () {

			if ( playRoll ) {
				float deltaTime = Time.deltaTime;
				// Each frame closes 10 * deltaTime of the remaining gap, about 16% at 60 fps; a
				// disabled emitter drops to 0 at once.
				sourceRoll.volume = emitterEnabled ? Mathf.Lerp( sourceRoll.volume, soundRollVolume, deltaTime * 10 ) : 0;
				sourceRoll.pitch = Mathf.Lerp( sourceRoll.pitch, soundRollPitch, deltaTime * 1 );
			}
		}

		void HandleHover () {

			if ( playHover ) {
				// Kinematic bodies use this instead of rolling: there is no divisor, and pitch
				// reaches 1 at speed 5.
				soundRollVolume = rigidbody.velocity.sqrMagnitude * emitterSoundsHolder.PlatformLoopVolume;
				soundRollVolume = Mathf.Clamp( soundRollVolume, 0, 1 );
				soundRollPitch = Mathf.Lerp( 0.8f, 1, rigidbody.velocity.magnitude / 5 );
			}
		}

		void UpdateSourceHover () {

			if ( playHover ) {
				float deltaTime = Time.deltaTime;
				sourceRoll.volume = emitterEnabled ? Mathf.Lerp( sourceRoll.volume, soundRollVolume, Time.deltaTime * 10 ) : 0;
				sourceRoll.pitch = Mathf.Lerp( sourceRoll.pitch, soundRollPitch, deltaTime * 1 );
			}
		}

		void Log ( string text ) {
			// loggingEnabled is a false constant, so Debug.Log never runs.
			if ( loggingEnabled ) {
				Debug.Log( text );
			}
		}

		#endregion

	}
}
