/*
 * Exposes a Dropdown's selected index through IField as a float, truncating toward zero when it is
 * set.
 */
using UnityEngine;
using UnityEngine.UI;

public class DropdownField : MonoBehaviour, IField {
    private Dropdown dDown;

    public void Awake() {
        dDown = GetComponent<Dropdown>();
    }


    public float GetValue() {
        return dDown.value;
    }

    public void SetValue(float amount) {
        dDown.value = (int) amount;
    }
	
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
