/*
 * Level briefing panel. SetLevel fills the title, description, target list, stars and high score
 * for a level. GoLevel stores that level in Global.SharedGlobal.gotoLevel and loads levelScene.
 * Levels at or below zero get only a title and description, with stars and targets hidden and the
 * high score read from PlayerPrefs. Close hides the panel and reactivates goBack if it is set.
 */
using UnityEngine;

public class TaskDesc : MonoBehaviour {

	public UILabel titleLabel;
	public UILabel descriptionLabel;
	public UILabel targetsLabel;
	public UILabel highScoreLabel;
	public UI2DSprite[] stars;
	public string levelScene;
	public GameObject goBack;
	public GameObject starsTable;
	public GameObject startButton;
	public GameObject closeButton;
	int level = 1;
	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void SetLevel(int value){
		// Shows the start button and hides the close button.
		this.SetLevel(value, true, false);
	}

	public void SetLevel(int value, bool showStartButton, bool showCloseButton){
		startButton.SetActive(showStartButton);
		closeButton.SetActive(showCloseButton);
		level = value;
		if(level <= 0){
			titleLabel.text = (level>0?level.ToString()+".":string.Empty) + XTools.CodeToText("LvName" + level);
			descriptionLabel.text = XTools.CodeToText("LvDesc" + level);
			starsTable.SetActive(false);
			targetsLabel.gameObject.SetActive(false);
			highScoreLabel.text = PlayerPrefs.GetInt("HIGH_SCORE").ToString();
			return;
		}else{
			starsTable.SetActive(true);
			targetsLabel.gameObject.SetActive(true);
		}

		titleLabel.text = (level>0?level.ToString()+".":string.Empty) + XTools.CodeToText("LvName" + level);
		descriptionLabel.text = XTools.CodeToText("LvDesc" + level);
		targetsLabel.text = XTools.CodeToText("Targets") + XTools.CodeToText("Colon") + XTools.CodeToText("Gather");

		bool isFirst = true;
		foreach(Global.LevelTargetClass target in Global.SharedGlobal.levelSettingsArray[level].levelTargetsList){
			// Targets with a zero value or zero count are skipped and add no comma.
			if(target.value==0 || target.num==0){
				continue;
			}
			// Maps a target value to a name index through its base-2 log minus one, so value 8
			// gives log 3 and index 2.
			int valueIndex = Mathf.RoundToInt(Mathf.Log(target.value, 2))-1;
			if(!isFirst){
				targetsLabel.text += XTools.CodeToText("Comma");
			}
			isFirst = false;
			targetsLabel.text += string.Format(XTools.CodeToText("TaskDesc"), target.num, XTools.CodeToText(Global.SharedGlobal.valueToName[valueIndex]));
		}
		targetsLabel.text += XTools.CodeToText("Dot");

		// level indexes the shared per-level arrays directly, so each array needs an entry at that
		// index.
		SetStar(Global.SharedGlobal.levelStarsArray[level]);
		highScoreLabel.text = Global.SharedGlobal.levelHighScoreArray[level].ToString();
	}
	
	void SetStar(int x){
		for(int i = 0; i < stars.Length; i++){
			if(i < x){
				stars[i].color = Color.white;
			}else{
				stars[i].color = Color.gray;
			}
		}
	}

	public void GoLevel(){
		Global.SharedGlobal.gotoLevel = this.level;
		Application.LoadLevel(levelScene);
	}

	public void Close(){
		if(goBack!=null){
			goBack.SetActive(true);
		}
		gameObject.SetActive(false);
	}
}
