/*
 * Moves a rigidbody along a polyline of oriented points, using a small state machine of delay,
 * move and pause actions that FixedUpdate steps. A level reset puts the platform at startT on the
 * path and picks the first action. A level start sets isActive, so timing begins from that point.
 * Each move turns elapsed time into a 0–1 parameter, shapes it with the forward or backward curve
 * and blends between neighbouring path points. At the end of a move, UpdateAction inserts any
 * pause, then flips direction for yoyo or keeps it for rewind.
 */
namespace Fenlano {
	using UnityEngine;

	public class MovingPlatform : MonoBehaviour {
		public enum LoopType {
			yoyo,
			rewind
		}

		private enum ActionType {
			none,
			delay,
			move,
			pause
		}

		public new Rigidbody rigidbody;

		/// <summary>
		/// Needs at least two points, because GetPlatformLocation reads path[i + 1].
		/// </summary>
		public OrientedPoint[] path;

		public float startDelay;

		/// <summary>
		/// Positive runs forward along the path; any other value runs backwards with the backward
		/// duration, curve and pause.
		/// </summary>
		public int startDirection;

		public float startT;

		public LoopType loopType;

		public float forwardDuration;

		public CurveType forwardCurve;

		public float forwardPause;

		public float backwardsDuration;

		public CurveType backwardsCurve;

		public float backwardsPause;

		/* private */

		private bool isActive;

		private ActionType action;

		private float actionStartTime;

		private float actionDuration;

		private float currentT;

		private float currentStartT;

		private int currentDirection = 1;

		#region Initialization

		private void Awake () {
			Level.OnLevelReset += Level_OnLevelReset;
			Level.OnLevelStart += Level_OnLevelStart;
		}

		private void OnDestroy () {
			Level.OnLevelReset -= Level_OnLevelReset;
			Level.OnLevelStart -= Level_OnLevelStart;
		}

		#endregion


		#region Simulation

		private void FixedUpdate () {
			if ( Time.fixedDeltaTime < 0.001f ) {
				return;
			}

			if ( !isActive ) {
				return;
			}

			// Reset leaves this at -1, and the first active step replaces it, so time counts from
			// level start rather than from reset.
			if ( actionStartTime < 0 ) {
				actionStartTime = Time.fixedTime;
			}

			if ( action == ActionType.move ) {
				// Resumes from currentStartT. Example: startT 0.5 and forwardDuration 4 give
				// actionDuration 2; after 1 s, time_t = 0.5 + 0.5 * 1 / 2 = 0.75.
				var time_t = currentStartT + (1 - currentStartT) * (Time.fixedTime - actionStartTime) / actionDuration;

				var currentLocation = GetPlatformLocation( time_t, currentDirection );
				rigidbody.MovePosition( currentLocation.position );
				rigidbody.MoveRotation( currentLocation.rotation );
			}

			UpdateAction();
		}

		private void UpdateAction () {
			// Ends the action once elapsed time is within half a fixed step of its duration, so a
			// step landing just short of the end still counts.
			if ( Time.fixedTime - actionStartTime - actionDuration >= -Time.fixedDeltaTime / 2 ) {
				actionStartTime = Time.fixedTime;

				if ( action == ActionType.delay ) {
					action = ActionType.move;
					// Only the remaining fraction of the trip is timed, so the speed matches a
					// full trip.
					actionDuration = (1 - startT) * (startDirection > 0 ? forwardDuration : backwardsDuration);
				} else {
					if ( action == ActionType.move ) {
						var pauseDuration = currentDirection > 0 ? forwardPause : backwardsPause;
						if ( pauseDuration > 0 ) {
							action = ActionType.pause;
							actionDuration = pauseDuration;
						} else {
							action = ActionType.move;
							if ( loopType == LoopType.yoyo ) {
								currentDirection *= -1;
							}
							// Later trips run their full length from time 0; startT only shortens
							// the first trip.
							currentStartT = 0;
							actionDuration = currentDirection > 0 ? forwardDuration : backwardsDuration;
						}
					} else {
						if ( action == ActionType.pause ) {
							action = ActionType.move;
							if ( loopType == LoopType.yoyo ) {
								currentDirection *= -1;
							}
							currentStartT = 0;
							actionDuration = currentDirection > 0 ? forwardDuration : backwardsDuration;
						}
					}
				}
			}
		}

		private OrientedPoint GetPlatformLocation ( float time_t, int direction ) {
			time_t = Mathf.Clamp( time_t, 0, 1 );
			var curveType = direction > 0 ? forwardCurve : backwardsCurve;
			var value = Curve.GetValue( time_t, curveType );
			// Backward trips mirror the shaped value, so time 0 is the last path point and time 1
			// the first.
			var t = direction > 0 ? value : (1 - value);
			if ( t < 1 ) {
				// Example: with five points, t 0.6 gives _t 2.4, which blends path[2] to path[3]
				// at 0.4.
				var _t = (path.Length - 1) * t;
				var i = Mathf.FloorToInt( _t );
				return OrientedPoint.Lerp( path[i], path[i + 1], _t - i );
			} else {
				// A t of 1 or more returns the last point directly, which keeps path[i + 1] from
				// going past the end.
				return path[path.Length - 1];
			}
		}
		
		#endregion


		#region Event Handling

		private void Level_OnLevelReset () {
			isActive = false;

			currentStartT = startT;
			currentT = startT;
			currentDirection = startDirection;

			var initialLocation = GetPlatformLocation( currentT, currentDirection );
			rigidbody.transform.position = initialLocation.position;
			rigidbody.transform.rotation = initialLocation.rotation;

			actionStartTime = -1;
			if ( startDelay > 0 ) {
				action = ActionType.delay;
				actionDuration = startDelay;
			} else {
				// A startT of 1 means the first trip is already over, so this setup repeats
				// UpdateAction's end-of-move branch.
				if ( startT < 1 ) {
					action = ActionType.move;
					actionDuration = (1 - startT) * (startDirection > 0 ? forwardDuration : backwardsDuration);
				} else {
					var pauseDuration = currentDirection > 0 ? forwardPause : backwardsPause;
					if ( pauseDuration > 0 ) {
						action = ActionType.pause;
						actionDuration = pauseDuration;
					} else {
						action = ActionType.move;
						currentStartT = 0;
						if ( loopType == LoopType.yoyo ) {
							currentDirection *= -1;
						}
						actionDuration = currentDirection > 0 ? forwardDuration : backwardsDuration;
					}
				}
			}
		}

		private void Level_OnLevelStart () {
			isActive = true;
		}

		#endregion
	}
}
