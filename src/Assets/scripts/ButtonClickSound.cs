/*
 * Plays the shared button-click sound when a Button on this GameObject is clicked or a Toggle on
 * it changes value, with both listeners added once in Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonClickSound : MonoBehaviour {

    public void Start()
    {
        Button button = GetComponent<Button>();
        if (button != null)
            button.onClick.AddListener(() => { SoundController.playButtonClick(); });
        Toggle toggle = GetComponent<Toggle>();
        if (toggle != null)
            toggle.onValueChanged.AddListener((b) => { SoundController.playButtonClick(); });
    }
}
