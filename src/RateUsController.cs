/*
 * On start, decides whether to show an Android rate-us dialog from total play time and the time
 * stored under "PopupTime"; a rate or decline answer stores -1, ending all later prompts.
 */
using UnityEngine;

public class RateUsController : MonoBehaviour
{
    public string rateUrl = "market://details?id=com.lantaro.s2048";
    public float firstPopupInterval = 900f;
    public float popupInterval = 2700f;

    void Start ()
    {
        // A stored 0 means never shown, so the first prompt waits for firstPopupInterval;
        // otherwise prompts are spaced popupInterval apart, e.g. last at 1000 fires again at 3700.
        float lastPopupTime = PlayerPrefs.GetFloat("PopupTime", 0f);
        if (lastPopupTime < 0f) return;
        else if (lastPopupTime == 0f) {
            if (Global.SharedGlobal.playTime < firstPopupInterval) return;
        }
        else if (Global.SharedGlobal.playTime - lastPopupTime < popupInterval) return;

            // The time is saved before the dialog opens, so closing it or choosing remind still
            // restarts the interval.
            lastPopupTime = Global.SharedGlobal.playTime;
            PlayerPrefs.SetFloat("PopupTime", lastPopupTime);
            
            AndroidRateUsPopUp popUp = AndroidRateUsPopUp.Create(XTools.CodeToText("RateTitle"), XTools.CodeToText("RateAsk"),
                                                 rateUrl, XTools.CodeToText("RateYes"), XTools.CodeToText("RateLater"), XTools.CodeToText("RateNo"));
            popUp.OnComplete += OnRatePopUpClose;
    }

    /// <summary>
    /// Handles iOS dialog results the same way as the Android handler below.
    /// </summary>
    private void iosOnRatePopUpClose(IOSDialogResult result)
    {
        //IF YOU NEED TO KNOW WHICH BUTTON WAS PRESSED, THIS IS THE PLACE
        switch(result) {
        case IOSDialogResult.RATED:
            Debug.Log ("RATED button pressed");
            PlayerPrefs.SetFloat("PopupTime", -1);
            break;
        case IOSDialogResult.REMIND:
            Debug.Log ("REMIND button pressed");
            break;
        case IOSDialogResult.DECLINED:
            Debug.Log ("DECLINED button pressed");
            PlayerPrefs.SetFloat("PopupTime", -1);
            break;
        }
    }

    private void OnRatePopUpClose(AndroidDialogResult result)
    {
        //IF YOU NEED TO KNOW WHICH BUTTON WAS PRESSED, THIS IS THE PLACE
        switch(result) {
        case AndroidDialogResult.RATED:
            Debug.Log ("RATED button pressed");
            PlayerPrefs.SetFloat("PopupTime", -1);
            break;
        // Remind keeps the saved time, so the prompt returns after another popupInterval of play.
        case AndroidDialogResult.REMIND:
            Debug.Log ("REMIND button pressed");
            break;
        case AndroidDialogResult.DECLINED:
            Debug.Log ("DECLINED button pressed");
            PlayerPrefs.SetFloat("PopupTime", -1);
            break;
        }
    }

	// Update is called once per frame
	void Update ()
	{

	}
}
