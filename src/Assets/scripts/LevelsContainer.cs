/*
 * Loads the level catalogue from a JSON descriptor into the static difficulties map, keyed first
 * by difficulty and then by level ordinal, and answers lookups against it. initialize builds one
 * MahjongLevel per JSON level object, copies its optional fields and loads its saved best score
 * before storing it. getLevel and getHighestPlayableLevel only read the map, so initialize must
 * run before them.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

// statická třída, která eviduje všechny obtížnosti a viditelné levely
public class LevelsContainer : MonoBehaviour {

    static TextAsset levelsDescriptorTextAsset = null; // textový soubor json, který popisuje, ze kterých souborů se načítají levely
    /// <summary>
    /// The outer key is the parsed difficulty key and the inner key is the level ordinal; for a
    /// difficulty that is absent, getLevel returns null and getHighestPlayableLevel returns -1.
    /// </summary>
    public static Dictionary<int, Dictionary<int, MahjongLevel>> difficulties = new Dictionary<int, Dictionary<int, MahjongLevel>>();

    public static void initialize(TextAsset levelsDescriptor) {
        levelsDescriptorTextAsset = levelsDescriptor;

        // Clearing first means a second call replaces the whole catalogue, and a descriptor whose
        // root is not an object leaves the map empty.
        difficulties.Clear();
        JSONObject o = new JSONObject(levelsDescriptorTextAsset.text, false);
        if (o.IsObject) {
            foreach (string difficultyKey in o.keys) {
                JSONObject difficulty = o.GetField(difficultyKey);
                // Difficulty entries that are not arrays are skipped, and a key that int.Parse
                // cannot read throws and ends the load.
                if (!difficulty.IsArray) { continue; }
                int difficultyValue = int.Parse(difficultyKey);
                difficulties[difficultyValue] = new Dictionary<int, MahjongLevel>();

                // The counter gives each level object its position as the default ordinal,
                // counting only object entries, so with entries [object, 5, object] the second
                // object gets ordinal 2. A levelOrdinal field in the JSON overrides this, and when
                // two levels end up with the same ordinal the later one stays in the map.
                int levelCounter = 1;
                foreach (JSONObject level in difficulty.list) {
                    if (!level.IsObject) { continue; }

                    MahjongLevel mjlevel = new MahjongLevel();

                    mjlevel.difficulty = difficultyValue;
                    mjlevel.levelOrdinal = levelCounter;
                    mjlevel.cheatPenalties = new Dictionary<string, int>();

                    JSONObject value;

                    value = level.GetField("levelName");
                    if (value != null && value.IsString) { mjlevel.levelName = value.str; }
                    value = level.GetField("levelFileName");
                    if (value != null && value.IsString) { mjlevel.levelFileName = value.str; }
                    value = level.GetField("levelOrdinal");
                    if (value != null && value.IsNumber) { mjlevel.levelOrdinal = (int) value.n; }
                    value = level.GetField("minScoreLevel1");
                    if (value != null && value.IsNumber) { mjlevel.minScoreLevel1 = (int) value.n; }
                    value = level.GetField("minScoreLevel2");
                    if (value != null && value.IsNumber) { mjlevel.minScoreLevel2 = (int) value.n; }
                    value = level.GetField("minScoreLevel3");
                    if (value != null && value.IsNumber) { mjlevel.minScoreLevel3 = (int) value.n; }
                    value = level.GetField("maxTime");
                    if (value != null && value.IsNumber) { mjlevel.maxTime = (int) value.n; }
                    value = level.GetField("successAddendum");
                    if (value != null && value.IsNumber) { mjlevel.successAddendum = (int) value.n; }
                    value = level.GetField("hintPenalty");
                    if (value != null && value.IsNumber) { mjlevel.cheatPenalties["hint"] = (int)value.n; }
                    value = level.GetField("shufflePenalty");
                    if (value != null && value.IsNumber) { mjlevel.cheatPenalties["shuffle"] = (int)value.n; }
                    value = level.GetField("highlightPenalty");
                    if (value != null && value.IsNumber) { mjlevel.cheatPenalties["highlight"] = (int)value.n; }

                    // Runs after difficulty and levelOrdinal are set because the saved-score key
                    // is built from both.
                    mjlevel.loadLevelData();
                    difficulties[mjlevel.difficulty][mjlevel.levelOrdinal] = mjlevel;

                    levelCounter++;
                }
            }
        }
    }

    public static MahjongLevel getLevel(int difficulty, int levelOrdinal) {
        if (!difficulties.ContainsKey(difficulty)) { return null; }
        if (!difficulties[difficulty].ContainsKey(levelOrdinal)) { return null; }
        return difficulties[difficulty][levelOrdinal];
    }

    /// <summary>
    /// Walks ordinals 1 to Count and returns the first whose rating is zero, which also happens for
    /// a score below minScoreLevel1; with three levels that all have a rating, it returns 4.
    /// </summary>
    public static int getHighestPlayableLevel(int difficulty) {
        int ret = -1;
        if (!difficulties.ContainsKey(difficulty)) { return ret; }
        ret = 1;
        while (ret <= difficulties[difficulty].Count) {
            if (difficulties[difficulty][ret].getScoreRating() == MahjongLevel.NEVERPLAYEDRATING) { return ret; }
            ret++;
        }
        return ret;
    }
	
}
