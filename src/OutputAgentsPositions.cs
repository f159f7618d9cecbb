/*
 * Logs the position of every agent in the sibling Environment to a new numbered file. A batch of
 * lines is written each time more than stepDuration seconds have passed. Start opens the writer
 * and writes the timestamped header, and Update appends the lines. The writer is flushed on quit
 * and closed when the component is destroyed.
 */
using UnityEngine;
using System.IO;

[RequireComponent(typeof(Environment))]
public class OutputAgentsPositions : MonoBehaviour
{
	public string fileName = "positions";
	public string directory = @"c:\Users\SimUser\Documents\Galaxian\outputs";
	public float stepDuration = 0.5f;
	
	private Environment environment;
	private float lastStepTime;
	private int step;
	private StreamWriter stream;
	
	void Start ()
	{
		environment = GetComponent<Environment>();
		step = 0;
		lastStepTime = Time.time;
		
		stream = GetStream();
		
		System.DateTime date = System.DateTime.Now;
		stream.WriteLine(date.ToLongDateString()+" - "+date.ToLongTimeString());
		stream.WriteLine("-------------------------------------------------");
	}

	void Update ()
	{
		float currentTime = Time.time;
		// The comparison is strict, and lastStepTime jumps to the current frame time. Batches are
		// therefore at least stepDuration apart, measured from frame to frame.
		if (currentTime - lastStepTime > stepDuration)
		{
			step++;
			lastStepTime = currentTime;
			
			foreach (Agent agent in environment.AllAgents())
			{
				Transform t = agent.transform;
				// Each line reads name;x;y;z;step with coordinates rounded to whole units.
				// RoundToInt rounds halves to even, so (3.6, -1.2, 0.5) becomes 4;-1;0.
				stream.WriteLine("{0};{1};{2};{3};{4}", agent.name, Mathf.RoundToInt(t.position.x), Mathf.RoundToInt(t.position.y), Mathf.RoundToInt(t.position.z), step);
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
		// Flushed here; the writer is closed when the component is destroyed.
		if (stream != null)
		{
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
