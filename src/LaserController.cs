using UnityEngine;

public class LaserController : Missile
{
    /// <summary>
    /// Units per second along the local z axis, scaled by Time.deltaTime.
    /// </summary>
    private float speed = 2500; // speed of the laser in the project's scale
    private float lifeSpan = 3; // the laser will only live for this many seconds
    private float startTime; // the time at which the laser was fired (about)
    private string owner;

    public LaserController()
    {

    }

    public string Owner
    {
        get {
            return owner;
        }
        set {
            owner = value;
        }
    }

	// Use this for initialization
	void Start () 
    {
        startTime = Time.time;
	}

    void Update()
    {

        // check to see if the lifespan is up - if yes, destroy the game object
        if (Time.time - startTime > lifeSpan)
        {
            Destroy(this.gameObject);
        }

        // moving in a straight line from where it was spawned
        this.transform.Translate(0, 0, speed * Time.deltaTime);

    }

    // the laser is destroyed as soon as it hits something
    void OnCollisionEnter(Collision collision)
    {
        // Any collision ends the laser, whatever it hits.
        Destroy(this.gameObject);
    }
}
