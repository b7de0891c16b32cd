/*
 * On start, fills its own transform with containerSize by containerSize copies of the square
 * prefab, each given its column and row through Square.SetTo.
 */
using UnityEngine;

public class CreateSquareBg : MonoBehaviour {
    public GameObject squareNullPrefab;
    public int containerSize = 4;
	// Use this for initialization
	void Start () {
        // With the default 4 this makes 16 squares.
        for (int xIndex = 0; xIndex < containerSize; xIndex++) {
            for (int yIndex = 0; yIndex < containerSize; yIndex++) {
                GameObject square = Instantiate(squareNullPrefab) as GameObject;
                square.transform.parent = transform;
                square.GetComponent<Square>().SetTo(xIndex,yIndex);
            }
        }
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
