/*
 * Evaluates easing curves and their slopes at a normalized t, and converts between each CurveType
 * and its menu label. GetValue and GetDerivative switch on the same cases, so a curve added to one
 * needs its matching slope in the other. Labels are kept in three arrays. displayNames is indexed
 * by the enum's numeric value. allNamesOrdered and linearNamesOrdered hold grouped menu orders,
 * and a position in them is turned back into a CurveType by finding its label in displayNames.
 */
using System;
using UnityEngine;

namespace Fenlano {
	public static class Curve {
		/// <summary>
		/// A label's position here must equal its CurveType's numeric value, because GetDisplayName
		/// indexes by that value and GetCurveType casts the found index back. Reordering either
		/// this array or the enum breaks both lookups.
		/// </summary>
		private static readonly string[] displayNames = new string[] {
			"Zero",
			"Linear",
			"Cos",
			"Sin",
			"In - Sine",
			"Out - Sine",
			"In Out - Sine",
			"In - Quad",
			"Out - Quad",
			"In Out - Quad",
			"In - Cubic",
			"Out - Cubic",
			"In Out - Cubic",
			"In - Quart",
			"Out - Quart",
			"In Out - Quart",
			"In - Quint",
			"Out - Quint",
			"In Out - Quint"
		};

		/// <summary>
		/// Grouped menu order. The blank entries differ in their number of spaces, so each one is a
		/// distinct string. None of them is in displayNames, so looking one up yields
		/// (CurveType)-1.
		/// </summary>
		private static readonly string[] allNamesOrdered = new string[] {
			"Zero", 
			"Linear", 
			"Cos", 
			"Sin", 
			" ", 
			"In - Sine", 
			"In - Quad", 
			"In - Cubic", 
			"In - Quart", 
			"In - Quint", 
			"  ", 
			"In Out - Sine", 
			"In Out - Quad", 
			"In Out - Cubic", 
			"In Out - Quart", 
			"In Out - Quint", 
			"   ", 
			"Out - Sine", 
			"Out - Quad", 
			"Out - Cubic", 
			"Out - Quart", 
			"Out - Quint"
		};

		/// <summary>
		/// Same grouping as allNamesOrdered, but without Zero, Cos and Sin.
		/// </summary>
		private static readonly string[] linearNamesOrdered = new string[] {
			"Linear", 
			" ", 
			"In - Sine", 
			"In - Quad", 
			"In - Cubic", 
			"In - Quart", 
			"In - Quint", 
			"  ", 
			"In Out - Sine", 
			"In Out - Quad", 
			"In Out - Cubic", 
			"In Out - Quart", 
			"In Out - Quint", 
			"   ", 
			"Out - Sine", 
			"Out - Quad", 
			"Out - Cubic", 
			"Out - Quart", 
			"Out - Quint"
		};

		/// <summary>
		/// For the easing cases t is expected in 0..1, and each one maps 0 to 0 and 1 to 1. Cosine
		/// and Sine instead read parameter as a total angle in degrees, swept as t goes from 0 to
		/// 1.
		/// </summary>
		public static float GetValue (float t, CurveType curveType, float parameter = 0) {
			switch (curveType) {
				case CurveType.Zero: {
					return 0;
				}

				case CurveType.Linear: {
					return t;
				}

				case CurveType.Cosine: {
					// The result takes the sign of parameter, and Mathf.Sign gives 1 for zero.
					// Example: parameter 180 at t 1 gives (1 - cos 180°) = 2.
					return (1 - Mathf.Cos(t * parameter * Mathf.Deg2Rad)) * Mathf.Sign(parameter);
				}

				case CurveType.Sine: {
					// Sine is odd, so a negative parameter flips both the angle and the sign
					// factor. The result is then the same as for the positive parameter.
					return Mathf.Sin(t * parameter * Mathf.Deg2Rad) * Mathf.Sign(parameter);
				}

				case CurveType.EaseInSine: {
					return Mathf.Sin((Mathf.PI / 2f) * (t - 1)) + 1;
				}

				case CurveType.EaseOutSine: {
					return Mathf.Sin(Mathf.PI * t / (2f));
				}

				case CurveType.EaseInOutSine: {
					return Mathf.Sin(Mathf.PI * (t - 0.5f)) / 2 + 0.5f;
				}

				case CurveType.EaseInQuad: {
					return t * t;
				}

				case CurveType.EaseOutQuad: {
					return t * (2 - t);
				}

				case CurveType.EaseInOutQuad: {
					// Two quadratic halves meet at t 0.5 with value 0.5. At t 1 the right half
					// gives -1 + 2 = 1.
					return t < 0.5 ? 2 * t * t : -1 + (4 - 2 * t) * t;
				}

				case CurveType.EaseInCubic: {
					return t * t * t;
				}

				case CurveType.EaseOutCubic: {
					// The prefix decrement changes only the local copy of t, so this computes (t -
					// 1)³ + 1.
					return (--t) * t * t + 1;
				}

				case CurveType.EaseInOutCubic: {
					return t < 0.5 ? 4 * t * t * t : (t - 1) * (2 * t - 2) * (2 * t - 2) + 1;
				}

				case CurveType.EaseInQuart: {
					return t * t * t * t;
				}

				case CurveType.EaseOutQuart: {
					return 1 - (--t) * t * t * t;
				}

				case CurveType.EaseInOutQuart: {
					return t < 0.5 ? 8 * t * t * t * t : 1 - 8 * (--t) * t * t * t;
				}

				case CurveType.EaseInQuint: {
					return t * t * t * t * t;
				}

				case CurveType.EaseOutQuint: {
					return 1 + (--t) * t * t * t * t;
				}

				case CurveType.EaseInOutQuint: {
					return t < 0.5 ? 16 * t * t * t * t * t : 1 + 16 * (--t) * t * t * t * t;
				}
			}

			// Reached by any type that has no case above.
			return 0;
		}

