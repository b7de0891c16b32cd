using UnityEngine;

public class ButtonHighScore : MonoBehaviour
{
    // Use this for initialization
    void Start () {
	
	}

    // Update is called once per frame
    void Update () {
	
	}
    /// <summary>
    /// Forwards to Global.SharedGlobal; the button keeps no state.
    /// </summary>
    public void ShowHighScore() {
        Global.SharedGlobal.ShowHighScore();
    }
}
