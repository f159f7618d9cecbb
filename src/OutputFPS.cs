/*
 * Writes the average framerate, scaled by Time.timeScale, once per updateInterval to a new
 * numbered file. Frames are skipped entirely while time is paused at scale zero. On quit it adds
 * an end timestamp and the elapsed duration, then flushes. The writer is closed on destroy.
 */
using UnityEngine;
using System.IO;
using System;

public class OutputFPS : MonoBehaviour
{
	public float updateInterval = 0.5f;
	public string directory = ".";
	public string fileName = "framerate";
	
	private float accum = 0f;
    private int frames = 0;
    private float timeleft;
	private StreamWriter stream;
	private float startTime;
	
    void Start()
    {
		stream = GetStream();
		DateTime date = System.DateTime.Now;
		stream.WriteLine("Started on "+date.ToLongDateString()+" - "+date.ToLongTimeString());
		
        timeleft = updateInterval; 
		startTime = Time.time;
    }
	
	void Update()
    {
        // speed
        if (Time.timeScale != 0f)
        {
			timeleft -= Time.deltaTime;
			// Each frame adds its own scaled rate, so a 0.02 s frame at scale 1 adds 50. The value
			// written is the mean of these per-frame rates.
			accum += Time.timeScale/Time.deltaTime;
			++frames;
			
			// Interval ended - write the value and start new interval
			if (timeleft <= 0.0)
			{
			    // display two fractional digits (f2 format)
			    timeleft = updateInterval;
			    // frames is at least 1 here because it was incremented this frame.
			    float fps = accum/(frames);
			    string format = System.String.Format("{0:F2}",fps);
				stream.WriteLine(format);
				accum = 0f;
				frames = 0;
			}
        }
    }
	
	StreamWriter GetStream()
	{
		if (!Directory.Exists(directory))
		{
			Directory.CreateDirectory(directory);
		}
		
		int count = 0;
		while (File.Exists(Path.Combine(directory, fileName+count)))
			count++;
			
		FileStream fs = File.Create(Path.Combine(directory, fileName+count));
		
		return new StreamWriter(fs);
	}
	
	void OnApplicationQuit()
	{
		if (stream != null)
		{
			DateTime date = System.DateTime.Now;
			stream.WriteLine("Ended on "+date.ToLongDateString()+" - "+date.ToLongTimeString());
			// Time.time is game time, so the duration follows timeScale and pauses rather than
			// wall-clock time.
			stream.WriteLine("Duration in seconds : "+(Time.time-startTime));
			stream.Flush();
		}
	}
	
	void OnDestroy()
	{
		if (stream != null)
		{
			stream.Close();
		}
	}
}
