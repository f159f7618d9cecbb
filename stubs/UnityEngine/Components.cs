// A plain stand-in for the Unity engine: the physics, rendering, camera and audio components that the
// project's scripts call. Nothing is drawn or heard; the state is kept for the scripts and the host.
using System;

namespace UnityEngine
{
	public class Collider : Component
	{
		public bool isTrigger;
	}

	public class SphereCollider : Collider
	{
		public float radius = 0.5f;
	}

	public class Rigidbody : Component
	{
		internal Vector3 velocity;
		internal Vector3 angularVelocity;

		// The force acts over one physics step on a unit mass.
		public void AddForce(Vector3 force) { velocity += force * Time.fixedDeltaTime; }
		public void AddTorque(float x, float y, float z) { angularVelocity += new Vector3(x, y, z) * Time.fixedDeltaTime; }
	}

	public class Collision
	{
		readonly Collider other;

		internal Collision(Collider other) { this.other = other; }

		public Transform transform { get { return other.transform; } }
		public GameObject gameObject { get { return other.gameObject; } }
	}

	public class Shader : Object
	{
	}

	public class Material : Object
	{
		public Color color = Color.white;
		public Shader shader = new Shader();

		public Material(string contents) { }

		internal Material(Material original)
		{
			name = original.name;
			color = original.color;
			shader = original.shader;
		}

		public bool SetPass(int pass) { return true; }
	}

	public class Renderer : Component
	{
		public Material material = new Material(string.Empty);
	}

	public class Camera : Behaviour
	{
		public float fieldOfView = 60;
	}

	public class AudioSource : Behaviour
	{
		bool playing;

		public bool isPlaying { get { return playing; } }
		public void Play() { playing = true; }
		public void Stop() { playing = false; }
	}

	public static class AudioListener
	{
		public static float volume = 1;
	}
}
