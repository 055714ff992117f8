/*
 * Parents SelectorButtons under this object and marks one as selected: Select greys out and
 * disables the button whose id matches and resets all the others.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Selector : MonoBehaviour
{
	private List<SelectorButton> buttons;
	private int selectedIndex = -1;

	void Awake()
	{
	}

	public void AddButton(SelectorButton button)
	{
		if(buttons == null)
		{
			buttons = new List<SelectorButton>();
		}
		buttons.Add(button);
		button.transform.SetParent(this.gameObject.transform, false);
	}

	private void DeselectAll()
	{
		selectedIndex = -1;
		for(int i = 0; i < buttons.Count; i++)
		{
			var target = buttons[i];
			target.Deselect();

		}
	}

	public void Select(int index)
	{
		// Buttons must be added before Select, since the list is created on the first AddButton.
		// With no matching id, nothing stays selected and GetSelectedIndex returns -1.
		DeselectAll();
		selectedIndex = -1;
		for(int i = 0; i < buttons.Count; i++)
		{
			var target = buttons[i];
			if(target.GetId() == index)
			{
				target.Select();
				selectedIndex = index;
				break;
			}
		}
	}

	public int GetSelectedIndex()
	{
		return selectedIndex;
	}
}
