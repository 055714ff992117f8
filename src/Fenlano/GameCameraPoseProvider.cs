/*
 * Orbit camera that follows a FenlanoTarget at a yaw, pitch, distance and vertical offset held in
 * current, easing each one toward a destination at rates held in lerpFactors. Each GetPose first
 * updates the air-view state from the target's vertical motion. It then recomputes the destination
 * and rates from the target's heading and speed, moves current toward the destination, and builds
 * the pose from current. While the target rises after leaving the ground, the camera pulls back
 * and lowers its offset, and it restores the offset on landing. GameFinishCameraPoseProvider
 * reuses this path, taking over the game camera's state and slowing it nearly to a stop.
 */
using UnityEngine;
using CaltaLia;
namespace Fenlano
{
	public class GameCameraPoseProvider : CustomMonoBehaviour, ICameraPoseProvider
	{
	    public FenlanoTarget fenlanoTarget;
        public GameCameraProps destination;
        public GameCameraLerpFactors lerpFactors;
        public bool inAirView;
        public bool inAirViewAscending;
        public GameCameraProps current = new GameCameraProps ();

		/// <summary>
		/// Creates fresh prop objects and snaps both current and destination to the defaults around
		/// the target. fenlanoTarget must be assigned first.
		/// </summary>
		public void Init() {
            current = new GameCameraProps();
            destination = new GameCameraProps();
            lerpFactors = new GameCameraLerpFactors();
			Reset ();
		}

		public void Reset() {
            current.targetPosition = destination.targetPosition = fenlanoTarget.position;
            current.angleHorizontal = destination.angleHorizontal = 0;
			current.angleVertical = destination.angleVertical = GameConfig.CAMERA_ANGLE_VERTICAL;
            current.distance = destination.distance = GameConfig.CAMERA_DISTANCE;
            current.verticalOffset = destination.verticalOffset = GameConfig.CAMERA_VERTICAL_OFFSET;
            inAirView = false;
            inAirViewAscending = false;
		}

		/// <summary>
		/// Replaces only current. The destination is rebuilt from the target on the next GetPose,
		/// so the camera eases from these props toward it.
		/// </summary>
		public void SetCurrentProps(GameCameraProps currentProps) {
			current = currentProps;
		}

		public OrientedPoint GetPose() {
			UpdateViewMode ();
			UpdateCurrentValues ();
			return new OrientedPoint(GetPosition(), Quaternion.LookRotation(GetForward()));
		}

		private void UpdateViewMode()
		{
			// Air view starts only on an upward velocity above 1 that is not a jump, and ends on
			// landing. On descent it only clears the ascending flag, so later frames use the
			// descending rates.
			if (fenlanoTarget.stateAir == FenlanoTarget.StatesAir.AIR_ASCENDING)
			{
				// switch to airView
				if (!inAirView && fenlanoTarget.velocity.y > 1 && !fenlanoTarget.isJumping) {
					SwitchToAirView ();
				}
			} else if (fenlanoTarget.stateAir == FenlanoTarget.StatesAir.AIR_DESCENDING) {
				if (inAirView && inAirViewAscending) {
					inAirViewAscending = false;
				}
			} else if (fenlanoTarget.stateAir == FenlanoTarget.StatesAir.GROUND) {
				if (inAirView) {
					EndAirView ();
				}
			}
		}

		private void SwitchToAirView()
		{
			float y = fenlanoTarget.velocity.y;

			float yMax = 12;
			// Upward speed is scaled to -1..1 against 12. For example, vy 6 gives a factor of 0.5,
			// a distance of CAMERA_DISTANCE*(1+6.25) before clamping to the maximum, and an offset
			// of -9 clamped up to -5.
			float factor = Mathf.Clamp (y, -yMax, yMax) / yMax;

			destination.distance = GameConfig.CAMERA_DISTANCE + GameConfig.CAMERA_DISTANCE * ((5 * factor) * (5 * factor));
			destination.distance = Mathf.Clamp (destination.distance, GameConfig.CAMERA_DISTANCE, GameConfig.CAMERA_DISTANCE_MAX);
			destination.angleVertical = GameConfig.CAMERA_ANGLE_VERTICAL;
			destination.verticalOffset = -18 * factor;
			destination.verticalOffset = Mathf.Clamp (destination.verticalOffset, -5, GameConfig.CAMERA_VERTICAL_OFFSET);

			// Of these values, only the vertical offset and the flags outlast this call.
			// CalculateDestinationAndLerpFactors runs next in the same GetPose and, while in air
			// view, rewrites the distance, the angle and both rates.
			lerpFactors.verticalOffset = 1;
			inAirView = true;
			inAirViewAscending = true;
		}

