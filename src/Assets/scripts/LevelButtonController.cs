using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

// tlačítko jednoho levelu ve výběru levelů: zamčené, nebo s hvězdičkami podle nejlepšího score
public class LevelButtonController : MonoBehaviour {

    public static List<LevelButtonController> allLevelButtons = new List<LevelButtonController>(); // všechna probuzená tlačítka levelů

    void Awake() {
        allLevelButtons.Add(this);
    }

    void OnDestroy() {
        allLevelButtons.Remove(this);
    }

    public int getTextInt() { // číslo levelu z popisku v prvním potomkovi
        return int.Parse(transform.GetChild(0).gameObject.GetComponent<Text>().text);
    }

    public void setLevelState(int state) { // -1 zamčeno, 0 až 3 počet hvězdiček
        GetComponent<Button>().interactable = state >= 0;
        for (int i = 1; i <= 3; i++) {
            Transform star = transform.FindChild("Star" + i);
            if (star != null) { star.gameObject.SetActive(i <= state); }
        }
    }
}
