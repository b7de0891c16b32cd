// Stand-in for the sign-in, leaderboard, native dialog, ad and time plug-ins: GooglePlayConnection and
// GooglePlayManager (a local player and local leaderboards), AndroidRateUsPopUp (a dialog the host
// shows and answers), iAdBannerController, GoogleMobileAds.Api and AdBuddizBinding (each call is
// logged, no ad is shown), and UnbiasedTime (the machine's clock).
using System;
using System.Collections.Generic;
using UnityEngine;

public enum GPConnectionState { STATE_DISCONNECTED, STATE_CONNECTED }

public class GooglePlayConnection : SA_Singleton<GooglePlayConnection>
{
    readonly List<KeyValuePair<string, Action>> listeners = new List<KeyValuePair<string, Action>>();
    public static GPConnectionState state { get; private set; }

    public void addEventListener(string eventName, Action handler)
    {
        listeners.Add(new KeyValuePair<string, Action>(eventName, handler));
    }

    /// <summary>Signs in a local player.</summary>
    public void connect()
    {
        state = GPConnectionState.STATE_CONNECTED;
        // Sign-in succeeds at once and the "player_connected" handlers run inside this call,
        // before connect returns; handlers added under any other name are stored but never called.
        foreach (var listener in listeners.ToArray()) if (listener.Key == "player_connected") listener.Value();
    }
}

public class GooglePlayManager : SA_Singleton<GooglePlayManager>
{
    readonly Dictionary<string, int> bestScores = new Dictionary<string, int>();

    public void loadLeaderBoards() { Debug.Log("leaderboards loaded"); }

    public void submitScore(string leaderboardId, int score)
    {
        if (!bestScores.TryGetValue(leaderboardId, out int best) || score > best) bestScores[leaderboardId] = score;
    }

    public void showLeaderBoard(string leaderboardId)
    {
        bestScores.TryGetValue(leaderboardId, out int best);
        Console.WriteLine("leaderboard " + leaderboardId + ": " + best);
    }
}

public enum AndroidDialogResult { RATED, REMIND, DECLINED }
public enum IOSDialogResult { RATED, REMIND, DECLINED }

public class AndroidRateUsPopUp
{
    /// <summary>The open dialog, which the host shows and answers.</summary>
    public static AndroidRateUsPopUp current;
    public string title, message, yes, later, no;
    public event Action<AndroidDialogResult> OnComplete;

    public static AndroidRateUsPopUp Create(string title, string message, string url, string yes, string later, string no)
    {
        return current = new AndroidRateUsPopUp { title = title, message = message, yes = yes, later = later, no = no };
    }

    public void Answer(AndroidDialogResult result)
    {
        current = null;
        if (OnComplete != null) OnComplete(result);
    }
}

public class iAdBannerController : SA_Singleton<iAdBannerController>
{
    /// <summary>
    /// The handler is only logged and then dropped, so no iAd event ever reaches it in this stub.
    /// </summary>
    public void addEventListener(string eventName, Action handler) { Debug.Log("iAd: listening for " + eventName); }
}

public static class AdBuddizBinding
{
    public static void SetAndroidPublisherKey(string key) { Debug.Log("AdBuddiz: Android key set"); }
    public static void SetIOSPublisherKey(string key) { Debug.Log("AdBuddiz: iOS key set"); }
    public static void CacheAds() { Debug.Log("AdBuddiz: ads cached"); }
}

namespace GoogleMobileAds.Api
{
    public enum AdPosition { Top, Bottom }

    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize();
    }

    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() { return new AdRequest(); }
        }
    }

    public class BannerView
    {
        readonly string adUnitId;

        public BannerView(string adUnitId, AdSize size, AdPosition position)
        {
            this.adUnitId = adUnitId;
            Debug.Log("banner " + adUnitId + " made at " + position);
        }
        public void LoadAd(AdRequest request) { Debug.Log("banner " + adUnitId + " loads an ad"); }
        public void Destroy() { Debug.Log("banner " + adUnitId + " destroyed"); }
    }
}

public class UnbiasedTime
{
    public static readonly UnbiasedTime Instance = new UnbiasedTime();
    public DateTime Now() { return DateTime.Now; }
}
