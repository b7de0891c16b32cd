/*
 * A draggable tool icon that reports its position to the GameController. Pressing it starts the
 * color tween, makes it the static current tool and picks it. Every frame it moves to its
 * transform position. Releasing it restores its color and uses it at that spot.
 */
using UnityEngine;

public class PlusDrag : MonoBehaviour {
	public static PlusDrag current;
	public GameController gameController;
	public SpriteDefine spriteDefine;
	public int value;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		gameController.MovePlus(transform.position);
	}
	
	void OnEnable(){
	}

	public void SetValue(int v){
		value = v;
		// Keeps the existing sprite when the entry has no tool sprite; v must be a valid index
		// into spriteInfoArray.
		if(spriteDefine.spriteInfoArray[v].toolSprite!=null){
			gameObject.GetComponent<UI2DSprite>().sprite2D = spriteDefine.spriteInfoArray[v].toolSprite;
		}
		
	}

	public void DisableTool(){
		gameObject.GetComponent<TweenColor>().enabled = false;
		gameObject.GetComponent<BoxCollider>().enabled = false;
		// DisableTool stops the tween, turns off the collider so the icon no longer takes presses,
		// and grays it.
		gameObject.GetComponent<UI2DSprite>().color = Color.gray;
		Debug.Log("color = Color.gray;");
	}

	protected void OnDragEnd()
	{
		Debug.Log( "OnDragEnd " + transform.position);
	}
	protected void OnDragStart()
	{
		Debug.Log("OnDragStart " + transform.position + " " + gameObject);
	}

	protected void OnPress (bool isPressed)
	{
		if (isPressed)
		{
			gameObject.GetComponent<TweenColor>().enabled = true;
			current = this;
			gameController.PickPlus(transform.position);
		}
		else
		{
			gameObject.GetComponent<TweenColor>().enabled = false;
			gameObject.GetComponent<UI2DSprite>().color = gameObject.GetComponent<TweenColor>().from;
			Debug.Log("color =  gameObject.GetComponent<TweenColor>().from;");
			gameController.UsePlus(transform.position);
		}
	}

}
