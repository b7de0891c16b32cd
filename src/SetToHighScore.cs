using UnityEngine;

public class SetToHighScore : MonoBehaviour {
	private int highScore;
	// Use this for initialization
	void Start () {
		UpdateLabel ();
	}
	
	private void UpdateLabel() {
		highScore = Global.SharedGlobal.highScore;
		this.gameObject.GetComponent<UILabel>().text = XTools.CodeToText("HighScore") + XTools.CodeToText("Colon")+ highScore;
	}

	// Update is called once per frame
	void Update () {
		// Redraws only when the shared best score changes, not every frame.
		if (highScore != Global.SharedGlobal.highScore) {
			UpdateLabel ();
		}
	}
}
