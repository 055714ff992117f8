/*
 * Modal panel that shows a description and play and save buttons, whose callbacks are supplied on
 * each Show; a button is non-interactable when its callback is null.
 */
using UnityEngine;
using UnityEngine.UI;

public class SaveRecordPanel : MonoBehaviour
{
	public System.Action OnPlayGameRecord = null;
	public System.Action OnSaveGameRecord = null;

	public Text textDescription;
	public Button buttonPlay;
	public Button buttonSave;

	public void Show(System.Action OnPlayGameRecord, System.Action OnSaveGameRecord, string description = "")
	{
		this.OnPlayGameRecord = OnPlayGameRecord;
		this.OnSaveGameRecord = OnSaveGameRecord;
		this.textDescription.text = description;
		this.buttonPlay.interactable = this.OnPlayGameRecord != null;
		this.buttonSave.interactable = this.OnSaveGameRecord != null;

		this.gameObject.SetActive(true);
	}

	public void Hide()
	{
		this.gameObject.SetActive(false);
		this.OnPlayGameRecord = null;
		// Hide drops both callbacks, so a later click does nothing until Show sets them again.
		this.OnSaveGameRecord = null;
	}

	public void OnButtonPlayGameRecord()
	{
		if (OnPlayGameRecord != null)
		{
			OnPlayGameRecord();
		}
	}

	public void OnButtonSaveGameRecord()
	{
		if (OnSaveGameRecord != null)
		{
			OnSaveGameRecord();
		}
		// Saving always closes the panel; play leaves it open.
		Hide();
	}
}
