using UnityEngine;
using GoogleMobileAds.Api;

public class iOSAdmobBanner : MonoBehaviour {

	public string adId;
	public AdPosition adPosition;
	
	BannerView bannerView;

	// Use this for initialization
	void Start () {
		// adId and adPosition must be set before Start, because the banner is built from them
		// here.
		bannerView = new BannerView(adId, AdSize.Banner, adPosition);
		
		// Create an empty ad request.
		AdRequest request = new AdRequest.Builder().Build();
		bannerView.LoadAd(request);

	}
	
	// Update is called once per frame
	void Update () {
	}

	/// <summary>
	/// Releases the native banner together with this object.
	/// </summary>
	void OnDestroy()
	{
		bannerView.Destroy();
	}
}
