using UnityEngine;
using UnityEngine.UI;

/// <summary>
///   This script is for the ingame menu.
///   It does the following:
/// 
///            1) makes a sound when the canvas pops up.
///            2) adds a button click sound to all buttons in the canvas.
/// </summary>
public class CanvasController : MonoBehaviour {

    /// <summary>
    /// Each flag only mutes its own transition; showing and hiding play the same screen-change
    /// sound.
    /// </summary>
    public bool canvasHideSound = true;
    public bool canvasShowSound = true;
    // Use this for initialization

    void Start() {
        // Only active children are found here, so controls that are inactive at Start get no click
        // sound. The null checks keep a control from getting a second ButtonClickSound.
        Button[] button = gameObject.GetComponentsInChildren<Button>();
        foreach (Button bu in button) {
            if (bu.gameObject.GetComponent<ButtonClickSound>() == null) {
                bu.gameObject.AddComponent<ButtonClickSound>();
            }
        }
        Toggle[] toggles = gameObject.GetComponentsInChildren<Toggle>();
        foreach (Toggle to in toggles) {
            if (to.gameObject.GetComponent<ButtonClickSound>() == null) {
                to.gameObject.AddComponent<ButtonClickSound>();
            }
        }
    }

    public void OnDisable() {
        if (canvasHideSound) {
            SoundController.playScreenChange();
        }
    }

    public void OnEnable() {
        if (canvasShowSound) {
            SoundController.playScreenChange();
        }
    }
}
