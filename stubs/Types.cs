// Stand-in for the Unity engine's value types and static services (UnityEngine): vectors, colours,
// maths, time, input, screen, application, saved preferences and resources, as the game's scripts
// and the example host call them. It is not the engine.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x, y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
		public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
		public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
		public static Vector2 operator -(Vector2 a) => new Vector2(-a.x, -a.y);
		/// <summary>Equal within 1e-5, as in Unity.</summary>
		public static bool operator ==(Vector2 a, Vector2 b) => (a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y) < 1e-10f;
		public static bool operator !=(Vector2 a, Vector2 b) => !(a == b);
		public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
		public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0f);
		public override bool Equals(object o) => o is Vector2 v && this == v;
		public override int GetHashCode() => (x, y).GetHashCode();
		public override string ToString() => $"({x}, {y})";
	}

	public struct Vector3
	{
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
		public static bool operator ==(Vector3 a, Vector3 b) => (a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y) + (a.z - b.z) * (a.z - b.z) < 1e-10f;
		public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);
		internal static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
		public override bool Equals(object o) => o is Vector3 v && this == v;
		public override int GetHashCode() => (x, y, z).GetHashCode();
		public override string ToString() => $"({x}, {y}, {z})";
	}

	public struct Color
	{
		public float r, g, b, a;
		public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public static implicit operator Color(Color32 c) => new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
	}

	public struct Color32
	{
		public byte r, g, b, a;
		public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public static implicit operator Color32(Color c) => new Color32(Byte(c.r), Byte(c.g), Byte(c.b), Byte(c.a));
		static byte Byte(float f) => (byte)Math.Round(Math.Clamp(f, 0f, 1f) * 255f);
	}

	public static class Mathf
	{
		public static float Abs(float f) => Math.Abs(f);
		public static int Abs(int i) => Math.Abs(i);
		public static int RoundToInt(float f) => (int)Math.Round(f);
		/// <summary>Clamped: t outside 0..1 gives a or b.</summary>
		public static float Lerp(float a, float b, float t) => a + (b - a) * Math.Clamp(t, 0f, 1f);
		public static float Sqrt(float f) => MathF.Sqrt(f);
		public static float Pow(float f, float p) => MathF.Pow(f, p);
		public static float Sin(float f) => MathF.Sin(f);
	}

	public static class Random
	{
		static readonly System.Random rng = new System.Random();
		/// <summary>The maximum is excluded.</summary>
		public static int Range(int min, int max) => rng.Next(min, max);
	}

	public static class Time
	{
		/// <summary>
		/// Only the host moves time here. Unity advances it itself each frame and has no setter.
		/// </summary>
		public static float time { get; internal set; }
	}

	public static class Debug
	{
		public static void Log(object message) => Console.WriteLine(message);
	}

	/// <summary>640x960 unless the host says otherwise.</summary>
	public static class Screen
	{
		/// <summary>
		/// Width and height can be set in this stub. In Unity they are read-only and come from the
		/// display.
		/// </summary>
		public static int width { get; set; } = 640;
		public static int height { get; set; } = 960;
	}

	public enum KeyCode { L, M, N }

	/// <summary>The host sets the button and key flags for one frame.</summary>
	public static class Input
	{
		public static Vector3 mousePosition { get; set; }
		public static bool mouseDown, mouseHeld, mouseUp;
		public static KeyCode? keyDown;
		/// <summary>
		/// Only button 0 answers here, where Unity also reads buttons 1 and 2.
		/// </summary>
		public static bool GetMouseButtonDown(int button) => button == 0 && mouseDown;
		public static bool GetMouseButton(int button) => button == 0 && mouseHeld;
		public static bool GetMouseButtonUp(int button) => button == 0 && mouseUp;
		public static bool anyKeyDown => keyDown != null;
		/// <summary>
		/// GetKey matches only the one key in keyDown, unlike Unity, where every held key reads
		/// true.
		/// </summary>
		public static bool GetKey(KeyCode key) => keyDown == key;
	}

	public static class Application
	{
		public static bool isEditor { get; set; }
		static string dataPath = ".";
		/// <summary>The folder is made when set, as a device's data folder always exists.</summary>
		public static string persistentDataPath { get => dataPath; set => dataPath = Directory.CreateDirectory(value).FullName; }
		/// <summary>The scene changes at the start of the next frame.</summary>
		public static void LoadLevel(string name) => Host.pending = name;
		/// <summary>
		/// OpenURL only prints the address here. Unity opens it on the device.
		/// </summary>
		public static void OpenURL(string url) => Console.WriteLine("OpenURL " + url);
	}

	/// <summary>Kept as key=value lines in a file under persistentDataPath.</summary>
	public static class PlayerPrefs
	{
		internal static string from;
		static Dictionary<string, int> values;
		static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");

		static Dictionary<string, int> Values
		{
			get
			{
				if (from != FilePath)
				{
					from = FilePath;
					values = File.Exists(from) ? File.ReadAllLines(from).Select(l => l.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1])) : new Dictionary<string, int>();
				}
				return values;
			}
		}

		public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out int v) ? v : defaultValue;
		public static void SetInt(string key, int value) => Values[key] = value;
		public static void Save()
		{
			File.WriteAllLines(FilePath, Values.Select(p => p.Key + "=" + p.Value));
		}
	}

	public static class Resources
	{
		/// <summary>Reads Resources/&lt;path&gt;.xml beside the program; null when there is none.</summary>
		public static T Load<T>(string path) where T : Object
		{
			string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".xml");
			// When the file exists, any type but TextAsset throws InvalidCastException here, where
			// Unity gives null.
			return File.Exists(file) ? (T)(Object)new TextAsset { name = path, text = File.ReadAllText(file) } : null;
		}
	}

	public class TextAsset : Object
	{
		public string text { get; internal set; }
	}

	public class Sprite : Object { }

	public class AudioClip : Object { }
}
