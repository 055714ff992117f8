/*
 * Produces wave offsets and their slopes for a progress t in 0..1, built on Curve's ease-in
 * shapes. The eased and arc waves read their phase from the range start to finish. GetValue and
 * GetDerivative branch on WaveType in parallel, so every value path has a slope path with the same
 * scaling. The lerped phase contributes (finish - start), quarter or half mapping contributes 4 or
 * 2, and every wave except Zero and Linear is halved. The eased and arc waves subtract their own
 * value at t 0, so their output starts at zero.
 */
using UnityEngine;

namespace Fenlano {
	public static class Wave {
		/// <summary>
		/// degrees is the sweep used by the circle and arc waves. The eased waves ignore it.
		/// </summary>
		public static float GetValue (float t, WaveType waveType, float start, float finish, float degrees = 0) {
			float value = 0;

			if (waveType == WaveType.Zero) {
				value = 0;
			}
			else if (waveType == WaveType.Linear) {
				value = t;
			}
			else if (waveType == WaveType.CircleCos) {
				// The sweep grows with the phase span. Example: start 0, finish 1 and degrees 90
				// give 180, so t 1 reaches half of (1 - cos 180°) = 1.
				degrees *= (finish - start) * 2;
				value = GetCircleCosValue(t, degrees);
			}
			else if (waveType == WaveType.CircleSin) {
				degrees *= (finish - start) * 2;
				value = GetCircleSinValue(t, degrees);
			}
			else if (waveType == WaveType.ArcCos) {
				// Subtracting the value at t 0 makes the output start at zero even when start is
				// not at a cycle boundary.
				value = GetArcCosValue(t, start, finish, degrees) - GetArcCosValue(0, start, finish, degrees);
			}
			else if (waveType == WaveType.ArcSin) {
				value = GetArcSinValue(t, start, finish, degrees) - GetArcSinValue(0, start, finish, degrees);
			}
			else {
				float newT = GetPeriodT(t, start, finish);
				// Same offset for the eased waves. Example: start 0.25 on a Quad wave would
				// otherwise begin at a raw value of 1.
				value = GetValue01(newT, waveType) - GetValue01(GetPeriodT(0, start, finish), waveType);
				// GetValue01 spans 0..2, so halving brings the result to 0..1.
				value *= 0.5f;
			}

			return value;
		}

		public static float GetDerivative (float t, WaveType waveType, float start, float finish, float degrees = 0) {
			float derivative = 0;

			if (waveType == WaveType.Zero) {
				derivative = 0;
			}
			else if (waveType == WaveType.Linear) {
				derivative = 1;
			}
			else if (waveType == WaveType.CircleCos) {
				degrees *= (finish - start) * 2;
				derivative = GetCircleCosDerivative(t, degrees);
			}
			else if (waveType == WaveType.CircleSin) {
				degrees *= (finish - start) * 2;
				derivative = GetCircleSinDerivative(t, degrees);
			}
			else if (waveType == WaveType.ArcCos) {
				derivative = GetArcCosDerivative(t, start, finish, degrees);
			}
			else if (waveType == WaveType.ArcSin) {
				derivative = GetArcSinDerivative(t, start, finish, degrees);
			}
			else {
				float newT = GetPeriodT(t, start, finish);
				// Chain rule: the phase moves (finish - start) per unit of t, and each quarter
				// runs four times faster. The next line applies the same halving as the value.
				derivative = GetDerivative01(newT, waveType) * (finish - start) * 4;
				derivative *= 0.5f;
			}

			return derivative;
		}

		/// <summary>
		/// Wraps the lerped phase into 0..1. Mathf.Lerp clamps t, so only phases from start to
		/// finish are reachable.
		/// </summary>
		private static float GetPeriodT (float t, float start, float finish) {
			float newT = Mathf.Lerp(start, finish, t);
			newT -= (int)newT;

			// (int) truncates toward zero, so -0.25 stays -0.25 and this branch turns it into
			// 0.75. A phase of 2.3 becomes 0.3, and any whole number becomes 0.
			if (newT < 0) {
				newT = 1 + newT;
			}

			return newT;
		}