		/// <summary>
		/// Returns d/dt of GetValue for the same arguments, so each case must stay the exact slope
		/// of its GetValue case.
		/// </summary>
		public static float GetDerivative (float t, CurveType curveType, float parameter = 0) {
			switch (curveType) {
				case CurveType.Zero: {
					return 0;
				}

				case CurveType.Linear: {
					return 1;
				}

				case CurveType.Cosine: {
					// Chain rule on the Cosine value: the angle grows by parameter, converted to
					// radians, per unit of t.
					return parameter * Mathf.Deg2Rad * Mathf.Sin(t * parameter * Mathf.Deg2Rad) * Mathf.Sign(parameter);
				}

				case CurveType.Sine: {
					return parameter * Mathf.Deg2Rad * Mathf.Cos(t * parameter * Mathf.Deg2Rad) * Mathf.Sign(parameter);
				}

				case CurveType.EaseInSine: {
					return (Mathf.PI / 2f) * Mathf.Cos((Mathf.PI / 2f) * (t - 1));
				}

				case CurveType.EaseOutSine: {
					return (Mathf.PI / 2f) * Mathf.Cos(Mathf.PI * t / (2f));
				}

				case CurveType.EaseInOutSine: {
					return Mathf.PI * Mathf.Cos(Mathf.PI * (t - 0.5f)) / 2f;
				}

				case CurveType.EaseInQuad: {
					return 2 * t;
				}

				case CurveType.EaseOutQuad: {
					return -2 * t + 2;
				}

				case CurveType.EaseInOutQuad: {
					// The in-out curves are symmetric about t 0.5, so the right half reuses the
					// left-half slope at 1 - t. Example: t 0.75 gives 4 × 0.25 = 1.
					if (t >= 0.5f) {
						t = 1 - t;
					}

					return 4 * (t);
				}

				case CurveType.EaseInCubic: {
					return 3 * t * t;
				}

				case CurveType.EaseOutCubic: {
					return t * (3 * t - 6f) + 3f;
				}

				case CurveType.EaseInOutCubic: {
					if (t >= 0.5f) {
						t = 1 - t;
					}

					return 12 * t * t;
				}

				case CurveType.EaseInQuart: {
					return 4 * t * t * t;
				}

				case CurveType.EaseOutQuart: {
					// Expanded form of -4(t - 1)³.
					return t * (12 * t - 12 - 4 * t * t) + 4;
				}

				case CurveType.EaseInOutQuart: {
					if (t >= 0.5f) {
						t = 1 - t;
					}
				
					return 32 * t * t * t;
				}

				case CurveType.EaseInQuint: {
					return 5 * t * t * t * t;
				}

				case CurveType.EaseOutQuint: {
					// Expanded form of 5(t - 1)⁴.
					return t * (-20 + 30 * t - 20 * t * t + 5 * t * t * t) + 5;
				}

				case CurveType.EaseInOutQuint: {
					if (t >= 0.5f) {
						t = 1 - t;
					}

					return 80 * t * t * t * t;
				}
			}

			return 0;
		}

		public static string GetDisplayName (CurveType curveType) {
			return displayNames[(int)curveType];
		}

		public static CurveType GetCurveType (string displayName) {
			// Array.IndexOf returns -1 when the name is absent, so an unknown label casts to
			// (CurveType)-1 instead of throwing.
			int indexOfName = Array.IndexOf(displayNames, displayName);
			CurveType curveType = (CurveType)indexOfName;
			return curveType;
		}

		/// <summary>
		/// Converts a menu position to a type through its label. Example: index 6 is "In - Quad",
		/// which sits at displayNames index 7.
		/// </summary>
		public static CurveType GetTypeForAllCurvesIndex (int index) {
			string displayName = allNamesOrdered[index];
			return GetCurveType(displayName);
		}

		public static string[] GetAllCurvesDisplayNames () {
			// Returns the shared array itself, so a caller that writes into it changes the menu
			// order for every other caller.
			return allNamesOrdered;
		}

		/// <summary>
		/// Inverse of GetTypeForAllCurvesIndex. Returns -1 for a type whose label is not in this
		/// list.
		/// </summary>
		public static int GetAllCurvesIndexOf (CurveType curveType) {
			string[] displayNames = GetAllCurvesDisplayNames();
			string displayName = GetDisplayName(curveType);
			return Array.IndexOf(displayNames, displayName);
		}

		public static CurveType GetTypeForLinearCurvesIndex (int index) {
			string displayName = linearNamesOrdered[index];
			return GetCurveType(displayName);
		}

		public static string[] GetLinearCurvesDisplayNames () {
			return linearNamesOrdered;
		}

		/// <summary>
		/// Returns -1 for Zero, Cos and Sin, because this list leaves them out.
		/// </summary>
		public static int GetLinearCurvesIndexOf (CurveType curveType) {
			string[] displayNames = GetLinearCurvesDisplayNames();
			string displayName = GetDisplayName(curveType);
			return Array.IndexOf(displayNames, displayName);
		}
	}
}
