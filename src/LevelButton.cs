/*
 * One entry in the level list: it shows the level's number and localized name and its stars, greys
 * out and disables locked levels, and marks the current level. Clicking passes the level to the
 * enclosing LevelButtons.
 */
using UnityEngine;

public class LevelButton : MonoBehaviour {

    public UILabel LevelLabel;
    public UI2DSprite[] stars;
    public GameObject playingSprite;

    public int level = 1;

    public string levelScene = "main";

    string language;

	void Start () 
    {
        SetLevel(level);
	}

    public void SetLevel(int value)
    {
        language = XTools.GetLanguageCode();

        level = value;
        if (LevelLabel)
        {
            // Level 0 gets no number prefix; e.g. level 3 reads "3." followed by the localized
            // LvName3 text.
            LevelLabel.text = (level > 0 ? level.ToString() + "." : string.Empty) + XTools.CodeToText("LvName" + level);
        }

        if (level > 0)
        {

            SetStar(Global.SharedGlobal.levelStarsArray[level]);

            // A level beyond unlockedLevel is locked, and the stars set just above are then
            // hidden.
            if (Global.SharedGlobal.unlockedLevel < value)
            {
                GetComponent<UIButton>().enabled = false;
                GetComponent<UI2DSprite>().color = Color.gray;
                HideStar();

            }

            // The current marker goes on the unlocked level, or on the last level once
            // unlockedLevel is beyond it.
            if (Global.SharedGlobal.unlockedLevel == value || (value == Global.SharedGlobal.numOfLevels && Global.SharedGlobal.unlockedLevel > value))
            {
                playingSprite.SetActive(true);
            }
            else
            {
                playingSprite.SetActive(false);
            }
        }
    }

    public void GoLevel()
    {
        NGUITools.FindInParents<LevelButtons>(this.transform).GoTaskDescription(level);
    }

    void Update()
    {
        // language is set in SetLevel, which Start calls, so it exists by the first Update; the
        // label is rebuilt only when the language code changes.
        if (language.CompareTo(XTools.GetLanguageCode()) != 0)
        {
            language = XTools.GetLanguageCode();
            if (LevelLabel)
            {
                LevelLabel.text = (level > 0 ? level.ToString() + "." : string.Empty) + XTools.CodeToText("LvName" + level);
            }
        }
    }

    void HideStar()
    {
        for (int i = 0; i < stars.Length; ++i)
        {
            stars[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The first x stars are white and the rest grey; e.g. x=2 with three stars lights the first
    /// two.
    /// </summary>
    void SetStar(int x)
    {
        for (int i = 0; i < stars.Length; ++i)
        {
            if (i < x)
            {
                stars[i].color = Color.white;
            }
            else
            {
                stars[i].color = Color.gray;
            }
        }
    }

}
