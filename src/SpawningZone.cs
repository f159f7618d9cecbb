/*
 * Describes a box split into a grid of slots spaced by gridSlotsSpacing. CheckGrid reports whether
 * the grid has enough slots for a number of ships. GenerateGridSlotsPositions fills the slot list
 * centred on the origin. GetRandomPositionOnGrid removes and returns one random slot, so no slot
 * is handed out twice before the list is regenerated.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class SpawningZone
{
	public int width;
	public int height;
	public int depth;
	public Vector3 position;
	[HideInInspector]
	public Matrix4x4 transformMatrix;
	
	public Vector3 gridSlotsSpacing;
	List<Vector3> slotsPositions = new List<Vector3>();
	
	public bool CheckGrid(int nbOfShips)
	{
		
		// Non-positive spacings are replaced by 1 and written back to the field.
		if (gridSlotsSpacing.x <= 0)
			gridSlotsSpacing.x = 1;
		if (gridSlotsSpacing.y <= 0)
			gridSlotsSpacing.y = 1;
		if (gridSlotsSpacing.z <= 0)
			gridSlotsSpacing.z = 1;
		
		// Counts truncate, so a width of 10 with spacing 3 gives 3 slots along x.
		int nbSpacesWidth = (int)(width/gridSlotsSpacing.x);
		int nbSpacesHeight = (int)(height/gridSlotsSpacing.y);
		int nbSpacesDepth = (int)(depth/gridSlotsSpacing.z);
		
		int nbOfSpaces = nbSpacesWidth*nbSpacesHeight*nbSpacesDepth;
		
		return (nbOfSpaces >= nbOfShips);
	}
	
	public void GenerateGridSlotsPositions()
	{
		slotsPositions.Clear();
		
		if (gridSlotsSpacing.x <= 0)
			gridSlotsSpacing.x = 1;
		if (gridSlotsSpacing.y <= 0)
			gridSlotsSpacing.y = 1;
		if (gridSlotsSpacing.z <= 0)
			gridSlotsSpacing.z = 1;
		
		int nbSpacesWidth = (int)(width/gridSlotsSpacing.x);
		int nbSpacesHeight = (int)(height/gridSlotsSpacing.y);
		int nbSpacesDepth = (int)(depth/gridSlotsSpacing.z);
		
		for (int x=0; x<nbSpacesWidth; x++)
		{
			for (int y=0; y<nbSpacesHeight; y++)
			{
				for (int z=0; z<nbSpacesDepth; z++)
				{
					// The offset width/2 uses integer division. With width 10 and spacing 3, x
					// takes the values -5, -2 and 1.
					slotsPositions.Add(new Vector3(x*gridSlotsSpacing.x-width/2, y*gridSlotsSpacing.y-height/2, z*gridSlotsSpacing.z-depth/2));
				}
			}
		}
	}
	
	public Vector3 GetRandomPositionOnGrid()
	{
		// GenerateGridSlotsPositions must have filled the list. On an empty list the range is 0 to
		// 0, and indexing slot 0 throws.
		int index = Random.Range(0, slotsPositions.Count);
		Vector3 pos = slotsPositions[index];
		slotsPositions.RemoveAt(index);
		return pos;
	}
}
