/*
 * Hides itself in Awake; ClearBombs zeroes the shared bomb and undo counts and turns noAds off.
 */
using UnityEngine;

public class ClearButton : MonoBehaviour {
    void Awake () {
        gameObject.SetActive(false);
    }
	void Start () {
	
	}
	public void ClearBombs() {
        Global.SharedGlobal.bombs = 0;
        Global.SharedGlobal.undos = 0;
        Global.SharedGlobal.noAds = false;
    }
	void Update () {
	
	}
}
