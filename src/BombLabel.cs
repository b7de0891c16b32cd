using UnityEngine;

public class BombLabel : MonoBehaviour {
    int bombs = 0;
	// Use this for initialization
	void Start ()
    {
        bombs = Global.SharedGlobal.bombs;
        gameObject.GetComponent<UILabel>().text = bombs.ToString();
	}
	
	// Update is called once per frame
	void Update ()
    {
        // Label text is rewritten only when the bomb count changes, not every frame.
        if (bombs != Global.SharedGlobal.bombs) {
            bombs = Global.SharedGlobal.bombs;
            gameObject.GetComponent<UILabel>().text = bombs.ToString();
        }
	}
}
