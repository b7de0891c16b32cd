/*
 * On Awake, grants a pending daily gift once: it clears the flag, counts the gift, shows the
 * backdrop and randomly awards bombs or undos.
 */
using UnityEngine;

public class PanelDaily : MonoBehaviour {
    public UILabel labelBombAmount;
    public UILabel labelUndoAmount;
    public GameObject bombGift;
    public GameObject undoGift;
    public GameObject bg;

	// Use this for initialization
	void Awake () {
        CheckGift();
	}
    public void CheckGift()
    {
        if (Global.SharedGlobal.awardDailyGift) {
            Global.SharedGlobal.awardDailyGift = false;

            Global.SharedGlobal.totalGift++;
            bg.SetActive(true);

            // Range(0, 100) yields 0 to 99, so below 50 gives bombs and the rest undos, an even
            // split.
            int number = Random.Range (0, 100);

            if (number < 50) {
                bombGift.SetActive(true);
                undoGift.SetActive(false);
                // The integer Range excludes its maximum, so the amount is 1, 2 or 3.
                int amount = Random.Range (1, 4);
                labelBombAmount.text = "x" + amount;
                Global.SharedGlobal.bombs += amount;
            }
            else {
                bombGift.SetActive(false);
                undoGift.SetActive(true);
                int amount = Random.Range (1, 4);
                labelUndoAmount.text = "x" + amount;
                Global.SharedGlobal.undos += amount;
            }
        }
        
    }
	// Update is called once per frame
	void Update () {
	
	}
}
