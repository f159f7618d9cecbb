/*
 * Shape subclass adding a centre and a radius, stored as passed to the constructor.
 */
using UnityEngine;

public class Sphere : Shape
{
	public float radius;
	public Vector3 center;
	
	public Sphere(Vector3 _center, float _radius, Color _col) : base(_col)
	{
		center = _center;
		radius = _radius;
	}
}
