using UnityEngine;

public class ZoomAtMe : MonoBehaviour {
	
	private Zoomer zoomer;
	
	// Use this for initialization
	void Awake () {
		GameObject obj = GameObject.FindGameObjectWithTag("MainCamera");
		if(obj != null)
		{
			zoomer = obj.GetComponent<Zoomer>();
			// Only zooms when the camera has no target yet, so the first agent keeps focus.
			if(zoomer != null && zoomer.IsAvailable())
				zoomer.ZoomOn(transform);
			
		}
	}
	
	void OnDestroy()
	{
		// Clears the target even if another agent took focus, which releases the camera.
		if(zoomer != null)
			zoomer.ResetZoom();
	}
}
