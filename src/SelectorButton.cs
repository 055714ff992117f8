/*
 * Numbered button that reports its id through OnButtonSelected when clicked. The label shows the
 * id plus offsetDisplayValue, so id 0 reads "1" by default and "0" with an offset of 0.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class SelectorButton : MonoBehaviour
{
	[System.Serializable]
	public class ButtonSelected : UnityEvent<int>{}

	public Text textfield;
	public Button button;

	protected int id;
	private Image image;

	public ButtonSelected OnButtonSelected;
	public int offsetDisplayValue = 1;

	public void SetId(int value)
	{
		id = value;
	}

	public int GetId()
	{
		return id;
	}

	void Awake()
	{
		image = GetComponent<Image>();
	}

	void Start()
	{
		SetText();
	}

	protected virtual void SetText()
	{
		textfield.text = (id + offsetDisplayValue).ToString();
	}

	/// <summary>
	/// The click listener is added on enable and removed on disable, so an inactive button holds
	/// none.
	/// </summary>
	void OnEnable()
	{
		button.onClick.AddListener(Button_OnClick);
	}

	void OnDisable()
	{
		button.onClick.RemoveListener(Button_OnClick);
	}

	public void Select()
	{
		image.color = Color.grey;
		// Disabling the Button component blocks further clicks on the selected button until
		// Deselect.
		button.enabled = false;
	}

	public void Deselect()
	{
		image.color = Color.white;
		button.enabled = true;
	}

	protected virtual void Button_OnClick()
	{
		if(OnButtonSelected != null)
		{
			OnButtonSelected.Invoke(id);
		}
	}
}
