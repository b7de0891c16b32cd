/*
 * Decides which ad objects a scene shows, from the shared ad flags and a time limit on the big ad;
 * once noAds is set, it switches off itself and the Android ad objects.
 */
using UnityEngine;

public class IOSAd : MonoBehaviour {

    public GameObject bigAd;
    public GameObject smallAd;
    public GameObject iOSAdbuddiz;

    public GameObject androidBigAd;
    public GameObject androidSmallAd;

    public float bigAdInterval = 60 * 3;

	void Awake () 
    {
    
	}
	
    void Start()
    {
        if (Global.SharedGlobal.noAds)
        {
            gameObject.SetActive(false);
            return;
        }

        bool showBigAd = false;
        // A big ad is allowed once per bigAdInterval seconds of real time, tracked in the shared
        // lastAdTime so the limit spans scenes. Since lastAdTime starts at 0, the first one is
        // allowed 180 s after startup, and the timestamp is taken even if toShowBigAd then hides
        // the ad.
        if (Global.SharedGlobal.lastAdTime < 0 || Global.SharedGlobal.lastAdTime + bigAdInterval < Time.realtimeSinceStartup )
        {
            Global.SharedGlobal.lastAdTime = Time.realtimeSinceStartup;
            showBigAd = true;
            Debug.Log("Show Big " + Time.realtimeSinceStartup);
        }

        if (Global.SharedGlobal.toShowBigAd && showBigAd)
        {
            androidBigAd.SetActive(true);
        }
        else
        {
            androidBigAd.SetActive(false);
        }

        if (Global.SharedGlobal.toShowSmallAd)
        {
            androidSmallAd.SetActive(true);
        }
        else
        {
            androidSmallAd.SetActive(false);
        }
    }

    void iAdBigFail()
    {
        iOSAdbuddiz.SetActive(true);
    }

    /// <summary>
    /// Checks every frame so that an ad-free purchase made while the scene runs takes effect at
    /// once.
    /// </summary>
    void Update()
    {
        if (Global.SharedGlobal.noAds)
        {
            gameObject.SetActive(false);

            if (androidBigAd.activeSelf)
            {
                androidBigAd.SetActive(false);
            }

            if (androidSmallAd.activeSelf)
            {
                androidSmallAd.SetActive(false);
            }
        }
    }

    void OnDestroy()
    {
    }
}
