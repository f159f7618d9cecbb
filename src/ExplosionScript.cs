/*
 * Scatters the direct children that have a Rigidbody: each gets a random force per axis in plus or
 * minus explosionForce, plus three times initialSpeed, and a random torque.
 */
using UnityEngine;

public class ExplosionScript : MonoBehaviour {

	public float	explosionForce ;
	public float	explosionTorque ;
	Vector3	initialSpeed = Vector3.zero;

	void Start () {
		foreach(Transform t in transform)
			if(t.GetComponent<Rigidbody>() != null){
				Vector3 force = new Vector3( Random.Range(-explosionForce, explosionForce), Random.Range(-explosionForce, explosionForce), Random.Range(-explosionForce, explosionForce));
				force += initialSpeed *3;
				t.GetComponent<Rigidbody>().AddForce(force);
				t.GetComponent<Rigidbody>().AddTorque( Random.Range(-explosionTorque, explosionTorque), Random.Range(-explosionTorque, explosionTorque), Random.Range(-explosionTorque, explosionTorque));
			}
	}
	
	/// <summary>
	/// Only affects the blast if called before Start runs.
	/// </summary>
	public void SetInitialSpeed(Vector3 _speed)
	{
		initialSpeed = _speed ;
	}
}
