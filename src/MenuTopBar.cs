using UnityEngine;

public class MenuTopBar : MonoBehaviour {
    public SpriteDefine spriteDefine;
    public UILabel playerLevelNameLabel;

    public UIProgressBar expBar;
    public UILabel expLabel;

    public UI2DSprite faceSprite;

    /// <summary>
    /// Runs each time the bar is enabled, so the level, experience and face reflect the shared
    /// global state at that moment.
    /// </summary>
    void OnEnable() {
        if (playerLevelNameLabel != null) {
            playerLevelNameLabel.text = XTools.CodeToText("PlayerLv" + Global.SharedGlobal.playerLevel);
        }

        // A level at or beyond the threshold array's length has no next target, so the bar is
        // shown full and labelled Max.
        if (Global.SharedGlobal.playerLevelExpArray.Length <= Global.SharedGlobal.playerLevel) {
            expBar.value = 1;
            expLabel.text = "Max";
		} else {

            // The float cast avoids integer division, so experience 30 against a threshold of 120
            // gives 0.25.
            expBar.value = (float)Global.SharedGlobal.playerExp / Global.SharedGlobal.playerLevelExpArray[Global.SharedGlobal.playerLevel];
            expLabel.text = Global.SharedGlobal.playerExp + "/" + Global.SharedGlobal.playerLevelExpArray[Global.SharedGlobal.playerLevel];
        }


        // playerLevelValue maps the current level to an index into spriteInfoArray, which picks
        // the face sprite.
        int index =  Global.SharedGlobal.playerLevelValue[Global.SharedGlobal.playerLevel];
        faceSprite.sprite2D = spriteDefine.spriteInfoArray[index].toolSprite;



    }

    // Update is called once per frame
    void Update() {

    }
}
