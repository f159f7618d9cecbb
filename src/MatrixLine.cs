/*
 * Groups one source family's assignations into lists keyed by priority, kept sorted ascending. The
 * line acts as its own enumerator and yields each list from the lowest to the highest priority.
 * Because there is a single position, GetEnumerator resets and returns this same object, so two
 * enumerations of one line cannot run at once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

public class MatrixLine : IEnumerator, IEnumerable
{
	protected List<KeyValuePair<int, List<Assignation>>> assignations;

	private int position = -1;

	public MatrixLine()
	{
		assignations = new List<KeyValuePair<int, List<Assignation>>>();
	}

	public IEnumerator GetEnumerator()
	{
		Reset();
    	return this;
	}

	public bool MoveNext()
	{
		if (position < assignations.Count - 1) {
        	position++;
        	return(true);
        }
        else return(false);
	}
	
	public void Reset() { position = -1; }
	/// <summary>
	/// Valid only after MoveNext has returned true.
	/// </summary>
	public object Current { get { return assignations[position].Value; } }

	public void AddAssignation(Assignation a)
	{
		KeyValuePair<int, List<Assignation>> elem;
		
		// An existing priority appends to its list, keeping insertion order. A new priority gets
		// its own list and triggers a re-sort.
		if (IsListOfPriority(a.GetPriority())) {
			elem = GetListOfPriority(a.GetPriority());
			elem.Value.Add(a);
		} else {
			elem = new KeyValuePair<int, List<Assignation>>(a.GetPriority(), new List<Assignation>());
			elem.Value.Add(a);
			assignations.Add(elem);
			SortAssignations();
		}
	}
	
	private bool IsListOfPriority(int p)
	{
		foreach (KeyValuePair<int, List<Assignation>> kvp in assignations) if (kvp.Key == p) return true;
		return false;
	}
	
	private KeyValuePair<int, List<Assignation>> GetListOfPriority(int p)
	{
		foreach (KeyValuePair<int, List<Assignation>> kvp in assignations) if (kvp.Key == p) return kvp;
		return new KeyValuePair<int, List<Assignation>>();
	}
	
	private void SortAssignations()
	{
		// Orders keys ascending, for example 150 before 200, so MaxIndex points at the highest
		// priority.
		assignations.Sort( (kvp1, kvp2) => { return kvp1.Key - kvp2.Key; } );
	}
	
	public List<Assignation> GetAssignations(int index) { return assignations[index].Value; }
	public int GetPriority(int index) { return assignations[index].Key; }
	/// <summary>
	/// Returns -1 for a line with no assignations.
	/// </summary>
	public int MaxIndex() { return assignations.Count -1; }
	
	public override string ToString()
	{
		string s = string.Empty;
		
		foreach (KeyValuePair<int, List<Assignation>> kvp in assignations)
		{
			s = s + "(" + kvp.Key + ") ";
			foreach (Assignation a in kvp.Value) s = s + "\t" + a + "\n";
		}
		return s;
	}
	
	public string ToCSV(string prefix)
	{
		StringBuilder sb = new StringBuilder();
		
		foreach (KeyValuePair<int, List<Assignation>> kvp in assignations)
		{
			foreach (Assignation a in kvp.Value) sb.Append( a.ToCSV(prefix) );
		}
		
		return sb.ToString();
	}
}
