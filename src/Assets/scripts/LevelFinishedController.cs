/*
 * Shows the level-finished screen. Initialize looks up the next button and three star Animators
 * among this object's children. The setupScreen coroutine then drops as many stars as the ranking
 * earns, one after another, and finally calls Show on AD_Manager. Initialize must run first,
 * because setupScreen stops when any looked-up reference is null.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;


// hlavni kontroler scény, kde se počítá ohodnocení úspěšně doběhnutého levelu
public class LevelFinishedController : MonoBehaviour {

    private Animator star1Anim;
    private Animator star2Anim;
    private Animator star3Anim;
    private Button nextButton;


    public void Initialize() {
        nextButton = getButton("ButtonNext");
        star1Anim = getAnimator("Star1");
        star2Anim = getAnimator("Star2");
        star3Anim = getAnimator("Star3");
    }

    /// <summary>
    /// Returns null when no child exists at the path or the child has no Button; getAnimator below
    /// does the same for an Animator.
    /// </summary>
    private Button getButton(string path) {
        Transform t = transform.FindChild(path);
        if (t == null) { return null; }
        GameObject go = t.gameObject;
        if (go == null) { return null; }
        return go.GetComponent<Button>();
    }

    private Animator getAnimator(string path) {
        Transform t = transform.FindChild(path);
        if (t == null) { return null; }
        GameObject go = t.gameObject;
        if (go == null) { return null; }
        return go.GetComponent<Animator>();
    }

    public IEnumerator setupScreen(bool nextButtonEnabled, int levelRanking) {

        // If any reference is missing, the coroutine ends at once, leaving the button state and
        // the stars untouched and skipping the ad call.
        if (star1Anim == null || star2Anim == null || star3Anim == null || nextButton == null) { yield break; }

        nextButton.enabled = nextButtonEnabled;

        // All three stars are first pinned with dontFall, and then each earned star is released in
        // order: for example, ranking 2 drops Star1, waits, drops Star2 and leaves Star3 in place.
        yield return new WaitForEndOfFrame();
        star1Anim.SetBool("dontFall", true);
        star2Anim.SetBool("dontFall", true);
        star3Anim.SetBool("dontFall", true);

        if (levelRanking >= 1) {
            star1Anim.SetBool("dontFall", false);
            star1Anim.SetTrigger("fallNow");
            yield return new WaitForSeconds(star1Anim.GetCurrentAnimationClipState(0).Length);
        }

        if (levelRanking >= 2) {
            star2Anim.SetBool("dontFall", false);
            star2Anim.SetTrigger("fallNow");
            yield return new WaitForSeconds(star2Anim.GetCurrentAnimationClipState(0).Length);
        }

        if (levelRanking >= 3) {
            star3Anim.SetBool("dontFall", false);
            star3Anim.SetTrigger("fallNow");
            yield return new WaitForSeconds(star3Anim.GetCurrentAnimationClipState(0).Length);
        }
        if (AD_Manager.instance) AD_Manager.instance.Show();
    }
}
