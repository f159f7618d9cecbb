using System;
using System.IO;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Plays the Unity player's part for the scene "Galaxian": its loader builds in code the objects
/// and prefabs that the scene file would hold, with the values an inspector would have set.
/// </summary>
public static class GalaxianScene
{
	/// <summary>
	/// Full path set by Start; Build hands it to the three output components, so it must be set
	/// before the level loads.
	/// </summary>
	static string outputDirectory;

	// Sets the player up and loads "Galaxian"; the tests start the game the same way.
	public static void Start(bool webPlayer, int seed, string outputs)
	{
		Application.isWebPlayer = webPlayer;
		// DataPath throws when no data folder is found, so Start stops before any scene is
		// registered or loaded.
		Application.dataPath = DataPath();
		Screen.width = 1024;
		Screen.height = 768;
		Time.timeScale = 1;
		// The seed replaces the shared Random generator, so the same seed with the same commands
		// repeats a run.
		Host.Seed(seed);
		// Build puts the fighter, cruiser and frigate prefabs on layer 8, so a lookup of
		// "spacecraft" gives the ships' layer.
		Host.SetLayerName(8, "spacecraft");
		Host.RegisterScene("Galaxian", Build);
		// Resolved against the current directory now, so a relative path such as "outputs" is
		// fixed at start.
		outputDirectory = Path.GetFullPath(outputs);
		Application.LoadLevel("Galaxian");
	}

