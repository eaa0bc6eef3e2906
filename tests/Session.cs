using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The engine stand-in is one static world: tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A run of the example host with its own data folder; the engine's lines are kept in Output.
/// </summary>
public abstract class Session : IDisposable
{
	readonly TextWriter console = Console.Out;
	readonly StringWriter output = new StringWriter();
	protected readonly string Data = Path.Combine(Path.GetTempPath(), "puzzle-tests", Guid.NewGuid().ToString("N"));

	protected Session() => Console.SetOut(output);

	public void Dispose()
	{
		Console.SetOut(console);
		if (Directory.Exists(Data)) Directory.Delete(Data, true);
	}

	protected string Output => output.ToString();
	protected static Variables V => Variables.Instance;

	/// <summary>Saved progress: the open level of each pack, from pack 0.</summary>
	protected void Progress(params int[] openLevels)
	{
		Application.persistentDataPath = Data;
		for (int i = 0; i < openLevels.Length; i++) PlayerPrefs.SetInt("openLevesPack" + i, openLevels[i]);
		PlayerPrefs.Save();
	}

	protected void Boot(string scene, bool editor = false) => Player.Boot(scene, editor, Data);

	/// <summary>The Game screen on a level of a pack, once its board takes touches.</summary>
	protected void Open(int box, int level, bool editor = false)
	{
		Boot("Game", editor);
		V.currentBox = box;
		V.currentLevel = level;
		Wait(1.5f);
	}

	protected static void Wait(float seconds) => Player.Run(FormattableString.Invariant($"wait {seconds}"));
	protected static void Tap(Vector3 p) => Player.Run(FormattableString.Invariant($"tap {p.x} {p.y}"));
	protected static void Tap(string name) => Tap(GameObject.Find(name).transform.position);
	protected static void Drag(Vector3 a, Vector3 b) => Player.Run(FormattableString.Invariant($"drag {a.x} {a.y} {b.x} {b.y}"));
	protected static bool Shown(string name) => GameObject.Find(name) != null;
	protected static string Text(string name) => GameObject.Find(name).GetComponent<TextMesh>().text;
	protected static Vector3 Cell(int position) => V.posSquares[position].transform.position;
	protected static Square At(int position) => V.square[V.numPos[position]];

	/// <summary>
	/// Swaps tiles by taps until every cell holds a tile of its home tile's colour and number, or the
	/// numbers are met sooner; a hole is never the first tap.
	/// </summary>
	protected static void Solve()
	{
		for (int k = 0; k < V.maxSQ && !V.levelComplete; k++)
		{
			Square want = V.square[k];
			if (Math.Abs(At(k).type) == Math.Abs(want.type) && At(k).num == want.num) continue;
			int m = Enumerable.Range(k + 1, V.maxSQ - k - 1).First(j => At(j).type == want.type && At(j).num == want.num);
			Tap(Cell(want.type == 9 ? k : m));
			Tap(Cell(want.type == 9 ? m : k));
			Wait(0.5f);
		}
		Wait(1f);
	}
}