		private static CurveType GetCurve (WaveType waveType) {
			// Wave types without a case below keep CurveType.Null.
			CurveType curveType = CurveType.Null;

			switch (waveType) {
				case WaveType.Sine: curveType = CurveType.EaseInSine; break;
				case WaveType.Quad: curveType = CurveType.EaseInQuad; break;
				case WaveType.Cubic: curveType = CurveType.EaseInCubic; break;
				case WaveType.Quart: curveType = CurveType.EaseInQuart; break;
				case WaveType.Quint: curveType = CurveType.EaseInQuint; break;
			}

			return curveType;
		}

		/// <summary>
		/// Builds one period from four mirrored copies of the ease-in curve. From 0 to 0.25 it
		/// rises from 0 to 1, to 0.5 it rises to 2, to 0.75 it falls to 1, and to 1 it falls to 0,
		/// so the pieces meet at each joint. Example for Quad: t 0.125 gives newT 0.5 and value
		/// 0.25.
		/// </summary>
		private static float GetValue01 (float t, WaveType waveType) {
			float curveMultiplier = 4;
			CurveType curveType = GetCurve(waveType);
			float value = 0;
			float newT = 0;

			if (t <= 0.25f) {
				newT = t * curveMultiplier;
				value = Curve.GetValue(newT, curveType);
			}
			else if (t <= 0.5f) {
				newT = (t - 0.25f) * curveMultiplier;
				value = 2 - Curve.GetValue(1 - newT, curveType);
			}
			else if (t <= 0.75f) {
				newT = (t - 0.5f) * curveMultiplier;
				value = 2 - Curve.GetValue(newT, curveType);
			}
			else {
				newT = (t - 0.75f) * curveMultiplier;
				value = Curve.GetValue(1 - newT, curveType);
			}

			return value;
		}

		/// <summary>
		/// Slope of GetValue01 with respect to the quarter-local parameter. The sign follows
		/// whether that quarter rises or falls, and GetDerivative applies the factor 4.
		/// </summary>
		private static float GetDerivative01 (float t, WaveType waveType) {
			float curveMultiplier = 4;
			CurveType curveType = GetCurve(waveType);
			float newT = 0;

			if (t <= 0.25f) {
				newT = t * curveMultiplier;
				return Curve.GetDerivative(newT, curveType);
			}
			else if (t <= 0.5f) {
				newT = (t - 0.25f) * curveMultiplier;
				return Curve.GetDerivative(1 - newT, curveType);
			}
			else if (t <= 0.75f) {
				newT = (t - 0.5f) * curveMultiplier;
				return -Curve.GetDerivative(newT, curveType);
			}

			newT = (t - 0.75f) * curveMultiplier;
			return -Curve.GetDerivative(1 - newT, curveType);
		}

		private static float GetCircleCosValue (float t, float degrees) {
			// The result takes the sign of degrees, and Mathf.Sign gives 1 for zero.
			return (1 - Mathf.Cos(t * degrees * Mathf.Deg2Rad)) * Mathf.Sign(degrees) * 0.5f;
		}

		private static float GetCircleSinValue (float t, float degrees) {
			return Mathf.Sin(t * degrees * Mathf.Deg2Rad) * Mathf.Sign(degrees) * 0.5f;
		}

		private static float GetCircleCosDerivative (float t, float degrees) {
			return degrees * Mathf.Deg2Rad * Mathf.Sin(t * degrees * Mathf.Deg2Rad) * Mathf.Sign(degrees) * 0.5f;
		}

		private static float GetCircleSinDerivative (float t, float degrees) {
			return degrees * Mathf.Deg2Rad * Mathf.Cos(t * degrees * Mathf.Deg2Rad) * Mathf.Sign(degrees) * 0.5f;
		}

		/// <summary>
		/// Unlike GetPeriodT, this does not wrap. FloorToInt counts whole cycles, negative ones
		/// included, and each cycle adds the net rise of one full cycle, so the wave keeps climbing
		/// instead of repeating. Example with degrees 90: each cycle adds 2(1 - cos 90°) = 2 before
		/// halving.
		/// </summary>
		private static float GetArcCosValue (float t, float start, float finish, float degrees) {
			float newT = Mathf.Lerp(start, finish, t);
			int magnitude = Mathf.FloorToInt(newT);
			newT -= magnitude;
			float value = GetArcCosValue01(newT, degrees);
			value += magnitude * GetArcCosValue01(1, degrees);
			value *= 0.5f;
			return value;
		}

