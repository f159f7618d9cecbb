/*
 * Component whose Start handler is empty, so it does no work.
 */
using UnityEngine;

public class Simulation : MonoBehaviour
{	
	void Start()
	{
	}
}
