/*
 * Describes a 3D path as five channels: x, y and z position, plus twist and width. Each channel is
 * sampled from Wave by a parameter t in [0, 1] and multiplied by its scale. The setters flag the
 * cached arc length as dirty, and IsValid recomputes it by summing straight steps of
 * GEOMETRY_RESOLUTION. GetNodes turns that length into a segment count. Split then walks the path
 * again in the same steps and emits a BackboneNode whenever a segment, start distance or end
 * distance is reached. GetNode orients each node from the curve derivative and hands an untwisted
 * rotation on to the next call, so nodes must be built in increasing t.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Fenlano
{
    [System.Serializable]
    public class Backbone
    {
        /// <summary>
        /// Step in t for every walk along the path: 8192 steps span [0, 1], so CalculateLength and
        /// Split each call GetPosition about 8192 times.
        /// </summary>
        public const float GEOMETRY_RESOLUTION = 1f / 8192f;

        // BACKBONE
        [SerializeField]
        private WaveType _xWave;
        [SerializeField]
        private WaveType _yWave;
        [SerializeField]
        private WaveType _zWave;
        [SerializeField]
        private WaveType _twistWave;
        [SerializeField]
        private WaveType _widthWave;

        /// <summary>
        /// Each scale multiplies its channel's Wave result; the constructor leaves x and y at scale
        /// 0, so by default only z moves the position.
        /// </summary>
        [SerializeField]
        private float _xScale;
        [SerializeField]
        private float _yScale;
        [SerializeField]
        private float _zScale;
        [SerializeField]
        private float _twistScale;
        [SerializeField]
        private float _widthScale;

        /// <summary>
        /// Start and finish values go unchanged into Wave.GetValue and Wave.GetDerivative together
        /// with t and arcDegrees.
        /// </summary>
        [SerializeField]
        private float _xStart;
        [SerializeField]
        private float _yStart;
        [SerializeField]
        private float _zStart;
        [SerializeField]
        private float _twistStart;
        [SerializeField]
        private float _widthStart;

        [SerializeField]
        private float _xFinish;
        [SerializeField]
        private float _yFinish;
        [SerializeField]
        private float _zFinish;
        [SerializeField]
        private float _twistFinish;
        [SerializeField]
        private float _widthFinish;

        /// <summary>
        /// A node's twist is twistInitial plus the scaled twist wave, and its width is widthInitial
        /// plus the scaled width wave.
        /// </summary>
        [SerializeField]
        private float _twistInitial;
        [SerializeField]
        private float _widthInitial;

        /// <summary>
        /// Shared by every Wave call: position, derivative, twist and width.
        /// </summary>
        [SerializeField]
        private float _arcDegrees;
		/// <summary>
		/// Cached polyline length written by CalculateLength; it is current only while lengthDirty
		/// is false. GetNode and Split also divide by it to turn distances into fractions.
		/// </summary>
		[SerializeField]
		private float length;

		/// <summary>
		/// Goes through the property setters, but lengthDirty already starts true, so the first
		/// IsValid call computes the length either way.
		/// </summary>
		public Backbone()
		{
			xWave = WaveType.Zero;
			xStart = 0;
			xFinish = 0.5f;
			xScale = 0;

			yWave = WaveType.Zero;
			yStart = 0;
			yFinish = 0.5f;
			yScale = 0;

			zWave = WaveType.Linear;
			zStart = 0;
			zFinish = 0.5f;
			zScale = 4;

			twistWave = WaveType.Zero;
			twistStart = 0;
			twistFinish = 0.5f;
			twistScale = 0;
			twistInitial = 0;

			widthWave = WaveType.Zero;
			widthStart = 0;
			widthFinish = 0.5f;
			widthScale = 0;
			widthInitial = 4;
		}

		/// <summary>
		/// True only when exactly one position axis uses ArcCos and exactly one uses ArcSin;
		/// IsValid uses arcNotValid instead.
		/// </summary>
		public bool arcValid
		{
			get
			{
				int posSpawnTrio = 0;
				posSpawnTrio += xWave == WaveType.ArcCos ? 1 : 0;
				posSpawnTrio += yWave == WaveType.ArcCos ? 1 : 0;
				posSpawnTrio += zWave == WaveType.ArcCos ? 1 : 0;

				int negSpawnTrio = 0;
				negSpawnTrio += xWave == WaveType.ArcSin ? 1 : 0;
				negSpawnTrio += yWave == WaveType.ArcSin ? 1 : 0;
				negSpawnTrio += zWave == WaveType.ArcSin ? 1 : 0;

				return posSpawnTrio == 1 && negSpawnTrio == 1;
			}
		}

		/// <summary>
		/// With three axes the only equal counts are 0 and 0 or 1 and 1; any other mix, such as an
		/// ArcCos x with no ArcSin axis (1 vs 0), reports true.
		/// </summary>
		bool arcNotValid
		{
			get
			{
				int posSpawnTrio = 0;
				posSpawnTrio += xWave == WaveType.ArcCos ? 1 : 0;
				posSpawnTrio += yWave == WaveType.ArcCos ? 1 : 0;
				posSpawnTrio += zWave == WaveType.ArcCos ? 1 : 0;

				int negSpawnTrio = 0;
				negSpawnTrio += xWave == WaveType.ArcSin ? 1 : 0;
				negSpawnTrio += yWave == WaveType.ArcSin ? 1 : 0;
				negSpawnTrio += zWave == WaveType.ArcSin ? 1 : 0;

				return (posSpawnTrio != negSpawnTrio);
			}
		}

		/// <summary>
		/// Same test as arcValid, applied to CircleCos and CircleSin.
		/// </summary>
		public bool circleValid
		{
			get
			{
				int posSpawnTrio = 0;
				posSpawnTrio += xWave == WaveType.CircleCos ? 1 : 0;
				posSpawnTrio += yWave == WaveType.CircleCos ? 1 : 0;
				posSpawnTrio += zWave == WaveType.CircleCos ? 1 : 0;

				int negSpawnTrio = 0;
				negSpawnTrio += xWave == WaveType.CircleSin ? 1 : 0;
				negSpawnTrio += yWave == WaveType.CircleSin ? 1 : 0;
				negSpawnTrio += zWave == WaveType.CircleSin ? 1 : 0;

				return posSpawnTrio == 1 && negSpawnTrio == 1;
			}
		}

		/// <summary>
		/// As with arcNotValid, only no circle axes at all, or one CircleCos with one CircleSin,
		/// report false.
		/// </summary>
		bool circleNotValid
		{
			get
			{
				int posSpawnTrio = 0;
				posSpawnTrio += xWave == WaveType.CircleCos ? 1 : 0;
				posSpawnTrio += yWave == WaveType.CircleCos ? 1 : 0;
				posSpawnTrio += zWave == WaveType.CircleCos ? 1 : 0;

				int negSpawnTrio = 0;
				negSpawnTrio += xWave == WaveType.CircleSin ? 1 : 0;
				negSpawnTrio += yWave == WaveType.CircleSin ? 1 : 0;
				negSpawnTrio += zWave == WaveType.CircleSin ? 1 : 0;

				return (posSpawnTrio != negSpawnTrio);
			}
		}

        /// <summary>
        /// Every setter marks the length dirty only when the value actually changes, including the
        /// twist, width and upLock settings that GetPosition never reads; the next IsValid then
        /// walks the whole path again.
        /// </summary>
        public WaveType xWave
        {
            get
            {
                return _xWave;
            }
            set
            {
                if (value != _xWave)
                    lengthDirty = true;

                _xWave = value;
            }
        }
        public WaveType yWave
        {
            get
            {
                return _yWave;
            }
            set
            {
                if (value != _yWave)
                    lengthDirty = true;

                _yWave = value;
            }
        }
        public WaveType zWave
        {
            get
            {
                return _zWave;
            }
            set
            {
                if (value != _zWave)
                    lengthDirty = true;

                _zWave = value;
            }
        }
        public WaveType twistWave
        {
            get
            {
                return _twistWave;
            }
            set
            {
                if (value != _twistWave)
                    lengthDirty = true;

                _twistWave = value;
            }
        }
        public WaveType widthWave
        {
            get
            {
                return _widthWave;
            }
            set
            {
                if (value != _widthWave)
                    lengthDirty = true;

                _widthWave = value;
            }
        }
        public float xScale
        {
            get
            {
                return _xScale;
            }
            set
            {
                if (value != _xScale)
                    lengthDirty = true;

                _xScale = value;
            }
        }
        public float yScale
        {
            get
            {
                return _yScale;
            }
            set
            {
                if (value != _yScale)
                    lengthDirty = true;

                _yScale = value;
            }
        }
        public float zScale
        {
            get
            {
                return _zScale;
            }
            set
            {
                if (value != _zScale)
                    lengthDirty = true;

                _zScale = value;
            }
        }
        public float twistScale
        {
            get
            {
                return _twistScale;
            }
            set
            {
                if (value != _twistScale)
                    lengthDirty = true;

                _twistScale = value;
            }
        }
        public float widthScale
        {
            get
            {
                return _widthScale;
            }
            set
            {
                if (value != _widthScale)
                    lengthDirty = true;

                _widthScale = value;
            }
        }
        public float xStart
        {
            get
            {
                return _xStart;
            }
            set
            {
                if (value != _xStart)
                    lengthDirty = true;

                _xStart = value;
            }
        }
        public float yStart
        {
            get
            {
                return _yStart;
            }
            set
            {
                if (value != _yStart)
                    lengthDirty = true;

                _yStart = value;
            }
        }
        public float zStart
        {
            get
            {
                return _zStart;
            }
            set
            {
                if (value != _zStart)
                    lengthDirty = true;

                _zStart = value;
            }
        }
        public float twistStart
        {
            get
            {
                return _twistStart;
            }
            set
            {
                if (value != _twistStart)
                    lengthDirty = true;

                _twistStart = value;
            }
        }
        public float widthStart
        {
            get
            {
                return _widthStart;
            }
            set
            {
                if (value != _widthStart)
                    lengthDirty = true;

                _widthStart = value;
            }
        }
        public float xFinish
        {
            get
            {
                return _xFinish;
            }
            set
            {
                if (value != _xFinish)
                    lengthDirty = true;

                _xFinish = value;
            }
        }
        public float yFinish
        {
            get
            {
                return _yFinish;
            }
            set
            {
                if (value != _yFinish)
                    lengthDirty = true;

                _yFinish = value;
            }
        }
        public float zFinish
        {
            get
            {
                return _zFinish;
            }
            set
            {
                if (value != _zFinish)
                    lengthDirty = true;

                _zFinish = value;
            }
        }
        public float twistFinish
        {
            get
            {
                return _twistFinish;
            }
            set
            {
                if (value != _twistFinish)
                    lengthDirty = true;

                _twistFinish = value;
            }
        }
        public float widthFinish
        {
            get
            {
                return _widthFinish;
            }
            set
            {
                if (value != _widthFinish)
                    lengthDirty = true;

                _widthFinish = value;
            }
        }
        public float twistInitial
        {
            get
            {
                return _twistInitial;
            }
            set
            {
                if (value != _twistInitial)
                    lengthDirty = true;

                _twistInitial = value;
            }
        }
        public float widthInitial
        {
            get
            {
                return _widthInitial;
            }
            set
            {
                if (value != _widthInitial)
                    lengthDirty = true;

                _widthInitial = value;
            }
        }
        public float arcDegrees
        {
            get
            {
                return _arcDegrees;
            }
            set
            {
                if (value != _arcDegrees)
                    lengthDirty = true;

                _arcDegrees = value;
            }
        }

        /// <summary>
        /// Chooses the orientation mode in GetNode: true derives each node's up from its own
        /// position on the path, false carries up over from the previous node.
        /// </summary>
        [SerializeField]
        private bool _upLock = true;
        public bool upLock
        {
            get
            {
                return _upLock;
            }
            set
            {
                if (value != _upLock)
                    lengthDirty = true;

                _upLock = value;
            }
        }

        /// <summary>
        /// Serialized along with length, so a restored instance keeps the dirty state it was saved
        /// with.
        /// </summary>
        [SerializeField]
        private bool lengthDirty = true;

        /// <summary>
        /// Forces the next IsValid to rerun CalculateLength even when no setter changed anything.
        /// </summary>
        public void SetDirty()
		{
            lengthDirty = true;
        }

		/// <summary>
		/// Checks 
		/// 1. whether this Backbone instance is in a valid state
		/// and 
		/// 2. calculates it's length if it was dirty
		/// If there are no breaking conditions found, this method will return true.
		/// </summary>
		/// <returns>Returns whether this Backbone instance is in a valid state</returns>
		public bool IsValid()
		{
			//valid conditions:
			// arc and circle shapes have been completed and/or
			if (circleNotValid)
				return false;
			if (arcNotValid)
				return false;

			// A clean instance reuses the stored length, so the full walk is paid once per change.
			if (lengthDirty)
                CalculateLength();

			//breaking conditions:
			// length is 0 (backbone won't be visible and doesn't define a shape)
			if (Mathf.Approximately(length, 0f))
				return false;

			return true;
		}

		public bool IsDirty()
		{
			return lengthDirty;
		}

		/// <summary>
		/// Rounds the segment count up so that no segment exceeds maxSegmentLength: a length of 10
		/// with a maximum of 3 gives CeilToInt(3.33) = 4 segments of 2.5. Non-positive extra
		/// distances request no extra node. An invalid backbone yields an empty array.
		/// </summary>
		public BackboneNode[] GetNodes(float maxSegmentLength, float additionalStartNodeDistance = -1f, float additionalEndNodeDistance = -1f)
		{
			if (IsValid() == false)
				return new BackboneNode[0];

			int segmentCount = Mathf.CeilToInt(length / maxSegmentLength);

			return Split(segmentCount, additionalStartNodeDistance, additionalEndNodeDistance);
		}

		/// <summary>
		/// Approximates arc length as the sum of chords between positions GEOMETRY_RESOLUTION
		/// apart, then adds the final chord to t = 1 because the loop stops short of it.
		/// </summary>
		void CalculateLength()
		{
			// Cleared first so that the early return below also leaves the instance clean, with
			// length 0.
			lengthDirty = false;
			length = 0;

			// Only t = 0 and t = 0.33 are compared here; if those two points coincide the walk is
			// skipped and length stays 0, which IsValid reports as invalid.
			Vector3 currentPos = GetPosition(0);
			Vector3 nextPos = GetPosition(0.33f);
			if (Mathf.Approximately(Vector3.Distance(nextPos, currentPos), 0f))
			{
				Debug.Log("Backbone->CalculateLength: length = 0");
				return;
			}

            for (float t = Backbone.GEOMETRY_RESOLUTION; t < 1; t += Backbone.GEOMETRY_RESOLUTION)
            {
                nextPos = GetPosition(t);
                length += Vector3.Distance(nextPos, currentPos);
                currentPos = nextPos;
            }
            nextPos = GetPosition(1);
            length += Vector3.Distance(nextPos, currentPos);
        }

        /// <summary>
        /// Walks the path in GEOMETRY_RESOLUTION steps, accumulating chord distance, and emits a
        /// node at the step where a segment fills or an extra start or end distance is crossed. A
        /// single step adds at most one node even if several conditions fire together. The first
        /// node sits at t = 0, and the last at t = 1 with a distance equal to length.
        /// </summary>
        BackboneNode[] Split(int segmentCount, float additionalStartNodeDistance = -1f, float additionalEndNodeDistance = -1f)
		{
			List<BackboneNode> nodes = new List<BackboneNode>();

			//add nodes to the list until requirements are fulfilled
			float segmentLength = (float)length / (float)segmentCount;

			//check edge case
			float minAllowedStartEndNodeDist = Mathf.Max(additionalStartNodeDistance, additionalEndNodeDistance);
			// When both extra nodes cannot fit, each positive distance moves to the midpoint:
			// length 3 with start 2 and end 1 gives a maximum of 2, and 3 < 4, so both become 1.5.
			if (minAllowedStartEndNodeDist > 0 && length < minAllowedStartEndNodeDist * 2f)
			{
				additionalStartNodeDistance = additionalStartNodeDistance > 0 ? length / 2f : additionalStartNodeDistance;
				additionalEndNodeDistance = additionalEndNodeDistance > 0 ? length / 2f : additionalEndNodeDistance;
			}

			//nodeA
			Quaternion prevUntwistedRotation = Quaternion.identity;
			// Starts as identity and is rewritten by every GetNode call, so nodes must be
			// requested in order along the path to keep orientations in the non-upLock mode
			// continuous.
			BackboneNode node = GetNode(0, 0, ref prevUntwistedRotation);
			nodes.Add(node);

			//grow each segment a little bit for every integration step, saves a little bit of performance that way
			float segmentProgress = 0;
            float lengthTraveledCurrent = 0;
            Vector3 currentPos = GetPosition(0);
			for (float t = Backbone.GEOMETRY_RESOLUTION; t < 1; t += Backbone.GEOMETRY_RESOLUTION)
			{
				Vector3 stepPos = GetPosition(t);
				float stepDistance = Vector3.Distance(stepPos, currentPos);
				currentPos = stepPos;
				lengthTraveledCurrent += stepDistance;

                //should we close off the current node and start one, or should we keep adding?
                bool shouldCloseSegment = false;
                // The test runs before this step is added, and a full segment is then subtracted
                // so the overshoot carries over: with segmentLength 2.5, progress 2.4 and a step
                // of 0.2, the node closes and progress ends at -0.1 + 0.2 = 0.1.
                if (segmentProgress + stepDistance >= segmentLength)
                {
                    shouldCloseSegment = true;
                    segmentProgress -= segmentLength;
                }

                // This distance is measured from the start of the path and not from the most
                // recent node.
                if (additionalStartNodeDistance > 0f && lengthTraveledCurrent >= additionalStartNodeDistance)
                {
                    shouldCloseSegment = true;
                    // Reset to -1 so that this extra node is placed only once.
                    additionalStartNodeDistance = -1f;
                }

                // Measured as distance remaining to the end; it fires once, at the first step
                // lying within additionalEndNodeDistance of the end.
                if (additionalEndNodeDistance > 0f && length - lengthTraveledCurrent <= additionalEndNodeDistance)
                {
                    shouldCloseSegment = true;
                    additionalEndNodeDistance = -1f;
                }

                if (shouldCloseSegment)
                {
                    //if so
                    node = GetNode(t, lengthTraveledCurrent, ref prevUntwistedRotation);
                    nodes.Add(node);
                }

                segmentProgress += stepDistance;
			}

            //nodeB
            nodes.Add(GetNode(1, length, ref prevUntwistedRotation));

			return nodes.ToArray();
		}

		/// <summary>
		/// Moves t by up to ten GEOMETRY_RESOLUTION steps while the derivative equals Vector3.up or
		/// Vector3.down under Unity's approximate vector equality. Past ten steps from the start it
		/// searches backwards; otherwise it searches forwards, so t = 0 probes 1/8192, 2/8192 and
		/// so on. After ten misses it returns the last forward, which may still be vertical.
		/// </summary>
		Vector3 GetNearestNonVerticalForward(float t)
		{
			int maxSearch = 10;
			int searchIndex = 0;
			int sign = t > maxSearch * Backbone.GEOMETRY_RESOLUTION ? -1 : 1;

			Vector3 forward = GetForward(t);
			while ((forward == Vector3.up || forward == Vector3.down) && searchIndex < maxSearch)
			{
				searchIndex++;
				float targetT = t + sign * searchIndex * Backbone.GEOMETRY_RESOLUTION;
				forward = GetForward(targetT);
			}
			return forward;
		}

        /// <summary>
        /// Position and forward are sampled at t, but twist and width are sampled at distanceTo0 /
        /// length so that they follow arc length: a node 2.5 along a length of 10 reads them at
        /// 0.25. Twist is in degrees and rolls the node about its forward in CalculateRotation.
        /// </summary>
        BackboneNode GetNode(float t, float distanceTo0, ref Quaternion previousUntwistedRotation)
        {
			Vector3 position = GetPosition(t);
            Vector3 forward = GetForward(t);
			float normalizedDistanceTo0 = (float)distanceTo0 / length;
			float twist = twistInitial + Wave.GetValue(normalizedDistanceTo0, twistWave, twistStart, twistFinish, arcDegrees) * twistScale;
			float width = widthInitial + Wave.GetValue(normalizedDistanceTo0, widthWave, widthStart, widthFinish, arcDegrees) * widthScale;

			// In upLock mode the up reference depends only on this t; otherwise it is the previous
			// node's untwisted up, so each node's orientation depends on the one built before it.
			Quaternion rotation;

			//legacy method
			if (upLock)
			{
				//this is a terrible, terrible hack.  we can't tell which shapes go vertical, because their forward = Vector3.up
				//this advanced system is very tightly coupled with the concept that track goes vertically upwards (+z = Vector3.up)
				//this is a hack that is used in all the places we need to find a forward back in the path direction, to keep the up vector from going weird / sideways
				Vector3 prevForward = GetNearestNonVerticalForward(t);
				// Zero twist yields the untwisted up of the nearest non-vertical direction, which
				// gives LookRotation a usable up hint when the forward itself is vertical.
				Vector3 prevUp = BackboneNode.CalculateRotation(prevForward, 0) * Vector3.up; //undo the twist to find the correct up

				//apply the twist that we want
				rotation = BackboneNode.CalculateRotation(forward, twist, prevUp);

				//store the up direction for next time
				previousUntwistedRotation = BackboneNode.CalculateRotation(forward, 0f);
			}

			else
			{
				//find rotation, relative to previous
				rotation = BackboneNode.CalculateRotation(forward, twist, previousUntwistedRotation * Vector3.up);

				//store the up direction for next time
				previousUntwistedRotation = BackboneNode.CalculateRotation(forward, 0f, previousUntwistedRotation * Vector3.up);
			}

            // distanceTo1 is derived from the cached length, so the length must be current when
            // this runs.
            BackboneNode current = new BackboneNode(t, distanceTo0, length - distanceTo0, position, rotation, width);
            return current;
        }

        /// <summary>
        /// Each coordinate is its wave value times its scale, so a scale of 0 keeps that coordinate
        /// at 0 for every t.
        /// </summary>
        Vector3 GetPosition(float t)
        {
            Vector3 position = Vector3.zero;
            position.x = Wave.GetValue(t, xWave, xStart, xFinish, arcDegrees) * xScale;
            position.y = Wave.GetValue(t, yWave, yStart, yFinish, arcDegrees) * yScale;
            position.z = Wave.GetValue(t, zWave, zStart, zFinish, arcDegrees) * zScale;
            return position;
        }

        Vector3 GetForward(float t)
        {
			bool newWay = false;
			if (newWay)
			{
				if (t > Backbone.GEOMETRY_RESOLUTION && t < 1 - Backbone.GEOMETRY_RESOLUTION)
				{
					//get the previous point
					Vector3 prev = GetPosition(t - Backbone.GEOMETRY_RESOLUTION);

					//get the next point
					Vector3 next = GetPosition(t + Backbone.GEOMETRY_RESOLUTION);

					//return direction
					return next - prev;
				}
				else
				{
					if (t <= Backbone.GEOMETRY_RESOLUTION)
					{
						Vector3 prev = GetPosition(0);
						Vector3 next = GetPosition(t + Backbone.GEOMETRY_RESOLUTION);
						return next - prev;
					}
					else if (t >= 1 - Backbone.GEOMETRY_RESOLUTION)
					{
						Vector3 prev = GetPosition(t - Backbone.GEOMETRY_RESOLUTION);
						Vector3 next = GetPosition(1);
						return next - prev;
					}

					throw new System.Exception("Backbone -> GetForward() reached an impossible case.");
				}
			}

			// Uses the normalized analytic derivative of each axis; Normalize yields zero for tiny
			// vectors, which keeps the loop going. Each retry steps t toward the middle of the
			// path, forward below 0.5 and backward from 0.5 on. If the first nine passes stay at
			// zero, the tenth pass returns Vector3.forward.
			Vector3 forward = Vector3.zero;;
            float targetT = t;
            int minDeriOffset = t < 0.5f ? 1 : -1;
			int maxDeriSearch = 10;
			int deriSearch = 0;
			while (Mathf.Approximately(forward.x, 0) && Mathf.Approximately(forward.y, 0) && Mathf.Approximately(forward.z, 0) && deriSearch < maxDeriSearch)
            {
                forward.x = Wave.GetDerivative(targetT, xWave, xStart, xFinish, arcDegrees) * xScale;
                forward.y = Wave.GetDerivative(targetT, yWave, yStart, yFinish, arcDegrees) * yScale;
                forward.z = Wave.GetDerivative(targetT, zWave, zStart, zFinish, arcDegrees) * zScale;
                forward.Normalize();
                targetT += minDeriOffset * Backbone.GEOMETRY_RESOLUTION;
				deriSearch++;

				if (deriSearch == maxDeriSearch)
				{
					Debug.Log("Backbone: No forward found for t=" + t + ". Will return Vector3.forward");
					return Vector3.forward;
				}
			}
            return forward;
        }
    }
}
