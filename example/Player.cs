// The host's part of the Unity player, which is not rebuilt: it makes the persistent objects, the
// scenes and the prefabs that a Unity project holds as assets (blank placeholder art and sounds), then
// runs frames and feeds the finger and keys typed on stdin.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>
/// Clip names in Loops and Clips are the only ones Animation.Play will find; any other name plays
/// nothing and returns false.
/// </summary>
public static class Player
{
	/// <summary>Length of one frame in seconds.</summary>
	public const float Frame = 0.02f;

	/// <summary>
	/// Added as half-second looping clips, so isPlaying stays true for them until Stop is called.
	/// </summary>
	static readonly string[] Loops = { "CompleteScaleLoop", "ScaleLoop", "LBScaleLoop" };
	static readonly string[] Clips = { "ShowButtonPlay", "HideButtonPlay", "ShowLB", "HideLB", "SizeField", "GetBox", "WayScale", "HeadShow", "HeadHide", "FloorShow", "FloorHide", "ShowSquare" };

	/// <summary>dotnet run --project example [-- SCENE] [--editor] [--data DIR]</summary>
	public static void Main(string[] args)
	{
		string scene = "Preloader", data = Path.Combine(Path.GetTempPath(), "puzzle-data");
		bool editor = false;
		// The last bare argument wins as the scene name, and --data takes the argument after it,
		// so "Game --data D" starts Game with data folder D.
		for (int i = 0; i < args.Length; i++)
			if (args[i] == "--editor") editor = true;
			else if (args[i] == "--data") data = args[++i];
			else scene = args[i];
		Boot(scene, editor, data);
		// Commands are read until stdin closes; an exception from one command is printed and the
		// loop goes on with the next line.
		for (string line; (line = Console.ReadLine()) != null;)
			try { Run(line); }
			catch (Exception e) { Console.WriteLine(e); }
	}

	/// <summary>Builds the persistent objects and loads the first scene; its scripts start on the first frame.</summary>
	public static void Boot(string scene, bool editor, string data)
	{
		// Reset sets Application.isEditor back to false and the screen to 640 by 960. The editor
		// flag and data path must be set after it, and before Variables is built, since its editor
		// field is read when it is created.
		Host.Reset();
		Application.isEditor = editor;
		Application.persistentDataPath = data;
		// Builders are only registered here; Host.Start at the end runs the chosen one, and a
		// scene name other than these five throws KeyNotFoundException out of Boot.
		Host.Scene("Preloader", Preloader);
		Host.Scene("MainMenu", MainMenu);
		Host.Scene("SelectLevel", SelectLevel);
		Host.Scene("Game", Game);
		Host.Scene("Tutorial", Tutorial);

		// AddComponent runs Awake at once, so Variables.Instance exists before the MainMenu
		// builder reads boxTitle, and Assets loads its level packs here.
		new GameObject("Variables").AddComponent<Variables>();
		Assets assets = new GameObject("Assets").AddComponent<Assets>();
		// Fill's exact type test skips Sprite arrays, so nums and sh are made by hand below.
		Fill(assets);
		assets.nums = Enumerable.Range(0, 5).Select(i => new Sprite { name = "nums" + i }).ToArray();
		assets.sh = Enumerable.Range(0, 8).Select(i => new Sprite { name = "sh" + i }).ToArray();
		// Prefab roots are not live, so components added here are neither woken nor updated;
		// Instantiate copies them into the scene and wakes the copies.
		assets.square = Animated(Host.Prefab("square"));
		assets.square.AddComponent<SpriteRenderer>();
		assets.square.AddComponent<Square>();
		assets.way = Animated(Host.Prefab("way"));
		assets.way.AddComponent<SpriteRenderer>();
		assets.levelButton = Button(Host.Prefab("levelButton"), 100, 100);
		Text("Txt", assets.levelButton);
		Text("TxtShadow", assets.levelButton);
		assets.levelButton.AddComponent<LevelButton>();

		GameObject audio = new GameObject("AudioManager");
		for (int i = 0; i < 3; i++) audio.AddComponent<AudioSource>();
		Fill(audio.AddComponent<AudioManager>());
		// The SpriteRenderer comes first because FonDown.StartSH reads it with GetComponent.
		new GameObject("FonDown").AddComponent<SpriteRenderer>().gameObject.AddComponent<FonDown>();
		// Cam.Awake calls AudioManager.Instance.Begin and reads Screen.width, so AudioManager must
		// already be built and the screen size set by Reset.
		GameObject cam = new GameObject("Cam");
		cam.AddComponent<Cam>();
		cam.AddComponent<PhotoTaker>();
		cam.AddComponent<UnityAnalyticsIntegration>();
		GameObject music = new GameObject("Music");
		music.AddComponent<AudioSource>();
		Fill(music.AddComponent<Music>());
		// Loading removes every root not marked by DontDestroyOnLoad and then builds the scene;
		// Start methods run only on the first Step.
		Host.Start(scene);
	}

