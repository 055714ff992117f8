/*
 * Keeps a fixed pool of lines made once by Init, which must run before the other methods. GetLine
 * hands out slots round-robin, so the oldest line is reused even while it is still shown.
 */
using UnityEngine;
using System.Collections.Generic;


public class LineFactory : MonoBehaviour
{

	public GameObject linePrefab;

	public int maxLines = 50;

	private Line[] pooledLines;
	private int currentIndex;

	public void Init()
	{
		pooledLines = new Line[maxLines];
		for ( int i = 0; i < maxLines; i++ )
		{
			GameObject go = (GameObject)Instantiate( linePrefab );
			go.SetActive( false );
            go.transform.SetParent(this.transform);

			pooledLines[i] = go.GetComponent<Line>();
		}
	}


	public Line GetLine( Vector2 start, Vector2 end, float width, Color color )
	{
		Line line = pooledLines[currentIndex];
		line.Initialise( start, end, width, color );

		line.gameObject.SetActive( true );

		// With maxLines 50, the 51st call wraps back to index 0.
		currentIndex = (currentIndex + 1) % pooledLines.Length;

		return line;
	}


	public void Reset()
	{
		currentIndex = 0;

		for ( int i = 0; i < maxLines; i++ )
		{
			Line line = pooledLines[i];
			line.gameObject.SetActive( false );
		}
	}


	public List<Line> GetActive()
	{
		List<Line> res = new List<Line>();

		foreach ( var line in pooledLines )
		{
			// activeSelf ignores parents, so a line counts as active even while the factory is
			// disabled.
			if ( line.gameObject.activeSelf )
				res.Add( line );
		}

		return res;
	}


}
