/*
 * Shows a sprite that tracks the mouse after Follow and hides it after Leave, converting the
 * pointer each frame into the parent's local space.
 */
using UnityEngine;

public class BombCursor : MonoBehaviour {
    public bool toFollow = false;

	// Use this for initialization
	void Start ()
    {
	}
	public void Follow() {
        toFollow = true;
        gameObject.GetComponent<UISprite>().enabled = true;
    }
    public void Leave() {
        toFollow = false;
        gameObject.GetComponent<UISprite>().enabled = false;
    }
	// Update is called once per frame
	void Update ()
	{
		if (toFollow) transform.localPosition = GetScreenToGuiSpace(Input.mousePosition, this.transform.parent, UICamera.mainCamera);
	}
    /// <summary>
    /// Pixels are divided by the camera size and clamped to 0..1, so an off-view pointer pins to
    /// the edge; x 960 on a 640-wide camera becomes 1.
    /// </summary>
    public static Vector3 GetScreenToGuiSpace(Vector3 pos, Transform localSpace, Camera cameraNGUI ) {
        pos.x = Mathf.Clamp01(pos.x / cameraNGUI.pixelWidth );
        pos.y = Mathf.Clamp01(pos.y / cameraNGUI.pixelHeight );
        Vector3 target = cameraNGUI.ViewportToWorldPoint(pos);
        return localSpace.InverseTransformPoint(target);
    }
}