	/// <summary>tap X Y, drag X1 Y1 X2 Y2, key K, wait SECONDS, dump; points are in screen pixels.</summary>
	public static void Run(string command)
	{
		// N parses field i with the invariant culture, so "0.5" reads the same in any locale; a
		// missing field throws and Main prints it.
		string[] w = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		float N(int i) => float.Parse(w[i], CultureInfo.InvariantCulture);
		switch (w.FirstOrDefault())
		{
			case null: break;
			// A tap is a drag with no moves: a press frame and a release frame at the same point,
			// which Cam counts as a tap because the object under the finger did not change.
			case "tap": Touch(N(1), N(2), N(1), N(2), 0); break;
			case "drag": Touch(N(1), N(2), N(3), N(4), 10); break;
			case "key":
				// Key names match KeyCode case-insensitively; the key is down for exactly one
				// frame, because Step clears it.
				Input.keyDown = Enum.Parse<KeyCode>(w[1], true);
				Step();
				break;
			case "wait":
				// Seconds become whole frames by rounding: "wait 1" runs 50 frames, "wait 0.3"
				// runs 15 and "wait 0.001" runs none.
				for (int i = (int)Math.Round(N(1) / Frame); i > 0; i--) Step();
				break;
			case "dump":
				foreach (GameObject g in Host.Roots()) Dump(g.transform, 0);
				break;
			default: Console.WriteLine("commands: tap X Y | drag X1 Y1 X2 Y2 | key K | wait SECONDS | dump"); break;
		}
	}

	/// <summary>
	/// Runs moves+2 frames: the press at (x1, y1), then moves evenly spaced positions ending at
	/// (x2, y2), then the release where the last move left the finger; drag 0 0 100 0 passes x =
	/// 10, 20 and so on up to 100.
	/// </summary>
	static void Touch(float x1, float y1, float x2, float y2, int moves)
	{
		Input.mousePosition = new Vector3(x1, y1, 0f);
		Input.mouseDown = Input.mouseHeld = true;
		Step();
		for (int i = 1; i <= moves; i++)
		{
			Input.mousePosition = new Vector3(x1 + (x2 - x1) * i / moves, y1 + (y2 - y1) * i / moves, 0f);
			Step();
		}
		Input.mouseHeld = false;
		Input.mouseUp = true;
		Step();
	}

	/// <summary>
	/// The down, up and key flags last a single frame; mouseHeld stays set until Touch clears it.
	/// </summary>
	static void Step()
	{
		Host.Step(Frame);
		Input.mouseDown = Input.mouseUp = false;
		Input.keyDown = null;
	}

