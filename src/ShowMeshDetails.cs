/*
 * Shows mesh counts and flags in the inspector, but Awake destroys the component as soon as it
 * wakes.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ShowMeshDetails : MonoBehaviour {

	[Space(10f)] 
	public int vertices;
	public int faces;

	[Space(10f)] 
	public bool showNormals = true;
	public bool showVertices = true;
	
	MeshFilter meshFilter;
	
	void Awake() {
		Destroy(this);
	}
}
