/*
 * Fills the end-of-level panel: the level name on both the win and lose labels, the star tints,
 * the reward sprite, and which objects are visible. SetWin shows the win set and hides the lose
 * set, or the reverse. For each slot it uses the English variant when the language code is "en"
 * and that variant is assigned.
 */
using UnityEngine;

public class PanelWin : MonoBehaviour {

	public UILabel levelNameLabel;
	public UILabel levelNameLabelLose;
	public UILabel scoreLabel;
	public UILabel stepsLabel;
	public UILabel gainExpLabel;
	public UI2DSprite[] stars;
	public GameObject nextButton;
	public GameObject goFreeButton;
	public GameObject[] winObjects;
	public GameObject[] winObjectsEn;
	public GameObject[] loseObjects;
	public GameObject[] loseObjectsEn;
	public GameObject rewardSprite;
	public GameObject levelUpSprite;
	
	public void SetLevelName(string levelName){
		levelNameLabel.text = levelName;
		levelNameLabelLose.text = levelName;
	}
	
	public void SetWin(bool isWin){
		for(int i = 0; i < winObjects.Length; i++){
			if(XTools.GetLanguageCode().CompareTo("en")==0 && winObjectsEn[i]!=null){
				winObjectsEn[i].SetActive(isWin);
			}else{
				winObjects[i].SetActive(isWin);
			}
		}
		for(int i = 0; i < loseObjects.Length; i++){
			if(XTools.GetLanguageCode().CompareTo("en")==0 && loseObjectsEn[i]!=null){
				loseObjectsEn[i].SetActive(!isWin);
			}else{
				loseObjects[i].SetActive(!isWin);
			}
		}
	}
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public void SetStar(int x){
		for(int i = 0; i < stars.Length; i++){
			// With x = 2 and three stars, the first two turn white and the third gray.
			if(i < x){
				stars[i].color = Color.white;
			}else{
				stars[i].color = Color.gray;
			}
		}
	}
	
	public void SetReward(bool active){
		rewardSprite.SetActive(active);
	}
}
