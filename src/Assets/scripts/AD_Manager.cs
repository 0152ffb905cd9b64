/*
 * Chooses which interstitial ad network to show and rotates through a per-platform list of
 * networks, keeping one manager alive across scenes. Start picks the Amazon or Android list and
 * brings the rotation index saved under the PlayerPrefs key "AdRotatorElement" back into range. It
 * then lets the "ads" JSON resource override the Upsight and AdMob settings and preloads Upsight
 * placements, a Chartboost interstitial and an AdMob interstitial. Show calls AD_Rotator, which
 * only acts once Update has counted more than NoAdsTime seconds since the last rotation, shows the
 * current network and saves the next index. Failed Chartboost or Upsight requests go through
 * FallBack to AdMob.
 */
using UnityEngine;

public class AD_Manager : MonoBehaviour
{
    /// <summary>
    /// Values stored in the rotation lists; AD_Rotator maps each one to a single network call, with
    /// Upsight1 and Upsight2 using the placements named by Upsight1PlacementName and
    /// Upsight2PlacementName.
    /// </summary>
    public enum AdDisplayTypes
    {
        ChartboostInterstitial,
        Upsight1,
        Upsight2,
        AdmobInterstitial
    }

    /// <summary>
    /// Debug-menu visibility flags driven by OnGUI; pressing the top button resets both submenu
    /// flags.
    /// </summary>
    private bool adtestmenushow = false;
    private bool adrotatortestmenushow = false;
    private bool adcalltestmenushow = false;
    private bool amazonBuild = false;
    /// <summary>
    /// When true, OnGUI, OnEnable, OnDisable, AD_Rotator, FallBack, ShowAdmob, PrepareAdmob and the
    /// Upsight show methods return early, and getPlatformDependentJsonField tries
    /// "Premium"-suffixed keys first.
    /// </summary>
    public bool premiumVersion = false;    

    /// <summary>
    /// Static total of seconds since this manager started updating; unlike time, it is never reset.
    /// </summary>
    public static float totalTime;
    /// <summary>
    /// Seconds since the last rotation, reset to 0 by AD_Rotator and compared with NoAdsTime in
    /// Update.
    /// </summary>
    float time = 0f;

    /// <summary>
    /// Cooldown between rotations in seconds; with the default 30, ads become available on the
    /// first frame where time exceeds 30.
    /// </summary>
    public float NoAdsTime = 30f;
    /// <summary>
    /// Starts true so the first rotation after launch can show at once; AD_Rotator clears it and
    /// Update sets it again once the cooldown has passed.
    /// </summary>
    private bool AdShowtime = true;

    /// <summary>
    /// Start uses the Android token and secret as defaults and replaces them with JSON values when
    /// those exist.
    /// </summary>
    public string UpsightAppTokenAndroid;
    public string UpsightSecretAndroid;
    public string UpsightAppTokenIOS;
    public string UpsightSecretIOS;

    public string Upsight1PlacementName;
    public string Upsight2PlacementName;

    public string UpsightStartupPlacementName;
    public string UpsightExitPlacementName;

    /// <summary>
    /// Start copies AdMobInterstitialAndroid here only if this is left empty; any JSON field found
    /// afterwards replaces either value.
    /// </summary>
    public string AdMobInterstitialID;
    public string AdMobInterstitialAndroid;
    public string AdMobInterstitialIos;

    /// <summary>
    /// Start copies the Amazon or the Android list into AdDisplayList depending on the Chartboost
    /// Amazon setting.
    /// </summary>
    public AdDisplayTypes[] AdDisplayListAndroid;
    public AdDisplayTypes[] AdDisplayListIOS;
    public AdDisplayTypes[] AdDisplayListAmazon;

    private AdDisplayTypes[] AdDisplayList;

    /// <summary>
    /// Set by the Chartboost cache, fail and close callbacks; ShowChartboost only shows when this
    /// is true.
    /// </summary>
    private bool hasChartboostLoaded = false;

