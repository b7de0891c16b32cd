using UnityEngine;

/// <summary>
/// Redraws the undo count only when the shared value changes.
/// </summary>
public class UndoLabel : MonoBehaviour {

	int undos;
	// Use this for initialization
	void Start () {
		undos = Global.SharedGlobal.undos;
		this.gameObject.GetComponent<UILabel>().text = undos.ToString();
	}
	
	// Update is called once per frame
	void Update () {
		if(this.undos != Global.SharedGlobal.undos){
			this.undos = Global.SharedGlobal.undos;
            this.gameObject.GetComponent<UILabel>().text = undos.ToString();
		}
	}
}
