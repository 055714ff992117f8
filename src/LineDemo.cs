/*
 * Draws a line by mouse drag. Pressing the left button takes a pooled line at the cursor, each
 * frame until release moves its end to the cursor, and Clear hides all active lines.
 */
using UnityEngine;
using System.Collections.Generic;

public class LineDemo : MonoBehaviour
{
	public LineFactory lineFactory;
	
	private Vector2 start;

	private Line drawnLine;

	void Update()
	{
		if ( Input.GetMouseButtonDown(0) )
		{
			Vector3 v = Camera.main.ScreenToWorldPoint( Input.mousePosition );
			drawnLine = lineFactory.GetLine( v, v, 0.02f, Color.black );
		}
		else if ( Input.GetMouseButtonUp(0) )
		{
			drawnLine = null;
		}

		if ( drawnLine != null )
		{
			drawnLine.end = Camera.main.ScreenToWorldPoint( Input.mousePosition );
		}
	}

	public void Clear()
	{
		List<Line> Lines = lineFactory.GetActive();
		foreach ( Line line in Lines )
		{
			line.gameObject.SetActive( false );
		}
	}
}
