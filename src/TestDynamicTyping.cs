/*
 * Fills an array of nbOfObjects shapes, each randomly a Line or a Sphere. It then times counting
 * them by exact runtime type and logs both counts and the elapsed seconds.
 */
using UnityEngine;

public class TestDynamicTyping : MonoBehaviour {

	public int nbOfObjects;
	
	Shape[] table;
	
	int nbOfLines;
	int nbOfSpheres;
	
	float start;
	float end;
	
	// Use this for initialization
	void Start ()
	{
		table = new Shape[nbOfObjects];
		
		nbOfLines = nbOfSpheres = 0;
		
		for (int i=0; i<nbOfObjects; i++)
		{
			// The integer overload excludes the maximum, so this returns 0 or 1, each about half
			// the time.
			if (Random.Range(0,2) == 0)
			{
				table[i] = new Line(Vector3.zero, Vector3.one, Color.black);
			}
			else
			{
				table[i] = new Sphere(Vector3.zero, 10, Color.yellow);
			}
		}
		
		// Real time, as Time.time stays the same within one frame.
		start = Time.realtimeSinceStartup;
		
		foreach (Shape s in table)
		{
			// This is an exact type match, so any shape that is not exactly a Line is counted as a
			// sphere.
			if (s.GetType() == typeof(Line))
			{
				nbOfLines++;
			}
			else
			{
				nbOfSpheres++;
			}
		}
		
		end = Time.realtimeSinceStartup;
		
		Debug.Log(nbOfLines+" lines, "+nbOfSpheres+" spheres in "+(end-start)+" seconds.");
	}
}