    /// <summary>
    /// Rotation index read back from PlayerPrefs on each rotation, advanced and saved again.
    /// </summary>
    private int AdActualElement = 0;

    public bool FallbackToAdmob = true;

    /// <summary>
    /// First AD_Manager to wake; ShowUpsight, ShowUpsightExit and getPlatformDependentJsonField
    /// read their settings through it.
    /// </summary>
    public static AD_Manager instance = null;

    /// <summary>
    /// Parsed "ads" JSON, loaded on the first lookup and reused for later ones.
    /// </summary>
    private static JSONObject adsjson = null;

    private void Awake()
    {
        // The first manager survives scene loads; any later copy destroys its whole GameObject, so
        // only one manager exists.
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

    void Start()
    {
        amazonBuild = ChartboostSDK.CBSettings.isAmazon();
        if (amazonBuild)
        {
            AdDisplayList = AdDisplayListAmazon;
        } else
        {
            AdDisplayList = AdDisplayListAndroid;
        }
        
        string UpsightAppToken = UpsightAppTokenAndroid;
        string UpsightSecret = UpsightSecretAndroid;

        // Brings the saved index into range and writes it back: a saved 5 with 3 entries becomes
        // 2, and without a key it starts at 0. An empty list skips this, avoiding a modulo by
        // zero.
        if (AdDisplayList.Length > 0)
        {
            int AdRotatorElement = 0;
            if (PlayerPrefs.HasKey("AdRotatorElement"))
            {
                AdRotatorElement = PlayerPrefs.GetInt("AdRotatorElement") % AdDisplayList.Length;
            }
            PlayerPrefs.SetInt("AdRotatorElement", AdRotatorElement);
        }

        // Each override applies only if the field exists and is a string; otherwise the inspector
        // value stays.
        JSONObject field = getPlatformDependentJsonField("ads", "UpsightAppToken");
        if (field != null && field.IsString)
        {
            UpsightAppToken = field.str;
        }

        field = getPlatformDependentJsonField("ads", "UpsightSecret");
        if (field != null && field.IsString)
        {
            UpsightSecret = field.str;
        }

        field = getPlatformDependentJsonField("ads", "Upsight1PlacementName");
        if (field != null && field.IsString)
        {
            Upsight1PlacementName = field.str;
        }

        field = getPlatformDependentJsonField("ads", "Upsight2PlacementName");
        if (field != null && field.IsString)
        {
            Upsight2PlacementName = field.str;
        }

        field = getPlatformDependentJsonField("ads", "UpsightStartupPlacementName");
        if (field != null && field.IsString)
        {
            UpsightStartupPlacementName = field.str;
        }

        field = getPlatformDependentJsonField("ads", "UpsightExitPlacementName");
        if (field != null && field.IsString)
        {
            UpsightExitPlacementName = field.str;
        }

        // Upsight is initialised after the overrides so that JSON token and secret are the ones
        // used; all four placements are then preloaded.
        Upsight.init(UpsightAppToken, UpsightSecret);
        Upsight.requestAppOpen();
        Upsight.preloadContentRequest(Upsight1PlacementName);
        Upsight.preloadContentRequest(Upsight2PlacementName);
        Upsight.preloadContentRequest(UpsightStartupPlacementName);
        Upsight.preloadContentRequest(UpsightExitPlacementName);

        // The result arrives through the didCacheInterstitial or didFailToLoadInterstitial
        // handlers that OnEnable subscribes before Start runs.
        ChartboostSDK.Chartboost.cacheInterstitial ( ChartboostSDK.CBLocation.Default );    

        if (AdMobInterstitialID.Length == 0)
        {
            AdMobInterstitialID = AdMobInterstitialAndroid;
        }

        field = getPlatformDependentJsonField("ads", "AdMobInterstitialID");
        if (field != null)
        {
            AdMobInterstitialID = field.str;
        }

        // PrepareAdmob builds the interstitial from the resolved ID, so it must follow the
        // override; clearing the flag keeps this startup load from displaying when admobLoaded
        // fires.
        PrepareAdmob();
        admobShowAfterLoad = false;
    }

    void OnGUI()
    {
        if (premiumVersion) return;

        if (Debug.isDebugBuild)
        {
            // Doubles the size of all debug buttons.
            GUI.matrix = Matrix4x4.Scale(new Vector3(2, 2, 2));

            if (GUILayout.Button("Ad Test Menu"))
            {
                adtestmenushow = !adtestmenushow;
                adcalltestmenushow = false;
                adrotatortestmenushow = false;
            }
            
            // The top-level choices appear only while neither submenu is open.
            if (adtestmenushow == true && adrotatortestmenushow == false && adcalltestmenushow == false)
            {
                if (GUILayout.Button("AD Rotator Menu"))
                {
                    adrotatortestmenushow = !adrotatortestmenushow;
                }
                if (GUILayout.Button("Test Call Menu"))
                {
                    adcalltestmenushow = !adcalltestmenushow;
                }
            }

            // These buttons call the networks directly, without the cooldown or the rotation
            // index.
            if (adcalltestmenushow == true && adtestmenushow == true)
            {
                if (GUILayout.Button("Chartboost Interstitial"))
                {
                    ShowChartboost();
                }
                if (GUILayout.Button("Upsight 1"))
                {
                    Upsight.sendContentRequest(Upsight1PlacementName);
                }
                if (GUILayout.Button("Upsight 2"))
                {
                    Upsight.sendContentRequest(Upsight2PlacementName);
                }
                if (GUILayout.Button("Upsight Startup"))
                {
                    Upsight.sendContentRequest(UpsightStartupPlacementName);
                }
                if (GUILayout.Button("Upsight Exit"))
                {
                    Upsight.sendContentRequest(UpsightExitPlacementName);
                }
                if (GUILayout.Button("AdMob Interstitial prepare"))
                {
                    PrepareAdmob();
                }
                if (GUILayout.Button("AdMob Interstitial show"))
                {
                    ShowAdmob();
                }
            }

            if (adrotatortestmenushow == true && adtestmenushow == true)
            {
                // Labels the network the next rotation will use; while cooling down, the second
                // button shows the remaining seconds, e.g. NoAdsTime 30 and time 12.4 give "18s",
                // and pressing it has no effect until AdShowtime is set again.
                if (AdShowtime && GUILayout.Button("AD ROTATOR NEXT: " + AdDisplayList[PlayerPrefs.GetInt("AdRotatorElement")].ToString()))
                {
                    AD_Rotator();
                }
                if (AdShowtime == false)
                {
                    if (GUILayout.Button("AD ROTATOR "+(NoAdsTime-Mathf.Round(time))+ "s NoAdsTime"))
                    {
                        AD_Rotator();
                    }
                    if (GUILayout.Button("SET NoAdsTime to 10s"))
                    {
                        // Only lowers the threshold; time keeps counting, so ads become available
                        // 10 seconds after the last rotation.
                        NoAdsTime = 10f;
                    }
                }
            }
        }
    }

    void OnEnable()
    {
        if (premiumVersion) return;

        // Handlers on the SDKs' static events; OnDisable removes the same four.
        ChartboostSDK.Chartboost.didFailToLoadInterstitial += ChartboostdidFailToLoadInterstitial;
        ChartboostSDK.Chartboost.didCacheInterstitial += ChartboostdidCacheInterstitial;
		ChartboostSDK.Chartboost.didCloseInterstitial += ChartboostdidCloseInterstitial;
        UpsightManager.contentRequestFailedEvent += UpsightcontentRequestFailed;           
    }

    private void ChartboostdidFailToLoadInterstitial(ChartboostSDK.CBLocation location, ChartboostSDK.CBImpressionError error)
    {
        Debug.Log("ADDEBUG: Chartboost error FailToLoad " + error.ToString());
        hasChartboostLoaded = false;
    }

    private void ChartboostdidCacheInterstitial(ChartboostSDK.CBLocation location)
    {
        Debug.Log("ADDEBUG: Chartboost did load");
        hasChartboostLoaded = true;
    }

    private void ChartboostdidCloseInterstitial(ChartboostSDK.CBLocation location)
    {
        Debug.Log("ADDEBUG: Chartboost closed, caching next");
        // Clears the flag and caches a new ad at the same location so a later ShowChartboost can
        // find one ready.
        hasChartboostLoaded = false;
        ChartboostSDK.Chartboost.cacheInterstitial(location);
    }

    private void UpsightcontentRequestFailed(string placementID, string error)
    {
        Debug.Log("ADDEBUG: Upsight error contentRequestFailed");
        // Failures of the startup and exit placements are ignored; a failure for any other
        // placement triggers the AdMob fallback.
        if (placementID != UpsightStartupPlacementName && placementID != UpsightExitPlacementName)
        {
            FallBack();
        }
    }

    private void FallBack()
    {
        Debug.Log("ADDEBUG: Fallback called");
        if (premiumVersion) return;

        // With FallbackToAdmob off, a failed Chartboost or Upsight request shows nothing.
        if (FallbackToAdmob)
        {
            Debug.Log("ADDEBUG: Fallback to admob");
            ShowAdmob();
        }
    }

    void OnDisable()
    {
        if (premiumVersion) return;

        ChartboostSDK.Chartboost.didFailToLoadInterstitial -= ChartboostdidFailToLoadInterstitial;
        ChartboostSDK.Chartboost.didCacheInterstitial -= ChartboostdidCacheInterstitial;
		ChartboostSDK.Chartboost.didCloseInterstitial -= ChartboostdidCloseInterstitial;
        UpsightManager.contentRequestFailedEvent -= UpsightcontentRequestFailed;
    }

    void Update()
    {
        totalTime += Time.deltaTime;
        time += Time.deltaTime;
        // AdShowtime is only ever set true here and only reset by AD_Rotator; assigning
        // !premiumVersion keeps it false for premium builds.
        if (time > NoAdsTime)
        {
            AdShowtime = !premiumVersion;
        }
    }

    void AD_Rotator()
    {
        // Does nothing during the cooldown or in premium builds, so extra Show calls are dropped
        // rather than queued.
        if (AdShowtime && !premiumVersion)
        {
            AdActualElement = PlayerPrefs.GetInt("AdRotatorElement");
            switch (AdDisplayList[AdActualElement])
            {
                case AdDisplayTypes.ChartboostInterstitial:
                    Debug.Log("ADDEBUG: Chartboost");
                    ShowChartboost();
                    break;
                case AdDisplayTypes.Upsight1:
                    Debug.Log("ADDEBUG: Upsight1");
                    Upsight.sendContentRequest(Upsight1PlacementName);
                    // Upsight cases report the showing to TR_Manager as soon as the request is
                    // sent, without waiting for a result.
                    if (GameObject.Find("TR_Manager"))
                    {
                        GameObject.Find("TR_Manager").GetComponent("TR_Manager").SendMessage("InterstitialShowed", "Upsight: " + Upsight1PlacementName);
                    }
                    break;
                case AdDisplayTypes.Upsight2:
                    Debug.Log("ADDEBUG: Upsight2");
                    Upsight.sendContentRequest(Upsight2PlacementName);
                    if (GameObject.Find("TR_Manager"))
                    {
                        GameObject.Find("TR_Manager").GetComponent("TR_Manager").SendMessage("InterstitialShowed", "Upsight: " + Upsight2PlacementName);
                    }
                    break;
                case AdDisplayTypes.AdmobInterstitial:
                    Debug.Log("AdmobInterstitial");
                    ShowAdmob();
                    if (GameObject.Find("TR_Manager"))
                    {
                        GameObject.Find("TR_Manager").GetComponent("TR_Manager").SendMessage("InterstitialShowed", "AdMob");
                    }
                    break;
            }
            // Wraps after the last entry, e.g. index 2 of 3 entries becomes 0; the cooldown then
            // restarts and the next index is saved, so rotation continues across launches.
            if (AdActualElement == AdDisplayList.Length - 1)
            {
                AdActualElement = 0;
            } else
            {
                AdActualElement += 1;
            }
            AdShowtime = false;
            time = 0f;
            PlayerPrefs.SetInt("AdRotatorElement", AdActualElement);
        }
    }

    /// <summary>
    /// Public entry point for showing an interstitial through the rotation and cooldown.
    /// </summary>
    public void Show()
    {
        AD_Rotator();
    }

    void ShowChartboost()
    {
        // With no cached interstitial, it asks Chartboost to cache one for a later call and uses
        // FallBack for this one.
        if (hasChartboostLoaded)
        {
            ChartboostSDK.Chartboost.showInterstitial(ChartboostSDK.CBLocation.Default);
            if (GameObject.Find("TR_Manager"))
            {
                GameObject.Find("TR_Manager").GetComponent("TR_Manager").SendMessage("InterstitialShowed", "Chartboost");
            }
        } else
        {
            ChartboostSDK.Chartboost.cacheInterstitial( ChartboostSDK.CBLocation.Default );
            FallBack();
        }        
    }

    /// <summary>
    /// Created once by PrepareAdmob and reused for every later load and show.
    /// </summary>
    GoogleMobileAds.Api.InterstitialAd interstitial;
    /// <summary>
    /// Set when ShowAdmob finds no loaded ad, so admobLoaded shows it later; cleared when the ad
    /// opens or closes, when the user leaves the application, and at the end of Start.
    /// </summary>
    bool admobShowAfterLoad = false;

    public void ShowAdmob()
    {
        if (premiumVersion) return;

        Debug.Log("ADDEBUG: ShowAdmob");
        // Ensures interstitial exists and a load has been requested before IsLoaded is checked.
        PrepareAdmob();

        if (interstitial.IsLoaded())
        {
            interstitial.Show();
            if (GameObject.Find("TR_Manager"))
            {
                GameObject.Find("TR_Manager").GetComponent("TR_Manager").SendMessage("InterstitialShowed", "AdMob");
            }
        }
        else
        {
            admobShowAfterLoad = true;
        }
    }

    /// <summary>
    /// Creates the interstitial and wires its five events only on the first call; later calls only
    /// request a load while none is loaded.
    /// </summary>
    public void PrepareAdmob()
    {
        if (premiumVersion) return;

        Debug.Log("ADDEBUG: PrepareAdmob");
        if (interstitial == null)
        {
            Debug.Log("ADDEBUG: PrepareAdmob - new");
            interstitial = new GoogleMobileAds.Api.InterstitialAd(AdMobInterstitialID);
            interstitial.AdClosed += admobClosed;
            interstitial.AdFailedToLoad += admobFailedToLoad;
            interstitial.AdLeftApplication += admobLeftApplication;
            interstitial.AdLoaded += admobLoaded;
            interstitial.AdOpened += admobOpened;
        }

        if (!interstitial.IsLoaded())
        {
            Debug.Log("ADDEBUG: PrepareAdmob - loadad");
            interstitial.LoadAd(new GoogleMobileAds.Api.AdRequest.Builder().Build());
        }
    }

    public void admobClosed(object sender, System.EventArgs args)
    {
        Debug.Log("ADDEBUG: admobClosed, preparing next");
        admobShowAfterLoad = false;
        // Starts loading the next ad right after one is closed, so a later ShowAdmob can show
        // without waiting.
        PrepareAdmob();
    }

    /// <summary>
    /// Only logs; admobShowAfterLoad stays as it was, so a later successful load still shows a
    /// pending ad.
    /// </summary>
    public void admobFailedToLoad(object sender, System.EventArgs args)
    {
        Debug.LogError("ADDEBUG: AdMob failed to load!" + args.ToString());
    }

    public void admobLeftApplication(object sender, System.EventArgs args)
    {
        Debug.Log("ADDEBUG: admobLeftApplication");
        admobShowAfterLoad = false;
    }

    public void admobLoaded(object sender, System.EventArgs args)
    {
        Debug.Log("ADDEBUG: admobLoaded");
        // Completes a deferred ShowAdmob; IsLoaded is now true there, so the ad shows immediately.
        if (admobShowAfterLoad)
        {
            ShowAdmob();
        }
    }

    public void admobOpened(object sender, System.EventArgs args)
    {
        Debug.Log("ADDEBUG: admobOpened");
        admobShowAfterLoad = false;
    }

    public void ShowUpsight()
    {
        Debug.Log("ADDEBUG: UpsightStartupPlacement");
        // Reads placement and premium settings through instance, so a call on any copy uses the
        // surviving manager; it bypasses the rotation and cooldown.
        if (instance == null) return;
        if (instance.premiumVersion) return;

        Upsight.sendContentRequest(instance.UpsightStartupPlacementName);
        if (GameObject.Find("TR_Manager"))
        {
            GameObject.Find("TR_Manager").GetComponent("TR_Manager").SendMessage("InterstitialShowed", "Upsight: " + instance.UpsightStartupPlacementName);
        }
    }

    /// <summary>
    /// Same as ShowUpsight but for the exit placement.
    /// </summary>
    public void ShowUpsightExit()
    {
        Debug.Log("ADDEBUG: UpsightExitPlacement");
        if (instance == null) return;
        if (instance.premiumVersion) return;

        Upsight.sendContentRequest(instance.UpsightExitPlacementName);
        if (GameObject.Find("TR_Manager"))
        {
            GameObject.Find("TR_Manager").GetComponent("TR_Manager").SendMessage("InterstitialShowed", "Upsight: " + instance.UpsightExitPlacementName);
        }
    }

    /// <summary>
    /// Tries the keys prefix+platform+"Premium" (only when instance.premiumVersion), then
    /// prefix+platform, then the bare prefix, with platform "Amazon" or "Android"; e.g.
    /// "UpsightSecret" on a premium non-Amazon build tries UpsightSecretAndroidPremium,
    /// UpsightSecretAndroid, UpsightSecret. Returns null if nothing matches or the root is not an
    /// object.
    /// </summary>
    public static JSONObject getPlatformDependentJsonField(string jsonFileName, string fieldPrefix)
    {
        if (adsjson == null)
        {
            TextAsset jsonFile = Resources.Load<TextAsset>(jsonFileName);
            // Without the resource, adsjson stays null and each later lookup tries loading it
            // again.
            if (jsonFile == null)
            {
                Debug.Log(jsonFileName + " not found!");
                return null;
            }
            // jsonFileName only matters for this first load; every later lookup reads the cached
            // object.
            adsjson = new JSONObject(jsonFile.text, false);
        }
        
        if (adsjson.IsObject)
        {
            bool amazonBuild = ChartboostSDK.CBSettings.isAmazon();

            string platform = amazonBuild ? "Amazon" : "Android";

            if (instance.premiumVersion)
            {
                string premiumField = "Premium";
                if (adsjson.HasField(fieldPrefix + platform + premiumField))
                {
                    return adsjson.GetField(fieldPrefix + platform + premiumField);
                }
            }

            if (adsjson.HasField(fieldPrefix + platform))
            {
                return adsjson.GetField(fieldPrefix + platform);
            }

            if (adsjson.HasField(fieldPrefix))
            {
                return adsjson.GetField(fieldPrefix);
            }
        }

        return null;
    }
}