		private void EndAirView() 
		{
			inAirView = false;
			// Only the offset goal is reset here; distance and angle return to their ground values
			// through the next destination calculation.
			destination.verticalOffset = GameConfig.CAMERA_VERTICAL_OFFSET;
			lerpFactors.verticalOffset = 1;
		}

        protected virtual void CalculateDestinationAndLerpFactors() {
            // Pitch of the heading above the horizon: level gives 0, straight up gives 90, and
            // straight down gives -90, which is clamped to -60.
            float pitchAngle = 90 - Vector3.Angle(Vector3.up, fenlanoTarget.heading);
            pitchAngle = Mathf.Clamp(pitchAngle, -60, 90);

            Vector3 OrbitCameraForward = fenlanoTarget.heading;
            OrbitCameraForward.y = 0;

            destination.targetPosition = fenlanoTarget.position;
			// Vector3.Angle gives 0 to 180, so headings with negative x are mirrored to 360 minus
			// the angle to get a full 0 to 360 yaw.
			destination.angleHorizontal = (OrbitCameraForward.x < 0) ? 360 - Vector3.Angle(Vector3.forward, OrbitCameraForward) : Vector3.Angle(Vector3.forward, OrbitCameraForward);
            destination.angleVertical = GameConfig.CAMERA_ANGLE_VERTICAL;
            // A climbing heading pitches the camera up by the same angle, except when the target
            // is on a moving object.
            if(!fenlanoTarget.isOnMovingObject)
                destination.angleVertical += pitchAngle * -1 ;
            // Simplifies to CAMERA_DISTANCE + 0.01*v*v - 0.16, so the camera backs off only above
            // speed 4. At speed 10 it sits 0.84 farther out; lower speeds clamp to the base
            // distance.
            destination.distance = GameConfig.CAMERA_DISTANCE + fenlanoTarget.velocityMagnitude * 0.02f * (fenlanoTarget.velocityMagnitude * 0.02f) * 25 - 0.16f;
            destination.distance = Mathf.Clamp (destination.distance, GameConfig.CAMERA_DISTANCE, GameConfig.CAMERA_DISTANCE_MAX);

			// A target with no horizontal speed gives a rate of 0, which CalculateCurrent handles
			// with its fixed-speed turning. Speeds above about 3.2 reach the cap of 5.
			lerpFactors.angleHorizontal = Mathf.Clamp(fenlanoTarget.velocityHorizontalSqrMagnitude * 0.5f, 0, 5);
			lerpFactors.angleVertical = Mathf.Clamp (fenlanoTarget.velocityMagnitude + 0.1f, 0, 2);
            lerpFactors.distance = 4;
            lerpFactors.verticalOffset = 6;

            // calculate lerpFactors
            if (inAirView)
			{
                // Rising: keep the base pitch, pull back with speed, and ease offset and distance
                // faster the faster the climb. |vy| is capped at 10, so the offset rate stays in
                // 0..1.
                if (inAirViewAscending)
				{
					destination.angleVertical = GameConfig.CAMERA_ANGLE_VERTICAL;
					destination.distance = GameConfig.CAMERA_DISTANCE * 1.5f + fenlanoTarget.velocityMagnitude * 0.08f;
					destination.distance = Mathf.Clamp (destination.distance, GameConfig.CAMERA_DISTANCE, GameConfig.CAMERA_DISTANCE_MAX);

					float relVelocity = fenlanoTarget.velocity.y;
					relVelocity = Mathf.Clamp (relVelocity, -10, 10);
					relVelocity = Mathf.Abs (relVelocity);

					lerpFactors.verticalOffset = relVelocity/10;
					lerpFactors.distance = relVelocity/10 * 6;

				}
				else
				{
					// Falling: follow 75% of the heading pitch, return the offset to its default,
					// and ease at half the rising rates.
					destination.angleVertical = GameConfig.CAMERA_ANGLE_VERTICAL + pitchAngle * 0.75f * -1;
					destination.verticalOffset = GameConfig.CAMERA_VERTICAL_OFFSET;
					destination.distance = GameConfig.CAMERA_DISTANCE * 1.5f + fenlanoTarget.velocityMagnitude * 0.08f;
					destination.distance = Mathf.Clamp (destination.distance, GameConfig.CAMERA_DISTANCE, GameConfig.CAMERA_DISTANCE_MAX);

					float relVelocity = fenlanoTarget.velocity.y;
					relVelocity = Mathf.Clamp (relVelocity, -10, 10);
					relVelocity = Mathf.Abs (relVelocity);

					lerpFactors.verticalOffset = relVelocity/20;
					lerpFactors.distance = relVelocity/20 * 6;
					lerpFactors.angleVertical = Mathf.Clamp (lerpFactors.angleVertical, 0, 2);
				} 
			}
		}