	/// <summary>
	/// Prints one line per object, indented two spaces per level: its name, "(off)" when it is
	/// inactive itself, any text in quotes, and for a sprite its name or "-" with the colour as
	/// hex.
	/// </summary>
	static void Dump(Transform t, int depth)
	{
		GameObject g = t.gameObject;
		string line = new string(' ', 2 * depth) + g.name + (g.activeSelf ? "" : " (off)");
		TextMesh text = g.GetComponent<TextMesh>();
		if (text != null) line += " \"" + text.text + "\"";
		SpriteRenderer img = g.GetComponent<SpriteRenderer>();
		if (img != null)
		{
			Color32 c = img.color;
			line += $" [{(img.sprite != null ? img.sprite.name : "-")} #{c.r:x2}{c.g:x2}{c.b:x2}]";
		}
		Console.WriteLine(line);
		for (int i = 0; i < t.childCount; i++) Dump(t.GetChild(i), depth + 1);
	}

	/// <summary>A blank placeholder for each sprite and sound field, named after the field.</summary>
	static void Fill(object inspector)
	{
		// Only public fields of exactly Sprite or AudioClip type are set, each to a new
		// placeholder named after the field, for example squareNormal.
		foreach (var f in inspector.GetType().GetFields())
			if (f.FieldType == typeof(Sprite)) f.SetValue(inspector, new Sprite { name = f.Name });
			else if (f.FieldType == typeof(AudioClip)) f.SetValue(inspector, new AudioClip { name = f.Name });
	}

	static GameObject Obj(string name, GameObject parent = null, float x = 0f, float y = 0f)
	{
		GameObject g = new GameObject(name);
		if (parent != null) g.transform.SetParent(parent.transform);
		g.transform.localPosition = new Vector3(x, y, 0f);
		return g;
	}

	/// <summary>
	/// Finds only live, active objects, so each builder makes a parent before looking it up by
	/// name.
	/// </summary>
	static GameObject Find(string name) => GameObject.Find(name);

	static TextMesh Text(string name, GameObject parent, float x = 0f, float y = 0f) => Obj(name, parent, x, y).AddComponent<TextMesh>();

	/// <summary>Every clip the scripts play; ShowSquare tells the square it is shown when it ends.</summary>
	static GameObject Animated(GameObject g)
	{
		Animation animation = g.AddComponent<Animation>();
		foreach (string name in Loops) animation.AddClip(new AnimationClip { name = name, length = 0.5f, wrapMode = WrapMode.Loop }, name);
		foreach (string name in Clips)
		{
			AnimationClip clip = new AnimationClip { name = name, length = 0.25f };
			// The event fires at the clip's end and calls ShowEnd on every behaviour of the
			// object, unless the clip is stopped or replayed first.
			if (name == "ShowSquare") clip.AddEvent(new AnimationEvent { time = clip.length, functionName = "ShowEnd" });
			animation.AddClip(clip, name);
		}
		return g;
	}

	/// <summary>A tappable object: sprite, animation and a box collider of the given size.</summary>
	static GameObject Button(GameObject g, float width, float height)
	{
		Animated(g).AddComponent<SpriteRenderer>().sprite = new Sprite { name = g.name };
		g.AddComponent<BoxCollider2D>().size = new Vector2(width, height);
		return g;
	}

	static GameObject Button(string name, GameObject parent, float x, float y, float width = 100f, float height = 100f) =>
		Button(Obj(name, parent, x, y), width, height);

	/// <summary>The top and bottom bars; the screens put them on the screen's edges and the corner groups on its sides.</summary>
	static void Bars()
	{
		// The corner groups are children of HEAD and FLOOR, so whatever moves the bars carries the
		// corner buttons with them.
		GameObject head = Animated(Obj("HEAD", Obj("UPMENU")));
		GameObject floor = Animated(Obj("FLOOR", Obj("DOWNMENU")));
		Obj("UpLeft", head);
		Obj("UpRight", head);
		Obj("DownLeft", floor);
		Obj("DownRight", floor);
	}

	static void Preloader()
	{
		Obj("Preloader").AddComponent<SPPreloader>();
		Obj("Logo", null, 320f, 700f);
		Button("ButtonPlay", null, 320f, 300f, 200f, 120f);
	}