		private static float GetArcSinValue (float t, float start, float finish, float degrees) {
			float newT = Mathf.Lerp(start, finish, t);
			int magnitude = Mathf.FloorToInt(newT);
			newT -= magnitude;
			float value = GetArcSinValue01(newT, degrees);
			value += magnitude * GetArcSinValue01(1, degrees);
			value *= 0.5f;
			return value;
		}

		private static float GetArcCosDerivative (float t, float start, float finish, float degrees) {
			float newT = Mathf.Lerp(start, finish, t);
			int magnitude = Mathf.FloorToInt(newT);
			newT -= magnitude;
			// (finish - start) comes from the lerp, and 2 from each half-cycle running at double
			// speed. The whole-cycle term is constant, so it drops out of the slope.
			float derivative = GetArcCosDerivative01(newT, degrees) * (finish - start) * 2f;
			derivative *= 0.5f;
			return derivative;
		}

		private static float GetArcSinDerivative (float t, float start, float finish, float degrees) {
			float newT = Mathf.Lerp(start, finish, t);
			int magnitude = Mathf.FloorToInt(newT);
			newT -= magnitude;
			float derivative = GetArcSinDerivative01(newT, degrees) * (finish - start) * 2f;
			derivative *= 0.5f;
			return derivative;
		}

		/// <summary>
		/// The first half sweeps the angle from 0 to degrees. The second half sweeps back on the
		/// circle shifted by 180°, and the trailing constant joins the two halves at t 0.5. A full
		/// cycle ends at 2(1 - cos degrees).
		/// </summary>
		private static float GetArcCosValue01 (float t, float degrees) {
			if (t <= 0.5f) {
				float newT = t * 2f;
				return 1 - Mathf.Cos(newT * degrees * Mathf.Deg2Rad);
			}
			else {
				float newT = (t - 0.5f) * 2f;
				return 1 - Mathf.Cos((degrees + 180f - newT * degrees) * Mathf.Deg2Rad) + ((Mathf.Cos((degrees + 180f) * Mathf.Deg2Rad)) - Mathf.Cos(degrees * Mathf.Deg2Rad));
			}
		}

		/// <summary>
		/// Same construction for sine. The halves meet at sin(degrees), and a full cycle ends at 2
		/// sin(degrees).
		/// </summary>
		private static float GetArcSinValue01 (float t, float degrees) {
			if (t <= 0.5f) {
				float newT = t * 2f;
				return Mathf.Sin(newT * degrees * Mathf.Deg2Rad);
			}
			else {
				float newT = (t - 0.5f) * 2f;
				return Mathf.Sin((degrees + 180f - newT * degrees) * Mathf.Deg2Rad) + ((Mathf.Sin(degrees * Mathf.Deg2Rad)) - Mathf.Sin((degrees + 180f) * Mathf.Deg2Rad));
			}
		}

		/// <summary>
		/// Slope with respect to the half-local parameter. In the second half the angle runs
		/// backward, which gives the leading minus.
		/// </summary>
		private static float GetArcCosDerivative01 (float t, float degrees) {
			float newT = 0;

			if (t <= 0.5f) {
				newT = t * 2f;
				return degrees * Mathf.Deg2Rad * Mathf.Sin(newT * degrees * Mathf.Deg2Rad);
			}
			else {
				newT = (t - 0.5f) * 2f;
				return -degrees * Mathf.Deg2Rad * Mathf.Sin((degrees + 180f - newT * degrees) * Mathf.Deg2Rad);
			}
		}

		private static float GetArcSinDerivative01 (float t, float degrees) {
			float newT = 0;

			if (t <= 0.5f) {
				newT = t * 2f;
				return degrees * Mathf.Deg2Rad * Mathf.Cos(newT * degrees * Mathf.Deg2Rad);
			}
			else {
				newT = (t - 0.5f) * 2f;
				return -degrees * Mathf.Deg2Rad * Mathf.Cos((degrees + 180f - newT * degrees) * Mathf.Deg2Rad);
			}
		}

		/// <summary>
		/// Two-dimensional counterpart of GetArcCosValue, without the halving. Each whole cycle
		/// adds the endpoint of one cycle, so successive arcs join end to end.
		/// </summary>
		private static Vector2 GetArcValue (float t, float start, float finish, float degrees, bool alternate) {
			float newT = Mathf.Lerp(start, finish, t);
			float magnitude = Mathf.FloorToInt(newT);
			newT -= magnitude;
			Vector2 value = GetArcValue01(newT, degrees, alternate);
			value += magnitude * GetArcValue01(1, degrees, alternate);
			return value;
		}

