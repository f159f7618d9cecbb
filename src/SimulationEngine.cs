using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

public class SimulationEngine : MonoBehaviour {

	private Environment world;
	private MyGUI gui;

	[Serializable]
	public class Families {
		public Agent family;
		public int number;
	}

	public Families[] families;
	public SpawningZone[] spawningZones;
	public Agent blackCruiserPrefab;
	public Agent whiteCruiserPrefab;
	public Agent fregatePrefab;

	void Awake () {
		world = GetComponent<Environment>();
		gui = GetComponent<MyGUI>();
		
		// Disable some plugins if executing in WebPlayer
		if (Application.isWebPlayer) {
			MyMovie[] movies = GetComponents<MyMovie>();
			foreach (MyMovie movie in movies)
				movie.enabled = false;
			gui.enabled = false;
		}
		else
			GetComponent<WebGUI>().enabled = false;	
       
	}

	/// <summary>
	/// Coroutine. When the GUI component is enabled, setup waits frame by frame until it reports
	/// loaded. In the web player the GUI is disabled in Awake, so setup starts at once.
	/// </summary>
	IEnumerator Start () {
		if (gui.enabled)
			while(!gui.IsGUILoaded()) yield return new WaitForEndOfFrame();
		
		GameObject[] introFregates = GameObject.FindGameObjectsWithTag("introFregate");
		foreach (GameObject fregate in introFregates)
			Destroy(fregate);
		
		world.AddAgent(blackCruiserPrefab, new Vector3(-363, 553, 23759), Quaternion.identity);
		world.AddAgent(whiteCruiserPrefab, new Vector3(-1500, 0, 5000), Quaternion.identity);
		world.AddAgent(fregatePrefab, new Vector3(2221, -730, 22252), Quaternion.Euler(0, 132, 0));
		world.AddAgent(fregatePrefab, new Vector3(459, -1644, 22187), Quaternion.Euler(0, 132, 0));
		
		// Every other Agent found in the scene is registered and given the environment: the
		// turrets and any agents placed in the scene by hand. The cruisers and fregates are
		// already queued.
		UnityEngine.Object[] agents = FindObjectsOfType(typeof(Agent));
		for(int i=0; i < agents.Length; i++){
			if (world.AddedAgents().Contains((Agent) agents[i])) continue;
			world.AddedAgents().Add((Agent) agents[i]);
			((Agent) agents[i]).SetEnv(world);
		}

		// Positionate ships according to their spawning zone
		// First, find the barycenter of the spawning zones
		Vector3 barycenter = Vector3.zero;
		int nbOfSpawningZones = spawningZones.Length;
		for (int i = 0; i < nbOfSpawningZones; ++i) {
			barycenter += spawningZones[i].position;
		}
		// Needs at least one spawning zone. With none, this divides by zero and the barycenter
		// becomes NaN.
		barycenter /= nbOfSpawningZones;
		// Second, set the transform matrices of the spawning zones so that they
		// all look at the barycenter
		for (int i = 0; i < nbOfSpawningZones; ++i) {
			SpawningZone sz = spawningZones[i];
			// Maps grid-local points to world space: the origin goes to the zone position and
			// local +z faces the barycenter. For example, zones at (0,0,0) and (100,0,0) give
			// barycenter (50,0,0), so the first zone faces +x.
			sz.transformMatrix = Matrix4x4.TRS(sz.position, Quaternion.LookRotation(barycenter - sz.position), Vector3.one);
		}
		// Third, create the families from their parameters and set their position
		for (int i = 0; i < families.Length; ++i) {
			// Families and zones are paired by index, so spawningZones must hold at least
			// families.Length entries.
			SpawningZone sz = spawningZones[i];
			sz.GenerateGridSlotsPositions();
			// Check if there is enough space in the zone to put all ships that have to be
			if (!sz.CheckGrid(families[i].number)) {
				Debug.Log ("The spawning zone " + i + " is too small, not all the ship are going to be set.");
			}
			// Only the ships the grid holds are set.
			for (int n = 0; n < families[i].number && sz.CheckGrid(n + 1); ++n) {
				Vector3 newPos = sz.GetRandomPositionOnGrid();
				world.AddAgent (families[i].family, Vect4to3(sz.transformMatrix * Vect3to4(newPos)), Quaternion.LookRotation(barycenter - sz.position));
			}
		}
		world.SetBattlePosition(barycenter);
		
		// Each counter starts full: both number and max are the configured family size.
		for (int i = 0; i < families.Length; ++i) {
			Environment.Counter c = new Environment.Counter();
			Families f = families[i];
			c.family = f.family.GetType();
			c.number = f.number;
			c.max = f.number;
			world.counters.Add(c);
		}

		world.CommitChanges();

		foreach (Agent a in world.AllAgents()) {
			a.Activate();
		}

		foreach (Agent a in world.LabileAgents()) {
			a.IODA_Update();
		}
	}

	/// <summary>
	/// Only the battle point follows zones moved at runtime. The zone matrices keep the values set
	/// in Start.
	/// </summary>
	void Update () {
		// Find the barycenter of the spawning zones
		Vector3 barycenter = Vector3.zero;
		int nbOfSpawningZones = spawningZones.Length;
		for (int i = 0; i < nbOfSpawningZones; ++i) {
			barycenter += spawningZones[i].position;
		}
		barycenter /= nbOfSpawningZones;
		
		world.SetBattlePosition (barycenter);
	}

	void OnDrawGizmos()
	{
		// Until Start has set the matrices they are zero, and nothing is drawn. Needs
		// spawningZones to be non-empty.
		if (spawningZones[0].transformMatrix != Matrix4x4.zero) {
			Gizmos.color = Color.green;
			for (int i = 0; i < spawningZones.Length; ++i) {
				SpawningZone sz = spawningZones[i];
				Gizmos.matrix = sz.transformMatrix;
				Gizmos.DrawWireCube(Vector3.zero, new Vector3(sz.width, sz.height, sz.depth));
			}
		}
	}

	Vector4 Vect3to4 (Vector3 pos)
	{
		// w = 1 so that multiplying by a Matrix4x4 applies the translation as well as the
		// rotation.
		return new Vector4(pos.x, pos.y, pos.z, 1);
	}
	
	Vector3 Vect4to3 (Vector4 pos)
	{
		return new Vector3(pos.x, pos.y, pos.z);
	}
}