	static void MainMenu()
	{
		Obj("MainMenu").AddComponent<SPMainMenu>();
		Bars();
		Text("TxtTotal", Find("HEAD"), 0f, -60f);
		// Made with Obj, so it has no collider and Physics2D never hits it; the same holds for the
		// Game screen's ButtonLeaderBoard, ButtonMovie and ButtonMoreHints.
		Obj("ButtonTools", Find("UpLeft"), 60f, -60f);
		Button("ButtonShare", Find("UpRight"), -60f, -60f);
		Button("ButtonLeft", Find("DownLeft"), 60f, 60f);
		Button("ButtonRight", Find("DownRight"), -60f, 60f);
		// four packs a page, pages 680 apart
		GameObject screen = Obj("Screen");
		for (int i = 0; i < 8; i++)
		{
			// i / 4 picks the page and shifts x by 680, i % 2 picks the column and i % 4 / 2 the
			// row: pack 2 sits at (180, 340) and pack 5 at (1140, 620). The names end in the pack
			// index, which Cam parses back.
			GameObject pack = Button("ButtonSelectBox" + i, screen, i / 4 * 680 + 180 + i % 2 * 280, 620 - i % 4 / 2 * 280, 260f, 260f);
			Text("Title" + i, pack, 0f, 40f).text = Variables.Instance.boxTitle[i];
			Text("TxtNum" + i, pack, 0f, -20f);
			Obj("Play" + i, pack, 0f, -80f);
			Obj("Lock" + i, pack, 0f, -80f);
		}
	}

	static void SelectLevel()
	{
		Obj("SelectLevel").AddComponent<SPSelectLevel>();
		Obj("Screen");
		Button("ButtonBack", null, 60f, 900f);
	}

	/// <summary>What the Game and Tutorial screens share: bars, field, level number, Next, Back and Reload.</summary>
	static void Board(string next)
	{
		Bars();
		Obj("FIELDSIZE", Animated(Obj("FIELD", null, 320f, 480f)));
		Text("NumLevel", Find("HEAD"), 0f, -40f);
		// The Next button's name differs per screen, ButtonNext or ButtonNextTutor, and Cam
		// matches the name of the open screen.
		GameObject button = Button(next, Find("FLOOR"), 0f, 60f, 300f, 100f);
		Text("TxtNext", button);
		Text("TxtNextShadow", button);
		Button("ButtonBack", Find("UpLeft"), 60f, -60f);
		Button("ButtonReload", Find("UpLeft"), 180f, -60f);
	}

	static void Game()
	{
		Obj("Game").AddComponent<SPGame>();
		Board("ButtonNext");
		Text("5x5", Find("HEAD"), 0f, -90f);
		Button("ButtonHint", Find("UpRight"), -60f, -60f);
		Button("ButtonRules", Find("UpRight"), -180f, -60f);
		Obj("ButtonLeaderBoard", Find("DownLeft"), 60f, 60f);
		Obj("ButtonMovie", Find("DownLeft"), 180f, 60f);
		Obj("ButtonMoreHints", Find("DownRight"), -60f, 60f);
		// Menu's Awake runs here because MENU is active. The windows are then switched off, which
		// keeps their ButtonYes colliders out of Physics2D until Menu.Show finds one with
		// transform.Find and turns it on.
		GameObject menu = Obj("MENU", null, 320f, 480f);
		menu.AddComponent<Menu>();
		foreach (string name in new[] { "RULES1", "RULES4", "CONFIRM", "RATE" })
		{
			GameObject window = Obj(name, menu);
			if (name == "CONFIRM" || name == "RATE") Button("ButtonYes", window, 0f, -100f, 200f, 100f);
			window.SetActive(false);
		}
	}

	static void Tutorial()
	{
		Obj("Tutorial").AddComponent<SPTutor>();
		Board("ButtonNextTutor");
		Text("NumHints", Find("HEAD"), 0f, -90f);
		Button("ButtonContinue", Find("DownRight"), -60f, 60f);
	}
}
