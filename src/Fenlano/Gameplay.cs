/*
 * Runs a level's sphere session by connecting the physical sphere, its visual view and controller,
 * and the camera operator, and turns physics events from the sphere into its own public events.
 * Init deactivates the sphere and raises OnLoaded once Start has set up the camera and, in
 * stand-alone mode, a default visual sphere. Activate subscribes to the sphere's events and
 * enables it, while Deactivate and FinishGame tear this back down. Respawn moves the sphere,
 * camera and visuals to the stored spawn point, and collisions drive camera shake and hit
 * particles scaled by impact strength.
 */
using UnityEngine;
using UnityEngine.Events;
using DG.Tweening;
using UnityEngine.SceneManagement;
using TMPro;

namespace Fenlano
{
    public class Gameplay : Singleton<Gameplay>, IGameplay, ILoadable
    {
        /// <summary>
        /// Tuning ranges for collision feedback: intensity above the limit is remapped to 0–1 and
        /// then interpolated between each min and max.
        /// </summary>
        public static float DintensityLimit = 0.1f;
        public static float DshkDurationMin = 0f;
        public static float DshkDurationMax = 0.1f;
        public static float DshkMagnitudeMin = 0f;
        public static float DshkMagnitudeMax = 0.4f;
        public static float DpartScaleMin = 0.00001f;
        public static float DpartScaleMax = 0.7f;
        /// <summary>
        /// Starts true, so Start adds the stand-alone sphere unless SetStandaloneMode(false) runs
        /// before Start.
        /// </summary>
        private bool standAlone = true;
        public PhysicalSphere physicalSphere;
        public CameraOperator cameraOperator;
        public FenlanoTarget mainFenlanoTarget;
        VisualSphereGameController visualSphereGameController;
        VisualSphereView visualSphereView;
        private OrientedPoint spawnPoint;
        bool started = false;

        public Gameplay()
        {
        }

        public void SetStandaloneMode(bool value)
        {
            cameraOperator.theCamera.gameObject.SetActive(value);
            standAlone = value;
        }

        void Awake()
        {
            // vSyncCount is set to 0 because Unity ignores targetFrameRate while vertical sync is
            // on.
            Application.targetFrameRate = 200;
            QualitySettings.vSyncCount = 0;
        }

        void Start()
        {
            cameraOperator.Init();
            if (standAlone)
            {
                AddStandAloneSphereController();
            }
            started = true;
        }

        void Update()
        {
            CheckCameraModeChange();
        }

        System.Collections.IEnumerator WaitForLoaded()
        {
            // Lets Init be called before Start; if Start already ran, OnLoaded fires synchronously
            // inside StartCoroutine because the loop is never entered.
            while (!started)
            {
                yield return null;
            }
            FireLoaded();
        }

        void RemoveGameController(VisualSphereView sphereView)
        {
            // Only the first controller component found is removed; Destroy takes effect at the
            // end of the frame, so the old and new controllers coexist until then.
            var existingController = sphereView.gameObject.GetComponent<VisualSphereBaseController>();
            if (existingController)
            {
                Destroy(existingController);
            }
        }

        public void SetVisualSphereView(VisualSphereView sphereView, int tireLevel, int bodyLevel, int coreLevel)
        {
            RemoveGameController(sphereView);

            // The previous view is only hidden, not destroyed, so switching views keeps it in the
            // scene.
            if (visualSphereView)
            {
                visualSphereView.gameObject.SetActive(false);
            }

            visualSphereView = sphereView;
            visualSphereView.gameObject.SetActive(true);
            visualSphereView.gameObject.transform.SetParent(gameObject.transform);

            visualSphereView.SetLevels(tireLevel, bodyLevel, coreLevel);

            var gameControllerType = sphereView.GetGameControllerType();
            // The type returned by the view must be VisualSphereGameController or a subclass;
            // otherwise the 'as' cast yields null and SetView throws.
            visualSphereGameController = sphereView.gameObject.AddComponent(gameControllerType) as VisualSphereGameController;
            visualSphereGameController.SetView(visualSphereView);
            visualSphereGameController.SetFenlanoTarget(mainFenlanoTarget);
        }

