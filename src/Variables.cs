/*
 * One persistent instance holds the fixed tables, the screen controllers each screen registers,
 * progress, and the board's working state. Awake reads progress from PlayerPrefs and Save writes
 * it back. Instance exists only after this component has woken, so everything that reads it must
 * be built afterwards.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Shared state of the screens and the board, the game's fixed data, and the progress kept in
/// PlayerPrefs.
/// </summary>
public class Variables : MonoBehaviour {
	public static Variables Instance;

	// tile types 1-7 and the levels' colour numbers (1-based)
	public string[] colors = {"e74c3c", "3498db", "2ecc71", "f1c40f", "9b59b6", "e67e22", "1abc9c"};
	// level packs
	public int[] levelSize = {4, 5, 5, 6, 6, 7, 7, 8};
	/// <summary>
	/// Indexed by pack, 0 to 7, like levelSize and openLevesPack.
	/// </summary>
	public string[] boxTitle = {"4x4", "5x5", "5x5", "6x6", "6x6", "7x7", "7x7", "8x8"};
	public string[] colorTitle = {"e74c3c", "3498db", "2ecc71", "f1c40f", "9b59b6", "e67e22", "1abc9c", "ecf0f1"};
	// main menu page markers
	public string[] boxColors = {"ffffff", "f1c40f"};
	// praise on the Next button; entry 0 comes with the laughter
	public string[] txtNext = {"ha-ha!", "great!", "well done!", "super!", "excellent!", "cool!", "perfect!"};
	public RandomNotRepeat rnd;

	/// <summary>
	/// Read when the component is constructed, so Application.isEditor must be set before Variables
	/// is added.
	/// </summary>
	public bool editor = Application.isEditor;
	public string windowName;
	public SPPreloader spPreloader;
	public SPMainMenu spMainMenu;
	public SPSelectLevel spSelectLevel;
	public SPGame spGame;
	public SPTutor spTutor;

	// progress
	public int[] openLevesPack = new int[8];
	public int hintsToday;
	public bool freeHints;
	public bool checkBoxSoundOff;
	public bool adsRemoved;
	public bool cacheChartboost;
	public int score;
	public int timeInGame;

	public int currentBox;
	public int currentLevel = 1;
	public int numLevelsMax;
	public bool selectBox, sdvigChapters;
	public LevelButton selectLevelButton;

	// the board
	public int maxXY, maxSQ, layer, numMoves, showedSQ, squareComplete, startNPS;
	public string color1 = "000000", color2 = "ffffff";
	public List<byte> numPos, rndNums;
	public List<Square> square;
	public List<GameObject> posSquares, squaresDown, wayH, wayV;
	public List<Animation> wayHAnim, wayVAnim;
	public List<SpriteRenderer> wayHImg, wayVImg;
	public Square selectedSquare;
	public GameObject selectSQ;
	public Transform parentSelected;
	public Vector2 startPosD;
	public bool blockSelected, levelComplete, hint, hintMenu, showHint, reload;
	public float lastTime, timeLevelStart;

	void Awake () {
		Instance = this;
		DontDestroyOnLoad (this);
		rnd = new RandomNotRepeat (0, txtNext.Length);
		// A pack never saved starts with one open level; a missing hint count reads as 0.
		for (int i = 0; i < openLevesPack.Length; i++)
			openLevesPack [i] = PlayerPrefs.GetInt ("openLevesPack" + i, 1);
		hintsToday = PlayerPrefs.GetInt ("hintsToday");
		freeHints = PlayerPrefs.GetInt ("freeHints") == 1;
		checkBoxSoundOff = PlayerPrefs.GetInt ("checkBoxSoundOff") == 1;
	}

	/// <summary>
	/// Writes only the open levels, hints, free hints and sound setting; score and time in game are
	/// not kept here.
	/// </summary>
	public void Save () {
		for (int i = 0; i < openLevesPack.Length; i++)
			PlayerPrefs.SetInt ("openLevesPack" + i, openLevesPack [i]);
		PlayerPrefs.SetInt ("hintsToday", hintsToday);
		PlayerPrefs.SetInt ("freeHints", freeHints ? 1 : 0);
		PlayerPrefs.SetInt ("checkBoxSoundOff", checkBoxSoundOff ? 1 : 0);
		PlayerPrefs.Save ();
	}

	/// <summary>
	/// A negative n spends hints, and the new count is saved at once.
	/// </summary>
	public void AddHints (int n) {
		hintsToday += n;
		Save ();
	}

	/// <summary>
	/// "rrggbb" to an opaque colour.
	/// </summary>
	public Color32 HexToRGB (string hex) {
		// "ff8000" becomes (255, 128, 0, 255); a string shorter than six characters throws.
		return new Color32 (System.Convert.ToByte (hex.Substring (0, 2), 16), System.Convert.ToByte (hex.Substring (2, 2), 16), System.Convert.ToByte (hex.Substring (4, 2), 16), 255);
	}
}
