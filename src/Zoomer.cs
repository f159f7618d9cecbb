using UnityEngine;

public class Zoomer : MonoBehaviour 
{	
	public float FOVStep = 10;
	public float minFOV = 20;
	
	public float defaultSpeed;
	public float speedAtDistance1;
	public float speedAtDistance2;
	public float distance1;
	public float distance2;
	public float speedAtNullDistance;
	public float nearDistance;
	
	private float defaultFOV;
	private Transform target;
	private Vector3 defaultPosition;
	
	// Use this for initialization
	void Start ()
	{
		defaultPosition = transform.position;
		defaultFOV = camera.fieldOfView;
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (target != null)
		{
			if (camera.fieldOfView > minFOV)
			{
				// Shrinks at FOVStep degrees per second; it can overshoot minFOV by one frame's
				// step.
				camera.fieldOfView -= FOVStep*Time.deltaTime;
			}
			// on calcule la distance à laquelle on veut aller par rapport à la cible (l'agent)
			Vector3 nearPoint = target.position - nearDistance*transform.forward;
			
			// on passe le point où l'on veut aller en coordonnées locales
			Vector3 f = transform.InverseTransformPoint(nearPoint);
			
			// on stoque la direction du vecteur du centre de la caméra à la cible
			Vector3 dir = f.normalized;
			
			// on calcule la vitesse en fonction de la distance vers laquelle on va
			float speed = ((speedAtDistance2-speedAtDistance1)/(distance2-distance1))*f.magnitude+speedAtNullDistance;
			
			// si le vecteur de déplacement est dans le même sens que la caméra, on se déplace
			if (Vector3.Dot(dir, Vector3.forward) > 0)
			{
				transform.Translate(speed*f.normalized*Time.deltaTime);
			}
		}
		else
		{
			// Returns home only while more than 50 units away, so it comes to rest anywhere within
			// that radius.
			if (Vector3.SqrMagnitude(transform.position-defaultPosition) > Mathf.Pow(50f, 2))
			{
				if (camera.fieldOfView < defaultFOV)
				{
					camera.fieldOfView += FOVStep*Time.deltaTime;
				}
				
				Vector3 f = transform.InverseTransformPoint(defaultPosition);
				transform.Translate(defaultSpeed*f.normalized*Time.deltaTime);
			}
		}
	}
	
	public void ZoomOn(Transform _target)
	{
		target = _target;
	}
	
	public void ResetZoom()
	{
		target = null;
	}
	
	public bool IsAvailable()
	{
		// The zoomer accepts a new target only when it has none.
		return (target==null);
	}
}