        void AddStandAloneSphereController()
        {
            var standAlone = new GameObject();
            // Builds a default view at levels 3, 3, 3 with the base controller, following the main
            // target just as a view set through SetVisualSphereView does.
            visualSphereView = standAlone.AddComponent<VisualNova9View>();
            visualSphereView.Init(false, string.Empty);
            standAlone.name = "StandAloneGyropSphere";
            standAlone.transform.SetParent(gameObject.transform);
            visualSphereView.SetLevels(3, 3, 3);
            visualSphereGameController = standAlone.gameObject.AddComponent<VisualSphereGameController>();
            visualSphereGameController.SetView(visualSphereView);
            visualSphereGameController.SetFenlanoTarget(mainFenlanoTarget);
        }

        public VisualSphereGameController GetVisualSphereGameController()
        {
            return visualSphereGameController;
        }

        public void SetMaxTopSpeed(float value)
        {
            // These setters write straight into the physical sphere, which decides how the values
            // are used.
            physicalSphere.maxTopSpeed = value;
        }

        public void SetTopSpeed(float value)
        {
            physicalSphere.topSpeed = value;
        }

        public void SetHandling(float value)
        {
            physicalSphere.handling = value;
        }

        void CheckCameraModeChange()
        {
            // Shift+V changes the camera mode; player input is then allowed only if the new mode
            // doesn't restrict it.
            if (Input.GetKeyDown(KeyCode.V) && Input.GetKey(KeyCode.LeftShift))
            {
                cameraOperator.ChangeMode();
                physicalSphere.allowInput = !cameraOperator.RestrictPlayerControl();
            }
        }

        public void EnableCamera(bool active, FenlanoTarget fenlanoTarget = null)
        {
            cameraOperator.theCamera.gameObject.SetActive(active);

            // Passing no target points the game camera back at the main target.
            if (fenlanoTarget != null)
            {
                cameraOperator.GetGameCameraPoseProvider().fenlanoTarget = fenlanoTarget;
            }
            else
            {
                cameraOperator.GetGameCameraPoseProvider().fenlanoTarget = mainFenlanoTarget;
            }
        }

        public void ActivateCamera(bool state)
        {
            cameraOperator.SetActive(state);
        }

        public void SetCameraMode(CameraOperator.Mode mode)
        {
            cameraOperator.ChangeMode(mode);
        }

        /* Events */
        public event System.Action OnLoaded;

        public event System.Action OnSphereStart;
        public event System.Action OnSphereDeath;
        public event System.Action OnSphereRespawned;
        public event IGameplayDelegates.CheckpointV2Reached OnCheckpointV2Reached;
        public event IGameplayDelegates.CheckpointReached OnCheckpointReached;
        public event IGameplayDelegates.SpawnpointReached OnSpawnpointReached;
        public event System.Action OnFinishReached;
        public event IGameplayDelegates.KeyReached OnKeyReached;
        public event IGameplayDelegates.CollectableReached OnCollectableReached;
        public event IGameplayDelegates.SphereCollision OnSphereCollision;

        /* Methods */
        public void SetInputType(int type)
        {
            // The config field is global, so this changes the input type for everything reading
            // GameConfig.INPUT_TYPE, not only this sphere.
            GameConfig.INPUT_TYPE = type;
            physicalSphere.inputProcessor.ResetInputs();
        }


        public void Init()
        {
            Deactivate();
            StartCoroutine(WaitForLoaded());
        }
        void PhysicalSphere_OnCollectableTriggerEnter(Collider collider)
        {
            FireCollectableReached(collider);
        }

        void PhysicalSphere_OnKeyTriggerEnter(Collider collider)
        {
            FireKeyReached(collider);
        }

        void PhysicalSphere_OnCheckpointV2TriggerEnter(Collider collider)
        {
            FireCheckpointV2Reached(collider);
        }
        void PhysicalSphere_OnCheckpointTriggerEnter(Collider collider)
        {
            FireCheckpointReached(collider);
        }

        void PhysicalSphere_OnSpawnpointTriggerEnter(Collider collider)
        {
            FireSpawnpointReached(collider);
        }

        void PhysicalSphere_OnFinishTriggerEnter(Collider collider)
        {
            FireFinishReached();
        }

