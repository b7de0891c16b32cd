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
        // With no bombs the collider is off, so the bomb cannot be pressed or dragged.
        if (!gameController.haveBomb()) gameObject.GetComponent<BoxCollider>().enabled = false;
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
