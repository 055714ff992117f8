/*
 * Replays loaded GameRecords by writing interpolated position, angular velocity and ground normal,
 * plus a velocity derived from positions, into each record's ghost FenlanoTarget on every
 * FixedUpdate. Expected order is Init, SetFenlanoTarget and SetFinishPoint, then LoadGameRecord
 * for each record, then StartPlaying. The player target is needed because every step measures the
 * ghost's distance to it. PausePlaying and ContinuePlaying only toggle the flag and keep the
 * shared frame counter. StopPlaying hides the ghosts, and UnloadGameRecords destroys them.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

namespace Fenlano
{
	/// <summary>
	/// Drives ghost replays of recorded runs, one FenlanoTarget and ghost sphere per loaded record,
	/// stepping all of them together from a shared frame counter in FixedUpdate.
	/// </summary>
	public class GameRecordPlayer : MonoBehaviour {

		// used to calculate length of playing in fixed updates; helps the player sphere finish in the target
		private const int willFinishPlayingFixedFrames = 18;
		/// <summary>
		/// Created on first Init and returned by every later call.
		/// </summary>
		private static GameRecordPlayer instance = null;

		private bool playing = false;
		/// <summary>
		/// Counts fixed steps since StartPlaying and is shared by all records. It advances only
		/// while playing with at least one record loaded.
		/// </summary>
		private int currentFrame = 0;
		private FenlanoTarget playerFenlanoTarget;
		private OrientedPoint finishPoint;

		/// <summary>
		/// Kept equal to records.Count; every loop here iterates up to this value.
		/// </summary>
		private int recordsCount = 0;

		private List<Record> records;

		private class Record {
			public GameRecord gameRecord;
			public bool finishReached;
			public FenlanoTarget fenlanoTarget;
			public VisualSphereGameController visualSphere;
			public bool finishedPlaying;
			public int fixedFramesCount;

			public Record(GameRecord gameRecord, bool finishReached, FenlanoTarget ghostTarget, VisualSphereGameController ghostController) {
				this.gameRecord = gameRecord;
				this.finishReached = finishReached;
				this.fenlanoTarget = ghostTarget;
				this.visualSphere = ghostController;
				this.finishedPlaying = false;

				// Total replay length in fixed steps; for example, 50 positions at resolution 4
				// gives 200.
				fixedFramesCount = gameRecord.positions.Count * gameRecord.positionRezolution;
			}
		}

		public static GameRecordPlayer Init() {
			if (instance == null)
			{
				GameObject go = new GameObject("GameRecordPlayer");
				instance = go.AddComponent<GameRecordPlayer>();
			}

			return instance;
		}

		public event Action OnStartedPlaying;
		public event Action<int> OnWillFinishPlaying;

		void Awake()
		{
			records = new List<Record>();
		}



		public void SetFinishPoint(OrientedPoint finishPoint) {
			this.finishPoint = finishPoint;
		}

		public void SetFenlanoTarget(FenlanoTarget fenlanoTarget) {
			this.playerFenlanoTarget = fenlanoTarget;
		}

		/// <summary>
		/// For each valid, unfinished record, this updates the ghost and then checks for the end.
		/// At the end, the finish animation plays only if the run reached the finish. Otherwise
		/// OnWillFinishPlaying(i) fires at fixedFramesCount − 18. With 50 positions at resolution 4
		/// that is step 182, while the end is detected at step 196. If the end comes first, for
		/// example 2 positions at resolution 30 (end at 30, event at 42), the event never fires.
		/// </summary>
		void FixedUpdate () {
			if (playing) {
				if (recordsCount > 0) {

					for (int i = 0; i < recordsCount; i++) {
                        if (records[i].gameRecord.isValid)
                        {
                            if (records[i].finishedPlaying == false)
                            {
                                UpdateTarget(records[i].fenlanoTarget, records[i].gameRecord, currentFrame);

                                if (HasReachedGameRecordFinish(records[i].gameRecord, currentFrame))
                                {
                                    records[i].finishedPlaying = true;
                                    if (records[i].finishReached)
                                    {
                                        records[i].visualSphere.StartFinishAnimation(finishPoint);
                                    }
                                }
                                else if (currentFrame == records[i].fixedFramesCount - willFinishPlayingFixedFrames)
                                {
                                    if (OnWillFinishPlaying != null)
                                    {
                                        OnWillFinishPlaying(i);
                                    }
                                }
                            }

                            // Runs even after a record has finished, so a parked ghost keeps
                            // tracking its distance to the player; this needs SetFenlanoTarget to
                            // have been called.
                            UpdateTargetDistanceFromPlayer(records[i].fenlanoTarget);
                        }
						
					}

					// OnStartedPlaying fires after the first step's targets have been written and
					// before the counter moves to 1.
					if (currentFrame == 0)
					{
						if (OnStartedPlaying != null)
						{
							OnStartedPlaying();
						}
					}

					currentFrame++;
				}
			}
		}

		private void UpdateTarget (FenlanoTarget fenlanoTarget, GameRecord gameRecord, int frame) {
			fenlanoTarget.position = GetInterpolatedValue(gameRecord.positions, gameRecord.positionRezolution, frame);
			fenlanoTarget.angularVelocity = GetAngularVelocity(gameRecord.angularVelocities, gameRecord.angularVelocityRezolution, frame);
			fenlanoTarget.groundNormal = GetInterpolatedValue(gameRecord.groundNormals, gameRecord.groundNormalRezolution, frame);
			fenlanoTarget.velocity = GetVelocity(gameRecord.positions, gameRecord.positionRezolution, frame);

			// Replayed ghosts have no reference frame, so relative velocity equals velocity and
			// the heading direction is fixed at 1.
			fenlanoTarget.relativeVelocity = fenlanoTarget.velocity;

			fenlanoTarget.heading = GetHeading(fenlanoTarget.velocity);
			fenlanoTarget.headingDirection = 1;

			fenlanoTarget.velocityMagnitude = fenlanoTarget.velocity.magnitude;
			fenlanoTarget.relativeVelocityMagnitude = fenlanoTarget.velocityMagnitude;

			Vector3 horizontalVelocity = fenlanoTarget.velocity;
			// Drops the vertical component, so only ground-plane speed is squared here.
			horizontalVelocity.y = 0;
			fenlanoTarget.velocityHorizontalSqrMagnitude = horizontalVelocity.sqrMagnitude;
		}

		private void UpdateTargetDistanceFromPlayer(FenlanoTarget fenlanoTarget) {
			fenlanoTarget.sqrDistanceFromPlayer = (playerFenlanoTarget.position - fenlanoTarget.position).sqrMagnitude;
		}


		/// <summary>
		/// Returns true from step (count − 1) × resolution onward, the point where interpolation
		/// stops; for example, 50 positions at resolution 4 ends at step 196.
		/// </summary>
		private bool HasReachedGameRecordFinish (GameRecord gameRecord, int frame) {
			int vectorsCount = gameRecord.positions.Count;

			int currentVectorIndex = frame / gameRecord.positionRezolution;

			if (currentVectorIndex < vectorsCount - 1) {
				return false;
			}

			return true;
		}

		/// <summary>
		/// Step 10 at resolution 4 gives index 2 and a fraction of 2/4 = 0.5, so the result is
		/// halfway between vectors[2] and vectors[3]. From the last index onward it holds the last
		/// vector. The list must be non-empty.
		/// </summary>
		private Vector3 GetInterpolatedValue (List<Vector3> vectors, int resolution, int frame) {
			int vectorsCount = vectors.Count;

			int currentVectorIndex = frame / resolution;

			if (currentVectorIndex < vectorsCount - 1) {
				float percentage = (float)(frame % resolution) / resolution;
				return Vector3.Lerp(vectors[currentVectorIndex], vectors[currentVectorIndex + 1], percentage);
			}

			return vectors[vectorsCount - 1];
		}

		/// <summary>
		/// Same interpolation as GetInterpolatedValue, but past the end it returns zero so the
		/// ghost stops spinning instead of holding the last spin.
		/// </summary>
		private Vector3 GetAngularVelocity (List<Vector3> vectors, int resolution, int frame) {
			int vectorsCount = vectors.Count;

			int currentVectorIndex = frame / resolution;

			if (currentVectorIndex < vectorsCount - 1) {
				// interpolate angular velocities
				float percentage = (float)(frame % resolution) / resolution;
				return Vector3.Lerp(vectors[currentVectorIndex], vectors[currentVectorIndex + 1], percentage);
			}

			// we have reached the end, return a zero angular velocity
			return Vector3.zero;
		}





		// this function overestimates a bit the velocity for some instances (if the ball is in the air for the first position resolution steps)
		private Vector3 GetVelocity (List<Vector3> positions, int resolution, int frame) {
			// The first step has no earlier span to measure, so the ghost starts at rest.
			if (frame == 0) {
				return Vector3.zero;
			}

			int positionsCount = positions.Count;

			// The sample index is rounded up and clamped to the range 1 to count − 1. Step 5 at
			// resolution 4 gives ceil(1.25) = 2, so the result is (p2 − p1) / (fixedDeltaTime ×
			// 4). Velocity is therefore constant across each span of resolution steps.
			int currentPositionIndex = Mathf.CeilToInt((float)frame / (float)resolution);
			currentPositionIndex = Mathf.Clamp(currentPositionIndex, 1, positionsCount - 1);

			return (positions[currentPositionIndex] - positions[currentPositionIndex - 1]) / (Time.fixedDeltaTime * resolution);
		}

		/// <summary>
		/// A ghost at rest faces world forward rather than taking the undefined direction of a zero
		/// vector.
		/// </summary>
		private Vector3 GetHeading (Vector3 velocity) {
			if (velocity == Vector3.zero) {
				return Vector3.forward;
			}

			return velocity.normalized;
		}

		/// <summary>
		/// Shows each valid ghost again, stops any finish animation left from a previous run, and
		/// clears the finished flags before restarting from step 0. With no records it changes
		/// nothing.
		/// </summary>
		public void StartPlaying () {

			if (recordsCount > 0) {
				for (int i = 0; i < recordsCount; i++) {
                    if (records[i].gameRecord.isValid)
                    {
                        records[i].fenlanoTarget.gameObject.SetActive(true);
                        records[i].visualSphere.gameObject.SetActive(true);

                        records[i].visualSphere.StopAnimations();

                        records[i].finishedPlaying = false;
                    }
					
				}
				currentFrame = 0;
				playing = true;
			}
		}

		/// <summary>
		/// Hides the ghosts but leaves currentFrame as it is; StartPlaying resets the counter.
		/// </summary>
		public void StopPlaying () {
			if (recordsCount > 0) {
				for (int i = 0; i < recordsCount; i++) {
                    if (records[i].gameRecord.isValid)
                    {
                        records[i].fenlanoTarget.gameObject.SetActive(false);
                        records[i].visualSphere.gameObject.SetActive(false);
                    }
					
				}
				playing = false;
			}
		}

		/// <summary>
		/// Keeps currentFrame, so ContinuePlaying resumes from the same step.
		/// </summary>
		public void PausePlaying () {
			playing = false;
		}

		public void ContinuePlaying () {
			playing = true;
		}

		/// <summary>
		/// Destroys both objects of every record and clears playing even when no records were
		/// loaded, a case in which StopPlaying changes nothing.
		/// </summary>
		public void UnloadGameRecords () {
			StopPlaying();

			for (int i = 0; i < recordsCount; i++) {
				GameObject.Destroy(records[i].fenlanoTarget.gameObject);
				GameObject.Destroy(records[i].visualSphere.gameObject);
			}

			records.Clear();
			recordsCount = 0;
			playing = false;
		}

		/// <summary>
		/// A null or invalid record creates nothing and returns null. Otherwise the ghost target
		/// and sphere are created inactive and stay hidden until StartPlaying, and the target is
		/// returned to the caller.
		/// </summary>
		public FenlanoTarget LoadGameRecord (GameRecord gameRecord, bool finishReached, FenlanoSphereModels model, int tireLevel, int bodyLevel, int coreLevel, string playerName = "") {
			if (gameRecord == null) {
				return null;
			}

            if (!gameRecord.isValid)
            {
                return null;
            }

			GameObject ghostObject = new GameObject("GhostFenlanoTarget");
			FenlanoTarget ghostTarget = ghostObject.AddComponent<FenlanoTarget>();
			ghostObject.SetActive(false);


			VisualSphereGameController ghostController = SphereManager.CreateGhostSphere(model, tireLevel, bodyLevel, coreLevel, playerName);
			ghostController.SetFenlanoTarget(ghostTarget);
			ghostController.gameObject.SetActive(false);

			records.Add(new Record(gameRecord, finishReached, ghostTarget, ghostController));

			recordsCount++;

			return ghostTarget;
		}
	}
}
