using UnityEngine;

/// <summary>
/// Holds no logic; every Unity callback here is empty.
/// </summary>
public class PanelFirstTime : MonoBehaviour {

	// Use this for initialization
	void Awake () {
	}

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
