// Stand-in for the Unity engine's object model and frame loop (UnityEngine): objects, components,
// transforms, messages, Invoke, coroutines and scene loading, written from what the game's scripts,
// the example host and the tests call. It is not the engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;
		string _name = "";
		public virtual string name { get => _name; set => _name = value; }

		/// <summary>Deep copy of a GameObject with its children and components; each copy is woken.</summary>
		public static T Instantiate<T>(T original) where T : Object
		{
			GameObject copy = Host.Copy((GameObject)(Object)original, null);
			copy.Wake();
			return (T)(Object)copy;
		}

		/// <summary>Goes at the end of the frame.</summary>
		public static void Destroy(Object obj) => Host.doomed.Add(obj);

		public static void DontDestroyOnLoad(Object target)
		{
			Transform t = ((target as GameObject) ?? ((Component)target).gameObject).transform;
			while (t.parent is not null) t = t.parent;
			t.gameObject.keep = true;
		}

		public static T FindObjectOfType<T>() where T : Object =>
			Host.objects.Where(g => Host.Live(g) && g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().FirstOrDefault();

		// A destroyed object counts as null, as in Unity.
		public static bool operator ==(Object a, Object b)
		{
			bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
			return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => o != null;
		public override bool Equals(object other) => ReferenceEquals(this, other);
		public override int GetHashCode() => base.GetHashCode();
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool active = true, keep, asset;
		public Transform transform { get; }

		public GameObject() : this("New Game Object") { }
		public GameObject(string name)
		{
			this.name = name;
			transform = new Transform { go = this };
			components.Add(transform);
			Host.objects.Add(this);
		}

		public GameObject gameObject => this;
		public bool activeSelf => active;
		internal bool activeInHierarchy => active && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

		/// <summary>Activating wakes the behaviours that have not had Awake yet.</summary>
		public void SetActive(bool value)
		{
			active = value;
			if (value) Wake();
		}

		/// <summary>Awake for the behaviours in this tree that are active and have not had it.</summary>
		internal void Wake()
		{
			foreach (GameObject g in Tree(false))
				foreach (Component c in g.components.ToArray())
					Host.Awake(c);
		}

		public T AddComponent<T>() where T : Component, new()
		{
			T c = new T { go = this };
			components.Add(c);
			Host.Awake(c);
			return c;
		}

		public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
		public T[] GetComponents<T>() => components.OfType<T>().ToArray();
		public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();
		public T[] GetComponentsInChildren<T>() => Tree(true).SelectMany(g => g.components).OfType<T>().ToArray();

		/// <summary>This object and its descendants, depth first; activeOnly skips inactive branches.</summary>
		internal IEnumerable<GameObject> Tree(bool activeOnly)
		{
			if (activeOnly && !active) yield break;
			yield return this;
			for (int i = 0; i < transform.childCount; i++)
				foreach (GameObject g in transform.GetChild(i).gameObject.Tree(activeOnly))
					yield return g;
		}

		/// <summary>The first active object in the scene with that name.</summary>
		public static GameObject Find(string name) =>
			Host.objects.FirstOrDefault(g => g.name == name && Host.Live(g) && g.activeInHierarchy);
	}

	public class Component : Object
	{
		internal GameObject go;
		public GameObject gameObject => go;
		public Transform transform => go.transform;
		public override string name { get => go.name; set => go.name = value; }
		public T GetComponent<T>() => go.GetComponent<T>();
		public T[] GetComponents<T>() => go.GetComponents<T>();
		public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>();
		public T[] GetComponentsInChildren<T>() => go.GetComponentsInChildren<T>();
		internal virtual Component Copy() => (Component)MemberwiseClone();
	}

	public class MonoBehaviour : Component
	{
		internal bool awoken, started;
		/// <summary>Calls the named method after the delay, even while the object is inactive.</summary>
		public void Invoke(string methodName, float time) => Host.At(time, this, () => Host.Call(this, methodName));
		public void StartCoroutine(IEnumerator routine) => Host.Run(this, routine);
	}

	public sealed class WaitForEndOfFrame { }

	public sealed class Transform : Component
	{
		Transform _parent;
		readonly List<Transform> children = new List<Transform>();
		public Vector3 localPosition { get; set; }
		public Vector3 localScale { get; set; } = new Vector3(1f, 1f, 1f);
		internal Vector3 lossyScale => _parent is null ? localScale : Vector3.Scale(_parent.lossyScale, localScale);

		/// <summary>World position: the parent's position plus its world scale times the local position.</summary>
		public Vector3 position
		{
			get => _parent is null ? localPosition : _parent.position + Vector3.Scale(_parent.lossyScale, localPosition);
			set
			{
				if (_parent is null) { localPosition = value; return; }
				Vector3 d = value - _parent.position, s = _parent.lossyScale;
				localPosition = new Vector3(d.x / s.x, d.y / s.y, d.z / s.z);
			}
		}

		/// <summary>Setting the parent keeps the world position.</summary>
		public Transform parent { get => _parent; set => SetParent(value); }
		public void SetParent(Transform p)
		{
			Vector3 world = position;
			_parent?.children.Remove(this);
			_parent = p;
			p?.children.Add(this);
			position = world;
		}

		public Transform GetChild(int index) => children[index];
		public int childCount => children.Count;
		public Transform Find(string n) => children.FirstOrDefault(c => c.name == n);
		public void Rotate(Vector3 eulers) { }
	}

	/// <summary>
	/// The host's side of the stand-in, what the Unity player does: scenes by name, prefab assets, the
	/// frame loop, and a clean start for each test.
	/// </summary>
	public static class Host
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Object> doomed = new List<Object>();
		internal static string pending;
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static readonly List<(float time, long seq, Component owner, Action act)> timers = new List<(float, long, Component, Action)>();
		static readonly List<(MonoBehaviour owner, IEnumerator routine)> endOfFrame = new List<(MonoBehaviour, IEnumerator)>(), nextFrame = new List<(MonoBehaviour, IEnumerator)>();
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		static long seq;

		public static void Scene(string name, Action build) => scenes[name] = build;

		/// <summary>An object kept out of the scene: not found, not updated, never woken.</summary>
		public static GameObject Prefab(string name) => new GameObject(name) { asset = true };

		public static void Start(string scene) => Load(scene);

		/// <summary>One frame of the given length.</summary>
		public static void Step(float seconds)
		{
			Time.time += seconds;
			if (pending != null)
			{
				string scene = pending;
				pending = null;
				Load(scene);
			}
			foreach (MonoBehaviour b in Behaviours())
				if (!b.started)
				{
					b.started = true;
					if (Call(b, "Start") is IEnumerator routine) Run(b, routine);
				}
			foreach (MonoBehaviour b in Behaviours()) if (b.started) Call(b, "FixedUpdate");
			foreach (MonoBehaviour b in Behaviours()) if (b.started) Call(b, "Update");
			Resume(nextFrame);
			while (true)
			{
				var due = timers.Where(t => t.time <= Time.time).OrderBy(t => t.time).ThenBy(t => t.seq).FirstOrDefault();
				if (due.act == null) break;
				timers.Remove(due);
				if (!due.owner.destroyed) due.act();
			}
			Resume(endOfFrame);
			foreach (Object o in doomed.ToArray()) Kill(o);
			doomed.Clear();
		}

		/// <summary>The live objects with no parent, in the order they were made.</summary>
		public static IEnumerable<GameObject> Roots() => objects.Where(g => Live(g) && g.transform.parent is null).ToArray();

		/// <summary>Forgets every object, timer, scene and saved value read, so a test starts clean.</summary>
		public static void Reset()
		{
			foreach (GameObject g in objects.ToArray()) Kill(g);
			doomed.Clear(); scenes.Clear(); timers.Clear(); endOfFrame.Clear(); nextFrame.Clear();
			pending = null;
			Time.time = 0f;
			PlayerPrefs.from = null;
			Application.isEditor = false;
			Screen.width = 640;
			Screen.height = 960;
		}

		internal static bool Live(GameObject g)
		{
			if (g.destroyed) return false;
			Transform t = g.transform;
			while (t.parent is not null) t = t.parent;
			return !t.gameObject.asset;
		}

		static void Load(string scene)
		{
			foreach (GameObject g in Roots())
				if (!g.keep) Kill(g);
			scenes[scene]();
		}

		static IEnumerable<MonoBehaviour> Behaviours()
		{
			foreach (GameObject g in objects.ToArray())
				foreach (Component c in g.components.ToArray())
					if (c is MonoBehaviour b && b.awoken && !b.destroyed && Live(g) && g.activeInHierarchy)
						yield return b;
		}

		internal static void Awake(Component c)
		{
			if (c is MonoBehaviour b && !b.awoken && Live(b.gameObject) && b.gameObject.activeInHierarchy)
			{
				b.awoken = true;
				Call(b, "Awake");
			}
		}

		/// <summary>Calls a parameterless method by name, public or private; a missing one is skipped.</summary>
		internal static object Call(Component c, string name)
		{
			Type type = c.GetType();
			if (!methods.TryGetValue((type, name), out MethodInfo m))
			{
				for (Type t = type; m == null && t != typeof(MonoBehaviour) && t != null; t = t.BaseType)
					m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				methods[(type, name)] = m;
			}
			return m?.Invoke(c, BindingFlags.DoNotWrapExceptions, null, null, null);
		}

		internal static void At(float delay, Component owner, Action act) => timers.Add((Time.time + delay, seq++, owner, act));

		/// <summary>Runs a coroutine to its next yield: WaitForEndOfFrame resumes at the end of this frame, anything else next frame.</summary>
		internal static void Run(MonoBehaviour owner, IEnumerator routine)
		{
			if (owner.destroyed || !routine.MoveNext()) return;
			(routine.Current is WaitForEndOfFrame ? endOfFrame : nextFrame).Add((owner, routine));
		}

		static void Resume(List<(MonoBehaviour owner, IEnumerator routine)> list)
		{
			var due = list.ToArray();
			list.Clear();
			foreach (var (owner, routine) in due) Run(owner, routine);
		}

		static void Kill(Object o)
		{
			o.destroyed = true;
			if (o is Component c) c.gameObject.components.Remove(c);
			if (o is not GameObject root) return;
			foreach (GameObject g in root.Tree(false).ToArray())
			{
				g.destroyed = true;
				foreach (Component k in g.components) k.destroyed = true;
				objects.Remove(g);
			}
			root.transform.SetParent(null);
		}

		internal static GameObject Copy(GameObject original, Transform parent)
		{
			GameObject g = new GameObject(original.name) { active = original.active };
			if (parent is not null) g.transform.SetParent(parent);
			g.transform.localPosition = original.transform.localPosition;
			g.transform.localScale = original.transform.localScale;
			foreach (Component c in original.components)
				if (c is not Transform)
				{
					Component copy = c.Copy();
					copy.go = g;
					g.components.Add(copy);
				}
			for (int i = 0; i < original.transform.childCount; i++)
				Copy(original.transform.GetChild(i).gameObject, g.transform);
			return g;
		}
	}
}
