using UnityEngine;

/// <summary>
/// A straight 2D line drawn by the LineRenderer on its object; start and end can be moved at any
/// time and the renderer follows at the end of the frame.
/// </summary>
public class Line : MonoBehaviour
{
	public Vector2 start;
	public Vector2 end;

	LineRenderer lineRenderer;

	void Awake()
	{
		lineRenderer = GetComponent<LineRenderer>();
	}

	public void Initialise( Vector2 start, Vector2 end, float width, Color color )
	{
		this.start = start;
		this.end = end;

		lineRenderer.SetWidth( width, width );
		lineRenderer.SetColors( color, color );
		LateUpdate();
	}

	void LateUpdate()
	{
		lineRenderer.SetPosition( 0, start );
		lineRenderer.SetPosition( 1, end );
	}
}
