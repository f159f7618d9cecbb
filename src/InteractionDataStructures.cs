using System;
using System.Collections.Generic;
using System.Reflection;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// Binds an interaction to one target. Perform supplies the source later and always reuses the
/// stored target.
/// </summary>
public class TargetInteractionPair
{
    private Interaction interaction;
    private Agent target;

    public TargetInteractionPair(Interaction _interaction, Agent _target)
    {
        this.interaction = _interaction;
        this.target = _target;
    }

    public Interaction GetInteraction()
    {
        return interaction;
    }

    public Agent GetAgent()
    {
        return target;
    }
    public void Perform(Agent source)
    {
        interaction.Perform(source, target);
    }
}


/*--- MatrixBuilder.cs ---*/

/* Contains the BuildMatrix() function to construct 
 * an InteractionMatrix out of a file given on input. */
public class MatrixBuilder
{
    public MatrixBuilder()
    { }

    /* Constructs an interaction matrix in accordance to
     * instructions from the file supplied as its input parameter */
    public static InteractionMatrix BuildMatrix(string name)
    {
        TextAsset stream = (TextAsset)Resources.Load("Matrices/" + name);
        if (stream != null)
        {
            InteractionMatrix matrix = new InteractionMatrix();
            // Splits only on '\n'. A '\r' from CRLF files stays in the last field, and
            // Double.Parse accepts it as trailing white space.
            string[] lines = stream.text.Split("\n"[0]);

            foreach (string line in lines)
            {
                string[] input = line.Split(";"[0]);
                // Expected line: six ';'-separated fields. Field 0 is ignored, then come the
                // interaction class, source type, target type, int priority and double distance.
                // Lines with any other field count, such as blank lines, are skipped.
                if (input.Length == 6)
                {

                    // The named class must declare its own public static GetInstance. An unknown
                    // class name makes Type.GetType return null.
                    Interaction i =
                        (Interaction)Type.GetType(input[1]).InvokeMember("GetInstance",
                                                                        BindingFlags.DeclaredOnly | BindingFlags.Public | BindingFlags.Static | BindingFlags.InvokeMethod | BindingFlags.GetField,
                                                                        null, null, null);
                    Type t1 = Type.GetType(input[2]);
                    Type t2 = Type.GetType(input[3]);
                    // Both numbers are parsed with the current culture. A malformed value throws
                    // and ends the whole build.
                    int priority = Int32.Parse(input[4]);
                    double distance = Double.Parse(input[5]);

                    Assignation a = new Assignation(i, t1, t2, priority, distance);

                    matrix.addAssignation(a);
                }
            }
            return matrix;
        }
        else
        {
            Debug.Log("The interaction matrix could not be loaded.");
            return null;
        }
    }

}


/*-----------------------------------------*
 * SimpleDictionary                        * 
 *   Easy-access dictionary for Unity      *
 *-----------------------------------------*
    Methods
    - Count()
    - Keys()
    - Values()
    - Clear()
    - ContainsKey(K key)
    - ContainsValue(V value)
    - Get(K key)
    - Put(K key, V value)
    - Remove(K key)

  *----------------------------------------*/

[Serializable]
public class SimpleDictionary<K,V>
{
	public List<K> keys;
	public List<V> values;

	public SimpleDictionary()
	{
		keys = new List<K>();
		values = new List<V>();
	}

	public int Count()
	{
		return keys.Count;
	}

	public List<K> Keys()
	{
		return keys;
	}

	public List<V> Values()
	{
		return values;
	}

	public void Clear()
	{
		keys.Clear();
		values.Clear();
	}

	public bool ContainsKey(K key)
	{
		return keys.Contains(key);
	}

	public bool ContainsValue(V value)
	{
		return values.Contains(value);
	}
	
	/// <summary>
	/// A missing key yields default(V), which looks the same as a stored default value.
	/// </summary>
	public V Get(K key)
	{
        if (ContainsKey(key))
			return values[keys.IndexOf(key)];
		else
			return default(V);
	}

	/// <summary>
	/// Returns the replaced value, or default(V) when the key is new.
	/// </summary>
	public V Put(K key, V value)
	{
		V returnThis = default(V);
		if (ContainsKey(key)) {
			int index = keys.IndexOf(key);
			returnThis = values[index];
			values[index] = value;
		}
		else {
			keys.Add(key);
			values.Add(value);
		}
		return returnThis;
	}

	public V Remove(K key)
	{
		V returnThis = default(V);
		if (ContainsKey(key)) {
			int index = keys.IndexOf(key);
			returnThis = values[index];
			keys.RemoveAt(index);
			values.RemoveAt(index);
		}
		return returnThis;
	}
}
