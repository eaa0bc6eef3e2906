// Stand-in for the Unity engine's built-in components (UnityEngine): animation clips that call their
// events, renderers, text, audio, 2D colliders and screen capture, as the game's scripts and the example
// host call them. Nothing is drawn, animated or heard; sounds are written as lines.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

namespace UnityEngine
{
	public enum WrapMode { Once, Loop }

	public class AnimationEvent
	{
		public float time;
		public string functionName;
	}

	public class AnimationClip : Object
	{
		internal readonly List<AnimationEvent> events = new List<AnimationEvent>();
		public float length;
		public WrapMode wrapMode;
		public void AddEvent(AnimationEvent evt) => events.Add(evt);
	}

	/// <summary>Plays named clips: a playing clip calls its events' functions on the object's behaviours.</summary>
	public sealed class Animation : Component
	{
		Dictionary<string, AnimationClip> clips = new Dictionary<string, AnimationClip>();
		AnimationClip playing;
		float started;
		int plays;

		public void AddClip(AnimationClip clip, string newName) => clips[newName] = clip;

		/// <summary>An unknown name plays nothing and answers false.</summary>
		public bool Play(string animation)
		{
			if (!clips.TryGetValue(animation, out AnimationClip clip)) return false;
			playing = clip;
			started = Time.time;
			int play = ++plays;
			foreach (AnimationEvent e in clip.events)
				Host.At(e.time, this, () =>
				{
					if (plays != play) return;
					foreach (MonoBehaviour b in gameObject.GetComponents<MonoBehaviour>()) Host.Call(b, e.functionName);
				});
			return true;
		}

		public void Stop()
		{
			playing = null;
			plays++;
		}

		public bool isPlaying => playing != null && (playing.wrapMode == WrapMode.Loop || Time.time < started + playing.length);

		internal override Component Copy()
		{
			Animation copy = (Animation)base.Copy();
			copy.clips = new Dictionary<string, AnimationClip>(clips);
			copy.playing = null;
			return copy;
		}
	}

	public sealed class SpriteRenderer : Component
	{
		public Sprite sprite;
		public Color color = new Color(1f, 1f, 1f);
	}

	public sealed class TextMesh : Component
	{
		public string text = "";
		public Color color = new Color(1f, 1f, 1f);
	}

	public sealed class AudioSource : Component
	{
		public AudioClip clip;
		public bool loop;
		public void Play() => Console.WriteLine("sound " + (clip != null ? clip.name : "none"));
	}

	public class Collider2D : Component { }

	public sealed class BoxCollider2D : Collider2D
	{
		public Vector2 size = new Vector2(1f, 1f);
	}

	public static class Physics2D
	{
		/// <summary>The active collider whose box, at its world position and scale, holds the point; the nearest in z.</summary>
		public static Collider2D OverlapPoint(Vector2 point) =>
			Host.objects.Where(g => Host.Live(g) && g.activeInHierarchy)
				.SelectMany(g => g.components.OfType<BoxCollider2D>())
				.Where(b =>
				{
					Vector3 c = b.transform.position, s = b.transform.lossyScale;
					return Math.Abs(point.x - c.x) <= b.size.x * Math.Abs(s.x) / 2f && Math.Abs(point.y - c.y) <= b.size.y * Math.Abs(s.y) / 2f;
				})
				.OrderBy(b => b.transform.position.z).FirstOrDefault();
	}

	public enum TextureFormat { RGB24 }

	public struct Rect
	{
		public float x, y, width, height;
		public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
	}

	/// <summary>An RGB texture; the screen it reads is blank, and it encodes as a real PNG.</summary>
	public class Texture2D : Object
	{
		readonly int width, height;
		readonly byte[] pixels;

		public Texture2D(int width, int height, TextureFormat format, bool mipChain)
		{
			this.width = width;
			this.height = height;
			pixels = new byte[width * height * 3];
		}

		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps) => Array.Clear(pixels);
		public void Apply() { }

		public byte[] EncodeToPNG()
		{
			MemoryStream data = new MemoryStream();
			using (ZLibStream z = new ZLibStream(data, CompressionLevel.Fastest, true))
				for (int y = 0; y < height; y++)
				{
					z.WriteByte(0);
					z.Write(pixels, y * width * 3, width * 3);
				}
			byte[] header = new byte[13];
			BinaryPrimitives.WriteInt32BigEndian(header, width);
			BinaryPrimitives.WriteInt32BigEndian(header.AsSpan(4), height);
			header[8] = 8;
			header[9] = 2;
			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
			Chunk(png, "IHDR", header);
			Chunk(png, "IDAT", data.ToArray());
			Chunk(png, "IEND", Array.Empty<byte>());
			return png.ToArray();
		}

		static void Chunk(Stream png, string type, byte[] data)
		{
			byte[] body = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
			byte[] word = new byte[4];
			BinaryPrimitives.WriteInt32BigEndian(word, data.Length);
			png.Write(word);
			png.Write(body);
			uint crc = 0xFFFFFFFF;
			foreach (byte b in body)
			{
				crc ^= b;
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
			}
			BinaryPrimitives.WriteUInt32BigEndian(word, ~crc);
			png.Write(word);
		}
	}
}
