/*
 * Draws a play/pause button and a sound button in the bottom-right corner of the screen. Each GUI
 * pass picks their icons from the Environment's pause and mute state, and a click calls the
 * matching toggle. Button sizes come from the texture sizes read in Start, scaled by buttonsSize.
 */
using UnityEngine;

public class WebGUI : MonoBehaviour
{

	public Texture play;
	public Texture pause;
	public Texture soundEnable;
	public Texture soundDisable;
	
	public float rightMargin = 20;
	public float bottomMargin = 20;
	public float buttonsSize = 0.5f;
	
	private GUIContent playGC = new GUIContent();
	private GUIContent soundGC = new GUIContent();
	private float playDefaultH;
	private float playDefaultW;
	
	private float soundDefaultH;
	private float soundDefaultW;
	
	private Environment environment;
	
	// Use this for initialization
	void Start ()
	{
		environment = GetComponent<Environment>();
		playGC.image = pause;
		soundGC.image = soundDisable;
		
		// Sizes are read only from the pause and soundDisable textures, and the buttons keep those
		// sizes whichever icon is shown.
		playDefaultH = playGC.image.height;
		playDefaultW = playGC.image.width;
		
		soundDefaultH = soundGC.image.height;
		soundDefaultW = soundGC.image.width;
	}
	
	void OnGUI ()
	{
		if (environment.IsPaused)
		{
			playGC.image = play;
		}
		else
		{
			playGC.image = pause;
		}
		
		if (environment.IsMuted)
		{
			soundGC.image = soundDisable;
		}
		else
		{
			soundGC.image = soundEnable;
		}
		
		float playButtonH = playDefaultH*buttonsSize;
		float playButtonW = playDefaultW*buttonsSize;
		
		float soundButtonH = soundDefaultH * buttonsSize;
		float soundButtonW = soundDefaultW * buttonsSize;
		
		// rightMargin serves both as the gap between the buttons and as the screen margin. For 64
		// px icons at scale 0.5 with a margin of 20, the group is 84 wide and starts at
		// Screen.width-104.
		float groupW = playButtonW+soundButtonW+rightMargin;
		float groupH = Mathf.Max(playButtonH, soundButtonH);
		
		GUI.BeginGroup(new Rect(Screen.width-rightMargin-groupW, Screen.height-bottomMargin-groupH, groupW,groupH));
		
		// Button rectangles are relative to the group, so (0,0) is the group's top-left corner.
		if (GUI.Button(new Rect(0, 0, playDefaultW*buttonsSize, playDefaultH*buttonsSize), playGC))
		{
			environment.TogglePause();
		}
		
		if (GUI.Button(new Rect(playDefaultW*buttonsSize + rightMargin, 0, soundDefaultW*buttonsSize, soundDefaultH*buttonsSize), soundGC))
		{
			environment.ToggleAudioMute();
		}
		
		GUI.EndGroup();
	}
}
