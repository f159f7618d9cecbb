using UnityEngine;

public class WhiteSquad : Squad {

	//naming convention by a serial number.
	static int serial = 0 ;
	
	/// <summary>
	/// Runs after base Awake and overwrites the name Squad gives; WhiteSquad keeps its own serial,
	/// separate from the one in Squad.
	/// </summary>
	void Awake()
	{
		base.Awake() ;
		name = "WhiteSquad" + serial ;
		serial++ ;
	}
}
