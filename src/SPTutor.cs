/*
 * Runs the tutorial puzzle scene: Start builds a square grid of Square objects, and StartEnd loads
 * the level's types and colours from XML, scrambles the squares across grid positions and, after
 * timed delays, reveals them and draws links between orthogonal neighbours whose types match by
 * absolute value. Nearly all state lives in the Variables.Instance singleton (square, posSquares,
 * numPos, the way lists, hint, levelComplete), which this component shares with the Square
 * objects. Each call to ShowWays recounts links and completed squares, and it calls LevelComplete
 * once every square is complete. Invoke delays drive the flow: hint switches between the player's
 * layout and the solved one, and LevelNext advances or reloads the Tutorial scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using UnityEngine.Cloud.Analytics;

public class SPTutor : MonoBehaviour
{
	private Vector3 posXYZ, pos0;
	private int num, ial;
	private GameObject field0;
	public int score;
	private bool nextAnim, hintWay;
	private float lastTime, lastSecTime;
	public TextMesh txtNumLevel, txtNext, txtNextS;
	private bool soundJoin;
	/// <summary>
	/// Square GameObjects in build order: index k is the square whose solved cell is grid index k,
	/// whichever position holder it is parented to after shuffling.
	/// </summary>
	public List<GameObject> squares;
	/// <summary>
	/// One flag per square index, filled row by row in LoadLevelXML; it is true for type zero or
	/// negative, and ShuffleSquares pins those squares to their solved cell.
	/// </summary>
	private List<bool> fixNums;
	/// <summary>
	/// Earliest Time.time at which the next join sound may play; ShowWays pushes it 0.2 s ahead
	/// after each one.
	/// </summary>
	private float lastSoundSQJoin;

	private GameObject field;
	public GameObject buttonNext;
	private SpriteRenderer buttonNextImg;
	private Color tempColor;
	public bool rw;
	private int hh, mm, ss;
	private int numPattern, numColor;
	private float timeStart, timeOld;

	/// <summary>
	/// Stays false from Start until the first ShowWays, so the debug keys in Update do nothing
	/// while the grid is still being built and revealed.
	/// </summary>
	public bool act;
	void Update ()
	{
		if (!act)
			return;

		// Debug keys, active only when Variables.Instance.editor is set.
		if (Variables.Instance.editor)
		if (Input.anyKeyDown) {
			if (Input.GetKey (KeyCode.M)) { // next level
				// With the hint showing, M marks the level done the way LevelComplete does (it
				// unlocks the next level only if this one is the highest opened) and reloads at
				// once, without LevelNext's animations or delays.
				if (Variables.Instance.hint) {
					Variables.Instance.hint = false;
					if (Variables.Instance.currentLevel == Variables.Instance.openLevesPack [Variables.Instance.currentBox])
						Variables.Instance.openLevesPack [Variables.Instance.currentBox]++;
					if (Variables.Instance.currentLevel < Variables.Instance.numLevelsMax)
						Variables.Instance.currentLevel++;

					LevelNext2 ();
				} else {
					// ShowHint sets hint immediately, so unless hint is cleared within the 0.7 s,
					// LevelComplete takes its hint branch and only resets levelComplete.
					ShowHint ();
					Invoke ("LevelComplete", 0.7f);
				}
			}

			if (Variables.Instance.editor)
			if (Input.GetKey (KeyCode.N)) // complete level
				LevelComplete ();

			if (Input.GetKey (KeyCode.L)) { // level list
				// Logs the startNumPos of the square at each grid position, in the same comma
				// format LoadLevelXML reads as a stored start layout; for example, a 2x2 grid with
				// its two bottom squares swapped logs "1,0,2,3".
				string list = string.Empty;
				for (int i = 0; i < Variables.Instance.maxSQ; i++) {
					list += Variables.Instance.square [Variables.Instance.numPos [i]].startNumPos.ToString ();
					if (i != Variables.Instance.maxSQ - 1)
						list += ",";
				}

				Debug.Log (list);
			}
		}
	}

	private int numShow;
	/// <summary>
	/// Runs as a coroutine: it sets up shared state for the current box and level, then, after the
	/// first frame ends, builds the grid with NewSquares and loads and lays out the level with
	/// StartEnd.
	/// </summary>
	IEnumerator Start ()
	{
		Variables.Instance.windowName = "Tutorial";
		lastSecTime = Time.time + 5f;
		act = false;
		Variables.Instance.selectedSquare = null;
		// One shared highlight sprite for the selected square, created hidden; ShowHint1 hides it
		// again when it clears a selection.
		Variables.Instance.selectSQ = new GameObject ("SelectSQ");
		Variables.Instance.selectSQ.AddComponent<SpriteRenderer> ().sprite = Assets.Instance.selectSQ;
		Variables.Instance.selectSQ.SetActive (false);

		GameObject.Find ("UPMENU").transform.position = Cam.Instance.posUpMenu;
		GameObject.Find ("DOWNMENU").transform.position = Cam.Instance.posDownMenu;

		GameObject.Find ("UpRight").transform.localPosition = Cam.Instance.sdvigRight;
		GameObject.Find ("UpLeft").transform.localPosition = Cam.Instance.sdvigLeft;
		GameObject.Find ("DownRight").transform.localPosition = Cam.Instance.sdvigRight;
		GameObject.Find ("DownLeft").transform.localPosition = Cam.Instance.sdvigLeft;

		field0 = GameObject.Find ("FIELD");
		buttonNext = GameObject.Find ("ButtonNextTutor");
		buttonNextImg = buttonNext.GetComponent<SpriteRenderer> ();
		Variables.Instance.timeLevelStart = Time.time;
		txtNext = GameObject.Find ("TxtNext").GetComponent<TextMesh> ();
		txtNextS = GameObject.Find ("TxtNextShadow").GetComponent<TextMesh> ();
	
		Variables.Instance.showedSQ = 0;
		Variables.Instance.levelComplete = false;

		// The level count comes from the box's XML node list, and the grid is maxXY by maxXY; for
		// example, size 4 gives maxSQ 16.
		Variables.Instance.numLevelsMax = Assets.Instance.nodelist [Variables.Instance.currentBox].Count;
		Variables.Instance.maxXY = Variables.Instance.levelSize [Variables.Instance.currentBox];
		Variables.Instance.maxSQ = Variables.Instance.maxXY * Variables.Instance.maxXY;
		// Registers this component in the singleton so other objects can reach it through
		// Variables.Instance.spTutor.
		Variables.Instance.spTutor = this;
		Variables.Instance.layer = 0;
		Variables.Instance.numMoves = 0;

		pos0 = new Vector3 (0, 0, 0);

		txtNumLevel = GameObject.Find ("NumLevel").GetComponent<TextMesh> ();
		txtNumLevel.text = "screen " + Variables.Instance.currentLevel.ToString () +" / 10";
		yield return new WaitForEndOfFrame ();
		// NewSquares must run before StartEnd, because LoadLevelXML writes types into the square
		// list and ShuffleSquares reparents the squares that NewSquares creates.
		NewSquares ();
		StartEnd ();
	}

	/// <summary>
	/// Leaves hint mode: it lifts every square and hides all links now, then after 0.5 s
	/// ShowOriginal2 moves the squares back to the player's layout. It does nothing if no hint is
	/// showing.
	/// </summary>
	public void ShowOriginal() {

		if (!Variables.Instance.hint)
			return;

		Variables.Instance.hint = false;
		GameObject.Find ("NumHints").GetComponent<TextMesh> ().text = Variables.Instance.hintsToday.ToString ();

		for (int i = 0; i < Variables.Instance.maxSQ; i++) {
			sq = Variables.Instance.square [i];
			sq.sqUp ();
			HideSquareWay (i);
		}

		Invoke("ShowOriginal2",0.5f);
	}

	public void ShowOriginal2() {
		// If a new hint starts within the 0.5 s, hint is set again and the move back is dropped.
		if (Variables.Instance.hint)
			return;

		for (int i = 0; i < Variables.Instance.maxSQ; i++) {
			sq = Variables.Instance.square [i];
			sq.sqMoveOriginal ();
		}

		// The int overload of Random.Range excludes the upper bound, so ss is 1, 2 or 3 and one of
		// three move sounds plays; RoundToInt leaves the value unchanged.
		int ss = Mathf.RoundToInt(Random.Range (1, 4));
		AudioManager.Instance.Play ("SoundSQMove" + ss.ToString ());
	}

	public void ShowHint() {
		// Outside box 0, a second request while the hint is up is ignored; in box 0 it restarts
		// the sequence.
		if (Variables.Instance.hint && Variables.Instance.currentBox != 0)
			return;

		// Hint is set before the delay so that ShowHint1 and ShowHint2 can check it and stop if
		// ShowOriginal has cleared it in the meantime.
		Variables.Instance.hint = true;
		Invoke ("ShowHint1", 0.25f);
	}

	void ShowHint1()
	{
		if (!Variables.Instance.hint)
			return;

		// Drops any current selection first, because ShowSquareWay skips selected squares and
		// ShowWays does not count them as complete.
		if (Variables.Instance.selectedSquare != null) {
			Variables.Instance.selectSQ.SetActive (false);
			Variables.Instance.selectedSquare.selected = false;
			Variables.Instance.selectedSquare.sel = 0;
			Variables.Instance.blockSelected = false;
			Variables.Instance.selectedSquare = null;
			Variables.Instance.parentSelected = null;
		}

		for (int i = 0; i < Variables.Instance.maxSQ; i++) {
			// Squares are reached through their position holders here, so every square is lifted
			// whichever cell it sits in.
			sq = Variables.Instance.posSquares [i].GetComponentInChildren<Square> ();
			sq.sqUp ();
			HideSquareWay (i);
		}

		Invoke("ShowHint2", 0.25f);
	}

	public void ShowHint2() {
		if (!Variables.Instance.hint)
			return;

		for (int i = 0; i < Variables.Instance.maxSQ; i++) {
			sq = Variables.Instance.posSquares [i].GetComponentInChildren<Square> ();
			// sqMoveRight sends each square toward its solved cell. If the ShowWays inside FlashSQ
			// then finds every square complete, LevelComplete runs its hint branch, so a revealed
			// answer never unlocks a level.
			sq.sqMoveRight ();
		}
		FlashSQ ();

		int ss = Mathf.RoundToInt(Random.Range (1, 4));
		AudioManager.Instance.Play ("SoundSQMove" + ss.ToString ());

		AudioManager.Instance.Play ("SoundHint");
		// colors[3] recolours the next button for the revealed state; FDStart sets its start
		// colour for a fresh level.
		buttonNextImg.color = Variables.Instance.HexToRGB (Variables.Instance.colors [3]);
		txtNext.text = "correct";
		txtNextS.text = "correct";

		buttonNext.GetComponent<Animation> ().Play ("ShowButtonPlay");
	}

	/// <summary>
	/// Lays out the level. If no XML node matches currentLevel, the scene falls back to
	/// SelectLevel; otherwise it sets types and link counts, scrambles the squares, and schedules
	/// the reveals (squares at 0.75 s, background at 0.02 s).
	/// </summary>
	public void StartEnd() {
		if (!LoadLevelXML ()) {
			Application.LoadLevel ("SelectLevel");
			return;
		}

		SetNums ();
		ShuffleSquares ();
		// When arriving from a hint or a reload, the head and floor are placed at once instead of
		// animating in after 0.75 s.
		if (Variables.Instance.hint || Variables.Instance.reload) {
			// показываем шляпу
			GameObject.Find ("HEAD").transform.localPosition = new Vector3(0, 0,-5f);
			GameObject.Find ("FLOOR").transform.localPosition = new Vector3(0, 0,-5f);
		}
		else
			Invoke ("UpDownShow", 0.75f);
		ShowSquares0 ();

		Invoke ("FDStart", 0.02f);

		// cacheChartboost stays set in the singleton, so later loads of this scene skip the
		// caching call.
		if (!Variables.Instance.editor)
		if (!Variables.Instance.adsRemoved)
		if (!Variables.Instance.cacheChartboost) {
			Prime31.ChartboostAndroid.cacheInterstitial ("ItemStore");
			Variables.Instance.cacheChartboost = true;
		}
			
		// reload only affects the layout choice above and is cleared for the next load.
		Variables.Instance.reload = false;
	}

	void FDStart() {
		// Cycles the background pattern through sh indices from 4 upward: with 10 entries numSH is
		// 6, so levels 1..6 use indices 4..9 and level 7 wraps back to 4. Indices below 4 serve
		// other calls, such as 3 in LevelComplete, so sh must hold more than four entries.
		int numSH = Assets.Instance.sh.Length - 4;
		int nn = ((Variables.Instance.currentLevel - 1) % numSH) + 4;
		FonDown.Instance.StartSH (nn);

		AudioManager.Instance.Play ("SoundFonGameStart");
		buttonNextImg.color = Variables.Instance.HexToRGB ("320064");
		txtNext.text = "tap for next";
		txtNextS.text = "tap for next";
		buttonNext.GetComponent<Animation> ().Play ("CompleteScaleLoop");
	}

	void UpDownShow() {
		AudioManager.Instance.Play ("SoundShowUpDown");
		GameObject.Find ("HEAD").GetComponent<Animation> ().Play ("HeadShow");
		GameObject.Find ("FLOOR").GetComponent<Animation> ().Play ("FloorShow");
	}

	void UpDownHide() {
		AudioManager.Instance.Play ("SoundShowUpDown");
		GameObject.Find ("HEAD").GetComponent<Animation> ().Play ("HeadHide");
		GameObject.Find ("FLOOR").GetComponent<Animation> ().Play ("FloorHide");
	}

	/// <summary>
	/// Builds a maxXY by maxXY grid under FIELDSIZE, with grid index k = j*maxXY + i and row j = 0
	/// at the bottom. For each cell it makes an empty position holder, a Square child, a backing
	/// object under SQDOWN, and two hidden link sprites: wayH toward the right neighbour and wayV
	/// toward the one above. All per-cell lists stay parallel, indexed by k.
	/// </summary>
	public void NewSquares ()
	{
		squares = new List<GameObject> ();
		Variables.Instance.posSquares = new List<GameObject> ();
		Variables.Instance.squaresDown = new List<GameObject> ();
		Variables.Instance.numPos = new List<byte> ();
		Variables.Instance.square = new List<Square> ();
		Variables.Instance.wayV = new List<GameObject> ();
		Variables.Instance.wayH = new List<GameObject> ();
		Variables.Instance.wayVAnim = new List<Animation> ();
		Variables.Instance.wayHAnim = new List<Animation> ();
		Variables.Instance.wayVImg = new List<SpriteRenderer> ();
		Variables.Instance.wayHImg = new List<SpriteRenderer> ();

		field = GameObject.Find ("FIELDSIZE");
		parent = new GameObject ("SQUARES");
		parent.transform.SetParent (field.transform);
		parent.transform.localPosition = new Vector3 (0, 0, 0);
		ways = new GameObject ("WAYS");
		ways.transform.SetParent (field.transform);
		ways.transform.localPosition = new Vector3 (0, 0, 0);

		sqDown = new GameObject ("SQDOWN");
		sqDown.transform.SetParent (field.transform);
		sqDown.transform.localPosition = new Vector3 (0, 0, 1);

		Vector3 posWay;
		Vector3 angl = new Vector3 (0, 0, 90);
		for (int j = 0; j < Variables.Instance.maxXY; j++) {
			for (int i = 0; i < Variables.Instance.maxXY; i++) {
				// Cells are 120 units apart and centred on the origin; with maxXY 3, i = 0, 1, 2
				// gives x = -120, 0, 120.
				posXYZ.x = (i - (Variables.Instance.maxXY - 1) / 2f) * 120f;
				posXYZ.y = (j - (Variables.Instance.maxXY - 1) / 2f) * 120f;
				// Each later holder sits 0.02 further toward the camera (z -1, -1.02, ...), so
				// overlapping squares keep a fixed draw order.
				posXYZ.z = -1f - (squares.Count / 50f);
				Variables.Instance.posSquares.Add (new GameObject ());
				Variables.Instance.posSquares.Last ().name = "SQ: " + (Variables.Instance.posSquares.Count - 1);
				Variables.Instance.posSquares.Last ().transform.SetParent (parent.transform);
				Variables.Instance.posSquares.Last ().transform.localPosition = posXYZ;

				squares.Add (Instantiate (Assets.Instance.square));// новый квадрат
				squares.Last ().name = "Square";
				squares.Last ().transform.SetParent (Variables.Instance.posSquares.Last ().transform);
				squares.Last ().transform.localPosition = pos0;
				// numPos starts as the identity (cell k holds square k), and startNumPos records
				// each square's solved cell.
				Variables.Instance.numPos.Add ((byte)(squares.Count - 1));
				Variables.Instance.square.Add (squares.Last ().GetComponent<Square> ());
				Variables.Instance.square.Last ().startNumPos = (byte)(squares.Count - 1);

				// Backing objects sit behind the squares at z 1 under SQDOWN, which ContinueLevel2
				// reactivates.
				Variables.Instance.squaresDown.Add (new GameObject ("sqDown"));
				Variables.Instance.squaresDown.Last ().transform.SetParent (sqDown.transform);
				posXYZ.z = 1f;
				Variables.Instance.squaresDown.Last ().transform.localPosition = posXYZ;

				Variables.Instance.wayH.Add (Instantiate (Assets.Instance.way));
				Variables.Instance.wayH.Last ().name = "WayH: " + (Variables.Instance.posSquares.Count - 1);
				Variables.Instance.wayH.Last ().gameObject.SetActive (false);
				Variables.Instance.wayHImg.Add (Variables.Instance.wayH.Last ().GetComponent<SpriteRenderer> ());
				Variables.Instance.wayHImg.Last ().sprite = Assets.Instance.wayImg;
				Variables.Instance.wayHAnim.Add (Variables.Instance.wayH.Last ().GetComponent<Animation> ());
				// This offset is half the 120 spacing, so the horizontal link sits midway between
				// this cell and its right neighbour and is turned 90 degrees; the vertical link at
				// +60 in y needs no turn.
				posWay.x = Variables.Instance.posSquares.Last ().transform.localPosition.x + 60;
				posWay.y = Variables.Instance.posSquares.Last ().transform.localPosition.y;
				posWay.z = 1f;
				Variables.Instance.wayH.Last ().transform.SetParent (ways.transform);
				Variables.Instance.wayH.Last ().transform.localPosition = posWay;
				Variables.Instance.wayH.Last ().transform.Rotate (angl);

				Variables.Instance.wayV.Add (Instantiate (Assets.Instance.way));
				Variables.Instance.wayV.Last ().name = "WayV: " + (Variables.Instance.posSquares.Count - 1);
				Variables.Instance.wayV.Last ().gameObject.SetActive (false);
				Variables.Instance.wayVImg.Add (Variables.Instance.wayV.Last ().GetComponent<SpriteRenderer> ());
				Variables.Instance.wayVImg.Last ().sprite = Assets.Instance.wayImg;
				Variables.Instance.wayVAnim.Add (Variables.Instance.wayV.Last ().GetComponent<Animation> ());
				posWay.y = Variables.Instance.posSquares.Last ().transform.localPosition.y + 60;
				posWay.x = Variables.Instance.posSquares.Last ().transform.localPosition.x;
				posWay.z = 1f;
				Variables.Instance.wayV.Last ().transform.SetParent (ways.transform);
				Variables.Instance.wayV.Last ().transform.localPosition = posWay;
			}
		}

		// Grids wider than 5 are scaled to fit the 5-cell extent; for example, 7 cells scale by
		// 5/7 ≈ 0.714.
		if (Variables.Instance.maxXY > 5)
			field.transform.localScale = new Vector3 (5f / Variables.Instance.maxXY, 5f / Variables.Instance.maxXY, 1f);
	}

	/// <summary>
	/// rndNums[p] names the square placed at grid position p and must be a permutation of
	/// 0..maxSQ-1. A null list or an active hint gives the identity, so the hint shows the solved
	/// layout.
	/// </summary>
	void ShuffleSquares ()
	{
		if (Variables.Instance.rndNums == null || Variables.Instance.hint) {
			Variables.Instance.rndNums = new List<byte> ();
			for (int i = 0; i < Variables.Instance.maxSQ; i++)
				Variables.Instance.rndNums.Add ((byte)i);
		}

		// Pins fixed squares by swapping until rndNums[i] = i. For example, [2,0,1] with square 0
		// fixed finds 0 at index 1, puts 2 at index 1 and 0 at index 0, giving [0,2,1].
		for (int i = 0; i < Variables.Instance.maxSQ; i++) {
			if (fixNums [i]) {
				int index = Variables.Instance.rndNums.FindIndex (x => x == i);
				Variables.Instance.rndNums [index] = Variables.Instance.rndNums [i];
				Variables.Instance.rndNums [i] = (byte)i;
			}
		}

		// Parents each square to the position that holds its number; with [0,2,1], square 1 goes
		// to position 2 and square 2 to position 1.
		for (int i = 0; i < Variables.Instance.maxSQ; i++) {
			int bb = Variables.Instance.rndNums.FindIndex (x => x == i);
			squares [i].transform.SetParent (Variables.Instance.posSquares [bb].transform);
			squares [i].transform.localPosition = pos0;
		}
	}

	/// <summary>
	/// Hides all four links touching cell nSq: its own right and up links, plus the left
	/// neighbour's right link (skipped in the first column) and the lower neighbour's up link
	/// (skipped in the bottom row).
	/// </summary>
	public void HideSquareWay (int nSq)
	{
		Variables.Instance.wayV [nSq].SetActive (false);
		Variables.Instance.wayH [nSq].SetActive (false);

		if (nSq % Variables.Instance.maxXY != 0)
			Variables.Instance.wayH [nSq - 1].SetActive (false);

		if (nSq > Variables.Instance.maxXY - 1) // нельзя выше
			Variables.Instance.wayV [nSq - Variables.Instance.maxXY].SetActive (false);

	}

	/// <summary>
	/// Shows links from the square at position nSq to its right and upper neighbours when their
	/// types match by absolute value (so 2 and -2 link) and neither square is moving; type 0 and 9
	/// squares and selected squares never get links. Each shown link adds one to wayNums at both
	/// ends, so ShowWays must zero wayNums before calling this for every cell.
	/// </summary>
	public void ShowSquareWay (int nSq)
	{
		sq = Variables.Instance.square [Variables.Instance.numPos [nSq]];
		if (sq.type == 0 || sq.type == 9)
			return;

		if (sq.selected)
			return;

		// справа
		if ((nSq + 1) % Variables.Instance.maxXY != 0) { // не последнее
			// Only cells outside the last column reach here; with maxXY 3, positions 2, 5 and 8
			// give (nSq+1)%3 == 0 and have their wayH hidden instead.
			sqRight = Variables.Instance.square [Variables.Instance.numPos [nSq + 1]];
			if (Mathf.Abs (sq.type) != 0 && !sqRight.selected) {
				if (Mathf.Abs (sq.type) == Mathf.Abs (sqRight.type))
				if (!sq.moving && !sqRight.moving) {
					Variables.Instance.wayHImg [nSq].color = sq.color;
					// WayScale and the join sound fire only when a link first appears; a link that
					// is already visible only gets its colour refreshed.
					if (!Variables.Instance.wayH [nSq].activeSelf) {
						Variables.Instance.wayH [nSq].SetActive (true);
						Variables.Instance.wayHAnim [nSq].Play ("WayScale");
						soundJoin = true;
					}
					sq.wayNums++;
					sqRight.wayNums++;
				}
			}
		} else
			Variables.Instance.wayH [nSq].SetActive (false);

		// сверху
		if (nSq < Variables.Instance.maxSQ - Variables.Instance.maxXY) { // нельзя выше
			// Top-row positions (6..8 for maxXY 3) fail nSq < maxSQ - maxXY and have their wayV
			// hidden instead.
			sqUp = Variables.Instance.square [Variables.Instance.numPos [nSq + Variables.Instance.maxXY]];
			if (Mathf.Abs (sq.type) != 0 && !sqUp.selected) {
				if (Mathf.Abs (sq.type) == Mathf.Abs (sqUp.type))
				if (!sq.moving && !sqUp.moving) {
					Variables.Instance.wayVImg [nSq].color = sq.color;
					if (!Variables.Instance.wayV [nSq].activeSelf) {
						Variables.Instance.wayV [nSq].SetActive (true);
						Variables.Instance.wayVAnim [nSq].Play ("WayScale");
						soundJoin = true;
					}
					sq.wayNums++;
					sqUp.wayNums++;
				}
			}
		} else
			Variables.Instance.wayV [nSq].SetActive (false);
	}

	/// <summary>
	/// Switches every visible link to the looping animation; ShowWays schedules this 0.21 s after a
	/// new link appears.
	/// </summary>
	public void PlayWayScaleLoop() {
		for (int nSq = 0; nSq < Variables.Instance.maxSQ; nSq++) {
			if (Variables.Instance.wayH [nSq].activeSelf)
				Variables.Instance.wayHAnim [nSq].Play ("ScaleLoop");
			if (Variables.Instance.wayV [nSq].activeSelf)
				Variables.Instance.wayVAnim [nSq].Play ("ScaleLoop");
		}
	}

	/// <summary>
	/// Polls every 0.05 s until showedSQ, reset to 0 in Start, reaches maxSQ, then runs the first
	/// ShowWays.
	/// </summary>
	void ShowWays0 ()
	{
		if (Variables.Instance.showedSQ < Variables.Instance.maxSQ) {
			Invoke ("ShowWays0", 0.05f);
		} else
			ShowWays ();

	}

	/// <summary>
	/// Recomputes the links and the completed-square count for the current layout. It does nothing
	/// until every square has been shown, or once levelComplete is set; the latter also keeps the
	/// FlashSQ call inside LevelComplete from re-entering it.
	/// </summary>
	public void ShowWays ()
	{
		if (Variables.Instance.levelComplete || Variables.Instance.showedSQ < Variables.Instance.maxSQ)
			return;

		Variables.Instance.squareComplete = 0;
		soundJoin = false;

		// wayNums is zeroed first because ShowSquareWay increments both ends of each link; without
		// this, counts would pile up across calls.
		for (int nSq = 0; nSq < Variables.Instance.maxSQ; nSq++)
			Variables.Instance.square [Variables.Instance.numPos [nSq]].wayNums = 0;

		for (int nSq = 0; nSq < Variables.Instance.maxSQ; nSq++)
			ShowSquareWay (nSq);

		// A square counts toward completion only while it is neither moving nor selected.
		for (int nSq = 0; nSq < Variables.Instance.maxSQ; nSq++) {
			sq = Variables.Instance.square [Variables.Instance.numPos [nSq]];
			if (sq.sqComplete && !sq.moving && !sq.selected)
				Variables.Instance.squareComplete++;
		}

		// At most one join sound plays per 0.2 s, however many links appear.
		if (soundJoin) {
			if (lastSoundSQJoin < Time.time) {
				int ss = Mathf.RoundToInt (Random.Range (1, 4));
				AudioManager.Instance.Play ("SoundSQJoin" + ss.ToString ());
				lastSoundSQJoin = Time.time + 0.2f;
				Invoke ("PlayWayScaleLoop", 0.21f);
			}
		}

		if (Variables.Instance.squareComplete == Variables.Instance.maxSQ) {
			LevelComplete ();
		}
		// Enables the debug keys in Update from the first full evaluation on.
		act = true;
	}

	/// <summary>
	/// In hint mode this only clears levelComplete. Otherwise it marks the level solved, shows the
	/// next button, unlocks the next level if this was the highest open one, saves, sends an
	/// analytics event and reports the score.
	/// </summary>
	void LevelComplete ()
	{
		if (!Variables.Instance.hint) {
			buttonNext.SetActive (true);
			int chanse = Variables.Instance.rnd.Next ();

			buttonNext.GetComponent<Animation> ().Play ("ShowButtonPlay");
			buttonNext.GetComponent<SpriteRenderer> ().color = FonDown.Instance.color1;
			lastSecTime = Time.time + 0.7f;
			nextAnim = true;

			AudioManager.Instance.Play ("SoundGameEnd");

			// Laughter plays only when rnd.Next() returns 0.
			if (chanse==0)
				AudioManager.Instance.Play ("SoundLaughter");

			Variables.Instance.levelComplete = true;

			// Replaying an earlier level does not raise the unlock count: with 5 opened, finishing
			// 5 gives 6, while finishing 3 leaves it at 5.
			if (Variables.Instance.currentLevel == Variables.Instance.openLevesPack [Variables.Instance.currentBox])
				Variables.Instance.openLevesPack [Variables.Instance.currentBox]++;
			Variables.Instance.Save ();

			// PostScore
			Dictionary<string, object> eventData =
				new Dictionary<string, object>();
			eventData.Add("BoxNum", Variables.Instance.currentBox);
			eventData.Add("LevelNum", Variables.Instance.currentLevel);
			// Seconds since Start set timeLevelStart, rounded to the nearest whole second.
			eventData.Add("Time",  Mathf.RoundToInt(Time.time - Variables.Instance.timeLevelStart));
			eventData.Add("Moves", Variables.Instance.numMoves);
			UnityAnalytics.CustomEvent("LevelComplete", eventData);

			// The score sums the levels unlocked beyond the first in every pack except index 0;
			// for example, packs [x, 5, 3] give 4 + 2 = 6.
			score = 0;
			for (int i = 1; i < Variables.Instance.openLevesPack.Length; i++)
				score += Variables.Instance.openLevesPack [i] - 1;

			if (!Variables.Instance.editor) {
				if (Social.localUser.authenticated) {
					Social.Active.ReportScore (score, "LEADERBOARD_ID", (bool success) => {
						if (success) 
							Debug.Log ("Score added:" + score.ToString ());
					});
				}
			}

			// levelComplete is already true, so the ShowWays inside FlashSQ returns at once.
			FlashSQ ();
			FonDown.Instance.StartSH (3);
			field0.GetComponent<Animation> ().Play ("ShowButtonPlay");
			// After the 0.25 s one-shot scale, FinAnim starts the field's loop animation.
			Invoke("FinAnim",0.25f);
		} else
			Variables.Instance.levelComplete = false;
	}

	void FinAnim() {
		field0.GetComponent<Animation> ().Play ("CompleteScaleLoop");
	}

	/// <summary>
	/// Calls LevelComplete on every Square, walking grid positions through numPos, then
	/// re-evaluates the links.
	/// </summary>
	public void FlashSQ ()
	{
		for (int i = 0; i < Variables.Instance.maxSQ; i++)
			Variables.Instance.square [Variables.Instance.numPos [i]].LevelComplete ();

		ShowWays ();
	}

	/// <summary>
	/// Restores the player's layout from hint mode, then after 0.5 s shows the SQDOWN backing again
	/// if no new hint has started.
	/// </summary>
	public void ContinueLevel ()
	{
		ShowOriginal ();
		Invoke ("ContinueLevel2", 0.5f);
	}

	void ContinueLevel2 ()
	{
		if (!Variables.Instance.hint) {
			sqDown.SetActive (true);
			return;
		}
	}

	/// <summary>
	/// A tap with no hint showing reveals the solution through ShowHint; a tap with the hint up
	/// sets levelComplete, and after 0.5 s LevelNext1 moves on.
	/// </summary>
	public void LevelNext ()
	{
		if (!Variables.Instance.hint) {
			buttonNext.GetComponent<Animation> ().Play ("ShowButtonPlay");
			Invoke ("ShowHint", 0.25f);
		} else {
			buttonNext.GetComponent<Animation> ().Play ("ShowButtonPlay");
			lastSecTime = Time.time + 10f;
			field0.GetComponent<Animation> ().Play ("SizeField");
			AudioManager.Instance.Play ("SoundNextLevel");
			Variables.Instance.levelComplete = true;
			Invoke ("LevelNext1", 0.5f);
		}
	}

	void LevelNext1 ()
	{
		// Repeated taps within 0.5 s each schedule LevelNext1, but the first run clears
		// levelComplete, so later runs do nothing.
		if (Variables.Instance.levelComplete) { // одиночное нажатие

			Variables.Instance.levelComplete = false;
			Variables.Instance.hint = false;

			if (Variables.Instance.hint) {
				Variables.Instance.hint = false;
				Variables.Instance.reload = true;
				Application.LoadLevel ("Tutorial");
			} else {

				UpDownHide ();
				// Below the box's last level, currentLevel is advanced and the Tutorial scene
				// reloads for it after the head and floor hide; past the last level, LevelNext3
				// leaves the scene.
				if (Variables.Instance.currentLevel < Variables.Instance.numLevelsMax) {
					Variables.Instance.currentLevel++;

					{
						Dictionary<string, object> eventData =
							new Dictionary<string, object>();
						eventData.Add("BoxNum", Variables.Instance.currentBox);
						eventData.Add("LevelNum", Variables.Instance.currentLevel);
						UnityAnalytics.CustomEvent("Level", eventData);
					}

					Invoke ("LevelNext2", 0.5f);
				} else {
					Invoke ("LevelNext3", 0.5f);
				}
			}
		}
	}

	void LevelNext2 ()
	{
		Application.LoadLevel ("Tutorial");
	}

	public void Reload() {
		Invoke ("Reload2", 0.4f);
	}

	void Reload2 ()
	{
		Application.LoadLevel ("Tutorial");
	}

	/// <summary>
	/// Box 0 returns to the main menu with menu music and timeInGame reset; other boxes go to
	/// SelectLevel.
	/// </summary>
	void LevelNext3 ()
	{
		if (Variables.Instance.currentBox == 0) {
			Variables.Instance.timeInGame = 0;
			Music.Instance.PlayMusicMenu ();
			Application.LoadLevel ("MainMenu");
		} else
			Application.LoadLevel ("SelectLevel");
	}

	/// <summary>
	/// Leaves for the MainMenu scene: a 0.4 s wait, the hide animations, then 0.5 s more before the
	/// load.
	/// </summary>
	public void BackSelectLevel () {
		Invoke ("BackSelectLevel1", 0.4f);
	}

	public void BackSelectLevel1()
	{
		UpDownHide ();
		Invoke ("BackSelectLevel2", 0.5f);
	}

	void BackSelectLevel2 ()
	{
		Application.LoadLevel ("MainMenu");
	}

	/// <summary>
	/// For each square index, counts the orthogonal neighbours whose type matches by absolute value
	/// and passes the count to SetNum. It walks square[] in the XML grid order, so the count comes
	/// from the level and not from the shuffle, and it needs LoadLevelXML to have set the types
	/// first. For example, in a 3x3 grid the centre i = 4 checks 3, 5, 1 and 7, while corner 0
	/// checks only 1 and 3.
	/// </summary>
	void SetNums ()
	{
		for (int i = 0; i < Variables.Instance.maxSQ; i++) {
			num = 0;
			// The four guards in order: not the first column, not the last column, not the bottom
			// row, not the top row.
			if (i % Variables.Instance.maxXY != 0)
			if (Mathf.Abs(Variables.Instance.square [i - 1].type) == Mathf.Abs(Variables.Instance.square [i].type))
				num++;

			if ((i + 1) % Variables.Instance.maxXY != 0)
			if (Mathf.Abs(Variables.Instance.square [i + 1].type) == Mathf.Abs(Variables.Instance.square [i].type))
				num++;

			if (i > Variables.Instance.maxXY - 1)
			if (Mathf.Abs(Variables.Instance.square [i - Variables.Instance.maxXY].type) == Mathf.Abs(Variables.Instance.square [i].type))
				num++;

			if (i < Variables.Instance.maxSQ - Variables.Instance.maxXY)
			if (Mathf.Abs(Variables.Instance.square [i + Variables.Instance.maxXY].type) == Mathf.Abs(Variables.Instance.square [i].type))
				num++;

			Variables.Instance.square [i].SetNum ((byte)num);
		}
			
	}

	public void ShowSquares0() {
		Invoke("ShowSquares",0.75f);
	}

	/// <summary>
	/// Reveals each Square, then hands off to ShowWays0, which waits until all of them are shown
	/// before linking.
	/// </summary>
	public void ShowSquares() {
		for (int i = 0; i < Variables.Instance.maxSQ; i++)
			Variables.Instance.square [i].Show ();

		ShowWays0 ();
	}

	/// <summary>
	/// Finds the node whose n attribute equals currentLevel and returns false if none matches. With
	/// more than maxXY + 2 children, child 0 is a comma-separated start layout for rndNums and the
	/// colours are children 1 and 2; otherwise rndNums is a random permutation and the colours are
	/// children 0 and 1. The remaining children are grid rows.
	/// </summary>
	bool LoadLevelXML() {
		XmlNodeList allNodesInCollection = Assets.Instance.nodelist [Variables.Instance.currentBox];
		string listNodes;
		int numType = 0;
		fixNums = new List<bool>();
		int maxXY = Variables.Instance.maxXY;
		int startAddition = 2;
		foreach (XmlNode nodeInCollection in allNodesInCollection) {
			if (nodeInCollection.Attributes.GetNamedItem ("n").Value == Variables.Instance.currentLevel.ToString ()) {

				if (nodeInCollection.ChildNodes.Count > maxXY + startAddition) {
					startAddition++;
					Variables.Instance.rndNums = new List<byte> ();
					foreach (var item in nodeInCollection.ChildNodes [0].InnerText.Split (','))
						Variables.Instance.rndNums.Add (System.Convert.ToByte(item));
				} else {
					Variables.Instance.rndNums = new List<byte> ();
					for (int n = 0; n < Variables.Instance.maxSQ; n++)
						Variables.Instance.rndNums.Add ((byte)n);
					Shuffle (Variables.Instance.rndNums);
				}

				// Colour children are 1-based indices into colors, so "3" selects colors[2].
				Variables.Instance.color1 = Variables.Instance.colors [(byte)System.Convert.ToInt16(nodeInCollection.ChildNodes [startAddition - 2].InnerText) - 1];
				Variables.Instance.color2 = Variables.Instance.colors [(byte)System.Convert.ToInt16(nodeInCollection.ChildNodes [startAddition - 1].InnerText) - 1];

				// Rows are read last to first so that the last child fills grid row 0 at the
				// bottom. For example, with maxXY 3, startAddition 2 and five children, child 4
				// fills row 0 (indices 0..2) and child 2 fills row 2 (indices 6..8).
				for (int i = nodeInCollection.ChildNodes.Count - 1; i >= startAddition; i--) { //строки
					listNodes = nodeInCollection.ChildNodes [i].InnerText;
					for (int j = 0; j < listNodes.Length; j++) {// столбцы
						// Digits 0..7 and 9 give positive types; letters a..g give -1..-7, which
						// link with 1..7 because links compare absolute values. Any other
						// character keeps the previous cell's numType.
						switch (listNodes [j].ToString ()) {
						case "0": numType = 0;break;
						case "1": numType = 1;break;
						case "2": numType = 2;break;
						case "3": numType = 3;break;
						case "4": numType = 4;break;
						case "5": numType = 5;break;
						case "6": numType = 6;break;
						case "7": numType = 7;break;

						case "a": numType = -1;break;
						case "b": numType = -2;break;
						case "c": numType = -3;break;
						case "d": numType = -4;break;
						case "e": numType = -5;break;
						case "f": numType = -6;break;
						case "g": numType = -7;break;

						case "9": numType = 9;break;
						default: break;
						}
						Variables.Instance.square[maxXY*(maxXY - 1 - i + startAddition) + j].SetType((sbyte)numType);
						// Type 0 and negative cells get pinned by ShuffleSquares; fixNums grows in
						// square-index order as long as each row has maxXY characters.
						if (numType <= 0)
							fixNums.Add (true);
						else
							fixNums.Add (false);
					}
				}
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Fisher–Yates shuffle in place: working from the end, each slot n swaps with a random slot in
	/// 0..n, so for 3 items slot 2 swaps with one of 0..2, then slot 1 with 0 or 1. Lists of 0 or 1
	/// items are left unchanged.
	/// </summary>
	public void Shuffle<T>(IList<T> list) {
		System.Random rng = new System.Random();
		int n = list.Count;
		while (n > 1) {
			n--;
			int k = rng.Next(n + 1);
			T value = list[k];
			list[k] = list[n];
			list[n] = value;
		}
	}

	/// <summary>
	/// Scratch references shared by several methods; each method assigns them before use.
	/// </summary>
	private Square sq, sqRight, sqUp;
	private TextAsset xmlLevel;
	private Vector2 mouseXY;
	private int mouseX, mouseY;
	private GameObject sqDown;
	private GameObject parent, ways;
	private float deltaTime;
	private int minutes, seconds;
	private bool rele;
	private float dd;
	private static Dictionary<string, int> gd;
}
