/*
 * When the object starts, fills a LineRenderer, reusing an existing one or adding one, with 50
 * points along a curve made from quarter-circle arcs.
 */
using UnityEngine;

public class Draw3DParametricEquations : MonoBehaviour {

	private void Start() {
		int numberPoints = 50;

		LineRenderer line = gameObject.GetComponent<LineRenderer>();
		if (line == null) line = gameObject.AddComponent<LineRenderer>();
		line.SetVertexCount(numberPoints);
		line.SetWidth(0.1f, 0.1f);

		float r = 5;
		float segmentX = 90f;
		float R = 10;
		float segmentY = 90f;

		for (int i = 0; i < numberPoints; i++) {
			// t runs from 0 to 1 inclusive. At i = 49, t is exactly 1, the angles reach 90 degrees
			// and the point is (5, 10, 10).
			float t = (float) i / (numberPoints - 1);
			float phi = t* Mathf.Abs(segmentX) * Mathf.Deg2Rad;
			float theta = t* Mathf.Abs(segmentY) * Mathf.Deg2Rad;
			// Abs sets the arc's sweep and Sign keeps its direction when a segment angle is
			// negative.
			float x = Mathf.Sign(segmentX) * (r - r * Mathf.Cos(phi));
			float y = Mathf.Sign(segmentY) * (R - R * Mathf.Cos(theta));
			float z = R * Mathf.Sin(theta);
			line.SetPosition(i, new Vector3(x, y, z));
		}
	}

	private float Ease1(float t) {
		// Quadratic ease-in-out whose two halves meet at 0.5 when t is 0.5.
		return t < 0.5 ? 2f * t * t : -1f + (4f - 2f * t) * t;
	}

	private float Ease2(float t) {
		float t1;
		if (t < 0.5) {
			t1 = 16f * t * t * t * t * t;
		} else {
			float p1 = 1f;
			float p2 = 16f;
			float p3 = t - 1f;
			t = p3;
			// Here p3 is t minus 1, which gives a quintic ease-out that equals 0.5 at t = 0.5 and
			// 1 at t = 1.
			t1 = p1 + p2 * (p3) * (t) * (t) * (t) * (t);
		}
		return t1;
	}
}
