/*
 * Cruiser whose Awake calls base setup, then names each instance from this class's own counter.
 */
using UnityEngine;

public class BlackCruiser : Cruiser
{
	public BlackCruiser()
	{
	}

	static int serial = 0;
	
	void Awake()
	{
		base.Awake ();
		// Post-increment numbers names from zero: BlackCruiser0, BlackCruiser1.
		name = "BlackCruiser" + serial++;
	}
}
