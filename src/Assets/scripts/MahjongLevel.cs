using UnityEngine;
using System.Collections.Generic;

// třída popisující atributy levelu
public class MahjongLevel {

    /// <summary>
    /// A score of -1 means no result has been saved.
    /// </summary>
    public const int NEVERPLAYEDSCORE = -1;
    public const int NEVERPLAYEDRATING = 0;

    public string levelName;
    public string levelFileName; // jméno levelu a souboru
    public int difficulty;
    public int levelOrdinal; // viditelné číslo levelu v dané obtížnosti
    public int minScoreLevel1 = 30; // hranice pro první hvězdičku
    public int minScoreLevel2 = 60; // hranice pro druhou hvězdičku
    public int minScoreLevel3 = 90; // hranice pro třetí hvězdičku
    public int maxTime = 120; // maximální čas na dokončení levelu
    public int score = NEVERPLAYEDSCORE; // level se zatím nedoběhl ani jednou
    public int successAddendum; // co se přidá za dokončení levelu
    public Dictionary<string, int> cheatPenalties; // kolik se odebere za využití pomůcek

    public void saveLevelData() { // uloží nejlepší score levelu tohoto levelu
        // Saved as a string under "levelScore_<difficulty>_<levelOrdinal>", the same key that
        // loadLevelData reads.
        PlayerPrefs.SetString("levelScore_" + difficulty + "_" + levelOrdinal, score.ToString());
    }

    public void loadLevelData() { // nahraje nejlepší score levelu tohoto levelu
        string keyName = "levelScore_" + difficulty + "_" + levelOrdinal;
        if (PlayerPrefs.HasKey (keyName)) {
            // int.TryParse sets score to 0 when the stored text does not parse, not to
            // NEVERPLAYEDSCORE.
            int.TryParse(PlayerPrefs.GetString(keyName), out score);
        }
    }
    public int getScoreRating() { // ohodnotí score tohoto levelu počtem hvězdiček
        return getScoreRating(score);
    }
    /// <summary>
    /// Checks the highest threshold first. With the defaults 30/60/90, a score of 75 gives 2 stars,
    /// 29 gives 0, and -1 gives 0.
    /// </summary>
    public int getScoreRating(int thisScore) { // ohodnotí zadané score počtem hvězdiček
        if (thisScore >= minScoreLevel3) { return 3; }
        if (thisScore >= minScoreLevel2) { return 2; }
        if (thisScore >= minScoreLevel1) { return 1; }
        return NEVERPLAYEDRATING; // zadané score by nemělo žádné hvězdičky
    }
}
