using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

// kontrolér časového limitu, do kterého hráč musí vyhrát;
// zbývající čas se zobrazuje na slideru a 3 další slidery
// symbolizují minimální časové limity pro dosažení každé hvězdy
public class TimerController : MonoBehaviour {

    // class serialized variables
    public GameController gameController;
    public Color disabledColor = Color.blue;

    // class non-serialized variables
    Slider timer;
    Slider star1;
    Slider star2;
    Slider star3;
    float currentValue; // zbývající čas v sekundách
    int addendum;
    Dictionary<string, int> penalties;

    void Start() {
        GameObject go;
        Transform t;

        t = transform.Find("Panel/SliderTimer"); go = (t != null) ? t.gameObject : null;
        if (go) {
            timer = go.GetComponent<Slider>();
        }
        t = transform.Find("Panel/SliderTimer/SliderStar1"); go = (t != null) ? t.gameObject : null;
        if (go) {
            star1 = go.GetComponent<Slider>();
        }
        t = transform.Find("Panel/SliderTimer/SliderStar2"); go = (t != null) ? t.gameObject : null;
        if (go) {
            star2 = go.GetComponent<Slider>();
        }
        t = transform.Find("Panel/SliderTimer/SliderStar3"); go = (t != null) ? t.gameObject : null;
        if (go) {
            star3 = go.GetComponent<Slider>();
        }
    }

    void Update() {

        // update odpočtu
        if (gameController != null) {
            if (!gameController.paused) {
                // Counts down only while the game is not paused, and stays between 0 and maxTime.
                currentValue = Math.Max(timer.minValue, Math.Min(currentValue - Time.deltaTime, timer.maxValue));
            }
        }
        if (timer != null) {
            // The slider eases toward the real value at 3 × deltaTime per frame, so penalties and
            // bonuses slide in rather than jump.
            timer.value = Mathf.Lerp(timer.value, currentValue, 3.0f * Time.deltaTime);
        }

        // změna barvy ukazatelů, podle toho, zda je ještě splněna podmínka pro dosažení té které hvězdy
        if (star1 != null && star1.targetGraphic != null) {
            // A marker turns disabledColor once the shown time drops below its threshold. Example:
            // with thresholds 30/60/90 and 70 s shown, stars 1 and 2 stay white and star 3 is
            // disabled.
            star1.targetGraphic.color = timer.value >= star1.value ? Color.white : disabledColor;
        }
        if (star2 != null && star2.targetGraphic != null) {
            star2.targetGraphic.color = timer.value >= star2.value ? Color.white : disabledColor;
        }
        if (star3 != null && star3.targetGraphic != null) {
            star3.targetGraphic.color = timer.value >= star3.value ? Color.white : disabledColor;
        }
    }

    public void setupNewTimer(MahjongLevel mjl) { // nastaví gui slidery na povolené hodnoty podle hodnot v levelu
        // Does nothing before Start has found all four sliders.
        if (mjl == null || timer == null || star1 == null || star2 == null || star3 == null) { return; }
        timer.minValue = 0f;
        star1.minValue = 0f;
        star2.minValue = 0f;
        star3.minValue = 0f;
        timer.maxValue = mjl.maxTime;
        star1.maxValue = mjl.maxTime;
        star2.maxValue = mjl.maxTime;
        star3.maxValue = mjl.maxTime;
        timer.value = mjl.maxTime;
        star1.value = mjl.minScoreLevel1;
        star2.value = mjl.minScoreLevel2;
        star3.value = mjl.minScoreLevel3;
        currentValue = mjl.maxTime;
        addendum = mjl.successAddendum;
        penalties = mjl.cheatPenalties;
    }

    public void clear() {
        // Resets to the defaults: 120 s, thresholds 30/60/90, addendum 0 and no penalties.
        setupNewTimer(new MahjongLevel());
    }


    /// <summary>
    /// Cuts off the fraction, so 12.9 s left reads as 12.
    /// </summary>
    public int getCurrentTimerValue() { return (int)currentValue; } // kolik sekund ještě zbývá

    public void cheatUsed(string cheatIdentifier) { // za použití pomůcky se odebere tolik, kolik je dáno pro daný level
        if (penalties != null && penalties.ContainsKey(cheatIdentifier)) {
            // This can push the value below 0 or, through addSuccessTime, above maxTime. The next
            // unpaused Update clamps it.
            currentValue -= penalties[cheatIdentifier];
        }
    }

    public void addSuccessTime() { // za vyřešení se navýší zadaný počet sekund
        currentValue += addendum;
    }
}
