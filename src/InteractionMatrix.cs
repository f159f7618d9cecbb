using System;
using System.Collections.Generic;
using System.Text;
 
/// <summary>
/// Maps each source type to its line of assignations, and keeps the types that act and the types
/// that can be targeted.
/// </summary>
public class InteractionMatrix
{
	private List<Type> activeFamilies; // les types des agents actifs
	private	List<Type> passiveFamilies; // les types des agents passifs
	private	SimpleDictionary<Type, MatrixLine> rows;
    
    public InteractionMatrix()
    {
    	rows = new SimpleDictionary<Type, MatrixLine>();
    	activeFamilies = new List<Type>();
    	passiveFamilies = new List<Type>();
    }
    
    public List<Type> GetActiveFamilies() { return activeFamilies; }
    public List<Type> GetPassiveFamilies() { return passiveFamilies; }
    
    public void addAssignation(Assignation a)
    {
    	Type sourceFamily = a.GetSourceFamily();
    	Type targetFamily = a.GetTargetFamily();
    	
    	// on ajoute les types dans les listes
    	if (! activeFamilies.Contains(sourceFamily)) activeFamilies.Add(sourceFamily);
    	// Assignations with no target add nothing to the passive families.
    	if (targetFamily != null && ! passiveFamilies.Contains(targetFamily)) passiveFamilies.Add(targetFamily);
    	
    	// si la ligne correspondant à la source n'a pas encore été créée
    	if (! rows.ContainsKey(sourceFamily)) rows.Put(sourceFamily, new MatrixLine());
    	
    	// The line was created just above if absent, so this lookup always finds one.
    	MatrixLine ml = rows.Get(sourceFamily);
    	if (ml != null) ml.AddAssignation(a);
    }
    
    public MatrixLine Get(Type family) { return rows.Get(family); }
    
    /// <summary>
    /// Rows are written in key order of the dictionary, each line in rising priority.
    /// </summary>
    public string ToCSV(string prefix)
    {
    	StringBuilder sb = new StringBuilder();
    	
    	foreach (Type family in rows.Keys()) sb.Append(rows.Get(family).ToCSV(prefix));
    	
    	return sb.ToString();
    }
}
