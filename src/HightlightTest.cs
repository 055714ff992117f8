/*
 * Inspector-driven harness in which each bool works as a one-shot button. Update checks the flags
 * every frame, clears each set flag and then applies the matching call to every entry in items. If
 * several flags are set in one frame, they run in the order show, hide, start highlight, stop
 * highlight.
 */
using UnityEngine;

public class HightlightTest : MonoBehaviour {

    public bool doShow;
    public bool doHide;

    [Space(5f)] 
    public bool doStartHightligth;
    public bool doStopHightligth;

    [Space(10f)]
    public Fenlano.UIItem[] items;

    private void Update() {
        if (doShow) {
            // The flag is cleared before the call, so the action fires once per tick even if the
            // call throws.
            doShow = false;
            ShowAll();
        }
        
        if (doHide) {
            doHide = false;
            HideAll();
        }

        if (doStartHightligth) {
            doStartHightligth = false;
            StartHightlightAll();
        }

        if (doStopHightligth) {
            doStopHightligth = false;
            StopHightlightAll();
        }
    }

    void ShowAll() {
        for (int i = 0; i < items.Length; i++) {
            items[i].Show(false);
        }
    }
    
    void HideAll() {
        for (int i = 0; i < items.Length; i++) {
            items[i].Hide(false);
        }
    }

    void StartHightlightAll() {
        for (int i = 0; i < items.Length; i++) {
            items[i].StartHightlight();
        }
    }
    
    void StopHightlightAll() {
        for (int i = 0; i < items.Length; i++) {
            items[i].StopHightlight();
        }
    }
}