        void PhysicalSphere_OnSphereFirstTouch()
        {
            FireSphereStart();
        }

        void PhysicalSphere_OnSphereCollision(Collision collisionInfo)
        {
            // Only the first contact point is used for strength, position and direction.
            var contact = collisionInfo.contacts[0];
            // The dot product of the contact normal and the relative velocity is the closing speed
            // along the normal; dividing by 20 and clamping makes 20 or more full intensity and
            // any negative value 0.
            var collisionForceProjectedToNormal = contact.normal.x * collisionInfo.relativeVelocity.x + contact.normal.y * collisionInfo.relativeVelocity.y + contact.normal.z * collisionInfo.relativeVelocity.z;
            var intensity = Mathf.Clamp(collisionForceProjectedToNormal / 20f, 0, 1);

            var intensityLimit = DintensityLimit;

            if (intensity > intensityLimit)
            {
                // Example: a projection of 11 gives intensity 0.55 and local intensity (0.55 -
                // 0.1) / 0.9 = 0.5, so the shake duration is 0.05 at magnitude 0.2, and the
                // particle scale uses 0.5 cubed = 0.125, about 0.0875.
                var localIntensity = (intensity - intensityLimit) / (1f - intensityLimit);

                var shkDuration = Mathf.Lerp(DshkDurationMin, DshkDurationMax, localIntensity);
                var shkMagnitude = Mathf.Lerp(DshkMagnitudeMin, DshkMagnitudeMax, localIntensity);

                cameraOperator.Shake(shkDuration, shkMagnitude);
                // Cubing makes particle size grow slowly for light hits and quickly for hard ones.
                var scale = Mathf.Lerp(DpartScaleMin, DpartScaleMax, localIntensity * localIntensity * localIntensity);

                var burst = ResourceHandler.LoadParticleHit();
                burst.transform.position = contact.point;
                burst.SetScale(scale);

                // The extra puff appears only when the contact normal points nearly along the
                // ground normal; for unit vectors, a dot above 0.9 is an angle under about 26
                // degrees.
                if (Vector3.Dot(contact.normal, mainFenlanoTarget.groundNormal) > 0.9f)
                {
                    var burst1 = ResourceHandler.LoadParticlePuff();
                    burst1.transform.position = contact.point;
                    burst1.SetScale(scale);
                }
            }
            // Subscribers are told about every collision, including those too weak for shake or
            // particles.
            FireSphereCollision(collisionInfo);
        }
        void FireSphereStart()
        {
            // Each Fire method raises its event only when something is subscribed, so an event
            // with no listeners is skipped.
            if (OnSphereStart != null)
            {
                OnSphereStart();
            }
        }

        void FireKeyReached(Collider collider)
        {
            if (OnKeyReached != null)
            {
                OnKeyReached(collider);
            }
        }

        void FireCollectableReached(Collider collider)
        {
            if (OnCollectableReached != null)
            {
                OnCollectableReached(collider);
            }
        }

        void FireCheckpointV2Reached(Collider collider)
        {
            if (OnCheckpointV2Reached != null)
            {
                OnCheckpointV2Reached(collider);
            }
        }
        void FireCheckpointReached(Collider collider)
        {
            if (OnCheckpointReached != null)
            {
                OnCheckpointReached(collider);
            }
        }

        void FireSpawnpointReached(Collider collider)
        {
            if (OnSpawnpointReached != null)
            {
                OnSpawnpointReached(collider);
            }
        }

        void FireSphereCollision(Collision collisionInfo)
        {
            if (OnSphereCollision != null)
            {
                OnSphereCollision(collisionInfo);
            }
        }

        void FireSphereRespawned()
        {
            if (OnSphereRespawned != null)
            {
                OnSphereRespawned();
            }
        }

        public void Respawn()
        {
            // Order matters: the sphere is placed and reset before the camera and visuals follow
            // it, and listeners hear of the respawn last; SetSpawnPoint must have been called
            // first.
            physicalSphere.SetToPositionAndOrientation(spawnPoint);
            physicalSphere.Reset();
            cameraOperator.Reset(spawnPoint);
            visualSphereGameController.Sync();
            FireSphereRespawned();
        }

        public void SetSpawnPoint(OrientedPoint spawnPoint)
        {
            this.spawnPoint = spawnPoint;
        }

