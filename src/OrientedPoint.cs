/*
 * A position and rotation pair that acts as a lightweight transform with unit scale. It maps
 * points and directions between its local space and world space, and it interpolates between two
 * such pairs.
 */
using System;
using UnityEngine;

[Serializable]
public struct OrientedPoint {
	public Vector3 position;
	public Quaternion rotation;
	
	private Matrix4x4 _localToWorldMatrix;
	
	public OrientedPoint (Vector3 position, Quaternion rotation) {
		this.position = position;
		this.rotation = rotation;
		// A struct constructor must assign every field; the matrix is rebuilt on each use anyway.
		this._localToWorldMatrix = new Matrix4x4();
	}
	
	public OrientedPoint (OrientedPoint point) : this (point.position, point.rotation) {}
	
	/// <summary>
	/// The up setter keeps the current forward and rebuilds the rotation with the new up; the
	/// forward setter does the same with the roles swapped.
	/// </summary>
	public Vector3 up { get { return this.rotation * Vector3.up; } set { this.rotation.SetLookRotation (this.forward, value); } }
	public Vector3 forward { get { return this.rotation * Vector3.forward; } set { this.rotation.SetLookRotation (value, this.up); } }
	
	/// <summary>
	/// Rebuilt from position and rotation with scale one on every access, so it never lags behind
	/// changes to those fields.
	/// </summary>
	Matrix4x4 localToWorldMatrix { get { this._localToWorldMatrix.SetTRS (this.position, this.rotation, Vector3.one); return this._localToWorldMatrix; } }
	
	public static OrientedPoint zero { get { return new OrientedPoint (Vector3.zero, Quaternion.identity); } }
	
	public override String ToString() {
		return string.Format("[OrientedPoint: position={0}, eulerAngles={1}]", this.position, this.rotation.eulerAngles);
	}
	
	public Vector3 TransformPoint (Vector3 position) {
		return this.localToWorldMatrix.MultiplyPoint3x4 (position);
	}
	
	public Vector3 InverseTransformPoint (Vector3 position) {
		// The inverse is recomputed on each call; the matrix has unit scale, so it exists for any
		// normalized rotation.
		return this.localToWorldMatrix.inverse.MultiplyPoint3x4 (position);
	}
	
	public Vector3 TransformDirection (Vector3 direction) {
		return this.localToWorldMatrix.MultiplyVector (direction);
	}
	
	public Vector3 InverseTransformDirection (Vector3 direction) {
		return this.localToWorldMatrix.inverse.MultiplyVector (direction);
	}
	
	/// <summary>
	/// t below 0 or above 1 is clamped to the end points; e.g. positions (0,0,0) and (2,0,0) at t
	/// 0.5 give (1,0,0), with the rotation blended by Quaternion.Lerp.
	/// </summary>
	public static OrientedPoint Lerp (OrientedPoint nodeA, OrientedPoint nodeB, float t) {
		if (t < 0) return new OrientedPoint (nodeA);
		if (t > 1) return new OrientedPoint (nodeB);
		return new OrientedPoint (
			Vector3.Lerp (nodeA.position, nodeB.position, t),
			Quaternion.Lerp (nodeA.rotation, nodeB.rotation, t)
		);
	}
}
