using UnityEngine;

public class XRoot : MonoBehaviour {
	public GameObject messageBox;
	// Use this for initialization
	void Start () {
		// Localizes texts under this object once, at start.
		XTools.CodeToText(this.gameObject);
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