        public float GetSphereSpeed()
        {
            return mainFenlanoTarget.velocityMagnitude;
        }

        public void Pause(bool state)
        {
            if (state)
            {
                // A time scale of 0 also stops FixedUpdate calls, so physics and GameRecorder
                // sampling halt while paused.
                Time.timeScale = 0;
            }
            else
            {
                Time.timeScale = 1;
            }
        }
        public void FireLoaded()
        {
            if (OnLoaded != null)
            {
                OnLoaded();
            }
        }

        public void FireFinishReached()
        {
            if (OnFinishReached != null)
            {
                OnFinishReached();
            }
        }

        public void SphereIsFallingForQuiteSomeTime()
        {
            // A long fall is reported to listeners as the sphere's death; no respawn happens here.
            FireOnSphereDeath();
        }

        public void FireOnSphereDeath()
        {
            if (OnSphereDeath != null)
            {
                OnSphereDeath();
            }
        }

        public void Activate()
        {
            // Event handlers add up, so calling Activate twice without Deactivate in between makes
            // each handler run twice per event.
            AddOrRemoveListeners(true);
            EnableCamera(true);

            physicalSphere.Reset();
            physicalSphere.SetActive(true);
            // Undoes any pause left by Pause(true).
            Time.timeScale = 1f;
        }

        public void Deactivate()
        {
            // Removing a handler that isn't subscribed does nothing, so Init can call this before
            // Activate has ever run.
            AddOrRemoveListeners(false);
            physicalSphere.SetActive(false);
        }

        public void SetInteractable(bool state)
        {
            physicalSphere.SetInteractable(state);
        }

        public void FinishGame()
        {
            physicalSphere.Reset();

            // The view's controller is removed and the view reference cleared, so a later
            // SetVisualSphereView has no previous view to hide.
            if (visualSphereGameController)
            {
                visualSphereGameController.Hide();
                RemoveGameController(visualSphereView);
                visualSphereView = null;
            }

            EnableCamera(false);
        }

        public FenlanoTarget GetFenlanoTarget() { return mainFenlanoTarget; }

        /// <summary>
        /// Both branches must list the same handlers so that Deactivate undoes exactly what
        /// Activate added.
        /// </summary>
        void AddOrRemoveListeners(bool add)
        {
            if (add)
            {
                physicalSphere.OnSphereFirstTouch += PhysicalSphere_OnSphereFirstTouch;
                physicalSphere.OnFinishTriggerEnter += PhysicalSphere_OnFinishTriggerEnter;
                physicalSphere.OnCheckpointV2TriggerEnter += PhysicalSphere_OnCheckpointV2TriggerEnter;
                physicalSphere.OnCheckpointTriggerEnter += PhysicalSphere_OnCheckpointTriggerEnter;
                physicalSphere.OnSpawnpointTriggerEnter += PhysicalSphere_OnSpawnpointTriggerEnter;
                physicalSphere.OnKeyTriggerEnter += PhysicalSphere_OnKeyTriggerEnter;
                physicalSphere.OnCollectableTriggerEnter += PhysicalSphere_OnCollectableTriggerEnter;
                physicalSphere.OnSphereCollision += PhysicalSphere_OnSphereCollision;
            }
            else
            {
                physicalSphere.OnSphereFirstTouch -= PhysicalSphere_OnSphereFirstTouch;
                physicalSphere.OnFinishTriggerEnter -= PhysicalSphere_OnFinishTriggerEnter;
                physicalSphere.OnCheckpointV2TriggerEnter -= PhysicalSphere_OnCheckpointV2TriggerEnter;
                physicalSphere.OnCheckpointTriggerEnter -= PhysicalSphere_OnCheckpointTriggerEnter;
                physicalSphere.OnSpawnpointTriggerEnter -= PhysicalSphere_OnSpawnpointTriggerEnter;
                physicalSphere.OnKeyTriggerEnter -= PhysicalSphere_OnKeyTriggerEnter;
                physicalSphere.OnCollectableTriggerEnter -= PhysicalSphere_OnCollectableTriggerEnter;
                physicalSphere.OnSphereCollision -= PhysicalSphere_OnSphereCollision;
            }
        }
    }
}