	// src/, where the scripts' data files lie, as Unity's Assets folder holds them.
	static string DataPath()
	{
		// Climbs from the current directory, then from the application's base directory, up to
		// each root, and returns the first src/ holding GUIContent_FR.xml; e.g. run from
		// repo/example/bin gives repo/src.
		foreach (string start in new string[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
			for (DirectoryInfo dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
				if (File.Exists(Path.Combine(dir.FullName, "src", "GUIContent_FR.xml"))) return Path.Combine(dir.FullName, "src");
		throw new DirectoryNotFoundException("src/ with the game's data files was not found.");
	}

	/// <summary>
	/// The position is set after parenting, so it is relative to the parent.
	/// </summary>
	static GameObject Child(GameObject parent, string name, Vector3 localPosition)
	{
		GameObject child = new GameObject(name);
		child.transform.parent = parent.transform;
		child.transform.localPosition = localPosition;
		return child;
	}

	/// <summary>
	/// Prefabs come first, so the fighters, cruisers, turrets and simulation can be given
	/// references to them.
	/// </summary>
	static void Build()
	{
		// Prefabs
		GameObject laser = Host.CreatePrefab("laser");
		laser.AddComponent<LaserController>().type = Missile.MissileType.laser;
		laser.AddComponent<SphereCollider>().radius = 5;
		laser.AddComponent<Rigidbody>();

		GameObject emp = Host.CreatePrefab("EMP");
		EMPController empController = emp.AddComponent<EMPController>();
		empController.type = Missile.MissileType.EMP;
		empController.minRadius = 1;
		empController.maxRadius = 3;
		empController.growthSpeed = 10;
		empController.rotationSpeed = 90;
		// The arc prefab is an empty object with no components.
		empController.arcLightningPrefab = Host.CreatePrefab("arc");
		empController.nbOfSmallLightnings = 3;
		empController.smallLightningsSize = 0.5f;
		empController.smallLightningsDuration = 0.2f;
		emp.AddComponent<SphereCollider>().radius = 2;
		emp.AddComponent<Rigidbody>();

		GameObject explosion = Host.CreatePrefab("explosion");
		ExplosionScript explosionScript = explosion.AddComponent<ExplosionScript>();
		explosionScript.explosionForce = 5000;
		explosionScript.explosionTorque = 50;
		explosion.AddComponent<SpaceJunkBehaviour>();
		explosion.AddComponent<ZoomAtMe>();
		for (int i = 0; i < 4; i++) {
			// Four pieces 5 apart, centred on the explosion: x = -7.5, -2.5, 2.5, 7.5.
			GameObject piece = Child(explosion, "piece" + i, new Vector3(i * 5 - 7.5f, 0, 0));
			piece.AddComponent<Rigidbody>();
			piece.AddComponent<Renderer>();
		}

		GameObject whiteSquad = Host.CreatePrefab("WhiteSquad");
		whiteSquad.AddComponent<WhiteSquad>().type = glxAgent.glxFamily.squad;

		// Both fighter kinds share the same laser and explosion prefabs.
		BlackFighter blackFighter = Fighter<BlackFighter>("BlackFighter", laser, explosion);
		WhiteFighter whiteFighter = Fighter<WhiteFighter>("WhiteFighter", laser, explosion);
		// Only the white fighter is given a squad prefab.
		whiteFighter.squadPrefab = whiteSquad;

		// Each cruiser carries the fighter prefab of its own side.
		BlackCruiser blackCruiser = Cruiser<BlackCruiser>("BlackCruiser", blackFighter);
		WhiteCruiser whiteCruiser = Cruiser<WhiteCruiser>("WhiteCruiser", whiteFighter);

		GameObject fregate = Host.CreatePrefab("Fregate");
		fregate.layer = 8;
		Fregate fregateAgent = fregate.AddComponent<Fregate>();
		fregateAgent.type = glxAgent.glxFamily.fregate;
		fregate.AddComponent<SphereCollider>().radius = 100;
		fregate.AddComponent<AudioSource>();
		GameObject turrets = Child(fregate, "turrets", Vector3.zero);
		for (int i = 0; i < 2; i++) {
			// Two mounts at x = -60 and 60, 150 up; the turret sits on its mount, which serves as
			// the turret's default transform.
			GameObject mount = Child(turrets, "mount" + i, new Vector3(i * 120 - 60, 150, 0));
			Turret turret = Child(mount, "Turret", Vector3.zero).AddComponent<Turret>();
			turret.type = glxAgent.glxFamily.turret;
			turret.defaultTransform = mount.transform;
			turret.maxYRotation = 90;
			turret.minYRotation = -90;
			turret.maxXRotation = 10;
			turret.minXRotation = -80;
			turret.haloRadius = 2000;
			// Mount 0 fires lasers, mount 1 EMPs.
			turret.laserPrefab = i == 0 ? laser : emp;
		}

		// The scene
		GameObject camera = new GameObject("Main Camera");
		// Program.Status finds the camera by this tag.
		camera.tag = "MainCamera";
		camera.transform.position = new Vector3(6000, 2000, 13500);
		// The camera looks toward z = 13500, halfway between the spawning zones at z = 21500 and
		// 5500.
		camera.transform.LookAt(new Vector3(0, 0, 13500));
		camera.AddComponent<Camera>();
		camera.AddComponent<Draw>();
		Zoomer zoomer = camera.AddComponent<Zoomer>();
		zoomer.defaultSpeed = 5000;
		zoomer.speedAtDistance1 = 0;
		zoomer.speedAtDistance2 = 3000;
		zoomer.distance1 = 0;
		zoomer.distance2 = 1000;
		zoomer.speedAtNullDistance = 200;
		zoomer.nearDistance = 300;
		camera.AddComponent<FlyBySensor>();
		// The stub physics only tests pairs led by a collider whose object has a Rigidbody, so the
		// Rigidbody added below is what lets this 1500-radius trigger report ships entering it.
		SphereCollider sensor = camera.AddComponent<SphereCollider>();
		sensor.isTrigger = true;
		sensor.radius = 1500;
		camera.AddComponent<Rigidbody>();
		camera.AddComponent<HUDFPS>();

		// Empty roots; Program.Status counts the children of "lasers" as projectiles.
		new GameObject("ships");
		new GameObject("lasers");
		new GameObject("introFregate").tag = "introFregate";

		GameObject engine = new GameObject("IODAEngine");
		engine.tag = "IODAEngine";
		Environment environment = engine.AddComponent<Environment>();
		// Two MyMovie components on one object, told apart by their movie names.
		engine.AddComponent<MyMovie>().movieName = "DemoTrack";
		engine.AddComponent<MyMovie>().movieName = "DemoSquad";
		MyGUI gui = engine.AddComponent<MyGUI>();
		// Every public GUIContent field gets new content with a 160×80 texture, and every public
		// GUIStyle field an empty style, so none is left null.
		foreach (FieldInfo field in typeof(MyGUI).GetFields()) {
			if (field.FieldType == typeof(GUIContent)) field.SetValue(gui, new GUIContent { image = new Texture2D(160, 80) });
			if (field.FieldType == typeof(GUIStyle)) field.SetValue(gui, new GUIStyle());
		}
		WebGUI webGUI = engine.AddComponent<WebGUI>();
		webGUI.play = new Texture2D(64, 64);
		webGUI.pause = new Texture2D(64, 64);
		webGUI.soundEnable = new Texture2D(64, 64);
		webGUI.soundDisable = new Texture2D(64, 64);
		SimulationEngine simulation = engine.AddComponent<SimulationEngine>();
		// Twenty of each fighter family.
		simulation.families = new SimulationEngine.Families[] {
			new SimulationEngine.Families { family = blackFighter, number = 20 },
			new SimulationEngine.Families { family = whiteFighter, number = 20 } };
		// Two zones on the z axis, 16000 apart.
		simulation.spawningZones = new SpawningZone[] { Zone(new Vector3(0, 0, 21500)), Zone(new Vector3(0, 0, 5500)) };
		simulation.blackCruiserPrefab = blackCruiser;
		simulation.whiteCruiserPrefab = whiteCruiser;
		simulation.fregatePrefab = fregateAgent;
		engine.AddComponent<Counter>().env = environment;
		engine.AddComponent<OutputAgentsParameters>().directory = outputDirectory;
		engine.AddComponent<OutputAgentsPositions>().directory = outputDirectory;
		engine.AddComponent<OutputFPS>().directory = outputDirectory;
		engine.AddComponent<TestDynamicTyping>().nbOfObjects = 300;
		engine.AddComponent<Simulation>();
	}

	/// <summary>
	/// A 2000×400×1000 box with slots 200 apart on each axis; the cruisers' smaller zones set no
	/// position.
	/// </summary>
	static SpawningZone Zone(Vector3 position)
	{
		SpawningZone zone = new SpawningZone();
		zone.width = 2000;
		zone.height = 400;
		zone.depth = 1000;
		zone.position = position;
		zone.gridSlotsSpacing = new Vector3(200, 200, 200);
		return zone;
	}

	/// <summary>
	/// Shared by both fighter kinds: cannons at x = -15 and 15, 70 ahead, under a laserSource
	/// child.
	/// </summary>
	static T Fighter<T>(string name, GameObject laser, GameObject explosion) where T : Fighter
	{
		GameObject ship = Host.CreatePrefab(name);
		ship.layer = 8;
		T fighter = ship.AddComponent<T>();
		fighter.type = glxAgent.glxFamily.fighter;
		fighter.laser = laser.transform;
		fighter.explodingModel = explosion.transform;
		ship.AddComponent<SphereCollider>().radius = 30;
		ship.AddComponent<AudioSource>();
		GameObject laserSource = Child(ship, "laserSource", Vector3.zero);
		Child(laserSource, "leftCannon", new Vector3(-15, 0, 70));
		Child(laserSource, "rightCannon", new Vector3(15, 0, 70));
		return fighter;
	}

	/// <summary>
	/// Shared by both cruiser kinds; the fighter given becomes the cruiser's fighter prefab.
	/// </summary>
	static T Cruiser<T>(string name, Fighter fighter) where T : Cruiser
	{
		GameObject ship = Host.CreatePrefab(name);
		ship.layer = 8;
		T cruiser = ship.AddComponent<T>();
		cruiser.type = glxAgent.glxFamily.cruiser;
		cruiser.fighterPrefab = fighter;
		cruiser.spawningZone = new SpawningZone();
		cruiser.spawningZone.width = 1000;
		cruiser.spawningZone.height = 200;
		cruiser.spawningZone.depth = 200;
		cruiser.spawningZone.gridSlotsSpacing = new Vector3(200, 200, 200);
		ship.AddComponent<SphereCollider>().radius = 300;
		ship.AddComponent<AudioSource>();
		return cruiser;
	}
}
