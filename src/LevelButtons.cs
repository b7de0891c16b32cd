/*
 * Switches from the level list to the task description panel for the chosen level, hiding the
 * list.
 */
using UnityEngine;

public class LevelButtons : MonoBehaviour {

    public TaskDesc taskDesc;
	void Start () 
    {
	    
	}
	
	void Update () 
    {
	    
	}

    public void GoTaskDescription(int level)
    {
        taskDesc.SetLevel(level, true, true);
        taskDesc.gameObject.SetActive(true);
        this.gameObject.SetActive(false);
    }

}
