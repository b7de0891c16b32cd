/*
 * A grid tile that slides between cells and plays its states through its Animator. SetTo places it
 * at once and MoveTo starts a slide; both map cell (x, y) to a local position centered on the
 * container. Update steps the slide and snaps at the target. If a merge target was given, it
 * raises that square's value by one and destroys itself, then sets Square.current and raises
 * onMovingFinished. SetCountDown speeds up the animator as the count falls, and CountDown explodes
 * the square at zero.
 */
using UnityEngine;

public class Square : MonoBehaviour {

	public int value;
	public static Square current = null;
	public SpriteDefine spriteDefine;
	public float speed;
	public float size;
	public float containerSize;
	public int x;
	public int y;
	public int newValue = -1;
	Vector2 oldPosition;
	Vector2 newPosition;
	public bool toBeMerged = false;
	
	public int countDownBomb = 0;
	public SpriteRenderer bgSprite;
	
	bool toBeDestroyed = false;
	
	public enum Status{
		Idle,
		Moving
	}
	
	public Status status;
	Square moveToSquare;
	public delegate void OnMovingFinished ();
 	public event OnMovingFinished onMovingFinished;
	
	float animationBaseSpeed = 1.0f;
	/// <summary>
	/// Axis-aligned test against a size-by-size box around the local position, edges included.
	/// </summary>
	public bool IsIn(Vector3 position){
		if(position.x <= this.transform.localPosition.x + (size/2)){
			if(position.x >= this.transform.localPosition.x - (size/2)){
				if(position.y <= this.transform.localPosition.y + (size/2)){
					if(position.y >= this.transform.localPosition.y - (size/2)){
						return true;
					}
				}
			}
		}
		return false;
	}
	
	public void Explode(bool toBeDestroyed){
		if(this.gameObject.GetComponent<Animator>()!=null){
			this.gameObject.GetComponent<Animator>().speed = 1.0f;
			this.gameObject.GetComponent<Animator>().SetTrigger("Explode");
		}
		this.toBeDestroyed = toBeDestroyed;
	}
	
	public void DestroyAfterExplode(){
		if(this.toBeDestroyed){
			Destroy(this.gameObject);
		}
	}
	
	public void PlayAppear(){
		this.gameObject.GetComponent<Animator>().SetTrigger("Appear");
	}
	
	public void PlayMerge(){
		this.gameObject.GetComponent<Animator>().SetTrigger("Merge");
	}
	
	public void PlayDisappear(){
		this.gameObject.GetComponent<Animator>().SetTrigger("Disappear");
		this.toBeDestroyed = true;
	}
	
	public void SetValue(int v){
		if(v >=0){
			SpriteRenderer spriteRenderer = this.gameObject.GetComponent<SpriteRenderer>();
			spriteRenderer.sprite = spriteDefine.spriteInfoArray[v].sprite;
			this.bgSprite.sprite = spriteDefine.spriteInfoArray[v].bgSprite;
		}else{
			this.gameObject.GetComponent<Animator>().speed = 1.0f;
			// Negative values get no sprite; the animator speed is reset to 1 and stored as the
			// base that SetCountDown multiplies.
			this.animationBaseSpeed = this.gameObject.GetComponent<Animator>().speed;
			Debug.Log("animationBaseSpeed " + this.animationBaseSpeed);
		}
		
		this.value = v;
	}
	public void SetTo(int x, int y){
		// Centers the grid: with containerSize 4 and size 100, cell (0,0) sits at (-150, -150) and
		// cell (3,3) at (150, 150).
		this.transform.localPosition = new Vector2(-(containerSize-1)*size/2, -(containerSize-1)*size/2) + new Vector2(x*size, y*size);
		
		this.x = x;
		this.y = y;
	}
	
	public void MoveTo(int x, int y, Square square){
		MoveTo(x, y);
		this.moveToSquare = square;
		if(value<0)
			Debug.Log("moveToSquare = " + moveToSquare);
		
	}
	public void MoveTo(int x, int y){
		// A slide already in progress ignores new targets.
		if(this.status != Status.Idle){
			return;
		}

		this.oldPosition = this.transform.localPosition;
		this.newPosition = new Vector2(-(containerSize-1)*size/2, -(containerSize-1)*size/2) + new Vector2(x*size, y*size);
		this.status = Status.Moving;
		
		this.x = x;
		this.y = y;
	}
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		if(this.status == Status.Idle){
			return;
		}
		
		// Moves speed units per second along each axis that differs, so an axis with no offset
		// stays put.
		Vector2 movementVector = new Vector2((oldPosition.x==newPosition.x?0:Mathf.Sign(newPosition.x - oldPosition.x)) * speed * Time.deltaTime, 
											 (oldPosition.y==newPosition.y?0:Mathf.Sign(newPosition.y - oldPosition.y)) * speed * Time.deltaTime);
		this.transform.localPosition += new Vector3(movementVector.x, movementVector.y);
		// The target counts as reached once the remaining offset on either axis changes sign; the
		// position then snaps exactly onto it.
		if(Mathf.Sign(newPosition.x - this.transform.localPosition.x) != Mathf.Sign(newPosition.x - oldPosition.x) ||
		   Mathf.Sign(newPosition.y - this.transform.localPosition.y) != Mathf.Sign(newPosition.y - oldPosition.y)){
			this.transform.localPosition = newPosition;
			this.status = Status.Idle;
			// A merge raises the target's value, for example from 2 to 3, keeps that result in
			// newValue and destroys this mover.
			if(value>=0){
				if(moveToSquare!=null ){
					moveToSquare.SetValue(moveToSquare.value + 1);
					moveToSquare.PlayMerge();
					newValue = moveToSquare.value;
					moveToSquare.toBeMerged = false;
					moveToSquare = null;
					Destroy(this.gameObject);
				}
			}
			if(onMovingFinished!=null){
				Square.current = this;
				onMovingFinished();
			}
		}
		
	}

	public void SetCountDown(int v){
		this.countDownBomb = v;
		float aniSpeed = this.animationBaseSpeed;
		// Each step below 3 triples the speed: with base 1 it is 1 at 3, 3 at 2, 9 at 1 and 27 at
		// 0.
		for(int i = 3; i > v; i--){
			aniSpeed *= 3f;
		}
		Debug.Log("SetCountDown" + this.countDownBomb + " " + this.animationBaseSpeed + " " + aniSpeed);
		this.gameObject.GetComponent<Animator>().speed = aniSpeed;
	}

	public void CountDown(){
		SetCountDown(this.countDownBomb - 1);
		if(this.countDownBomb <= 0){
			Debug.Log("countDownBomb " + countDownBomb + " " + moveToSquare);
			// At zero, a square linked through MoveTo is destroyed along with the explosion.
			if(this.moveToSquare != null){
				Destroy(this.moveToSquare.gameObject);
			}
			this.Explode(true);
		}
	}
}
