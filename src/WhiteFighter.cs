/// <summary>
/// Names each instance WhiteFighter plus a class-wide counter after Fighter's Awake.
/// </summary>
public class WhiteFighter : Fighter {

	static int serial = 0 ;
	
	void Awake()
	{
		base.Awake() ;
		name = "WhiteFighter" + serial ;
		serial++ ;
	}
}
