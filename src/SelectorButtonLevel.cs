/*
 * Level variant of SelectorButton: it labels itself with its level id and version, and on click
 * raises OnButtonLevelSelected with the button id, level id and version instead of the base event.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class SelectorButtonLevel : SelectorButton
{
	[System.Serializable]
	public class ButtonLevelSelected : UnityEvent<int, int, int>{}

	private int levelID;
	private int levelVersion;

	public ButtonLevelSelected OnButtonLevelSelected;

	public void SetLevelID(int levelID)
	{
		this.levelID = levelID;
	}

	public void SetLevelVersion(int levelVersion)
	{
		this.levelVersion = levelVersion;
	}

	public int GetLevelID()
	{
		return levelID;
	}

	public int GetLevelVersion()
	{
		return levelVersion;
	}

	protected override void SetText()
	{
		// Level 7, version 3 reads "007_v03".
		textfield.text = string.Format("{0}_v{1}", levelID.ToString("000"), levelVersion.ToString("00"));
	}

	protected override void Button_OnClick()
	{
		if(OnButtonLevelSelected != null)
		{
			OnButtonLevelSelected.Invoke(id, this.levelID, this.levelVersion);
		}
	}
}
