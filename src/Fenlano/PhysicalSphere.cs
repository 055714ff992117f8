/******************
 * Fenlano sphere
 * 
 */
using System;
using System.Collections.Generic;
using CaltaLia;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Fenlano
{
	/// <summary>
	/// Rolls a Rigidbody sphere under player input and publishes its state. Each FixedUpdate runs
	/// in a fixed order: refresh the ground, air and slippery flags, refresh the cached velocities,
	/// apply input forces, add extra downward pull on the ground, copy the results into
	/// fenlanoTarget, then clamp the velocity. Contacts are tracked in an ActiveCollisions set,
	/// which feeds the ground normal, the slippery flag and any moving platform. Trigger entries
	/// are routed to events by tag.
	/// </summary>
	public class PhysicalSphere : MonoBehaviour
	{
		public delegate void SphereFirstTouchHandler();

		public delegate void FinishTriggerEnterHandler(Collider collider);

		public delegate void CheckpointV2TriggerEnterHandler(Collider collider);

		public delegate void CheckpointTriggerEnterHandler(Collider collider);

		public delegate void SpawnpointTriggerEnterHandler(Collider collider);

		public delegate void KeyTriggerEnterHandler(Collider collider);

		public delegate void CollectableTriggerEnterHandler(Collider collider);

		public delegate void SphereCollisionHandler(Collision collisionInfo);

		public GameInputProcessor inputProcessor;
		/// <summary>
		/// Shared output object, but also read back here: its groundNormal is the axis that every
		/// steering rotation turns about.
		/// </summary>
		public FenlanoTarget fenlanoTarget;
		[HideInInspector] public bool allowInput = true;
		public float maxTopSpeed = 25.5f;
		public float topSpeed = 11f;
		public float handling = 1.25f;
		public float gripNormal = 0.9f;
		public float gripSlippery = 0.1f;
		public float jumpPower = 5f;
		public float forceLimitAir = 68f;
		/// <summary>
		/// Consecutive non-grounded FixedUpdate steps allowed before isInAir is set. For those
		/// first five steps neither the ground nor the air branch applies input forces.
		/// </summary>
		private int inAirFrameThreshold = 5;
		/// <summary>
		/// Output buffers passed to GetCollisionsWithLayerMask: one for Ground-layer contacts and
		/// one for MovingObjects-layer contacts.
		/// </summary>
		private List<Collision> cachedCollisions = new List<Collision>();
		private List<Collision> movingObjectsCollisions = new List<Collision>();
		private ActiveCollisions _activeCollisions;
		private Rigidbody rigidBody;
		private SphereCollider theCollider;
		private bool isOnGround;
		private bool isOnSlippery;
		private bool isInAir;
		private float velocityMagnitude;
		private float relativeVelocityMagnitude;
		private int inAirDirection;
		private int inAirFrameCount;
		private Vector3 inAirPreviousPosition;
		private Rigidbody relativeMovingBody;
		private bool isActive;
		private bool isInteractable;
		/// <summary>
		/// Stays true until input is first applied after Init or Reset, so OnSphereFirstTouch fires
		/// once per run.
		/// </summary>
		private bool sphereNotTouched = true;
		private Vector3 heading = Vector3.forward;
		/// <summary>
		/// +1 while the sphere moves roughly along heading and -1 while it reverses. It is flipped
		/// only on the D-pad input path.
		/// </summary>
		private int headingDirection = 1;
		private Vector3 velocity = Vector3.zero;
		private Vector3 angularVelocity = Vector3.zero;
		private Vector3 relativeVelocity = Vector3.zero;

		/// <summary>
		/// Each Min/Max pair is interpolated by the handling value. Steering values are degrees per
		/// second and are multiplied by fixedDeltaTime before use.
		/// </summary>
		[Header("D-Pad values")] public float groundAccelerationMin = 80f;
		public float groundAccelerationMax = 120f;
		public float groundSteeringMin = 100f;
		public float groundSteeringMax = 150f;
		public float groundSteeringAngularMin = 120f;
		public float groundSteeringAngularMax = 200f;
		public float slipperyAccelerationMin = 80f;
		public float slipperyAccelerationMax = 120f;
		public float slipperySteeringMin = 8f;
		public float slipperySteeringMax = 12f;
		public float slipperySteeringAngularMin = 200f;
		public float slipperySteeringAngularMax = 200f;
		public float airAccelerationMin = 10f;
		public float airAccelerationMax = 20f;
		public float airSteeringMin = 20f;
		public float airSteeringMax = 40f;
		public float airSteeringAngularMin = 25f;
		public float airSteeringAngularMax = 50f;

		public event SphereFirstTouchHandler OnSphereFirstTouch;

		public event FinishTriggerEnterHandler OnFinishTriggerEnter;

		public event CheckpointV2TriggerEnterHandler OnCheckpointV2TriggerEnter;

		public event CheckpointTriggerEnterHandler OnCheckpointTriggerEnter;

		public event SpawnpointTriggerEnterHandler OnSpawnpointTriggerEnter;

		public event KeyTriggerEnterHandler OnKeyTriggerEnter;

		public event CollectableTriggerEnterHandler OnCollectableTriggerEnter;

		public event SphereCollisionHandler OnSphereCollision;

		public ActiveCollisions activeCollisions => _activeCollisions;

		private void Awake()
		{
			Init();
		}

		/// <summary>
		/// Copies the transform position every rendered frame, so fenlanoTarget.position also
		/// follows the transform between physics steps.
		/// </summary>
		private void Update()
		{
			if (isActive)
				SyncFenlanoTargetOnUpdate();
		}

		/// <summary>
		/// Order matters: UpdateStates decides ground or air before UpdatePhysicalProperties
		/// refreshes the heading and relative velocity that HandleInput reads. Sync then publishes
		/// what this step computed. The final clamp acts on the Rigidbody velocity as left by
		/// steering. Forces added this step are integrated by the physics step that follows.
		/// </summary>
		private void FixedUpdate()
		{
			if (isActive)
			{
				rigidBody.mass = GameConfig.BALL_MASS;
				rigidBody.maxAngularVelocity = 53f;
				UpdateStates();
				UpdatePhysicalProperties();
				if (isInteractable)
					HandleInput();
				ApplyFakeGravityIfOnGround();
				SyncFenlanoTargetOnFixedUpdate();
				rigidBody.velocity = Vector3.ClampMagnitude(rigidBody.velocity, GameConfig.VELOCITY_LIMIT);
			}
		}

		/// <summary>
		/// isActive starts false, so FixedUpdate and Update do nothing until SetActive(true).
		/// Physical properties and the ground normal are seeded here so fenlanoTarget holds sane
		/// values before the first step.
		/// </summary>
		private void Init()
		{
			gameObject.layer = Layers.FenlanoSphere;
			allowInput = true;
			isActive = false;
			sphereNotTouched = true;
			theCollider = gameObject.GetComponent<SphereCollider>();
			_activeCollisions = new ActiveCollisions();
			rigidBody = GetComponent<Rigidbody>();
			SetPhysicalProperties();
			UpdatePhysicalProperties();
			UpdateGroundNormal();
			TemporaryTerrain.OnTemporaryTerrainDisappeared += OnTemporaryTerrainDisappeared;
		}

		/// <summary>
		/// Teleports the sphere with all motion cleared. It sets both the transform and the
		/// Rigidbody so the pose holds immediately. heading is reset to the given forward, pointing
		/// ahead.
		/// </summary>
		public void SetToPositionAndOrientation(OrientedPoint positionAndOrientation)
		{
			rigidBody.velocity = Vector3.zero;
			rigidBody.angularVelocity = Vector3.zero;
			var position = positionAndOrientation.position;
			transform.position = (rigidBody.position = position);
			var rotation = positionAndOrientation.rotation;
			transform.rotation = (rigidBody.rotation = rotation);
			heading = positionAndOrientation.forward;
			headingDirection = 1;
		}

		/// <summary>
		/// Extra downward acceleration that grows with speed: at 3 it adds 6 and from 10 upward it
		/// stays at 20. ForceMode.Acceleration makes it independent of mass.
		/// </summary>
		private void ApplyFakeGravityIfOnGround()
		{
			if (isOnGround)
			{
				var force = Vector3.down * Mathf.Clamp(velocityMagnitude, 0.0f, 10.0f) * 2.0f;
				rigidBody.AddForce(force, ForceMode.Acceleration);
			}
		}

		/// <summary>
		/// Air timing example: leaving the ground, inAirFrameCount counts 1 to 5 with no air state.
		/// On the sixth step the state becomes AIR_ASCENDING with inAirDirection 1. If that same
		/// step's height is lower than the last, it switches straight to AIR_DESCENDING. Mathf.Sign
		/// returns 1 for 0, so a level step counts as rising. Nothing sets AIR_ASCENDING again
		/// until the sphere lands.
		/// </summary>
		private void UpdateStates()
		{
			isOnGround = IsGrounded();
			isOnSlippery = IsOnSlippery();
			if (isOnGround)
			{
				fenlanoTarget.stateAir = FenlanoTarget.StatesAir.GROUND;
				inAirFrameCount = 0;
				isInAir = false;
			}
			else
			{
				inAirFrameCount++;
			}

			if (inAirFrameCount > inAirFrameThreshold)
			{
				if (!isInAir)
				{
					inAirDirection = 1;
					fenlanoTarget.stateAir = FenlanoTarget.StatesAir.AIR_ASCENDING;
				}

				isInAir = true;
			}

			if (isInAir)
			{
				var num = (int) Mathf.Sign(transform.position.y - inAirPreviousPosition.y);
				if (inAirDirection >= 0 && num < 0)
					fenlanoTarget.stateAir = FenlanoTarget.StatesAir.AIR_DESCENDING;
				inAirDirection = num;
			}

			// Recorded on every step, grounded or not, so the first airborne comparison uses the
			// height from the previous step.
			inAirPreviousPosition = transform.position;
		}

		/// <summary>
		/// On the D-pad path (INPUT_TYPE above 1), headingDirection flips when the velocity turns
		/// more than 90° away from heading, and back when it returns. relativeMovingBody must be
		/// refreshed before GetRelativeVelocity reads it. heading is only rebuilt above 0.001
		/// speed, so a stopped sphere keeps its last heading.
		/// </summary>
		private void UpdatePhysicalProperties()
		{
			if (GameConfig.INPUT_TYPE > 1)
			{
				if (Vector3.Angle(heading, rigidBody.velocity) > 90.0 && headingDirection > 0)
					headingDirection *= -1;
				if (Vector3.Angle(heading, rigidBody.velocity) < 90.0 && headingDirection < 0)
					headingDirection *= -1;
			}

			velocity = rigidBody.velocity;
			velocityMagnitude = velocity.magnitude;
			angularVelocity = rigidBody.angularVelocity;
			relativeMovingBody = GetRelativeMovingBody();
			GetRelativeVelocity(out relativeVelocity, out relativeVelocityMagnitude);
			if (velocityMagnitude > 9.99999974737875E-4)
				heading = velocity.normalized * headingDirection;
		}

		private void SetPhysicalProperties()
		{
			rigidBody.maxAngularVelocity = 53f;
			rigidBody.mass = GameConfig.BALL_MASS;
			rigidBody.drag = GameConfig.BALL_DRAG;
			rigidBody.angularDrag = GameConfig.BALL_DRAG * 3f;
		}

		/// <summary>
		/// Discards any pending input, then rebuilds and publishes state. After
		/// RemoveAllCollisions, UpdateGroundNormal falls back to Vector3.up. forceLimitAir becomes
		/// the ground limit scaled by the air/ground power ratio: if air power were half of ground
		/// power, the air limit would be half the ground limit.
		/// </summary>
		public void Reset()
		{
			inputProcessor.ConsumeFenlanoInput();
			inputProcessor.ConsumeTap();
			UpdatePhysicalProperties();
			SyncFenlanoTargetOnUpdate();
			_activeCollisions.RemoveAllCollisions();
			UpdateGroundNormal();
			SyncFenlanoTargetOnFixedUpdate();
			sphereNotTouched = true;
			fenlanoTarget.stateAir = FenlanoTarget.StatesAir.GROUND;
			forceLimitAir = GameConfig.FORCE_LIMIT_GROUND * (GameConfig.FORCE_POWER_AIR / GameConfig.FORCE_POWER_GROUND);
		}

		/// <summary>
		/// On INPUT_TYPE 1 both force methods are called, and each checks its own flag. isInAir is
		/// cleared whenever the sphere is grounded, so at most one of them acts. The first-touch
		/// event fires on any non-zero input, even when no force was applied.
		/// </summary>
		private void HandleInput()
		{
			if (allowInput)
			{
				if (GameConfig.INPUT_TYPE == 1)
				{
					var num = inputProcessor.ConsumeFenlanoInput();
					if (num != Vector3.zero)
					{
						ApplyGroundForce(num);
						ApplyAirForce(num);
						CheckSphereFirstTouch();
					}
				}
				else
				{
					var input = inputProcessor.GetCurrentInput();
					if (HaveDPadInput(input))
					{
						HandleDPadInputOnGround(input);
						HandleDPadInputInAir(input);
						CheckSphereFirstTouch();
					}
				}
			}
		}

		private void CheckSphereFirstTouch()
		{
			if (sphereNotTouched)
			{
				sphereNotTouched = false;
				FireSphereFirstTouch();
			}
		}

		/// <summary>
		/// Dead zone of 1e-5 on each axis; either axis past it counts as input.
		/// </summary>
		private bool HaveDPadInput(Vector2 input)
		{
			return input.x > 9.99999974737875E-6 || input.x < -9.99999974737875E-6 ||
			       input.y > 9.99999974737875E-6 || input.y < -9.99999974737875E-6;
		}

		/// <summary>
		/// Steering example with a handling value of 0.5: ground steering is 125°/s. It is eased
		/// toward half that as the relative speed nears 26, and Lerp holds it at half beyond that.
		/// At speed 13 it is 93.75°/s, times fixedDeltaTime and the x input. A handling value above
		/// 1 saturates at Max because Mathf.Lerp clamps t. On slippery ground the angular rate is
		/// not eased, since both of its ends are equal.
		/// </summary>
		private void HandleDPadInputOnGround(Vector2 input)
		{
			if (isOnGround)
			{
				var handlingValue = GetHandlingValue();
				var steerValue = GetSteerValue(input);
				if (steerValue != 0.0)
				{
					float num1;
					if (isOnSlippery)
					{
						num1 = Mathf.Lerp(slipperySteeringMin, slipperySteeringMax, handlingValue);
						var num3 = num1 / 2f;
						var num4 = Time.fixedDeltaTime * Mathf.Lerp(num1, num3, relativeVelocityMagnitude / 26f);
						SteerVelocity(steerValue * num4);
						num1 = Mathf.Lerp(slipperySteeringAngularMin, slipperySteeringAngularMax, handlingValue);
						num3 = num1;
						var num5 = Time.fixedDeltaTime * Mathf.Lerp(num1, num3, relativeVelocityMagnitude / 26f);
						SteerAngularVelocity(steerValue * num5);
					}
					else
					{
						num1 = Mathf.Lerp(groundSteeringMin, groundSteeringMax, handlingValue);
						var num6 = num1 / 2f;
						var num7 = Time.fixedDeltaTime * Mathf.Lerp(num1, num6, relativeVelocityMagnitude / 26f);
						SteerVelocity(steerValue * num7);
						num1 = Mathf.Lerp(groundSteeringAngularMin, groundSteeringAngularMax, handlingValue);
						num6 = num1 / 2f;
						var num8 = Time.fixedDeltaTime * Mathf.Lerp(num1, num6, relativeVelocityMagnitude / 26f);
						SteerAngularVelocity(steerValue * num8);
					}
				}

				// The push along heading is split by grip. A fraction grip goes into force, and
				// the rest becomes rolling torque about cross(up, push). With gripNormal 0.9 that
				// is 90% force and 10% torque; with gripSlippery 0.1 the split is reversed.
				var directionValue = GetAccelerateDirectionValue(input);
				if (directionValue != 0.0)
				{
					var gripValue = GetGripValue();
					var num2 = isOnSlippery
						? Mathf.Lerp(slipperyAccelerationMin, slipperyAccelerationMax, handlingValue)
						: Mathf.Lerp(groundAccelerationMin, groundAccelerationMax, handlingValue);
					var vector = heading * num2 * directionValue * GetForceAttenuator(relativeVelocityMagnitude);
					rigidBody.AddForce(vector * gripValue);
					var num9 = 1f - gripValue;
					if (num9 > 0.0)
					{
						var torque = Vector3.Cross(Vector3.up, vector * num9);
						rigidBody.AddTorque(torque);
					}
				}
			}
		}

		/// <summary>
		/// Same scheme as on the ground, using the air values. Angular steering is never eased by
		/// speed here, because num2 equals num1.
		/// </summary>
		private void HandleDPadInputInAir(Vector2 input)
		{
			if (isInAir)
			{
				var handlingValue = GetHandlingValue();
				var steerValue = GetSteerValue(input);
				if (steerValue != 0.0)
				{
					var num1 = Mathf.Lerp(airSteeringMin, airSteeringMax, handlingValue);
					var num2 = num1 / 2f;
					var num3 = Time.fixedDeltaTime * Mathf.Lerp(num1, num2, relativeVelocityMagnitude / 26f);
					SteerVelocity(steerValue * num3);
					num1 = Mathf.Lerp(airSteeringAngularMin, airSteeringAngularMax, handlingValue);
					num2 = num1;
					var num4 = Time.fixedDeltaTime * Mathf.Lerp(num1, num2, relativeVelocityMagnitude / 26f);
					SteerAngularVelocity(steerValue * num4);
				}

				var directionValue = GetAccelerateDirectionValue(input);
				if (directionValue != 0.0)
				{
					var gripValue = GetGripValue();
					var num5 = Mathf.Lerp(airAccelerationMin, airAccelerationMax, handlingValue);
					var vector = heading * num5 * directionValue * GetForceAttenuator(relativeVelocityMagnitude);
					rigidBody.AddForce(vector * gripValue);
					var num6 = 1f - gripValue;
					if (num6 > 0.0)
					{
						var torque = Vector3.Cross(Vector3.up, vector * num6);
						rigidBody.AddTorque(torque);
					}
				}
			}
		}

		private float GetSteerValue(Vector2 input)
		{
			return input.x;
		}

		private float GetAccelerateDirectionValue(Vector2 input)
		{
			return input.y;
		}

		/// <summary>
		/// Rotates the spin about the ground normal. It is skipped when the linear speed is 0.0001
		/// or below.
		/// </summary>
		private void SteerAngularVelocity(float angles)
		{
			var quaternion = Quaternion.AngleAxis(angles, fenlanoTarget.groundNormal);
			if (velocityMagnitude > 0.0001)
				rigidBody.angularVelocity = quaternion * rigidBody.angularVelocity;
		}

		/// <summary>
		/// heading rotates even when the sphere is stopped, so steering in place still turns the
		/// direction the next push will take.
		/// </summary>
		private void SteerVelocity(float angles)
		{
			var quaternion = Quaternion.AngleAxis(angles, fenlanoTarget.groundNormal);
			if (velocityMagnitude > 0.0001)
				rigidBody.velocity = quaternion * rigidBody.velocity;
			heading = quaternion * heading;
		}

		private float GetGripValue()
		{
			return Mathf.Clamp01(isOnSlippery ? gripSlippery : gripNormal);
		}

		/// <summary>
		/// t runs from 0 at rest to 1 at maxTopSpeed and above; at 12.75 it is 0.5. The result goes
		/// from HANDLING_MIN to handling, and is not limited to 0..1.
		/// </summary>
		private float GetHandlingValue()
		{
			var t = Mathf.Lerp(0.0f, 1f, relativeVelocityMagnitude / maxTopSpeed);
			return Mathf.Lerp(GameConfig.HANDLING_MIN, handling, t);
		}

		/// <summary>
		/// Velocity relative to the first moving-object rigidbody being touched. With no such body,
		/// the absolute velocity is used.
		/// </summary>
		private void GetRelativeVelocity(out Vector3 relativeVelocity, out float relativeVelocityMagnitude)
		{
			relativeVelocity = velocity;
			relativeVelocityMagnitude = velocityMagnitude;
			if ((bool) relativeMovingBody)
			{
				relativeVelocity = velocity - relativeMovingBody.velocity;
				relativeVelocityMagnitude = relativeVelocity.magnitude;
			}
		}

		/// <summary>
		/// Near 1 for most of the speed range, then drops sharply. At 0 the result is 1 and at half
		/// topSpeed it is about 0.976. At topSpeed the tan argument is 23.187023/15 ≈ 1.5458 rad,
		/// tan ≈ 40, so the result is about 0. The clamp keeps the argument below the tan pole at
		/// π/2, so the result never turns negative.
		/// </summary>
		private float GetForceAttenuator(float velocityMagnitude)
		{
			var num = 1f / (topSpeed / 23.187023f);
			return 1f - Mathf.Tan(Mathf.Clamp(velocityMagnitude, 0f, topSpeed) / 15f * num) / 40f;
		}

		/// <summary>
		/// The force is scaled by the handling value and capped at
		/// forceLimitAir*handling/HANDLING_MAX. The torque uses the raw input times
		/// TORQUE_POWER_AIR, with no cap.
		/// </summary>
		private void ApplyAirForce(Vector3 fenlanoInput)
		{
			if (isInAir)
			{
				var handlingValue = GetHandlingValue();
				var vector = GetConstrainedForceAir(fenlanoInput) * handlingValue;
				vector = Vector3.ClampMagnitude(vector, forceLimitAir * handling / GameConfig.HANDLING_MAX);
				rigidBody.AddForce(vector);
				var torque = Vector3.Cross(Vector3.up, fenlanoInput * GameConfig.TORQUE_POWER_AIR) * handlingValue;
				rigidBody.AddTorque(torque);
			}
		}

		/// <summary>
		/// The grip split matches the D-pad path. Only the grip share is capped at
		/// FORCE_LIMIT_GROUND*handling/HANDLING_MAX; the slip share goes to torque uncapped.
		/// </summary>
		private void ApplyGroundForce(Vector3 fenlanoInput)
		{
			if (isOnGround)
			{
				var gripValue = GetGripValue();
				var handlingValue = GetHandlingValue();
				var constrainedForceGround = GetConstrainedForceGround(fenlanoInput);
				var vector = constrainedForceGround * gripValue * handlingValue;
				vector = Vector3.ClampMagnitude(vector, GameConfig.FORCE_LIMIT_GROUND * handling / GameConfig.HANDLING_MAX);
				rigidBody.AddForce(vector);
				var num = 1f - gripValue;
				if (num > 0.0)
				{
					var torque = Vector3.Cross(Vector3.up, constrainedForceGround * num * handlingValue);
					rigidBody.AddTorque(torque);
				}
			}
		}

		/// <summary>
		/// Converts the input into a frame whose forward is the relative velocity and attenuates
		/// only a positive forward part. Sideways and braking parts pass unchanged. Below a
		/// relative speed of 0.2, an input shorter than 4 is multiplied by speed+0.02: 0.02 at rest
		/// and 0.12 at 0.1.
		/// </summary>
		private Vector3 GetConstrainedForceAir(Vector3 fenlanoInput)
		{
			var vector = fenlanoInput * GameConfig.FORCE_POWER_AIR;
			var orientedPoint = new OrientedPoint(rigidBody.transform.position, Quaternion.identity);
			if (relativeVelocity != Vector3.zero)
				orientedPoint.forward = relativeVelocity;
			var forwardVector = orientedPoint.InverseTransformDirection(vector);
			if (forwardVector.z > 0.0)
				forwardVector.z = GetForceAttenuator(relativeVelocityMagnitude) * forwardVector.z;
			vector = orientedPoint.TransformDirection(forwardVector);
			if (relativeVelocityMagnitude < 0.200000002980232 && fenlanoInput.magnitude < 4.0)
			{
				var num = relativeVelocityMagnitude + 0.02f;
				vector *= num;
			}

			return vector;
		}

		/// <summary>
		/// Same shaping as GetConstrainedForceAir, with FORCE_POWER_GROUND as the base power.
		/// </summary>
		private Vector3 GetConstrainedForceGround(Vector3 fenlanoInput)
		{
			var vector = fenlanoInput * GameConfig.FORCE_POWER_GROUND;
			var orientedPoint = new OrientedPoint(rigidBody.transform.position, Quaternion.identity);
			if (relativeVelocity != Vector3.zero)
				orientedPoint.forward = relativeVelocity;
			var forwardVector = orientedPoint.InverseTransformDirection(vector);
			if (forwardVector.z > 0.0)
				forwardVector.z = GetForceAttenuator(relativeVelocityMagnitude) * forwardVector.z;
			vector = orientedPoint.TransformDirection(forwardVector);
			if (relativeVelocityMagnitude < 0.200000002980232 && fenlanoInput.magnitude < 4.0)
			{
				var num = relativeVelocityMagnitude + 0.02f;
				vector *= num;
			}

			return vector;
		}

		/// <summary>
		/// Each contact change updates the tracked set and then the ground normal. Only entry
		/// raises OnSphereCollision.
		/// </summary>
		private void OnCollisionEnter(Collision collisionInfo)
		{
			_activeCollisions.TryToAddCollision(collisionInfo, false);
			UpdateGroundNormal();
			FireSphereCollision(collisionInfo);
		}

		private void OnCollisionStay(Collision collisionInfo)
		{
			_activeCollisions.TryToAddCollision(collisionInfo, true);
			UpdateGroundNormal();
		}

		private void OnCollisionExit(Collision collisionInfo)
		{
			_activeCollisions.TryToRemoveCollision(collisionInfo);
			UpdateGroundNormal();
		}

		/// <summary>
		/// Subscribed in Init. It drops contacts with a vanishing temporary terrain collider and
		/// recomputes the normal.
		/// </summary>
		private void OnTemporaryTerrainDisappeared(Collider collider)
		{
			_activeCollisions.TryToRemoveCollisionCollider(collider);
			UpdateGroundNormal();
		}

		/// <summary>
		/// If there are contacts but none on the Ground layer, groundNormal keeps its previous
		/// value instead of resetting to up.
		/// </summary>
		private void UpdateGroundNormal()
		{
			if (activeCollisions.GetCollisionsCount() > 0)
			{
				activeCollisions.GetCollisionsWithLayerMask(Layers.Ground, cachedCollisions);
				if (cachedCollisions.Count > 0)
					fenlanoTarget.groundNormal = GetClosestNormalToUp(cachedCollisions);
			}
			else
			{
				fenlanoTarget.groundNormal = Vector3.up;
			}
		}

		private Rigidbody GetRelativeMovingBody()
		{
			if (activeCollisions.GetCollisionsCount() > 0)
			{
				activeCollisions.GetCollisionsWithLayerMask(Layers.MovingObjects, movingObjectsCollisions);
				if (movingObjectsCollisions.Count > 0)
					return movingObjectsCollisions[0].rigidbody;
			}

			return null;
		}

		/// <summary>
		/// Returns the contact normal with the largest dot product with up, which is the flattest
		/// surface. If no contact beats -1 (for example, only contacts pointing straight down), up
		/// is returned.
		/// </summary>
		private Vector3 GetClosestNormalToUp(List<Collision> collisions)
		{
			var maxDot = -1f;
			var normal = Vector3.up;
			var count = collisions.Count;
			for (var index1 = 0; index1 < count; ++index1)
			{
				var collision = collisions[index1];
				var contacts = collision.contacts;
				var length1 = contacts.Length;
				for (var index2 = 0; index2 < length1; ++index2)
				{
					var contactPoint = contacts[index2];
					var num = Vector3.Dot(Vector3.up, contactPoint.normal);
					if (num > maxDot)
					{
						maxDot = num;
						normal = contactPoint.normal;
					}
				}
			}

			return normal;
		}

		private void SyncFenlanoTargetOnUpdate()
		{
			fenlanoTarget.position = transform.position;
		}

		/// <summary>
		/// velocityMagnitude is the full 3D speed, while the horizontal squared magnitude drops y.
		/// isOnMovingObject is true only when a moving-object contact has a rigidbody.
		/// </summary>
		private void SyncFenlanoTargetOnFixedUpdate()
		{
			fenlanoTarget.position = rigidBody.position;
			fenlanoTarget.velocity = rigidBody.velocity;
			fenlanoTarget.angularVelocity = angularVelocity;
			fenlanoTarget.relativeVelocity = relativeVelocity;
			fenlanoTarget.relativeVelocityMagnitude = relativeVelocityMagnitude;
			fenlanoTarget.heading = heading;
			fenlanoTarget.headingDirection = headingDirection;
			var vector3 = rigidBody.velocity;
			vector3.y = 0.0f;
			fenlanoTarget.velocityMagnitude = fenlanoTarget.velocity.magnitude;
			fenlanoTarget.velocityHorizontalSqrMagnitude = vector3.sqrMagnitude;
			fenlanoTarget.isOnMovingObject = (bool) relativeMovingBody;
			fenlanoTarget.isOnSlippery = isOnSlippery;
		}

		/// <summary>
		/// Overlap test with a radius 5% larger than the collider against the Ground layer. It is
		/// separate from the tracked contacts that set the ground normal.
		/// </summary>
		private bool IsGrounded()
		{
			return Physics.CheckSphere(transform.position, theCollider.radius * 1.05f, Layers.Ground.value);
		}

		private bool IsOnSlippery()
		{
			return _activeCollisions.HasCollisionWithTag("Slippery");
		}

		private void FireCheckpointV2TriggerEnter(Collider collider)
		{
			if (OnCheckpointV2TriggerEnter != null)
				OnCheckpointV2TriggerEnter(collider);
		}

		private void FireCheckpointTriggerEnter(Collider collider)
		{
			if (OnCheckpointTriggerEnter != null)
				OnCheckpointTriggerEnter(collider);
		}

		private void FireSpawnpointTriggerEnter(Collider collider)
		{
			if (OnSpawnpointTriggerEnter != null)
				OnSpawnpointTriggerEnter(collider);
		}

		private void FireCollectableTriggerEnter(Collider collider)
		{
			if (OnCollectableTriggerEnter != null)
				OnCollectableTriggerEnter(collider);
		}

		private void FireKeyTriggerEnter(Collider collider)
		{
			if (OnKeyTriggerEnter != null)
				OnKeyTriggerEnter(collider);
		}

		private void FireFinishTriggerEntered(Collider collider)
		{
			if (OnFinishTriggerEnter != null)
				OnFinishTriggerEnter(collider);
		}

		/// <summary>
		/// Tags are tested in this order and only the first match fires. A collider with none of
		/// these tags raises nothing.
		/// </summary>
		private void OnTriggerEnter(Collider collider)
		{
			if (collider.CompareTag("Collectable"))
				FireCollectableTriggerEnter(collider);
			else if (collider.CompareTag("Finish"))
				FireFinishTriggerEntered(collider);
			else if (collider.CompareTag("CheckpointV2"))
				FireCheckpointV2TriggerEnter(collider);
			else if (collider.CompareTag("Checkpoint"))
				FireCheckpointTriggerEnter(collider);
			else if (collider.CompareTag("Spawnpoint"))
				FireSpawnpointTriggerEnter(collider);
			else if (collider.CompareTag("LevelKey"))
				FireKeyTriggerEnter(collider);
		}

		private void FireSphereFirstTouch()
		{
			if (OnSphereFirstTouch != null)
				OnSphereFirstTouch();
		}

		private void FireSphereCollision(Collision collisionInfo)
		{
			if (OnSphereCollision != null)
				OnSphereCollision(collisionInfo);
		}

		/// <summary>
		/// An inactive sphere is kinematic with its motion zeroed, and those zeros are published so
		/// fenlanoTarget does not keep stale velocities.
		/// </summary>
		public void SetActive(bool active)
		{
			isActive = active;
			if (rigidBody)
			{
				rigidBody.isKinematic = !active;
				if (!active)
				{
					rigidBody.velocity = Vector3.zero;
					rigidBody.angularVelocity = Vector3.zero;
					UpdatePhysicalProperties();
					SyncFenlanoTargetOnFixedUpdate();
				}
			}
		}

		/// <summary>
		/// Pending input is discarded so anything buffered before the change is not applied.
		/// </summary>
		public void SetInteractable(bool state)
		{
			isInteractable = state;
			inputProcessor.ConsumeFenlanoInput();
		}
	}
}
