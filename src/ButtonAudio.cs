using UnityEngine;

public class ButtonAudio : MonoBehaviour {
    public UILabel audioLabel;
	// Use this for initialization
	void Start () {
        CheckAudio();
	}
    /// <summary>
    /// "On" and "Off" are text codes translated by XTools.
    /// </summary>
    private void CheckAudio() {
        if (Global.SharedGlobal.IsAudioOn) {
            XTools.CodeToText(audioLabel,"On");
        }
        else XTools.CodeToText(audioLabel, "Off");
    }
    /// <summary>
    /// Toggle first, then refresh so the label matches the new state.
    /// </summary>
    public void SetAudio() {
        Global.SharedGlobal.IsAudioOn = !Global.SharedGlobal.IsAudioOn;
        CheckAudio();
    }
	// Update is called once per frame
	void Update () {
	
	}
}
