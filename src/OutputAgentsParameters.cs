/*
 * On start, writes a timestamped header to a new file, then for each family in the sibling
 * SimulationEngine writes the family's agent name and that agent's parameter strings. The file is
 * closed at the end of Start. GetStream creates the directory if it is missing and picks the first
 * unused numbered file name.
 */
using UnityEngine;
using System.IO;

[RequireComponent(typeof(SimulationEngine))]
public class OutputAgentsParameters : MonoBehaviour
{
	public string fileName = "parameters";
	public string directory = @"c:\Users\SimUser\Documents\Galaxian\outputs";
	
	void Start ()
	{
		SimulationEngine engine = GetComponent<SimulationEngine>();
		SimulationEngine.Families[] families = engine.families;
		
		StreamWriter stream = GetStream();
		System.DateTime date = System.DateTime.Now;
		stream.WriteLine(date.ToLongDateString()+" - "+date.ToLongTimeString());
		stream.WriteLine("-------------------------------------------------");
		
		for (int i = 0; i < families.Length; ++i)
		{
			Agent agent = families[i].family;
			stream.WriteLine("Parameters of "+agent.name);
			System.Collections.Generic.List<string> parameters = agent.ToStringParameters();
			// A family whose agent returns null gets only its name line, with no parameter lines
			// and no separator.
			if (parameters != null)
			{
				foreach (string parameter in parameters)
				{
					stream.WriteLine(parameter);
				}
				stream.WriteLine("-------------------------------------------------");
			}
		}
		
		stream.Close();
	}
	
	StreamWriter GetStream()
	{
		if (!Directory.Exists(directory))
		{
			Directory.CreateDirectory(directory);
		}
		
		int count = 0;
		// The counter rises until the name is free, so with parameters0 and parameters1 present
		// the new file is parameters2. The name has no extension.
		while (File.Exists(Path.Combine(directory, fileName+count)))
			count++;
			
		FileStream fs = File.Create(Path.Combine(directory, fileName+count));
		
		return new StreamWriter(fs);
	}
}
