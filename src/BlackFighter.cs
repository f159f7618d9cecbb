/*
 * Fighter whose Awake calls base setup, then names each instance from this class's own counter.
 */
using UnityEngine;

public class BlackFighter : Fighter 
{

	public BlackFighter()
	{
	}

	static int serial = 0;
	
	void Awake()
	{
		base.Awake ();
		name = "BlackFighter" + serial++;
	}
}
