/*
 * Shows a rotating banner texture on this object's renderer and opens the current banner's Webcim
 * URL when it is clicked. Start picks the Amazon or Android list and resumes at the index saved
 * under "BannerListActualElement". Update raycasts from uiCam against a collider named
 * "PS_Banner", playing the click sound on mouse down and opening the URL on mouse up. Every
 * RotateTime seconds it advances and saves the index.
 */
using UnityEngine;

public class PS_Banner : MonoBehaviour {
	[System.Serializable]
	public class BannerInfo {
		public Texture2D texture;
		public string Webcim;
	}
	float time = 0;    
	public int RotateTime = 15;
    public Camera uiCam;

    public string hitObjName;

	public BannerInfo[] BannerListAndroid;
	public BannerInfo[] BannerListIOS;
	public BannerInfo[] BannerListAmazon;

	private BannerInfo[] BannerList;

	private int BannerListActualElement;

	void Awake() {
	}

	void Start () {
		bool amazonBuild = ChartboostSDK.CBSettings.isAmazon();
		if (amazonBuild)
		{
			BannerList = BannerListAmazon;
		} else
		{
			BannerList = BannerListAndroid;
		}
		// The modulo keeps a saved index in range after the list shrinks, e.g. a saved 7 with 3
		// banners gives 1; with no saved key it starts at 0.
		BannerListActualElement = PlayerPrefs.GetInt("BannerListActualElement") % BannerList.Length;
		renderer.material.mainTexture = BannerList[BannerListActualElement].texture;
	}
	#region testmenu
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Mouse0))
        {
            Ray ray = uiCam.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            this.hitObjName = string.Empty;
            if (Physics.Raycast(ray, out hit))
            {
                this.hitObjName = hit.collider.name;
            }

            switch (this.hitObjName)
            {
                case "PS_Banner": SoundController.playButtonClick(); break;
            }
        }

        // The hit is tested again on release, so the URL opens when the button is released over
        // the banner even if the press began elsewhere.
        if (Input.GetKeyUp(KeyCode.Mouse0))
        {
            Ray ray = uiCam.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            this.hitObjName = string.Empty;
            if (Physics.Raycast(ray, out hit))
            {
                this.hitObjName = hit.collider.name;
            }

            switch (this.hitObjName)
            {
                case "PS_Banner":
                    Application.OpenURL(BannerList[BannerListActualElement].Webcim);
                    break;
            }
        }

		time += Time.deltaTime;
		if (time > RotateTime)
		{
			BannerRotator();
			time = 0;
		}
	}

	void BannerRotator()
	{
		if (BannerList.Length > 0)
		{
			// Wraps to the first banner after the last; the saved index lets the next launch
			// continue from here.
			BannerListActualElement = (BannerListActualElement+1) % BannerList.Length;
		}
		PlayerPrefs.SetInt("BannerListActualElement", BannerListActualElement);
		renderer.material.mainTexture = BannerList[BannerListActualElement].texture;
	}
	#endregion
}
