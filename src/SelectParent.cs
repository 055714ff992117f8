/*
 * Destroys itself in play mode, so it exists only in edit mode.
 */
using UnityEngine;

public class SelectParent : MonoBehaviour {
    static bool isActive = true;

    private void Awake() {
        if (Application.isPlaying) { Destroy(this); }
    }
}