        private void CalculateCurrent() {
            float dT = Time.deltaTime;

            // Change shortest rotation direction if the difference is greater than 180
            // The opposite direction is shorter
            if (Mathf.Abs(current.angleHorizontal - destination.angleHorizontal) > 180) {
                if (destination.angleHorizontal > current.angleHorizontal)
                    current.angleHorizontal += 360;
                else
                    current.angleHorizontal -= 360;
            }

            // The pivot is taken straight from the destination, so the orbit centre does not lag
            // behind it.
            current.targetPosition = destination.targetPosition;

			if (lerpFactors.angleHorizontal > 0)
			{
				// Mathf.Lerp clamps its t to 0..1, and the resulting step is then capped at 5
				// degrees per frame.
				float deltaAngleHTarget = Mathf.Lerp(current.angleHorizontal, destination.angleHorizontal, dT * lerpFactors.angleHorizontal);
				float deltaAngleH = deltaAngleHTarget - current.angleHorizontal;

				if (Mathf.Abs(deltaAngleH) > 5) {
					deltaAngleH = Mathf.Sign(deltaAngleH) * 5;
					current.angleHorizontal = current.angleHorizontal + deltaAngleH;
				} else {
					current.angleHorizontal = deltaAngleHTarget;
				}
			}
			else
			{
				// With a zero rate, the angle turns at a fixed 30 degrees per second. Within 30
				// degrees it switches to closing the gap at 1 times its size per second. The step
				// is applied only while the gap is larger than the step, so the angle does not
				// overshoot.
				float deltaAngleH = dT * 30 * Mathf.Sign(destination.angleHorizontal - current.angleHorizontal);

				if (Mathf.Abs(current.angleHorizontal - destination.angleHorizontal) < 30) {
					deltaAngleH = dT * 1 * (destination.angleHorizontal - current.angleHorizontal);
				}


				if (Mathf.Abs (current.angleHorizontal - destination.angleHorizontal) > Mathf.Abs (deltaAngleH)) {
					current.angleHorizontal += deltaAngleH;
				}
			}

            current.angleVertical = Mathf.Lerp(current.angleVertical, destination.angleVertical, dT * lerpFactors.angleVertical);
            // The distance step is capped at 20% of the gap per frame, so a long frame cannot snap
            // the distance.
            current.distance = Mathf.Lerp(current.distance, destination.distance, Mathf.Clamp(dT * lerpFactors.distance,0,0.2f));
            current.verticalOffset = Mathf.Lerp(current.verticalOffset, destination.verticalOffset, dT * lerpFactors.verticalOffset);
        }

		private void UpdateCurrentValues()
		{
            CalculateDestinationAndLerpFactors();
            CalculateCurrent();
		}

		private Vector3 GetForward()
		{
            return Quaternion.Euler(current.angleVertical, current.angleHorizontal, 0) * Vector3.forward;
		}

		private Vector3 GetPosition()
		{
            // Places the camera along the arm (0, 1, -distance), rotated by pitch and yaw and
            // offset from the target, then raises it by verticalOffset along world up.
            return (Quaternion.Euler(current.angleVertical, current.angleHorizontal, 0) * new Vector3(0.0f, 1.0f, -current.distance) + current.targetPosition) + Vector3.up * current.verticalOffset;
		}
	}

	public class GameFinishCameraPoseProvider : GameCameraPoseProvider
    {
		public GameCameraPoseProvider gamePoseProvider;

		/// <summary>
		/// Copies state from the game provider, so the finish camera starts from where the game
		/// camera is.
		/// </summary>
		public void SyncWithGamePoseProvider() {
			current = gamePoseProvider.current;
            destination = gamePoseProvider.destination;
            lerpFactors = gamePoseProvider.lerpFactors;
            inAirView = gamePoseProvider.inAirView;
            inAirViewAscending = gamePoseProvider.inAirViewAscending;
		}

        protected override void CalculateDestinationAndLerpFactors()
        {
 	        base.CalculateDestinationAndLerpFactors();
            // The pivot creeps toward the target at 1 unit per second, because CalculateCurrent
            // then copies this destination straight into current.
            destination.targetPosition = Vector3.MoveTowards(current.targetPosition, destination.targetPosition, Time.deltaTime);
            lerpFactors.angleHorizontal *= 0.05f;
            lerpFactors.angleVertical *= 0.05f;
            // Zero rates make Mathf.Lerp return the current values, freezing distance and offset,
            // while turning continues at 5% of the game rates.
            lerpFactors.distance = 0;
            lerpFactors.verticalOffset = 0;
        }
    }
}
