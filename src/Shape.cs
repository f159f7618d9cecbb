/*
 * Abstract base holding only a colour, set by the constructor, for subclasses such as Sphere.
 */
using UnityEngine;

public abstract class Shape
{
	public Color col;
	public Shape(Color _col)
	{
		col = _col;
	}
}
