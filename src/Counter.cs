/*
 * Shows, each frame, the ratio of IODAUpdatesCnt to the active agent count in the environment,
 * plus a running average, drawn as three GUI boxes.
 */
using UnityEngine;

	public class Counter : MonoBehaviour {

		public int IODAUpdatesCnt =0;
		public Environment env ;
		int framesCnt = 0;
		float percThisFrame = 0;
		int totalIODAUpdates = 0;
		float percAvg =0;
		
		void Update()
		{
			float numAgent = env.ActiveAgents().Count ;
			// numAgent is a float, so this is a float division; with zero active agents it gives
			// Infinity or NaN rather than throwing.
			percThisFrame = IODAUpdatesCnt / numAgent ;
			framesCnt++ ;
			totalIODAUpdates += IODAUpdatesCnt ;
			percAvg = totalIODAUpdates / (numAgent * framesCnt) ;
			// The count is reset after being read, so it holds only the updates reported during
			// the next frame.
			IODAUpdatesCnt = 0 ;
		}
		
		void OnGUI() {
			GUI.Box(new Rect(10,10,150,30), "nbFrames = " + framesCnt);
			GUI.Box(new Rect(10,50,150,30), "percentThisFrame = " + percThisFrame);
			GUI.Box(new Rect(10,90,150,30), "avgPercent = " + percAvg);
		}

	}
