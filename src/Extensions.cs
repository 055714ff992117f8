using UnityEngine;

//	<summary>
//	Vector3, GameObject, Transform and float extensions
//	</summary>

public static class Extensions
{
	/// <summary>
	/// Returns a copy with y replaced, keeping x and z.
	/// </summary>
	public static Vector3 WithY( this Vector3 a, float y )
	{
		return new Vector3( a.x, y, a.z );
	}

	public static T GetOrAddComponent_<T>( this GameObject a ) where T : Component
	{
		T component = a.GetComponent<T>();
		return component != null ? component : a.AddComponent<T>();
	}

	/// <summary>
	/// Local position zero, rotation identity, scale one.
	/// </summary>
	public static void Reset_( this Transform a )
	{
		a.localPosition = Vector3.zero;
		a.localRotation = Quaternion.identity;
		a.localScale = Vector3.one;
	}

	public static void ChangeLayerInChildren_( this GameObject a, int layer )
	{
		a.layer = layer;
		for( int i = 0; i < a.transform.childCount; i++ )
			a.transform.GetChild( i ).gameObject.ChangeLayerInChildren_( layer );
	}

	public static float Round_( this float a, int decimals )
	{
		return (float)System.Math.Round( a, decimals );
	}

	public static void SetPositionX_( this Transform a, float x )
	{
		a.position = new Vector3( x, a.position.y, a.position.z );
	}

	public static bool IsInLayerMask_( this GameObject a, LayerMask mask )
	{
		return ( mask.value & ( 1 << a.layer ) ) != 0;
	}

	/// <summary>
	/// Like TransformPoint, but with the position and rotation only; the scale is left out.
	/// </summary>
	public static Vector3 TransformPointUnscaled_( this Transform a, Vector3 point )
	{
		return a.position + a.rotation * point;
	}
}
