/// <summary>
/// Cruiser variant that only adds serial-based naming.
/// </summary>
public class WhiteCruiser : Cruiser
{

	static int serial = 0 ;
	
	//naming convention by a serial number.
	void Awake()
	{
		base.Awake() ;
		name = "WhiteCruiser" + serial ;
		serial++ ;
	}
}
