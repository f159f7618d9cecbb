using UnityEngine;

public class ZoomAtMe : MonoBehaviour {
	
	private Zoomer zoomer;
	
	// Use this for initialization
	void Awake () {
		GameObject obj = GameObject.FindGameObjectWithTag("MainCamera");
		if(obj != null)
		{
			zoomer = obj.GetComponent<Zoomer>();
			// Only zooms when the camera has no target yet, so the first agent keeps focus; the
			// zoomer is kept only by the agent it follows.
			if(zoomer != null && zoomer.IsAvailable())
				zoomer.ZoomOn(transform);
			else
				zoomer = null;
			
		}
	}
	
	void OnDestroy()
	{
		// Only the followed agent holds the zoomer, so another agent's end leaves the camera be.
		if(zoomer != null)
			zoomer.ResetZoom();
	}
}
