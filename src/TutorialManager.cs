using UnityEngine;

/// <summary>
/// tutorials and tutorialIds are matched by index, so both arrays must keep the same order.
/// </summary>
public class TutorialManager : MonoBehaviour {
	public GameObject[] tutorials;
	public string[] tutorialIds;

	private bool[] toBeDisplayed;

	private bool isDisplaying;

	void Awake() {
		toBeDisplayed = new bool[tutorials.Length];

		for (int i = 0; i < toBeDisplayed.Length; i++) {
			toBeDisplayed[i] = false;
		}

		isDisplaying = false;
	}

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void Display(string tutorialId) {
		this.Display (tutorialId, false);
	}

	public void Display(string tutorialId, bool force) {
		//check whether the tutorial is already displayed or not
		if (!force) {
			// The shown-once flag persists in PlayerPrefs. It is set before the id is looked up,
			// so an unknown id is still marked. force skips both the check and the mark.
			string keyName = "Tutorial_" + tutorialId;
			bool displayed = PlayerPrefs.GetInt(keyName, 0) > 0;
			if (displayed) {
				return;
			} else {
				//mark the tutorial as displayed
				PlayerPrefs.SetInt (keyName, 1);
			}
		}

		//find the tutorial
		for (int i = 0; i < tutorialIds.Length; i++) {
			if (tutorialId.CompareTo (tutorialIds [i]) == 0) {
				toBeDisplayed [i] = true;

				//show the tutorial
				if (!isDisplaying) {
					DisplayNextTutorial();
				}
			}
		}
	}

	/// <summary>
	/// Shows the lowest-index queued tutorial and clears isDisplaying if none remain. It does not
	/// hide the previous one.
	/// </summary>
	public void DisplayNextTutorial() {
		isDisplaying = false;
		//find the tutorial to be displayed
		for (int i = 0; i < toBeDisplayed.Length; i++) {
			if (toBeDisplayed[i]) {
				isDisplaying = true;

				tutorials[i].SetActive(true);
				toBeDisplayed[i] = false;

				break;
			}
		}
	}
}
