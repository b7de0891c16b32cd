using UnityEngine;

public class ADController : MonoBehaviour {

	// Use this for initialization
	void Start () {
        // OnIADLoaded runs once an interstitial ad has loaded; its body is empty.
        iAdBannerController.instance.addEventListener("interstitial_ad_did_load", OnIADLoaded);
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	void OnIADLoaded () {

	}
}
