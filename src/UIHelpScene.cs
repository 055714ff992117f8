using UnityEngine;

public class UIHelpScene : MonoBehaviour {

	public Fenlano.UIItem itemSlideVerticalWithAlpha;
	public Fenlano.UIItem itemScaleWithAlpha;

	public Camera theCamera;
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {

	}

	/// <summary>
	/// Toggles the item between visible and hidden based on its current isVisible state.
	/// </summary>
	public void ShowHideItem(Fenlano.UIItem item) {
		if (item.isVisible) {
			item.Hide(false);
		} else {
			item.Show(false);
		}
	}
}
