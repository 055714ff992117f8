using UnityEngine;

//	<summary>
//	Vector3 extensions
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
}
