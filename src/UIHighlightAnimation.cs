/*
 * Base for highlight animations. Subclasses build animationSequence in Init, which Start calls,
 * and Play and Stop drive it, with isPlaying preventing a second start. Play before Start does
 * nothing, because the sequence does not exist yet.
 */
using UnityEngine;

/// <summary>
/// Base class for highlight animations played on UI items
/// </summary>
public class UIHighlightAnimation : MonoBehaviour 
{
    // ---------------------------------------------------
    // properties

	[HideInInspector]public bool isPlaying = false;

    protected DG.Tweening.Sequence animationSequence;

    // ---------------------------------------------------
    // MonoBehaviour Functions

	private void Start()
	{
		Init();
	}

    // ---------------------------------------------------
    // functions

    public virtual void Play()
    {
		if (!isPlaying && animationSequence != null)
		{
			isPlaying = true;
			animationSequence.Play();
		}		
    }

	public virtual void Stop()
	{
		if (isPlaying)
		{
			isPlaying = false;
			// The sequence returns to its start first, then Reset lets subclasses restore the
			// original look.
			animationSequence.Rewind(true);
			Reset();
		}
	}

	protected virtual void Init()
	{
	}
	
	protected virtual void Reset()
	{
	}
}
