using UnityEngine;

// nastaví popisky tlačítek pro výber levelu, použije se jen při startu
public class SetChildLevelButtonTexts : MonoBehaviour {

    public int startCount = 1;

    /// <summary>
    /// Numbers the children in hierarchy order. A child without a Text does not use up a number, so
    /// with startCount 1, children A, a child without Text, and B get 1 and 2.
    /// </summary>
    private void Awake() {
        int curCount = startCount;
        foreach (Transform child in gameObject.transform) { // pro každý children GameObject
            Transform tt = child.FindChild("Text");
            if (!tt) { continue; }
            GameObject tgo = tt.gameObject;
            if (!tgo) { continue; }
            UnityEngine.UI.Text t = tgo.GetComponent<UnityEngine.UI.Text>();
            if (!t) { continue; }
            t.text = curCount.ToString();
            curCount++;
        }
    }

}
