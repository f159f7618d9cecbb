/*
 * Shows a frame rate averaged over updateInterval seconds as a label in the top-right corner of
 * the screen.
 */
using UnityEngine;
 
public class HUDFPS : MonoBehaviour 
{
    public float updateInterval = 0.5F;
    private float accum = 0f; 
    private int frames = 0; 
    private float timeleft; 
    private string format;

    void Start()
    {
        timeleft = updateInterval;  
    }

    void Update()
    {
        // Skipped while paused, so the last reading stays on screen.
        if (Time.timeScale == 0) 
            return;

        timeleft -= Time.deltaTime;
        // For example, 30 frames of 0.0166 s at timeScale 1 take about 0.5 s and average to about
        // 60.24 FPS.
        accum += Time.timeScale/Time.deltaTime;
        ++frames;

        if( timeleft <= 0.0 )
        {
            float fps = accum/frames;
            format = System.String.Format("{0:F2} FPS", fps);

            accum = 0.0F;
            frames = 0;
            timeleft = updateInterval;
        }
    }

    void OnGUI()
    {
        int w = 200;
        int h = 30;
        int margin = 10;
        GUI.Label(new Rect((Screen.width - (w + margin)), margin, w, h), format);
    }
}
