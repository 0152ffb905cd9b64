/*
 * Forwards game events to GA.API.Design.NewEvent and the debug log, keeping one instance across
 * scenes. It reports "Game_Started" once from Start and a "Scene_Loaded: old -> new" event on each
 * later level load. Interstitial events reach InterstitialShowed through SendMessage from the ad
 * scripts.
 */
using UnityEngine;

public class TR_Manager : MonoBehaviour {

    public static TR_Manager instance = null;

    void Awake()
    {
        if (!instance)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Holds the previous scene name so each transition event can name both scenes; it is updated
    /// only after the event is sent.
    /// </summary>
    private string ActualLevel = string.Empty;

    void Start () {        
        ActualLevel = Application.loadedLevelName;
        GameStarted();
    }

    void Update()
    {
    }

    void GameStarted()
    {
        Debug.Log("TR:Game_Started");

		GA.API.Design.NewEvent("Game_Started", 1);
    }

	void OnLevelWasLoaded(int level)
	{
		Debug.Log(string.Concat("TR:Scene_Loaded: ", ActualLevel, " -> ", Application.loadedLevelName));
		
		GA.API.Design.NewEvent(string.Concat("Scene_Loaded: ", ActualLevel, " -> ", Application.loadedLevelName), 1);		
		ActualLevel = Application.loadedLevelName;
	}

	#region Interstitial functions

	public void InterstitialCalled(string placement) {
		Debug.Log("TR:Call_Interstital: " + placement);
		GA.API.Design.NewEvent("Call_Interstital: " + placement, 1);
	}

	public void InterstitialShowed(string adtype) {
		Debug.Log("TR:Show_Interstital: " + adtype);
		GA.API.Design.NewEvent("Show_Interstital: " + adtype, 1);
	}	

    #endregion

	/// <summary>
    /// Report Event. Public method for API usage
    /// </summary>
    public static void reportEvent(string eventString)
    {
        Debug.Log("Reporting '" + eventString+"'");
		GA.API.Design.NewEvent(eventString);
    }
	
}
