using UnityEngine;

/// <summary>
/// Saves preferences when this object is destroyed, such as on scene change.
/// </summary>
public class SaveGame : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void OnDestroy(){
		Global.SharedGlobal.SavePrefs();
	}
}