		/// <summary>
		/// Returns only a direction, because GetArcDerivative01 gives a unit tangent. The sign is
		/// flipped when the phase runs backward (start greater than finish) or the sweep is
		/// negative, so the vector points the way the path travels.
		/// </summary>
		private static Vector2 GetArcDerivative (float t, float start, float finish, float degrees, bool alternate) {
			float newT = Mathf.Lerp(start, finish, t);
			float magnitude = Mathf.FloorToInt(newT);
			newT -= magnitude;
			Vector2 derivative = GetArcDerivative01(newT, degrees, alternate);

			if (start > finish) {
				derivative *= -1f;
			}

			if (degrees < 0) {
				derivative *= -1f;
			}

			return derivative;
		}

		/// <summary>
		/// Each half is an arc of the unit circle, measured from its own starting point. The first
		/// half turns the angle from 90° + degrees/2 down to 90° - degrees/2 and ends at (2
		/// sin(degrees/2), 0). With degrees 180 that end point is (2, 0).
		/// </summary>
		private static Vector2 GetArcValue01 (float t, float degrees, bool alternate) {
			Vector2 value = Vector2.zero;
			float newT;

			if (t <= 0.5f) {
				newT = t * 2f;
				value.x = Mathf.Cos((90f + degrees * 0.5f - newT * degrees) * Mathf.Deg2Rad) - Mathf.Cos((90f + degrees * 0.5f) * Mathf.Deg2Rad);
				value.y = Mathf.Sin((90f + degrees * 0.5f - newT * degrees) * Mathf.Deg2Rad) - Mathf.Sin((90f + degrees * 0.5f) * Mathf.Deg2Rad);
			}
			else {
				// With alternate, the second arc is mirrored below the axis. It starts where the
				// first arc ended and ends at (4 sin(degrees/2), 0). Without it, newT runs from 1
				// to 2 and the same arc keeps turning for another degrees.
				if (alternate) {
					newT = (t - 0.5f) * 2f;
					value.x = Mathf.Cos((90f + degrees * 0.5f - newT * degrees) * Mathf.Deg2Rad) - 3f * Mathf.Cos((90f + degrees * 0.5f) * Mathf.Deg2Rad);
					value.y = -Mathf.Sin((90f + degrees * 0.5f - newT * degrees) * Mathf.Deg2Rad) + Mathf.Sin((90f + degrees * 0.5f) * Mathf.Deg2Rad);
				}
				else {
					newT = t * 2f;
					value.x = Mathf.Cos((90f + degrees * 0.5f - newT * degrees) * Mathf.Deg2Rad) - Mathf.Cos((90f + degrees * 0.5f) * Mathf.Deg2Rad);
					value.y = Mathf.Sin((90f + degrees * 0.5f - newT * degrees) * Mathf.Deg2Rad) - Mathf.Sin((90f + degrees * 0.5f) * Mathf.Deg2Rad);
				}
			}

			return value;
		}

		/// <summary>
		/// Each component is the slope of the matching GetArcValue01 branch with respect to newT,
		/// divided by degrees in radians, so the vector has length 1.
		/// </summary>
		private static Vector2 GetArcDerivative01 (float t, float degrees, bool alternate) {
			Vector2 derivative = Vector2.zero;
			float newT;

			if (t <= 0.5f) {
				newT = t * 2f;
				derivative.x = -Mathf.Sin((90f + degrees * 0.5f - newT * degrees) * Mathf.Deg2Rad);
				derivative.y = Mathf.Cos((90f + degrees * 0.5f - newT * degrees) * Mathf.Deg2Rad);
			}
			else {
				if (alternate) {
					newT = (t - 0.5f) * 2f;
					derivative.x = -Mathf.Sin((90f + degrees * 0.5f - newT * degrees) * Mathf.Deg2Rad);
					derivative.y = -Mathf.Cos((90f + degrees * 0.5f - newT * degrees) * Mathf.Deg2Rad);
				}
				else {
					newT = t * 2f;
					derivative.x = -Mathf.Sin((90f + degrees * 0.5f - newT * degrees) * Mathf.Deg2Rad);
					derivative.y = Mathf.Cos((90f + degrees * 0.5f - newT * degrees) * Mathf.Deg2Rad);
				}
			}

			// The negation accounts for the angle decreasing as newT grows.
			return derivative * -1f;
		}
	}
}
