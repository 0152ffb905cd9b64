/*
 * Fades the sprite in at half of full alpha per second, eased by SmoothStep, so it is fully opaque
 * after two seconds, and loads the menu scene three seconds after this scene loaded.
 */
using UnityEngine;
using UnityEngine.UI;

// třída, která vytvoří alpha průběh kreslení 
public class SplashScreen : MonoBehaviour {

    SpriteRenderer sr;
    float alpha = 0;
    bool loaded = false;

	void Start () {
        sr = GetComponent<SpriteRenderer>();
        Application.targetFrameRate = 60;
	}

    void Update() {
        alpha = Mathf.Min(alpha + Time.deltaTime * .5f, 1f);
        if (sr != null) {
            Color c = sr.color;
            c.a = Mathf.SmoothStep(0f, 1f, alpha);
            sr.color = c;
        }
        if (!loaded && Time.timeSinceLevelLoad >= 3f) {
            loaded = true;
            Application.LoadLevel("menu");
            if (AD_Manager.instance) AD_Manager.instance.ShowUpsight();
        }
    }
}
