/*
 * Builds the level selection menu: it shows the first-launch object once, sets up and caches ads,
 * creates one LevelButton per level, and after the table lays them out scrolls so the current
 * level is in view.
 */
using UnityEngine;

public class MenuUIController : MonoBehaviour {

    #region level buttons
    public UITable levelButtonsTable;
    public GameObject levelButtonPrefab;
    public UIScrollView levelButtonsScrollView;

    public GameObject firstTimeObject;
  
    #endregion

    GameObject playingLevelButton;
    GameObject lastLevelButton;
    

    void Awake()
    {
        // The flag is cleared and saved at once, so the first-time object appears only on the
        // first menu load.
        if (Global.SharedGlobal.firstTime)
        {
            Global.SharedGlobal.firstTime = false;
            Global.SharedGlobal.SavePrefs();
            firstTimeObject.SetActive(true);
        }
        else
        {
            firstTimeObject.SetActive(false);
        }

        AdBuddizBinding.SetAndroidPublisherKey("YOUR_ANDROID_PUBLISHER_KEY");
        AdBuddizBinding.SetIOSPublisherKey("YOUR_IOS_PUBLISHER_KEY");

        AdBuddizBinding.CacheAds();

    }

	void Start () 
    {
        for (int i = 1; i <= Global.SharedGlobal.numOfLevels; ++i)
        {
            GameObject levelButton = NGUITools.AddChild(levelButtonsTable.gameObject, levelButtonPrefab);
            levelButton.GetComponent<LevelButton>().SetLevel(i);
            levelButton.name = levelButton.name + i;

            // Same rule as LevelButton's current marker: the unlocked level, or the last level
            // once unlockedLevel is beyond it.
            if (Global.SharedGlobal.unlockedLevel == i || (i == Global.SharedGlobal.numOfLevels && Global.SharedGlobal.unlockedLevel > i))
            {
                playingLevelButton = levelButton;
            }

            lastLevelButton = levelButton;
        }

        levelButtonsTable.onReposition += OnRepositionFinished;
        levelButtonsTable.Reposition();
        
    }

    /// <summary>
    /// Table children sit at negative y going down. pos scrolls the current button to near the
    /// panel's bottom edge with 1.5 button heights of room, and pos2 is the scroll that brings the
    /// last button's bottom to the panel's bottom. Example: current y -800, panel 600 and button
    /// 100 give pos 350; last y -1500 gives pos2 950, so 350 is used. The result is then capped at
    /// pos2 and raised to at least 0.
    /// </summary>
    void OnRepositionFinished()
    {
        float pos = -playingLevelButton.transform.localPosition.y
                    -levelButtonsScrollView.GetComponent<UIPanel>().height
                    +playingLevelButton.GetComponent<UI2DSprite>().height * 1.5f;

        float pos2 = -lastLevelButton.transform.localPosition.y
                    + lastLevelButton.GetComponent<UI2DSprite>().height/2
                    - levelButtonsScrollView.GetComponent<UIPanel>().height;

        if (pos > pos2)
        {
            pos = pos2;
        }

        if (pos < 0)
        {
            pos = 0;
        }

        levelButtonsScrollView.MoveRelative(new Vector3(0.0f, pos, 0.0f));


    }

    void Update()
    {
    }



	
}
