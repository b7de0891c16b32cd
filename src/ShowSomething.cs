using UnityEngine;

/// <summary>
/// Button helper that shows one object and hides another; either may be left empty.
/// </summary>
public class ShowSomething : MonoBehaviour {

	public GameObject objectToShow;
	public GameObject objectToHide;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void ShowGameObject(){
		if(objectToShow!=null){
			objectToShow.SetActive(true);
		}
		if(objectToHide!=null){
			objectToHide.SetActive(false);
		}
	}
}
