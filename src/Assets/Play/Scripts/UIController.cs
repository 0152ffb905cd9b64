/*
 * Drives the menu and in-game user interface: it shows and hides canvases, keeps a stack of the
 * canvases to return to, stores the audio and vibration toggles in PlayerPrefs, and starts levels
 * by loading scenes. Button handlers move between canvases through changeToCanvas and
 * onBackClicked, which push and pop windowStack. Level choice runs from
 * onDifficultySelectorClicked (sets activeDifficulty) to onLevelSelectorClicked (sets
 * activeLevelOrdinal) to startActiveLevel, which loads the "action" scene. Scene loads wait on the
 * static loadingLevelInProgress flag, which OnLevelWasLoaded clears. Update maps the Escape and
 * Menu keys onto these same handlers.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UIController : MonoBehaviour {
    public TextAsset levelsDescriptorTextAsset;
    public AudioClip menuMusic;
    public GameObject canvMain;
    public GameObject canvOptions;
    public GameObject canvHelp;
    public GameObject canvDifficultySelector;
    public GameObject canvLevelSelector;
    public GameObject canvPause;
    public GameObject canvConfirmReset;
    public GameObject canvLevelFinished;
    public GameObject canvIngameMenu;
    public GameObject canvIngameTimer;
    public GameObject canvIngameNoMoreMoves;
    public GameObject canvExit;
    public GameObject canvDifficultyFinished;
    public Toggle toggleMusic;
    public Toggle toggleSound;
    public Toggle toggleVibration;
    public GameObject levelSelectorScrollRect;
    public GameObject levelSelectorNextButton;
    
    /// <summary>
    /// Holds the canvases that were hidden when another one opened, newest on top; a pop
    /// reactivates the most recent one, so Back walks the screens in reverse order of opening.
    /// </summary>
    private Stack windowStack = new Stack();
    /// <summary>
    /// Whether each key was held at the end of the previous frame; isPressedRecently reads it, and
    /// only these two keys may be passed there because the lookup needs an existing entry.
    /// </summary>
    private Dictionary<KeyCode, bool> pressedKeys = new Dictionary<KeyCode, bool> { { KeyCode.Escape, false }, { KeyCode.Menu, false } };
    /// <summary>
    /// Difficulty key and level ordinal passed to LevelsContainer.getLevel; the ordinal is 1-based,
    /// as onDifficultyFinishedNext sets it to 1 for a difficulty's first level.
    /// </summary>
    private int activeDifficulty = 0;
    private int activeLevelOrdinal = 0;
    public MahjongLevel activeLevel;
    public GameController gameController;
    
    /// <summary>
    /// Static so that any instance's OnLevelWasLoaded ends the wait in
    /// loadLevelAndWaitForFinishCoroutine.
    /// </summary>
    private static bool loadingLevelInProgress = false;

    /// <summary>
    /// Resets the UI to the main menu with only canvMain active and an empty stack.
    /// loadMenuSceneCoRoutine calls it again after each return to the menu scene, so it must stay
    /// safe to repeat.
    /// </summary>
    public void Awake() {
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        
        SoundController.selectTrackList("menu");
        SoundController.playNextMusicInList();
        
        gameController = null; //reset the object to null to avoid the references to the previous scene
        
        if (canvMain != null) canvMain.SetActive(true);
        if (canvOptions != null) canvOptions.SetActive(false);
        if (canvHelp != null) canvHelp.SetActive(false);

        if (canvDifficultySelector != null) canvDifficultySelector.SetActive(false);
        if (canvLevelSelector != null) canvLevelSelector.SetActive(false);
        
        if (canvPause != null) canvPause.SetActive(false);
        if (canvConfirmReset != null) canvConfirmReset.SetActive(false);
        if (canvLevelFinished != null) canvLevelFinished.SetActive(false);
        if (canvIngameMenu != null) canvIngameMenu.SetActive(false);
        if (canvIngameTimer != null) canvIngameTimer.SetActive(false);
        if (canvIngameNoMoreMoves != null) canvIngameNoMoreMoves.SetActive(false);
        if (canvExit != null) canvExit.SetActive(false);
        if (canvDifficultyFinished != null) canvDifficultyFinished.SetActive(false);

        windowStack.Clear();
        
        // A missing PlayerPrefs key counts as enabled, so a first launch shows all three toggles
        // on; any stored non-zero value also means on.
        if (toggleMusic) toggleMusic.isOn = !PlayerPrefs.HasKey("music_enabled") || PlayerPrefs.GetInt("music_enabled") != 0;
        if (toggleSound) toggleSound.isOn = !PlayerPrefs.HasKey("sound_enabled") || PlayerPrefs.GetInt("sound_enabled") != 0;
        if (toggleVibration) toggleVibration.isOn = !PlayerPrefs.HasKey("vibration_enabled") || PlayerPrefs.GetInt("vibration_enabled") != 0;
        
        LevelsContainer.initialize(levelsDescriptorTextAsset);
    }
    
    //button handlers
    
    public void onPlayClicked() {
        // Both checks run in turn; each pushes whichever canvas is visible, so Back from the
        // difficulty selector returns to that canvas.
        if (canvLevelFinished && canvLevelFinished.activeSelf)
            changeToCanvas(canvLevelFinished, canvDifficultySelector);            
        
        if (canvMain && canvMain.activeSelf)
            changeToCanvas(canvMain, canvDifficultySelector);
    }
    
    public void onOptionsClicked() {
        changeToCanvas(canvMain, canvOptions);
        // Options can be opened while interaction is off after a reset prompt, so it is switched
        // back on here.
        canvOptions.GetComponent<CanvasGroup>().interactable = true;
    }
    
    public void onRateClicked() {
        TR_Manager.reportEvent("Rate Clicked");
        JSONObject rateLinkJson = AD_Manager.getPlatformDependentJsonField("ads", "rate");
        // The URL opens only when the field exists, is a string and is non-empty; otherwise the
        // click does nothing beyond the reported event.
        if (rateLinkJson != null && rateLinkJson.IsString && rateLinkJson.str.Length > 0) {
            Debug.Log("Opening Rate URL " + rateLinkJson.str);
            Application.OpenURL(rateLinkJson.str);
        }
    }
    
    public void onMoreClicked() {
        TR_Manager.reportEvent("More Games Clicked");
        JSONObject moreLinkJson = AD_Manager.getPlatformDependentJsonField("ads", "moreGames");
        if (moreLinkJson != null && moreLinkJson.IsString && moreLinkJson.str.Length > 0) {
            Debug.Log("Opening More Games URL "+ moreLinkJson.str);
            Application.OpenURL(moreLinkJson.str);
        }
    }
	
	public void onMusicChanged(bool newState) {
        // Stores 1 or 0 under the same key Awake reads, then has SoundController pick up the
        // change.
        PlayerPrefs.SetInt("music_enabled", newState ? 1 : 0);
		SoundController.onVolumeChanged();
	}
	
	public void onSoundChanged(bool newState) {
        PlayerPrefs.SetInt("sound_enabled", newState ? 1 : 0);
		SoundController.onVolumeChanged();
	}
    
    public void onVibrateChanged(bool newState) {
        PlayerPrefs.SetInt("vibration_enabled", newState ? 1 : 0);
        SoundController.onVolumeChanged();
    }
    
    public void onResetClicked() {
        TR_Manager.reportEvent("Reset Request Clicked");
        // Blocks the options canvas while the confirmation is shown; onResetConfirmedClicked and
        // onResetCancelClicked turn it back on.
        canvOptions.GetComponent<CanvasGroup>().interactable = false;
        if (canvConfirmReset != null) {
            // In debug builds each Text child of the confirmation canvas gets a different label,
            // matching the debug branch of onResetConfirmedClicked.
            if (Debug.isDebugBuild) {
                foreach (Transform t in canvConfirmReset.transform) {
                    Text txt = t.gameObject.GetComponent<Text>();
                    if (txt != null)
                        txt.text = "CHEAT: ENABLE ALL!";
                }
            }
            canvConfirmReset.SetActive(true);
        }
    }
    
    public void onHelpClicked() {
        TR_Manager.reportEvent("Help Clicked");
        // Pushes options only when help is opened from options, so Back from help brings options
        // back.
        if (canvOptions.activeSelf)
            pushCanvas(canvOptions, true);
        
        if (canvHelp != null) canvHelp.SetActive(true);
    }
    
    public void onResetConfirmedClicked() {
        TR_Manager.reportEvent("Reset Confirmed");
        canvOptions.GetComponent<CanvasGroup>().interactable = true;
        canvConfirmReset.SetActive(false);
        
        // Walks every level of every difficulty and saves each one. Release builds set the score
        // to NEVERPLAYEDSCORE; debug builds set it to the level's minScoreLevel1.
        foreach (KeyValuePair<int, Dictionary<int, MahjongLevel>> diffEntry in LevelsContainer.difficulties) {
            foreach(KeyValuePair<int, MahjongLevel> lvlEntry in diffEntry.Value) {
                lvlEntry.Value.score = (Debug.isDebugBuild) ? lvlEntry.Value.minScoreLevel1 : MahjongLevel.NEVERPLAYEDSCORE;
                lvlEntry.Value.saveLevelData();
            }
        }
    }
    
    public void onResetCancelClicked() {
        TR_Manager.reportEvent("Reset Cancelled");
        canvOptions.GetComponent<CanvasGroup>().interactable = true;
        canvConfirmReset.SetActive(false);
    }
    
    public void onHighlightClicked() {
        // The flag is static on Tile, so it carries over between levels; checkFreeTiles is rerun
        // so tiles show the new mode at once.
        Tile.highlightMode = !Tile.highlightMode;
        TR_Manager.reportEvent("Highlight Mode Switched to " + (Tile.highlightMode ? "On" : "Off"));
        if (gameController) {
            gameController.checkFreeTiles();
            // Only switching highlight on is passed to the timer as a cheat; switching it off is
            // not.
            if (gameController.timerController && Tile.highlightMode)
                gameController.timerController.cheatUsed("highlight");
        }
    }
    
    public void onHintClicked() {
        TR_Manager.reportEvent("Hint Clicked");
        if (gameController)
            gameController.showHint();
        
        // -1 plays the hide animation of the bottom panel after a hint.
        showGuiPanels(-1);
    }
    
    public void onShuffleClicked() {
        TR_Manager.reportEvent("Shuffle Clicked");
        if (gameController) {
            gameController.shuffleTiles();
            if (gameController.timerController)
                gameController.timerController.cheatUsed("shuffle");
        }
    }
    
    public void onNoMoreMovesShuffleClicked() {
        if (gameController) {
            gameController.shuffleTiles();
            // The game is unpaused here because the no-more-moves state leaves it paused; the
            // plain shuffle button does not touch paused.
            gameController.paused = false;
        }
        canvIngameNoMoreMoves.SetActive(false);
    }
    
    public void onThemeClicked() {
        if (gameController != null)
            gameController.applyNextTheme();
    }
    
    public void onUndoClicked() {
        TR_Manager.reportEvent("Undo Clicked");
        if (gameController)
            gameController.undo();
    }
    
    public void onPauseClicked() {
        if (gameController)
            gameController.paused = true;
        
        if (canvPause != null && activeLevel != null) {
            // The pause panel title is found by the child path "Panel/Text" and set to the active
            // level's name; a missing node leaves the title as it was.
            Transform ttitle = canvPause.transform.FindChild("Panel/Text");
            if (ttitle) {
                GameObject ltitle = ttitle.gameObject;
                if (ltitle) {
                    Text ltitletext = ltitle.GetComponent<Text>();
                    if (ltitletext)
                        ltitletext.text = activeLevel.levelName;
                }
            }
        }
        // No caller is pushed, so Resume pops whatever canvas was stacked before, if any.
        changeToCanvas(null, canvPause);
    }
    
    public void onGroundClicked() {
        // Taps that land on UI are ignored, so pressing a button does not also toggle the panels.
        if (isPointerOverGameObject())
            return;
        if (canvIngameNoMoreMoves != null && canvIngameNoMoreMoves.activeSelf == true)
            showGuiPanels(-1);
        else
            showGuiPanels(0);
    }

    /// <summary>
    /// newState selects the bottom panel animation: -2 hide instantly, -1 hide, 1 show, 2 show
    /// instantly, 0 toggle. For 0 the current state is read, or the state being entered while a
    /// transition runs; if that is "ingameBottomPanelShow" the toggle becomes -1, otherwise 1.
    /// Other values only clear the triggers.
    /// </summary>
    public void showGuiPanels(int newState) {
        if (canvIngameMenu == null) return;
        
        Animator animator = canvIngameMenu.GetComponent<Animator>();
        if (animator) {
            bool currentState = animator.GetCurrentAnimatorStateInfo(0).IsName("ingameBottomPanelShow");
            if (animator.IsInTransition(0))
                currentState = animator.GetNextAnimatorStateInfo(0).IsName("ingameBottomPanelShow");
            
            if (newState == 0)
                newState = currentState ? -1 : 1;
            
            // All four triggers are cleared first so an unused trigger from an earlier call cannot
            // fire after this one.
            animator.ResetTrigger("showInstant");
            animator.ResetTrigger("show");
            animator.ResetTrigger("hide");
            animator.ResetTrigger("hideInstant");
            switch(newState) {
            case -2:
                animator.SetTrigger("hideInstant");
                break;
            case -1:
                animator.SetTrigger("hide");
                break;
            case 1:
                animator.SetTrigger("show");
                break;
            case 2:
                animator.SetTrigger("showInstant");
                break;
            }
        }
    }
    
    public void onNextClicked() {
        // Next goes to ordinal+1 in the same difficulty. If that is missing and the next
        // difficulty has a level 1, the difficulty-finished canvas opens. Otherwise the menu
        // loads. Example: difficulty 1, level 10 with no level 11 but a difficulty 2 level 1 shows
        // the difficulty-finished canvas.
        if (LevelsContainer.getLevel(activeDifficulty, activeLevelOrdinal + 1) != null) {
            activeLevelOrdinal++;
            StartCoroutine(startActiveLevel());
        } else if (LevelsContainer.getLevel(activeDifficulty + 1, 1) != null) {
            changeToCanvas(canvLevelFinished, canvDifficultyFinished);
        } else {
            StartCoroutine(loadMenuSceneCoRoutine());
        }
    }
    
    public void onLevelFinishBackClicked() {
        StartCoroutine(loadMenuSceneCoRoutine());
    }
    
    public void onDifficultyFinishedNext() {
        activeDifficulty++;
        activeLevelOrdinal = 1;
        StartCoroutine(startActiveLevel());
    }
    
    public void onResumeClicked() {
        if (gameController) {
            gameController.paused = false;
        }
        onBackClicked(canvPause);
    }
    
    public void onRestartClicked() {
        StartCoroutine(onRestartClickedCoRoutine());
    }
    
    private IEnumerator onRestartClickedCoRoutine() {
        if (gameController)
            gameController.reportLevelCancellation("Restarted");

        // Reloads the "action" scene and waits for the load to finish before hiding the canvases.
        yield return StartCoroutine(loadLevelAndWaitForFinishCoroutine("action"));
        
        if (canvLevelFinished && canvLevelFinished.activeSelf)
            canvLevelFinished.SetActive(false);
        onBackClicked(canvPause);
    }
    
    public void onLevelsClicked() {
        changeToCanvas(canvPause, canvDifficultySelector);
    }
    
    public void onMainMenuClicked(GameObject caller) {
        StartCoroutine(loadMenuSceneCoRoutine());
    }
    
    /// <summary>
    /// Awake runs after the menu scene loads, which resets canvases, the stack and the music.
    /// </summary>
    public IEnumerator loadMenuSceneCoRoutine() {
        yield return StartCoroutine(loadLevelAndWaitForFinishCoroutine("menu"));
        Awake();
    }
    
    private IEnumerator loadLevelAndWaitForFinishCoroutine(string levelName) {
        loadingLevelInProgress = true;
        
        // Marked as loading before the call; the loop below ends only when OnLevelWasLoaded clears
        // the flag.
        Application.LoadLevel(levelName);
        
        while(loadingLevelInProgress) { //wait for level to load!
            yield return 1;
        }
    }
    
    public void OnLevelWasLoaded() {
        loadingLevelInProgress = false;
    }
    
    public void onExitOkClicked() {
        // Reports whole minutes, truncated: a totalTime of 150 is reported as 2.
        TR_Manager.reportEvent("Application Quit after minutes:" + (int)(AD_Manager.totalTime / 60.0f));
        Application.Quit();
    }
    
    public void onExitMoreGamesClicked() {
        // When ChartboostSDK.CBSettings.isAmazon() is true, this falls back to the more-games URL
        // instead of AD_Manager.
        if (ChartboostSDK.CBSettings.isAmazon()) {
            onMoreClicked();
            return;
        }
        if (AD_Manager.instance)
            AD_Manager.instance.ShowUpsightExit();
    }
    
    //window handling
    private void pushCanvas(GameObject target, bool hide = true) {
        if (target == null)
            return;
        windowStack.Push(target);
        if (hide)
            target.SetActive(false);
    }
    
    /// <summary>
    /// Returns null on an empty stack; callers check the result before using it.
    /// </summary>
    private GameObject popCanvas(bool show = true) {
        if (windowStack.Count == 0)
            return null;
        
        GameObject go = ((GameObject)windowStack.Pop());
        if (go)
            go.SetActive(true);
        return go;
    }
    
    /// <summary>
    /// The caller is hidden even when the stack is empty, so Back can close a canvas that had
    /// nothing beneath it.
    /// </summary>
    public void onBackClicked(GameObject caller) {
        GameObject target = popCanvas();
        if (target)
            target.SetActive(true);
        caller.SetActive(false);
    }
    
    //switch between canvas
    private bool changeToCanvas(GameObject caller, GameObject target) {
        // Returns false without changes when target is null, so nothing is pushed and the caller
        // stays visible.
        if (target == null) return false;
        if (caller != null) pushCanvas(caller, true);
        target.SetActive(true);
        return true;
    }

    public void onDifficultySelectorClicked(int difficultyValue) {
        // An unknown difficulty resets activeDifficulty to 0 and leaves the screen unchanged.
        if (canvLevelSelector == null || !LevelsContainer.difficulties.ContainsKey(difficultyValue)) {
            activeDifficulty = 0;
            return;
        }
        activeDifficulty = difficultyValue;
        
        changeToCanvas(canvDifficultySelector, canvLevelSelector);

        // More than 15 levels shows the next button and enables scrolling; 20 levels gives true,
        // exactly 15 gives false.
        bool hasMoreLevels = LevelsContainer.difficulties[difficultyValue].Count > 15;
        
        if (levelSelectorNextButton)
            levelSelectorNextButton.SetActive(hasMoreLevels);
        if (levelSelectorScrollRect) {
            HorizontalScrollSnap snap = levelSelectorScrollRect.GetComponent<HorizontalScrollSnap>();
            if (snap) {
                // Reset to page 1 on each open, so the selector does not keep the previous
                // difficulty's page.
                snap.ScrollToPage(1);
                snap.moveToTargetInstantly();
            }
            ScrollRect scroll = levelSelectorScrollRect.GetComponent<ScrollRect>();
            if (scroll)
                scroll.enabled = hasMoreLevels;
        }
        
        //setup the buttons now!
        int highestplayable = LevelsContainer.getHighestPlayableLevel(difficultyValue);
        // Each button's number is looked up in the chosen difficulty. Missing levels and those
        // above the highest playable get -1; the others get their score rating.
        foreach (LevelButtonController controller in LevelButtonController.allLevelButtons) {
            int levelnum = controller.getTextInt();
            MahjongLevel level = LevelsContainer.getLevel(difficultyValue, levelnum); 
            int levelscore = -1;
            if (level != null && levelnum <= highestplayable)
                levelscore = level.getScoreRating();

            controller.setLevelState(levelscore);
        }
    }
    
    public void onLevelSelectorClicked() {
        // The level number is taken from the Text on the clicked button's first child and must
        // parse as an integer.
        GameObject caller = EventSystem.current.currentSelectedGameObject;
        if (caller == null || caller.transform.childCount == 0) return;

        GameObject child = caller.transform.GetChild(0).gameObject;
        Text label = child.GetComponent<Text>();
        if (label == null) return;
        
        activeLevelOrdinal = int.Parse(label.text);
       
        StartCoroutine(startActiveLevel());
        
        SoundController.selectTrackList("ingame");
        SoundController.playNextMusicInList();
    }

    public IEnumerator startActiveLevel() {
        // A cancellation is reported only when a paused level is left through the pause menu's
        // level selector, which leaves canvPause on the stack.
        if (gameController != null && gameController.paused == true && canvPause != null && windowStack.Contains(canvPause)) {
            gameController.reportLevelCancellation("Changed for Another");
        }
        activeLevel = LevelsContainer.getLevel(activeDifficulty, activeLevelOrdinal);
        // An unknown difficulty and ordinal logs and stops before any canvas or scene changes.
        if (activeLevel == null) {
            Debug.Log("onLevelSelectorClicked: Level d " + activeDifficulty + " l " + activeLevelOrdinal + " not found!");
            yield break;
        }
        
        //setup controls now
        canvIngameMenu.SetActive(true);
        canvIngameTimer.SetActive(true);
        // The in-game canvases are turned on and the panel hidden instantly before the load
        // starts, so the new level begins with the panel closed.
        showGuiPanels(-2);
        
        yield return StartCoroutine(loadLevelAndWaitForFinishCoroutine("action"));
        
        canvMain.SetActive(false);
        canvLevelSelector.SetActive(false);
        canvDifficultySelector.SetActive(false);
        canvIngameNoMoreMoves.SetActive(false);
        canvLevelFinished.SetActive(false);
        canvDifficultyFinished.SetActive(false);
        // Clears the stack so Back cannot return to the menus left before the level started.
        windowStack.Clear();
        
        TR_Manager.reportEvent("Level Started:D" + activeDifficulty + "_L" + activeLevelOrdinal);
    }
    
    //special menu buttons
    public void Update() {
        //check back button first
        if (isPressedRecently(KeyCode.Escape)) {
            // Checked top-down and only the first open canvas is handled, so overlays such as help
            // or reset confirmation close before the canvases under them.
            if (canvHelp && canvHelp.activeSelf)
                onBackClicked(canvHelp);
            else if (canvDifficultyFinished && canvDifficultyFinished.activeSelf)
                onMainMenuClicked(canvDifficultyFinished);
            else if (canvExit && canvExit.activeSelf)
                onBackClicked(canvExit);
            else if (canvLevelSelector && canvLevelSelector.activeSelf)
                onBackClicked(canvLevelSelector);
            else if (canvDifficultySelector && canvDifficultySelector.activeSelf)
                onBackClicked(canvDifficultySelector);
            else if (canvConfirmReset && canvConfirmReset.activeSelf)
                onResetCancelClicked();
            else if (canvOptions && canvOptions.activeSelf)
                onBackClicked(canvOptions);
            else if (canvPause && canvPause.activeSelf)
                onResumeClicked();
            else if (canvLevelFinished && canvLevelFinished.activeSelf)
                onLevelFinishBackClicked();
            else if (canvIngameNoMoreMoves && canvIngameNoMoreMoves.activeSelf)
                onNoMoreMovesShuffleClicked();
            else if (canvIngameTimer && canvIngameTimer.activeSelf)
                onPauseClicked();
            else if (canvMain && canvMain.activeSelf && windowStack.Count == 0)
                changeToCanvas(canvMain, canvExit);
        } else if (isPressedRecently(KeyCode.Menu) && canvIngameTimer && canvIngameTimer.activeSelf) {
            showGuiPanels(0);
        }
        // Recorded after the checks so the next frame can tell a fresh press from a held key.
        pressedKeys[KeyCode.Escape] = Input.GetKey(KeyCode.Escape);
        pressedKeys[KeyCode.Menu] = Input.GetKey(KeyCode.Menu);
    }
    
    private bool isPressedRecently(KeyCode keycode) {
        // True only on the frame the key goes down while it was not held at the end of the
        // previous frame.
        return Input.GetKeyDown(keycode) && !pressedKeys[keycode];
    }
    
	/// <summary>
	/// Returns false when there is no EventSystem. Touches count only in the Began or Ended phase,
	/// and the mouse check is ORed in, so either source can make the result true.
	/// </summary>
	public static bool isPointerOverGameObject() {
	    bool touchListContainsUi = false;
	    if (EventSystem.current == null)
	        return touchListContainsUi;
	    
	    //check touch. We want to check the "Began or Ended" phases
	    foreach (Touch touch in Input.touches) {
	        if (touch.phase == TouchPhase.Began || touch.phase == TouchPhase.Ended) {
	            if (EventSystem.current.IsPointerOverGameObject(touch.fingerId)) {
	                touchListContainsUi = true;
	            }
	        }
	    }
	    
	    //check mouse
	    touchListContainsUi |= EventSystem.current.IsPointerOverGameObject();
	    
	    return touchListContainsUi;
	}
}
