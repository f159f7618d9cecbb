// A plain stand-in for the Unity engine: time, input, screen, application, resources, textures, the
// immediate-mode GUI and GL drawing that the project's scripts call. GUI and GL calls are recorded
// for the host to print; nothing is rendered.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.All)]
	public class HideInInspector : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public class SerializeField : Attribute { }

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class RequireComponent : Attribute
	{
		/// <summary>
		/// The type is ignored here, so nothing is added with the script, unlike Unity, which adds
		/// the required component too.
		/// </summary>
		public RequireComponent(Type type) { }
	}

	public class MissingComponentException : Exception
	{
		public MissingComponentException(string message) : base(message) { }
	}

	public class YieldInstruction { }
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		/// <summary>
		/// Fixed at 0.02 and read-only here, while Unity lets scripts set it.
		/// </summary>
		public static float fixedDeltaTime { get { return 0.02f; } }
		public static float timeScale = 1;
		static readonly System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
		public static float realtimeSinceStartup { get { return (float)clock.Elapsed.TotalSeconds; } }
	}

	public enum KeyCode { None, Tab, Escape, G, L, N, P, S, T, LeftShift }

	public static class Input
	{
		internal static HashSet<KeyCode> down = new HashSet<KeyCode>();
		internal static HashSet<KeyCode> up = new HashSet<KeyCode>();

		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
	}

	public static class Screen
	{
		public static int width = 1024;
		public static int height = 768;
	}

	public static class Application
	{
		public static bool isWebPlayer { get; set; }
		public static string dataPath { get; set; }

		public static void LoadLevel(string name) { Engine.LoadLevel(name); }
		public static void Quit() { Engine.Quit(); }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
	}

	public static class LayerMask
	{
		internal static Dictionary<string, int> names = new Dictionary<string, int>();

		public static int NameToLayer(string name)
		{
			int layer;
			return names.TryGetValue(name, out layer) ? layer : -1;
		}
	}

	public class TextAsset : Object
	{
		public string text { get; internal set; }
	}

	public class Texture : Object
	{
		public int width { get; internal set; }
		public int height { get; internal set; }
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}
	}

	public static class Resources
	{
		// The file <dataPath>/Resources/<path>.<any extension>: a .mat file gives a Material, any other
		// a TextAsset.
		public static Object Load(string path)
		{
			string file = Path.Combine(Application.dataPath, "Resources", path);
			string folder = Path.GetDirectoryName(file);
			if (!Directory.Exists(folder)) return null;
			foreach (string candidate in Directory.GetFiles(folder, Path.GetFileName(file) + ".*")) {
				Object loaded;
				if (Path.GetExtension(candidate) == ".mat") loaded = new Material(File.ReadAllText(candidate));
				else loaded = new TextAsset { text = File.ReadAllText(candidate) };
				loaded.name = Path.GetFileName(file);
				return loaded;
			}
			return null;
		}

		public static Object Load(string path, Type type)
		{
			Object loaded = Load(path);
			return type.IsInstanceOfType(loaded) ? loaded : null;
		}
	}

	public class WWW
	{
		readonly byte[] bytes;

		// A file url, or a plain path, is read at once.
		public WWW(string url)
		{
			string file = url.StartsWith("file://") ? url.Substring("file://".Length) : url;
			if (File.Exists(file)) bytes = File.ReadAllBytes(file);
		}

		public bool isDone { get { return true; } }

		// A new texture on each access, sized from the PNG header.
		public Texture2D texture
		{
			get
			{
				if (bytes == null || bytes.Length < 24 || bytes[1] != 'P' || bytes[2] != 'N' || bytes[3] != 'G') return null;
				return new Texture2D(BigEndian(16), BigEndian(20));
			}
		}

		int BigEndian(int at) { return (bytes[at] << 24) | (bytes[at + 1] << 16) | (bytes[at + 2] << 8) | bytes[at + 3]; }
	}

	public class GUIContent
	{
		public string text;
		public Texture image;

		public GUIContent() { }
	}

	public class GUIStyle
	{
	}

	public static class GUI
	{
		internal static List<string> records = new List<string>();
		internal static Vector2? click;
		static Stack<Vector2> groups = new Stack<Vector2>();

		public static Color color = Color.white;

		static Vector2 Offset { get { return groups.Count == 0 ? Vector2.zero : groups.Peek(); } }

		static Rect Record(string kind, Rect position, string text, Texture image)
		{
			Rect screen = new Rect(position.x + Offset.x, position.y + Offset.y, position.width, position.height);
			string shown = image != null ? "image " + image.width + "x" + image.height : "\"" + text + "\"";
			records.Add(kind + " " + (int)screen.x + "," + (int)screen.y + " " + (int)screen.width + "x" + (int)screen.height + " " + shown);
			return screen;
		}

		internal static void NewFrame()
		{
			records.Clear();
			groups.Clear();
		}

		public static void Label(Rect position, string text) { Record("Label", position, text, null); }
		public static void Label(Rect position, string text, GUIStyle style) { Record("Label", position, text, null); }
		public static void Label(Rect position, GUIContent content) { Record("Label", position, content.text, content.image); }
		public static void Label(Rect position, GUIContent content, GUIStyle style) { Record("Label", position, content.text, content.image); }
		public static void Box(Rect position, string text) { Record("Box", position, text, null); }
		public static void Box(Rect position, string text, GUIStyle style) { Record("Box", position, text, null); }

		// True when the host's click of this frame falls inside the button.
		public static bool Button(Rect position, string text, GUIStyle style) { return Clicked(Record("Button", position, text, null)); }
		public static bool Button(Rect position, GUIContent content) { return Clicked(Record("Button", position, content.text, content.image)); }

		static bool Clicked(Rect screen) { return click.HasValue && screen.Contains(click.Value); }

		public static void BeginGroup(Rect position) { groups.Push(new Vector2(Offset.x + position.x, Offset.y + position.y)); }
		public static void EndGroup() { if (groups.Count > 0) groups.Pop(); }
	}

	public static class GL
	{
		public const int LINES = 1;
		internal static int segments;
		static int vertices;

		public static void Begin(int mode) { vertices = 0; }
		public static void Vertex(Vector3 v) { vertices++; }
		public static void Color(Color c) { }
		public static void End() { segments += vertices / 2; }
	}

	public static class Gizmos
	{
		public static Color color;
		public static Matrix4x4 matrix;

		public static void DrawWireCube(Vector3 center, Vector3 size) { }
	}
}
