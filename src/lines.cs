/*
 * A line shape holding two endpoints, with its colour handed to Shape.
 */
using UnityEngine;

public class Line: Shape{
	public Vector3 p1;
	public Vector3 p2;
	public Line(Vector3 _p1, Vector3 _p2,Color _col): base(_col){
		this.p1 = _p1;
		this.p2 = _p2;
	}
}
