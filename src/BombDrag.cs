using UnityEngine;

public class BombDrag : MonoBehaviour
{
    public GameController gameController;
    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Reports position every frame, dragged or not.
		gameController.MoveBomb(transform.position);
	}
    void OnEnable() {
        // The collider is on only while there are bombs, so with none the bomb cannot be pressed or dragged.
        gameObject.GetComponent<BoxCollider>().enabled = gameController.haveBomb();
    }
    protected void OnDragEnd()
    {
        Debug.Log ("OnDragEnd " + transform.position);
    }
    protected void OnDragStart() {
        Debug.Log ("OnDragStart " + transform.position);
        gameController.PickBomb(transform.position);
    }
    /// <summary>
    /// Press picks up, release uses; OnDragStart also picks, so PickBomb may run twice per drag.
    /// </summary>
    protected void OnPress(bool isPressed)
    {
        if (isPressed) gameController.PickBomb(transform.position);
        else gameController.UseBomb(transform.position);
    }
}
