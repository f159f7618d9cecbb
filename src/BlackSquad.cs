/*
 * Squad whose Awake calls base setup, then names each instance from this class's own counter.
 */
using UnityEngine;

public class BlackSquad : Squad 
{

	public BlackSquad()
	{
	}

	static int serial = 0;

	void Awake()
	{
		base.Awake ();
		name = "BlackSquad" + serial++;
	}
}
