/*
 * Drives a Unity physics ball from one-finger swipes. Touch handler events store screen positions,
 * and on each FixedUpdate the change since the last sample becomes a force, and sometimes a
 * torque, along a direction on the ground relative to the camera. FixedUpdate also tracks grounded
 * and airborne state using a sphere check and a step counter, and raises lift-off, peak and
 * landing events. Update measures how far the ball has fallen in free fall and raises the will-die
 * event or stops the ball. Collision callbacks keep lists of touched colliders, which decide
 * slippery handling and lock the orbit camera's vertical movement. Reset stops the ball, moves it
 * to the spawn point and resumes it later through Invoke, and a replay path can push recorded
 * state in and read it back out.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BallBehaviour : MonoBehaviour
{
    //======================EVENTS===========================
    #region EVENTS
    public delegate void BallEventHandler();
    #region Ball Reset
    /// <summary>
    /// These events are static, so listeners subscribe without a reference to the ball. Each Fire
    /// method checks for null, so raising an event with no subscribers does nothing.
    /// </summary>
    public static event BallEventHandler BallResetEvent;
    public static void FireBallReset()
    {
        if (BallResetEvent != null) BallResetEvent();
    }
    #endregion
    #region Ball Movement Resumed
    public static event BallEventHandler BallResumedEvent;
    public static void FireBallResumed()
    {
        if (BallResumedEvent != null) BallResumedEvent();
    }
    #endregion
    #region Ball First Move
    public static event BallEventHandler BallFirstMoveEvent;
    public static void FireBallFirstMove()
    {
        if (BallFirstMoveEvent != null) BallFirstMoveEvent();
    }
    #endregion
    #region Ball Will Die
    /// <summary>
    /// Raised from Update once per fall, when the drop since free fall began passes the
    /// speed-dependent threshold.
    /// </summary>
    public static event BallEventHandler BallWillDieEvent;
    public static void FireBallWillDie()
    {
        if (BallWillDieEvent != null) BallWillDieEvent();
    }
    #endregion
    #region Ball Lift Off
    /// <summary>
    /// Raised from FixedUpdate only on the step where isAirborne turns on.
    /// </summary>
    public static event BallEventHandler BallLiftOffEvent;
    public static void FireBallLiftOff()
    {
        if (BallLiftOffEvent != null) BallLiftOffEvent();
    }
    #endregion
    #region Ball in Air Peaked
    /// <summary>
    /// Raised from FixedUpdate on an airborne step that moves down after a rising or level step.
    /// </summary>
    public static event BallEventHandler BallInAirPeakedEvent;
    public static void FireBallInAirPeaked()
    {
        if (BallInAirPeakedEvent != null) BallInAirPeakedEvent();
    }
    #endregion
    #region Ball Has Landed
    /// <summary>
    /// Raised on the first grounded step after isAirborne was true, so short hops that never became
    /// airborne raise nothing.
    /// </summary>
    public static event BallEventHandler BallLandedEvent;
    public static void FireBallLanded()
    {
        if (BallLandedEvent != null) BallLandedEvent();
    }
    #endregion
    #endregion
    //=======================================================

    private static BallBehaviour instance;
    /// <summary>
    /// Holds the object found by name in GetInstance.
    /// </summary>
    private static GameObject parentObject;

    //pentru asigurarea functionarii in cazul intrarilor si iesirilor multiple pe exact acelasi frame
    public LayerMask obstaclesLayers;
    /// <summary>
    /// Together with obstaclesLayers, this forms the mask that IsGrounded's sphere check tests
    /// against.
    /// </summary>
    public LayerMask terrainLayers;

    /// <summary>
    /// While the ball touches any object in these layers, the orbit camera's vertical movement
    /// stays locked.
    /// </summary>
    public LayerMask noVerticalCameraLayers;

    /// <summary>
    /// Distinct GameObjects in noVerticalCameraLayers that are touched right now; the camera lock
    /// is on exactly while this list is non-empty.
    /// </summary>
    List<GameObject> noVerticalContacts;

    /// <summary>
    /// Distinct colliders touched right now, added only while the body is not kinematic;
    /// IsOnSlippery scans this list and Reset empties it.
    /// </summary>
    List<Collider> currentContacts;

    #region VARIABLES, CONSTANTS and FLAGS
    public Rigidbody rigidbody;
    [HideInInspector] public SphereCollider theCollider;
    public bool initState = true;
    public bool isActive = true; //ca-i fentru pauza pe dinafara
    
    [HideInInspector] 
    public Vector3 heading = Vector3.forward;

    public Vector3 velocity = Vector3.zero;
    public Vector3 angularVelocity = Vector3.zero;
    /// <summary>
    /// Height where the current free fall began; it is read only after freeFallStarted has set it.
    /// </summary>
    private float freeFallStartY = -9999f;

    #region fps
    private float fps = 60f;
    private float fpsUpdateInterval = 0.5f;
    private float fpsTimeleft = 0.5f;
    #endregion

    #region sounds
    public LayerMask soundRollFloorLayers;
    public LayerMask soundRollPipeLayers;
    #endregion

    #region Logic
    public bool braking;
    /// <summary>
    /// Count of consecutive fixed steps in which the finger moved less than
    /// fingerStationaryMagnitudeLimit.
    /// </summary>
    private int fingerStationary;
    #endregion
    #region Physics
    public float velocityMagnitude;
    public float angularVelocityMagnitude;
    #endregion

    #region Auto Brake
    private GameObject brakeRelativeObject;
    private bool freeFallStarted;
    public bool dying = false;
    private float fpsAccum;
    private int fpsFrames;
    #endregion
    #region Limits
    private float fingerStationaryMagnitudeLimit = 2.0f;
    private float fingerStationaryMagnitudeLimitBeforeBrake = 4.0f;
    /// <summary>
    /// Consecutive FixedUpdate steps without ground contact; reset to 0 on any grounded step.
    /// </summary>
    private int inAir;
    public bool isGrounded;
    private bool isOnSlippery;
    #region Delayless CheckSphere Struggle
    private int airborneFrameLimit = 5;
    public bool isAirborne;
    /// <summary>
    /// Sign of the last vertical step while airborne; it is set to 1 at lift-off so that the first
    /// downward step reads as the peak.
    /// </summary>
    private int airborneDirection;
    private Vector3 previousPosition;
    #endregion

    #endregion
    #region Temporarily Public Variable
    public GameObject tempPlane;
    #endregion
    #region Temporarily Auxiliary Variabiales
    private GameObject auxGO;
    #endregion
    #region Keyboard Controls
    float keyboardForwardForcePower;
    float keyboardForwardForcePowerMax = 80f;
    float keyboardBackwardForcePower;
    float keyboardBackwardForcePowerMax = 80f;
    #endregion
    #region Auto Braking
    bool autoBraking;
    float autoBrakeLerp;
    float autoBrakeSpeedTarget;
    #endregion

    List<GameObject> listOfLineRenderers;
    #region Touch
    public bool processTouch;
    bool fingerOnScreen;

    [HideInInspector] public float screenTouchMultiplier = 1f;
    /// <summary>
    /// Upper bound on the length of one step's touch offset; UpdateFPS recomputes it from the
    /// measured fps every half second.
    /// </summary>
    [HideInInspector] public float screenTouchLimit = 1000f;

    /// <summary>
    /// Set when a new touch position arrives and cleared when HandleTouch consumes it, so each
    /// sample drives at most one physics step.
    /// </summary>
    bool haveCurrentValues;
    Vector3 currentTouchStartPosition;
    Vector3 currentTouchPosition;
    bool havePrevValues;
    Vector3 prevTouchPosition;

    private bool touchBegan;

    #region Touch recording
    /// <summary>
    /// One-shot flag for recording: set on touch begin and end, and cleared after GetRecordData
    /// reads it.
    /// </summary>
    bool recordTouch;
    Vector3 recordTouchPosition;
    UtilsOld.TouchState recordTouchState;
    #endregion
    #endregion
    #endregion

    #region UNITY CALLBACKS
    /// <summary>
    /// Looks up the object named "TheBall" and caches its component, returning null if no such
    /// object exists. Unity's bool test also treats a destroyed component as missing, so a later
    /// call searches again.
    /// </summary>
    public static BallBehaviour GetInstance()
    {
        if (!instance)
        {
            parentObject = GameObject.Find("TheBall");

            if (parentObject != null)
            {
                instance = parentObject.GetComponent<BallBehaviour>();
            }
        }

        return instance;
    }

    private void Awake()
    {
        // The ball starts kinematic with touch off, so it stays still and ignores input until
        // ResumeMovement turns both on.
        rigidbody = GetComponent<Rigidbody>();
        rigidbody.isKinematic = true;
        processTouch = false;
    }

    // Use this for initialization
    void Start()
    {
        if (auxGO == null)
        {
            auxGO = new GameObject("Auxiliary GameObject");
        }

        currentContacts = new List<Collider>();
        noVerticalContacts = new List<GameObject>();

        braking = false;
        initState = true;

        theCollider = gameObject.GetComponent<SphereCollider>();

        rigidbody.maxAngularVelocity = 53f; //trebe neaparat limitu in felu asta sus ca ./... la limita default de 7 ... orice n-ar face "celest" nu se misca ...

        // The multiplier scales every touch offset and the stationary threshold in HandleTouch.
        screenTouchMultiplier = UtilsOld.GetScreenTouchMultiplier();
    }

    void OnEnable()
    {
        // Subscribing here and unsubscribing in OnDisable means a disabled ball leaves no handlers
        // on the static touch events.
        BallTouchHandler.OneTouchBeginEvent += OneTouchBegin;
        BallTouchHandler.OneTouchMoveEvent += OneTouchMove;
        BallTouchHandler.OneTouchEndEvent += OneTouchEnd;
    }

    void OnDisable()
    {
        BallTouchHandler.OneTouchBeginEvent -= OneTouchBegin;
        BallTouchHandler.OneTouchMoveEvent -= OneTouchMove;
        BallTouchHandler.OneTouchEndEvent -= OneTouchEnd;
    }

    void OnGameFreeze()
    {
        processTouch = false;
    }

    void OnGameUnfreeze()
    {
        processTouch = true;
    }

    void OnCollisionEnter(Collision collisionInfo)
    {
        // While kinematic, nothing is recorded and no reactions run, so teleports and replay
        // frames create no contacts.
        if (rigidbody.isKinematic) return;

        if (currentContacts.IndexOf(collisionInfo.collider) == -1)
        {
            currentContacts.Add(collisionInfo.collider);
        }

        // A touched body in a dynamic terrain layer that has its own Rigidbody is kept as
        // brakeRelativeObject until OnCollisionExit with that object.
        if (UtilsOld.IsInLayerMask(collisionInfo.gameObject, LayerMask.GetMask("TerrainDynamic", "TerrainNoVertical")))
        {
            if (collisionInfo.gameObject.GetComponent<Rigidbody>() != null)
            {
                brakeRelativeObject = collisionInfo.gameObject;
            }
        }

        // Camera shake and the gyro reaction start only after the first touch has cleared
        // initState.
        if (!initState)
        {
            float collisionForce = ((collisionInfo.relativeVelocity + rigidbody.velocity).sqrMagnitude * 0.005f);
            if (collisionInfo.gameObject.tag == "LowCollision") //new tag ... the traps are handled differently ...
            {
                collisionForce *= 0.25f;
            }

            float lowerThreshold = 0.01f;

            // Example: a combined speed of 10 gives 100 × 0.005 = 0.5, then t = (0.5 − 0.01) × 0.5
            // = 0.245, so the shake has strength 0.049 and lasts about 0.037 s. Lerp clamps t at
            // 1, so any impact above a combined speed of about 20 gives 0.2 for 0.15 s.
            if (collisionForce > lowerThreshold)
            {
                float cameraerperturbionForce = Mathf.Lerp(0f, 0.2f, (collisionForce - lowerThreshold) * 0.5f);
                float cameraerperturbionTime = Mathf.Lerp(0f, 0.15f, (collisionForce - lowerThreshold) * 0.5f);
                OrbitCamera.GetInstance().Shake(cameraerperturbionForce, cameraerperturbionTime);

                BallGiro.GetInstance().OnObjectCollision(collisionInfo, (collisionForce - lowerThreshold));
            }
        }

        // The IndexOf check keeps each object in the list only once, even when several colliders
        // or repeated enters report the same object.
        if (UtilsOld.IsInLayerMask(collisionInfo.gameObject, noVerticalCameraLayers) && noVerticalContacts.IndexOf(collisionInfo.gameObject) == -1)
        {
            noVerticalContacts.Add(collisionInfo.gameObject);
        }

        // The lock is recomputed on every enter and every exit, so it holds until the last such
        // contact leaves.
        if (noVerticalContacts.Count > 0)
        {
            OrbitCamera.GetInstance().lockVertical = true;
        }
        else
        {
            OrbitCamera.GetInstance().lockVertical = false;
        }

        // Any collision at all ends the camera's lateral view.
        if (OrbitCamera.GetInstance().lateralView)
        {
            OrbitCamera.GetInstance().EndLateralView();
        }
    }

    void OnCollisionExit(Collision collisionInfo)
    {
        // Exit is not gated on kinematic, so contacts that leave are still removed.
        if (currentContacts.IndexOf(collisionInfo.collider) != -1)
        {
            currentContacts.Remove(collisionInfo.collider);
        }

        if (collisionInfo.gameObject == brakeRelativeObject)
        {
            brakeRelativeObject = null;
        }

        if (UtilsOld.IsInLayerMask(collisionInfo.gameObject, noVerticalCameraLayers) && noVerticalContacts.IndexOf(collisionInfo.gameObject) != -1)
        {
            noVerticalContacts.Remove(collisionInfo.gameObject);
        }

        if (noVerticalContacts.Count > 0)
        {
            OrbitCamera.GetInstance().lockVertical = true;
        }
        else
        {
            OrbitCamera.GetInstance().lockVertical = false;
        }
    }
    #endregion

    //=====================UPDATES=================================
    #region UPDATES
    // Update is called once per frame
    void Update()
    {
        // While paused, neither free-fall tracking nor fps sampling runs.
        if (Game.gameState == GameState.Paused) return;

        // The first airborne frame stores the starting height, and later airborne frames compare
        // the drop against it.
        if (isAirborne)
        {
            if (!freeFallStarted)
            {
                freeFallStarted = true;
                freeFallStartY = transform.position.y;
            }
            else
            {
                if (!dying)
                {
                    // Only horizontal speed widens the allowed drop. Offset grows from 0 to 8 as
                    // that speed goes from 0 to 18, then stays clamped. At speed 9 the limit is 17
                    // + 4 = 21 units; at 18 or faster it is 25.
                    float projectedVelocityMagnitude =
                        Mathf.Sqrt(velocity.x * velocity.x + velocity.z * velocity.z);
                    float Offset = Mathf.Lerp(0f, 8f, projectedVelocityMagnitude / 18f);

                    if ((freeFallStartY - transform.position.y) > (17f + Offset) && !rigidbody.isKinematic)
                    {
                        dying = true;
                        FireBallWillDie();
                    }
                }
                else
                {
                    // After will-die fires, a drop of more than 100 stops the ball. Clearing
                    // isActive there keeps this from running again.
                    if ((freeFallStartY - transform.position.y) > 100 && isActive)
                    {
                        StopMovement();
                    }
                }
            }
        }
        else
        {
            // Any frame that is not airborne ends the free fall, so the next lift-off measures
            // from a new height.
            freeFallStarted = false;
        }

        UpdateFPS();
    }

    void UpdateFPS()
    {
        // The countdown uses scaled time while each sample is 1 divided by the unscaled frame
        // time, and fps is the mean of these samples. Example: 30 frames of 1/60 s give 60.
        fpsTimeleft -= Time.deltaTime;
        fpsAccum += 1f / Time.unscaledDeltaTime;
        fpsFrames++;

        if (fpsTimeleft <= 0f)
        {
            fps = fpsAccum / fpsFrames;
            fpsTimeleft = fpsUpdateInterval;
            fpsAccum = 0.0f;
            fpsFrames = 0;

            screenTouchLimit = UtilsOld.GetScreenTouchLimit(true, fps);
        }
    }

    void FixedUpdate()
    {
        // While inactive, after StopMovement or before the first resume, nothing runs, including
        // the grounded check and the events.
        if (!isActive) return;

        isGrounded = IsGrounded();
        isOnSlippery = IsOnSlippery();
        SetRollSound(isGrounded);

        #region Delayless CheckSphere Struggle
        if (isGrounded)
        {
            if (isAirborne) FireBallLanded();

            inAir = 0;
            isAirborne = false;
        }
        else
        {
            inAir++;
        }

        // The ball becomes airborne only after more than airborneFrameLimit ungrounded steps, that
        // is on the sixth consecutive step with a limit of 5, which filters out brief misses of
        // the sphere check.
        if (inAir > airborneFrameLimit)
        {
            if (!isAirborne)
            {
                FireBallLiftOff();
                airborneDirection = 1;
            }
            isAirborne = true;
        }
        #region Fire InAirPeaked
        if (isAirborne)
        {
            // Mathf.Sign returns 1 for zero, so a level step counts as rising. The peak event
            // fires on each falling step that follows a rising or level one, so it can fire again
            // after a later rise.
            int sign = (int)Mathf.Sign(transform.position.y - previousPosition.y);
            if (airborneDirection >= 0 && sign < 0)
            {
                FireBallInAirPeaked();
            }
            airborneDirection = sign;
        }
        #endregion
        previousPosition = transform.position;
        #endregion

        #region Track Heading
        // These checks read velocityMagnitude and velocity as cached on the previous step, because
        // they are refreshed further down. Before the first touch, only horizontal speed above
        // 0.01 updates heading, yet the full velocity is stored.
        if (!initState)
        {
            if (velocityMagnitude > 0.001f)
            {
                heading = velocity;
            }
        }
        else
        {
            Vector3 minSpeedComparator = velocity; minSpeedComparator.y = 0;
            if (minSpeedComparator.magnitude > 0.01f)
            {
                heading = velocity;
            }

        }
        #endregion

        // A kinematic ball still tracks heading and grounded state but gets no forces.
        if (rigidbody.isKinematic ) return;

        // Config is applied on every step, so changes to BallConfigParams take effect at once;
        // angular drag is three times linear drag.
        rigidbody.mass = BallConfigParams.ballMass;
        rigidbody.drag = BallConfigParams.ballDrag;
        rigidbody.angularDrag = BallConfigParams.ballDrag * 3;

        #region Informative Physics Updates
        velocity = rigidbody.velocity;
        velocityMagnitude = velocity.magnitude;
        angularVelocity = rigidbody.angularVelocity;
        angularVelocityMagnitude = angularVelocity.magnitude;
        #endregion

        if (autoBraking)
        {
            // Each step keeps half the horizontal and angular velocity and all of the vertical
            // speed. Example: horizontal speed 8 falls below the 0.1 target after 7 steps (8/128 =
            // 0.0625). The check uses full speed, vertical included, so braking continues while
            // the ball falls faster than 0.1.
            Vector3 velocityLerp = Vector3.Lerp(velocity, Vector3.zero, autoBrakeLerp);
            velocityLerp.y = velocity.y;

            Vector3 angularVelocityLerp = Vector3.Lerp(angularVelocity, Vector3.zero, autoBrakeLerp);
            rigidbody.velocity = velocityLerp;
            rigidbody.angularVelocity = angularVelocityLerp;

            // The cache is refreshed so that HandleTouch and later readers see the braked values.
            velocity = rigidbody.velocity;
            velocityMagnitude = velocity.magnitude;
            angularVelocity = rigidbody.angularVelocity;
            angularVelocityMagnitude = angularVelocity.magnitude;
            if (velocityMagnitude < autoBrakeSpeedTarget)
            {
                autoBraking = false;
            }
        }

        HandleTouch();
        if (isGrounded && !braking)
        {
            // Adds a downward acceleration of twice the speed, capped at 10, which presses a
            // moving ball onto the ground: 20 at speed 10 or more. It is skipped while braking.
            Vector3 down = Vector3.down * Mathf.Clamp(rigidbody.velocity.magnitude, 0, 10f) * 2f;
            rigidbody.AddForce(down, ForceMode.Acceleration);
        }
    }
    #endregion

    //=============================TOUCH HANDLING=============================
    #region TOUCH HANDLING
    private void HandleTouch()
    {
        bool haveTouch = false;
        Vector3 touchOffset = Vector3.zero;

        // Consumes the pending sample. When a previous position exists, the offset is the scaled
        // difference; otherwise the sample only seeds the previous position, so the first sample
        // after a touch begins gives no force.
        if (haveCurrentValues)
        {
            if (havePrevValues)
            {
                touchOffset = (currentTouchPosition - prevTouchPosition);
                touchOffset *= screenTouchMultiplier;
                haveTouch = true;
            }

            prevTouchPosition = currentTouchPosition;
            haveCurrentValues = false;
            havePrevValues = true;
        }

        // Steps with a small offset add to fingerStationary, while a larger move or a lifted
        // finger resets it to 0.
        if (fingerOnScreen)
        {
            if (touchOffset.magnitude < fingerStationaryMagnitudeLimit)
            {
                fingerStationary++;
            }
            else
            {
                fingerStationary = 0;
            }
        }
        else
        {
            fingerStationary = 0;
        }

        if (haveTouch)
        {
            bool haveLinearForce = false; Vector3 linearForce = Vector3.zero;
            bool haveTorque = false; Vector3 torque = Vector3.zero;

            // The direction is flattened and normalized; a zero offset projects to a zero vector,
            // which stays zero and gives no force.
            float __touchMag = Mathf.Clamp(touchOffset.magnitude, 0f, screenTouchLimit);

            float touchMagnitude = __touchMag * BallConfigParams.touchSensitivity;
            Vector3 direction = getDirectionForTouchOffset(touchOffset);
            direction.y = 0; direction.Normalize();

            // FixedUpdate makes grounded and airborne exclusive. In the ungrounded steps before
            // the airborne flag turns on, neither branch runs and a swipe gives no force.
            if (isGrounded)
            {
                if (isOnSlippery)
                {
                    float forcePower = BallConfigParams.forcePowerSlippery;
                    float torquePower = BallConfigParams.torquePowerSlippery;
                    haveLinearForce = true; linearForce = direction * touchMagnitude * forcePower;
                    haveTorque = true; torque = Vector3.Cross(Vector3.up, direction * touchMagnitude * torquePower);
                }
                else
                {
                    float forcePower = BallConfigParams.forcePower;

                    // The factor is 1 at rest and 0.98 at speed 10 (tan(0.667) is about 0.79,
                    // divided by 40). At the clamp, tan(23.187023/15) is about 40, so the factor
                    // drops to about 0.
                    float speedAdjustment = 1.0f - Mathf.Tan(Mathf.Clamp(velocityMagnitude, 0, 23.187023f) / 15f) / 40f;

                    haveLinearForce = true; linearForce = direction * touchMagnitude * forcePower;
                    #region forceAngleAdjustment
                    // Aiming auxGO along velocity gives a frame whose z axis is the direction of
                    // travel. Only a positive z part, which pushes along the motion, is scaled
                    // down; sideways and backward parts stay as they are.
                    auxGO.transform.position = rigidbody.transform.position;
                    auxGO.transform.LookAt(rigidbody.transform.position + velocity);

                    Vector3 objectSpaceForce = auxGO.transform.InverseTransformPoint(rigidbody.transform.position + linearForce);

                    if (objectSpaceForce.z > 0)
                    {
                        objectSpaceForce.z = speedAdjustment * objectSpaceForce.z;
                    }

                    linearForce = auxGO.transform.TransformPoint(objectSpaceForce) - rigidbody.transform.position;
                    #endregion

                    #region calmForceCurve
                    // When the ball is nearly stopped and the swipe is short, force is multiplied
                    // by speed + 0.02: ×0.02 at rest and ×0.12 at speed 0.1.
                    if (velocityMagnitude < 0.2f && touchOffset.magnitude < (4f * screenTouchMultiplier))
                    {
                        float forceModifier = velocityMagnitude + 0.02f;
                        linearForce *= forceModifier;
                    }
                    #endregion
                }

                // After any grounded touch, the stationary threshold becomes 4 × multiplier in
                // place of its starting value of 2.
                braking = false; fingerStationaryMagnitudeLimit = fingerStationaryMagnitudeLimitBeforeBrake * screenTouchMultiplier;
            }

            if (isAirborne)
            {
                float forcePower = BallConfigParams.forcePowerAir;
                float torquePower = BallConfigParams.torquePowerAir;
                haveLinearForce = true; linearForce = direction * touchMagnitude * forcePower;
                haveTorque = true; torque = Vector3.Cross(Vector3.up, direction * touchMagnitude * torquePower);
            }

            if (haveLinearForce)
            {
                rigidbody.AddForce(linearForce);
            }
            if (haveTorque)
            {
                rigidbody.AddTorque(torque);
            }

            // Debug.DrawLine shows only in the Scene view; the color shifts toward red for force
            // and blue for torque as magnitude approaches 1000.
            if (linearForce.sqrMagnitude > 0.0001)
            {
                Color lerpColor = Color.Lerp(Color.white, Color.red, linearForce.magnitude / 1000);
                Debug.DrawLine(rigidbody.transform.position, rigidbody.transform.position + linearForce.normalized * 10f, lerpColor, 0.2f);
            }
            if (torque.sqrMagnitude > 0.0001)
            {
                Color lerpColor = Color.Lerp(Color.white, Color.blue, torque.magnitude / 1000);
                Debug.DrawLine(rigidbody.transform.position, rigidbody.transform.position + torque.normalized * 10f, lerpColor, 0.2f);
            }
        }
    }
    #endregion

    #region KEYBOARD HANDLING
    /// <summary>
    /// Up and down push along or against heading, with power easing 10% of the way toward 80 on
    /// each call and halving on release. Left and right rotate velocity about the vertical axis by
    /// (30 − speed)/5 degrees, clamped to 0–10: 4° at speed 10 and none at 30 or more.
    /// </summary>
    private void HandleKeyboard()
    {
        if (Input.GetKey("up"))
        {
            keyboardForwardForcePower = Mathf.Lerp(keyboardForwardForcePower, keyboardForwardForcePowerMax, 0.1f);

            float forcePower = keyboardForwardForcePower;
            float speedAdjustment = 1.0f - Mathf.Tan(Mathf.Clamp(velocityMagnitude, 0, 23.187023f) / 15f) / 40f;

            Vector3 direction = heading.normalized;
            Vector3 forwardForce = direction * forcePower * speedAdjustment;

            rigidbody.AddForce(forwardForce);
        }
        else
        {
            keyboardForwardForcePower = Mathf.Lerp(keyboardForwardForcePower, 0f, 0.5f);
        }

        if (Input.GetKey("down"))
        {
            keyboardBackwardForcePower = Mathf.Lerp(keyboardBackwardForcePower, keyboardBackwardForcePowerMax, 0.1f);

            float forcePower = keyboardBackwardForcePower;
            float speedAdjustment = 1.0f - Mathf.Tan(Mathf.Clamp(velocityMagnitude, 0, 23.187023f) / 15f) / 40f;

            Vector3 direction = heading.normalized;
            Vector3 backwardForce = direction * forcePower * speedAdjustment * -1;

            rigidbody.AddForce(backwardForce);
        }
        else
        {
            keyboardBackwardForcePower = Mathf.Lerp(keyboardBackwardForcePower, 0f, 0.5f);
        }

        float turnValue = (30f - velocityMagnitude) / 5f;
        turnValue = Mathf.Clamp(turnValue, 0f, 10f);

        if (Input.GetKey("left"))
        {
            Debug.Log(turnValue);
            rigidbody.velocity = Quaternion.Euler(0, -turnValue, 0) * rigidbody.velocity;
        }

        if (Input.GetKey("right"))
        {
            Debug.Log(turnValue);
            rigidbody.velocity = Quaternion.Euler(0, turnValue, 0) * rigidbody.velocity;
        }
    }
    #endregion

    //=============================AUTO BRAKING=============================
    #region AUTO BRAKING
    public void AutoBrake()
    {
        autoBraking = true;
        autoBrakeLerp = 0.5f;
        autoBrakeSpeedTarget = 0.1f;

        // Clearing the touch state drops any gesture in progress, and OneTouchBegin ignores new
        // touches until braking ends.
        fingerOnScreen = false;
        haveCurrentValues = false;
        touchBegan = false;
    }
    #endregion

    //===================PUBLIC MEMBERS=====================
    #region PUBLIC MEMBERS
    public void Freeze()
    {
        // Velocities are zeroed, then kinematic is switched on and back off, so the body is left
        // under physics.
        rigidbody.velocity = Vector3.zero;
        rigidbody.angularVelocity = Vector3.zero;
        rigidbody.isKinematic = true;
        rigidbody.isKinematic = false;
    }

    /// <summary>
    /// Coroutine that draws a white-to-red line and destroys it after one second; it runs only when
    /// started with StartCoroutine.
    /// </summary>
    IEnumerator DrawLine(Vector3 start, Vector3 finish)
    {
        GameObject lineGO = new GameObject();
        LineRenderer lineRenderer = lineGO.AddComponent<LineRenderer>();
        lineRenderer.SetPosition(0, start);
        lineRenderer.SetPosition(1, finish);

        lineRenderer.SetWidth(0.05F, 0.05F);
        lineRenderer.material = new Material(Shader.Find("Custom/Particles/Additive"));
        lineRenderer.SetColors(Color.white, Color.red);

        lineGO.layer = gameObject.layer;
        lineRenderer.sortingOrder = -1;

        yield return new WaitForSeconds(1f);
        Destroy(lineGO);
    }
    /// <summary>
    /// Draws the same line but keeps it in listOfLineRenderers, which OneTouchBegin destroys and
    /// recreates; the list exists only after the first touch begins.
    /// </summary>
    void DrawLineGO(Vector3 start, Vector3 finish)
    {
        GameObject lineGO = new GameObject();
        LineRenderer lineRenderer = lineGO.AddComponent<LineRenderer>();
        lineRenderer.SetPosition(0, start);
        lineRenderer.SetPosition(1, finish);

        lineRenderer.SetWidth(0.05F, 0.05F);
        lineRenderer.material = new Material(Shader.Find("Custom/Particles/Additive"));
        lineRenderer.SetColors(Color.white, Color.red);

        lineGO.layer = gameObject.layer;
        lineRenderer.sortingOrder = -1;

        listOfLineRenderers.Add(lineGO);
    }
    /// <summary>
    /// Freezes the ball in place: the body is kinematic, touch is off and the cached velocities are
    /// zero. With isActive false, FixedUpdate returns at once.
    /// </summary>
    public void StopMovement()
    {
        isActive = false;
        rigidbody.isKinematic = true;
        processTouch = false;
        velocity = Vector3.zero; velocityMagnitude = 0;
        angularVelocity = Vector3.zero; angularVelocityMagnitude = 0;
        SetRollSound(false);
    }
    /// <summary>
    /// Clearing the touch flags keeps positions from before the stop from producing a jump offset
    /// on the first step after resuming.
    /// </summary>
    public void ResumeMovement()
    {
        isActive = true;
        rigidbody.isKinematic = false;
        processTouch = true;
        touchBegan = false;
        havePrevValues = false;
        haveCurrentValues = false;
        rigidbody.velocity = Vector3.zero;
        rigidbody.angularVelocity = Vector3.zero;
        rigidbody.WakeUp();

        FireBallResumed();
    }
    /// <summary>
    /// Clears the death and free-fall flags and both contact lists directly, then moves the ball to
    /// the spawn point. Invoke finds ResumeMovement by name after resumeDelay seconds, so renaming
    /// that method breaks the restart.
    /// </summary>
    public void Reset(float resumeDelay = 0.1f)
    {
        FireBallReset();
        StopMovement();
        initState = true;
        dying = false;
        freeFallStarted = false;
        velocity = Vector3.zero; velocityMagnitude = 0;
        angularVelocity = Vector3.zero; angularVelocityMagnitude = 0;

        currentContacts.Clear();
        noVerticalContacts.Clear();

        SetToSpawnPoint(); Invoke("ResumeMovement", resumeDelay);
    }
    /// <summary>
    /// Uses the spawn point's position and forward direction, and falls back to one unit up facing
    /// world forward when there is none.
    /// </summary>
    public void SetToSpawnPoint()
    {
        GameObject spawnPointGO = SpawnPointOld.GetGameObject();
        if (spawnPointGO)
        {
            transform.position = spawnPointGO.transform.position;
            heading = spawnPointGO.transform.forward;
        }
        else
        {
            Debug.Log("nu ar trebui sa ajunga aici ... lasat cazul pentru debug ... whatever");
            transform.position = Vector3.up;
            heading = Vector3.forward;
        }
    }
    /// <summary>
    /// Parks the ball at a fixed point far from the level, facing world forward.
    /// </summary>
    public void SetToNeutralPosition()
    {
        transform.position = new Vector3(10000f, 10000f, 10000f);
        heading = Vector3.forward;
    }

    /// <summary>
    /// The sphere is 5% larger than the collider's radius value, taken without transform scale, so
    /// contact across a slight gap still counts as grounded.
    /// </summary>
    private bool IsGrounded()
    {
        return Physics.CheckSphere(transform.position, (theCollider.radius) * 1.05f, obstaclesLayers | terrainLayers);
    }
    /// <summary>
    /// The null checks skip colliders destroyed while they were still in the list.
    /// </summary>
    private bool IsOnSlippery()
    {
        foreach (Collider col in currentContacts)
        {
            if (col != null && col.gameObject && col.gameObject.tag == "slippery")
            {
                return true;
            }
        }

        return false;
    }
    private void SetRollSound(bool isGrounded)
    {
    }
    #endregion

    #region PRIVATE

    /// <summary>
    /// Builds a plane at the far clip distance in front of the camera, with its normal tilted 20°
    /// from the camera's up, and casts a ray through the screen center moved by the offset. The hit
    /// point minus the plane's reference point gives the direction, so a zero offset yields a zero
    /// vector.
    /// </summary>
    private Vector3 getDirectionForTouchOffset(Vector3 touchOffset)
    {
        Camera cam = OrbitCamera.GetInstance().camera;

        Vector3 pointOfReference = cam.transform.TransformPoint(Vector3.forward * cam.farClipPlane);
        Vector3 normal = cam.transform.TransformDirection(Quaternion.Euler(-20f, 0f, 0f) * Vector3.up);
        
        Plane plane = new Plane(normal, pointOfReference);



        Vector3 startPointG = new Vector3(Screen.width / 2 + touchOffset.x, Screen.height / 2 + touchOffset.y, 0f);

        float distanceG;
        Ray rayThroughFingerPointingInTheDirectionAndMarkingTheTimeSubsequentlyWithValueG = cam.ScreenPointToRay(startPointG);
        plane.Raycast(rayThroughFingerPointingInTheDirectionAndMarkingTheTimeSubsequentlyWithValueG, out distanceG);

        Vector3 targetHitPointG = rayThroughFingerPointingInTheDirectionAndMarkingTheTimeSubsequentlyWithValueG.GetPoint(distanceG);



        Vector3 directionOfTouchedRayG = targetHitPointG - pointOfReference;

        // Plane.Raycast reports a negative distance when the plane lies behind the ray, and the
        // direction is then flipped.
        if (distanceG < 0)
        {
            directionOfTouchedRayG *= -1f;
        }

        return directionOfTouchedRayG;
    }
    #endregion

    #region Touch Handlers
    /// <summary>
    /// Ignored while touch is off or auto-braking; otherwise it destroys the kept debug lines and
    /// begins a new gesture.
    /// </summary>
    void OneTouchBegin(Vector3 touchPosition)
    {
        if (!processTouch) return;

        if (autoBraking)
        {
            return;
        }

        if (listOfLineRenderers != null)
        {
            for (int i = 0; i < listOfLineRenderers.Count; i++)
            {
                Destroy(listOfLineRenderers[i]);
            }
        }

        listOfLineRenderers = new List<GameObject>();

        fingerOnScreen = true;
        touchBegan = true;

        // The first-move event fires only while initState is true, that is once per Reset.
        if (initState)
        {
            FireBallFirstMove();
        }

        initState = false;
        braking = false;

        currentTouchPosition = touchPosition;
        currentTouchStartPosition = touchPosition;
        haveCurrentValues = true;
        // With havePrevValues false, the next HandleTouch only seeds the previous position from
        // this sample.
        havePrevValues = false;

        #region Touch recording
        recordTouch = true;
        recordTouchPosition = touchPosition;
        recordTouchState = UtilsOld.TouchState.touchBegin;
        #endregion
    }

    void OneTouchMove(Vector3 touchPosition)
    {
        // If touch processing is turned off mid-gesture, the gesture is ended here.
        if (!processTouch)
        {
            OneTouchEnd(touchPosition);
            return;
        }

        if (!touchBegan)
        {
            return;
        }

        // The first move after a begin uses the start position as the previous one, so its offset
        // is measured from where the finger went down.
        if (!havePrevValues)
        {
            havePrevValues = true;
            prevTouchPosition = currentTouchStartPosition;
        }

        currentTouchPosition = touchPosition;
        haveCurrentValues = true;
    }

    void OneTouchEnd(Vector3 touchPosition)
    {        
        // The touchBegan guard ignores an end without a begin and a repeated end.
        if (!touchBegan) return;
        touchBegan = false;

        fingerOnScreen = false;
        braking = false;

        // The final position is stored as a sample, so HandleTouch still applies the last stretch
        // of movement on the next step.
        currentTouchPosition = touchPosition;
        haveCurrentValues = true;

        #region Touch recording
        recordTouch = true;
        recordTouchPosition = touchPosition;
        recordTouchState = UtilsOld.TouchState.touchEnd;
        #endregion
    }
    #endregion

    #region Gameplay recording
    /// <summary>
    /// Used for replay: the body is made kinematic and moved with MovePosition and MoveRotation,
    /// while the cached velocities are set for code that reads them, such as heading tracking.
    /// </summary>
    public void SetManualData(Vector3 position_, Quaternion rotation_, Vector3 velocity_, Vector3 angularVelocity_)
    {
        isActive = true; rigidbody.isKinematic = true;
        rigidbody.MovePosition(position_);
        rigidbody.MoveRotation(rotation_);
        velocity = velocity_; angularVelocity = angularVelocity_;
        velocityMagnitude = velocity.magnitude; angularVelocityMagnitude = angularVelocity.magnitude;
    }

    /// <summary>
    /// Returns the transform pose and cached velocities; the touch flag is reported once and then
    /// cleared.
    /// </summary>
    public void GetRecordData(out Vector3 recPosition, out Quaternion recRotation, out Vector3 recVelocity, out Vector3 recAngularVelocity, out bool recTouch, out Vector3 recTouchPosition, out UtilsOld.TouchState recTouchState)
    {
        recPosition = rigidbody.transform.position;
        recRotation = rigidbody.transform.rotation;
        recVelocity = velocity;
        recAngularVelocity = angularVelocity;

        recTouch = recordTouch;
        recTouchPosition = recordTouchPosition;
        recTouchState = recordTouchState;

        recordTouch = false; //Set to false because it was only relevant for this particular frame ...
    }
    #endregion

    Vector3 GetRigidbodyPosition()
    {
        return rigidbody.position;
    }

    void SetRigidbodyPosition(Vector3 newPosition)
    {
        // Keeps the current rotation and cached velocities; through SetManualData this also makes
        // the ball active and kinematic.
        SetManualData(newPosition, transform.rotation, velocity, angularVelocity);
    }

    #region End of level animation trigger handler
    void LevelEndAnimationFinished()
    {
        // Forwards the finished animation to the game's finish event.
        Game.FireGameFinishEvent();
    }
    #endregion
}
