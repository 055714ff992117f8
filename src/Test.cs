/*
 * Runs in the editor as well as in play mode. Each frame it fits a box object to the target mesh's
 * bounds, measured in this object's local space.
 */
using UnityEngine;

[ExecuteInEditMode]
public class Test : MonoBehaviour {

    public MeshFilter target;

    public GameObject localBoundsView;

    void Start () {
	    
	}
	
	// Update is called once per frame
	void Update () {

        // The box takes the target's local position and a scale equal to the size of the bounds;
        // this fits when the box object is a unit cube.
        Bounds localBounds = GetLocalBounds(target, transform);
        localBoundsView.transform.localPosition = target.transform.localPosition;
        localBoundsView.transform.localScale = localBounds.size;
	}



    Bounds GetLocalBounds(MeshFilter target, Transform parent)
    {
        // Grab the local bounds
        Bounds localBounds = new Bounds();
        // The bounds start as a zero-size box at this point, so Encapsulate always keeps it inside
        // the result.
        localBounds.center = target.transform.localPosition;

        // The corners are offsets from the mesh bounds' center, which is added back before
        // each corner is transformed.
        Bounds meshBounds = target.sharedMesh.bounds;

        // All eight corner offsets (±x, ±y, ±z of the extents) are needed because rotation can
        // make any corner the outermost one.
        Vector3[] meshCorners = new Vector3[8];
        meshCorners[0] = new Vector3(meshBounds.extents.x, meshBounds.extents.y, meshBounds.extents.z);
        meshCorners[1] = new Vector3(meshBounds.extents.x, -meshBounds.extents.y, meshBounds.extents.z);
        meshCorners[2] = new Vector3(meshBounds.extents.x, meshBounds.extents.y, -meshBounds.extents.z);
        meshCorners[3] = new Vector3(meshBounds.extents.x, -meshBounds.extents.y, -meshBounds.extents.z);
        meshCorners[4] = new Vector3(-meshBounds.extents.x, meshBounds.extents.y, meshBounds.extents.z);
        meshCorners[5] = new Vector3(-meshBounds.extents.x, -meshBounds.extents.y, meshBounds.extents.z);
        meshCorners[6] = new Vector3(-meshBounds.extents.x, meshBounds.extents.y, -meshBounds.extents.z);
        meshCorners[7] = new Vector3(-meshBounds.extents.x, -meshBounds.extents.y, -meshBounds.extents.z);

        foreach(Vector3 corner in meshCorners){
            // Corner goes from the mesh's space to world, then into this object's space; e.g.
            // extents 1, a centered mesh and a target scale of 2 with no rotation give corners at
            // ±2 and a size of 4.
            Vector3 p = target.transform.TransformPoint(meshBounds.center + corner);
            p = transform.InverseTransformPoint(p);
            localBounds.Encapsulate(p);
        }

        return localBounds;
    }
}
