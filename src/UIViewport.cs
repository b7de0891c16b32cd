/*
 * Each late frame, fits this camera's viewport to the screen box between topLeft and bottomRight,
 * seen by sourceCamera or else Camera.main.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(Camera))]
[AddComponentMenu("NGUI/UI/Viewport Camera")]
public class UIViewport : MonoBehaviour
{
	public Camera sourceCamera;
	public Transform topLeft;
	public Transform bottomRight;
	public float fullSize = 1.0f;

	Camera mCam;

	void Start () {
		mCam = camera;
		if(sourceCamera == null) {
			sourceCamera = Camera.main;
		}
	}

	// Update the camera's rectangle and orthographic size
	void LateUpdate ()
	{
		if (topLeft != null && bottomRight != null)
		{
			Vector3 sp0 = sourceCamera.WorldToScreenPoint(topLeft.position);
			Vector3 sp1 = sourceCamera.WorldToScreenPoint(bottomRight.position);

			// Viewport rects start bottom-left, so bottomRight gives the y origin; a box 200
			// pixels tall on a 1000-pixel screen gives height 0.2 and size 0.2.
			Rect rect = new Rect( sp0.x/Screen.width,
					   sp1.y/Screen.height,
					   ((sp1.x-sp0.x) /Screen.width),
					   ((sp0.y-sp1.y) /Screen.height)
					   );
			
			float size = fullSize * rect.height;
			if (rect != mCam.rect) mCam.rect = rect;
			if (mCam.orthographicSize != size) mCam.orthographicSize = size;
		}
	}
}
