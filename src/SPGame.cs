/*
 * Runs one level of a grid puzzle on a maxXY by maxXY board, where squares sit in shuffled slots
 * and neighbouring squares of the same type are linked by connectors. Start is a coroutine: after
 * one frame it builds the board in NewSquares, then StartEnd loads the level from XML, counts each
 * square's matching neighbours, places squares in their slots and reveals them on timers. ShowWays
 * then draws the connectors and sets act, which lets Update handle input. Pos and NewPos turn
 * screen touches into grid cells and pass them to Square. When ShowWays finds every square
 * complete, LevelComplete saves progress, reports analytics and shows the Next button, and
 * LevelNext moves on by reloading the scene. Nearly all board state is shared through
 * Variables.Instance, so the order of these calls matters.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.Linq;
using UnityEngine.Analytics;

public class SPGame : MonoBehaviour {

	/// <summary>
	/// posXYZ is scratch space reused for every slot, underlay and connector position in
	/// NewSquares; pos0 is the zero local position that puts a square exactly on its slot.
	/// </summary>
	private Vector3 posXYZ, pos0;
	/// <summary>
	/// hintRate is 1 or 2 and divides the hint-nudge intervals in Update; Start sets it from the
	/// current box.
	/// </summary>
	private int num, hintRate;
	private byte numPos;
	private GameObject field0;
	/// <summary>
	/// nextAnim drives the Next-button blink in Update; LevelComplete sets it and Update clears it
	/// once lastSecTime passes.
	/// </summary>
	private bool nextAnim, hintWay;
	/// <summary>
	/// lastTime is when the hint timer in Update next fires, and it is separate from
	/// Variables.Instance.lastTime; lastSecTime ends the Next-button blink.
	/// </summary>
	private float lastTime, lastSecTime;
	public TextMesh txtNumLevel, txtNext, txtNextS;
	private bool soundJoin;

	public List<GameObject> squares;
	/// <summary>
	/// One entry per board position in row order from the bottom, true where the loaded type is
	/// zero or negative; ShuffleSquares keeps those squares in their own slots.
	/// </summary>
	private List<bool> fixNums;
	/// <summary>
	/// Earliest time another join sound may play; ShowWays sets it 0.2 s ahead, so links formed
	/// within that window give a single sound.
	/// </summary>
	private float lastSoundSQJoin;
	private GameObject field;
	public GameObject buttonMovie, buttonNext, buttonRules, buttonStore, buttonHint, buttonSocial;
	private SpriteRenderer buttonNextImg;
	private Color tempColor;
	private bool rules4Shown;
    public bool rw = false;

    private int hh, mm, ss;

    private int numPattern, numColor;
    private float timeStart, timeOld;
    public bool act;

    private int numShow;

    private Square sq, sqRight, sqUp;

    private TextAsset xmlLevel;
    private Vector2 mouseXY;
    private int mouseX, mouseY;

    private GameObject sqDown, parent, ways;
    private float deltaTime;
    private int minutes; 
    private int seconds; 

    private bool rele;
    private float blink;
    /// <summary>
    /// Board scale, 1 up to 5 wide and 5/maxXY beyond; Pos and NewPos divide the cell size by it.
    /// </summary>
    private float fieldScale;

    /// <summary>
    /// pX, pY are the fractional grid position of the last touch and nX, nY its rounded cell;
    /// NewPos compares against nX, nY to detect a drag entering a new cell, using pX2 to nY2 for
    /// the drag point.
    /// </summary>
    private float pX, pY, pX2, pY2;
    private int nX, nY, nX2, nY2;

    public GameObject menu;

    public void Pos(Vector2 pos)
    {
        // Converts a screen point to grid coordinates. The screen centre (320, 480) is the board
        // centre, and a cell spans 120 units scaled by fieldScale. For example, with maxXY 5, fieldScale 1 and x
        // 440, pX = 2.5 - (-120)/120 - 0.5 = 3, which is the fourth column.
        pX = Variables.Instance.maxXY / 2f - (320 - pos.x) / (120 * fieldScale) - 0.5f;
        pY = Variables.Instance.maxXY / 2f - (480 - pos.y) / (120 * fieldScale) - 0.5f;
        nX = Mathf.RoundToInt(pX);
        nY = Mathf.RoundToInt(pY);

        // The touched slot is looked up in posSquares, so the Square found is whichever one sits
        // there after shuffling, not square[index]. Only types above 0 react, because zero and
        // negative types are the fixed squares. A miss clears an existing selection, and SoundRW
        // plays only when nothing was selected.
        if (nX >= 0 && nY >= 0 && nX < Variables.Instance.maxXY && nY < Variables.Instance.maxXY && Mathf.Abs(pX - nX) < 0.5f && Mathf.Abs(pY - nY) < 0.5f && Variables.Instance.posSquares[nY * Variables.Instance.maxXY + nX].GetComponentInChildren<Square>().type > 0)
        {
            Variables.Instance.posSquares[nY * Variables.Instance.maxXY + nX].GetComponentInChildren<Square>().OnTouchDown(pos, true);
        }
        else if (Variables.Instance.selectedSquare != null)
        {
            Variables.Instance.selectedSquare.Unselect();
        }
        else AudioManager.Instance.Play("SoundRW");
		Variables.Instance.lastTime = Time.time + 1;
    }

    public void NewPos(Vector2 pos)
    {
        pX2 = Variables.Instance.maxXY / 2f - (320 - pos.x) / (120 * fieldScale) - 0.5f;
        pY2 = Variables.Instance.maxXY / 2f - (480 - pos.y) / (120 * fieldScale) - 0.5f;
        nX2 = Mathf.RoundToInt(pX2);
        nY2 = Mathf.RoundToInt(pY2);
        // Acts only once the rounded cell differs from the last one reached, and needs the point
        // within 0.4 of the cell centre, tighter than Pos's 0.5, so a drag along a border does not
        // flicker between cells. For example pX2 2.45 rounds to 2 but lies 0.45 away and is
        // ignored. Updating nX, nY stops the same cell firing twice, and unlike Pos there is no
        // type check here.
        if (nX2 != nX || nY2 != nY) if (nX2 >= 0 && nY2 >= 0 && nX2 < Variables.Instance.maxXY && nY2 < Variables.Instance.maxXY && Mathf.Abs(pX2 - nX2) < 0.4f && Mathf.Abs(pY2 - nY2) < 0.4f) {
                Variables.Instance.posSquares[nY2 * Variables.Instance.maxXY + nX2].GetComponentInChildren<Square>().OnTouchDown(pos, false);
                nX = nX2;
                nY = nY2;
            }
		Variables.Instance.lastTime = Time.time + 1;
    }
    
	void Update()    
    {
		// Until ShowWays sets act, the editor keys, the hint timer and the Next-button blink all
		// stay idle.
		if (!act) return;
      
		if (Variables.Instance.editor) {

			// Editor key M has two states: the first press shows a hint and forces LevelComplete
			// 0.7 s later; the next press, with hint set, unlocks the next level if this is the
			// highest open one, steps currentLevel unless it is the last, and reloads the scene at
			// once.
			if (Input.anyKeyDown && (Input.GetKey (KeyCode.M))) { // "m"
				if (Variables.Instance.hint) {
					Variables.Instance.hint = false;
					if (Variables.Instance.currentLevel == Variables.Instance.openLevesPack [Variables.Instance.currentBox])
						Variables.Instance.openLevesPack [Variables.Instance.currentBox]++;
					if (Variables.Instance.currentLevel < Variables.Instance.numLevelsMax)
						Variables.Instance.currentLevel++;
					LevelNext2 ();
				} else {
					ShowHint ();
					Invoke ("LevelComplete", 0.7f);
				}
			}

			if (Variables.Instance.editor) {
				if (Input.anyKeyDown && (Input.GetKey (KeyCode.N))) { // "n"
					LevelComplete ();
				}
				// L prints, for each board position in order, the startNumPos of the square that
				// numPos points to, as a comma-separated list in the same form LoadLevelXML reads
				// into rndNums from a level's optional first child.
				if (Input.anyKeyDown && (Input.GetKey (KeyCode.L))) { // "l"
					string levelBuf = string.Empty;
					for (int i = 0; i < Variables.Instance.maxSQ; i++) {
						levelBuf += Variables.Instance.square [Variables.Instance.numPos [i]].startNumPos.ToString ();
						if (i != Variables.Instance.maxSQ - 1)
							levelBuf += ",";
					}
					Debug.Log (levelBuf);
				}
			}
		}

		// The reschedule below sits inside the inner condition, so while a hint, the hint menu or
		// a completed level is active the timer is not pushed forward and this check runs again
		// every frame until those clear.
		if (Time.time >= lastTime) {
			if (!Variables.Instance.hintMenu && !Variables.Instance.hint && !Variables.Instance.levelComplete) {
				// These are integer divisions. In box 0, hintRate is 2, so the hint button is nudged
				// after 30 seconds and then every 15 seconds. In other boxes, this happens after
				// 60 seconds and then every 30.
				if (Time.time - Variables.Instance.timeLevelStart >= 60 / hintRate) {
					if (Variables.Instance.currentBox == 0) {
						// In box 0, from level 2 on, the first nudge while the hint animation is
						// playing also opens the RULES4 screen. rules4Shown makes that happen only once
						// per scene.
						if (!rules4Shown && buttonHint.GetComponent<Animation> ().isPlaying && Variables.Instance.currentLevel > 1) {
							buttonHint.GetComponent<Animation> ().Play ("ShowButtonPlay");
							Menu.Instance.Show ("RULES4");
							rules4Shown = true;
						} else
							buttonHint.GetComponent<Animation> ().Play ("CompleteScaleLoop");
					} else
						buttonHint.GetComponent<Animation> ().Play ("ShowButtonPlay");
				}
				lastTime = Time.time + 30 / hintRate;
			}
		}

        if (nextAnim)
        {
            // blink oscillates between 0 and 1, so the Next button blinks between the two background
            // colours until lastSecTime passes.
            blink = (Mathf.Sin(Time.time * 30f) + 1) / 2;
            tempColor.r = FonDown.Instance.color1.r * blink + FonDown.Instance.color2.r * (1 - blink);
            tempColor.g = FonDown.Instance.color1.g * blink + FonDown.Instance.color2.g * (1 - blink);
            tempColor.b = FonDown.Instance.color1.b * blink + FonDown.Instance.color2.b * (1 - blink);
            tempColor.a = 1;
            buttonNextImg.color = tempColor;
            // LevelComplete sets lastSecTime 1 s ahead, and a sine at 30 rad/s has a period of
            // about 0.21 s, so the button flashes roughly five times. It then settles on color1
            // and replays its show animation.
            if (Time.time > lastSecTime)
            {
                nextAnim = false;
                buttonNextImg.color = FonDown.Instance.color1;
                buttonNext.GetComponent<Animation>().Play("ShowButtonPlay");
                AudioManager.Instance.Play("SoundShowButton");
                Cam.Instance.ButtonCloudLoad();
            }
        }
    }

	/// <summary>
	/// Everything before the yield resets per-scene state and binds scene objects; the board is
	/// built only after the end of the first frame, and act stays false so Update does nothing
	/// meanwhile.
	/// </summary>
	IEnumerator Start () {
        
		Variables.Instance.lastTime = Time.time + 3;

        Variables.Instance.windowName = "Game";

		lastSecTime = Time.time + 5;
		Variables.Instance.hint = false;

        act = false;

        Variables.Instance.selectedSquare = null;
        // The selection marker is created again on every load of the scene and starts hidden.
        Variables.Instance.selectSQ = new GameObject("SelectSQ");
        Variables.Instance.selectSQ.AddComponent<SpriteRenderer>().sprite = Assets.Instance.selectSQ;
        Variables.Instance.selectSQ.SetActive(false);

        menu = GameObject.Find("MENU");
        GameObject.Find("UPMENU").transform.position = Cam.Instance.posUpMenu;
        GameObject.Find("DOWNMENU").transform.position = Cam.Instance.posDownMenu;
        GameObject.Find("UpRight").transform.localPosition = Cam.Instance.sdvigRight;
        GameObject.Find("UpLeft").transform.localPosition = Cam.Instance.sdvigLeft;
        GameObject.Find("DownRight").transform.localPosition = Cam.Instance.sdvigRight;
        GameObject.Find("DownLeft").transform.localPosition = Cam.Instance.sdvigLeft;
		
		field0 = GameObject.Find ("FIELD");
		txtNext = GameObject.Find ("TxtNext").GetComponent<TextMesh>();
		txtNextS = GameObject.Find ("TxtNextShadow").GetComponent<TextMesh>();
		Variables.Instance.timeLevelStart = Time.time;
		buttonNext = GameObject.Find("ButtonNext");
		buttonNextImg = buttonNext.GetComponent<SpriteRenderer>();
		buttonNext.SetActive(false);
		buttonSocial = GameObject.Find ("ButtonLeaderBoard");
		buttonMovie = GameObject.Find ("ButtonMovie");
		buttonHint = GameObject.Find("ButtonHint");
		buttonStore = GameObject.Find ("ButtonMoreHints");
		buttonRules = GameObject.Find ("ButtonRules");
						
		Variables.Instance.showedSQ = 0;
		Variables.Instance.levelComplete = false;

		TextMesh txtBoxTitle = GameObject.Find ("5x5").GetComponent<TextMesh> ();
		
		// numLevelsMax is the number of level nodes in this box; LevelNext1 compares currentLevel
		// with it to choose between the next level and the main menu.
		Variables.Instance.numLevelsMax = Assets.Instance.nodelist[Variables.Instance.currentBox].Count;
        
		txtBoxTitle.text = Variables.Instance.boxTitle[Variables.Instance.currentBox];
		txtBoxTitle.color = Variables.Instance.HexToRGB(Variables.Instance.colorTitle[Variables.Instance.currentBox]);
		
		Variables.Instance.maxXY = Variables.Instance.levelSize[Variables.Instance.currentBox];
		// maxSQ is the cell count, 25 for a 5-wide box, and every per-cell list is sized and
		// indexed by it.
		Variables.Instance.maxSQ = Variables.Instance.maxXY * Variables.Instance.maxXY;
		fieldScale = 1;
        // Boards wider than 5 are shrunk so they fill the width of a 5x5 board. For example, at 7
        // wide fieldScale is about 0.714. NewSquares scales the field by the same factor, so Pos stays
        // aligned.
        if (Variables.Instance.maxXY > 5) fieldScale = 5f / Variables.Instance.maxXY;

        Variables.Instance.spGame = this;
		Variables.Instance.layer = 0;
		Variables.Instance.numMoves = 0;

        pos0 = new Vector3(0f, 0f, 0f);
        txtNumLevel = GameObject.Find("NumLevel").GetComponent<TextMesh>();
		txtNumLevel.text = "level "+ Variables.Instance.currentLevel;
		
		
		// hintRate doubles the hint-timer speed in Update for box 0, where hints are nudged more often.
		hintRate = 1;
		if (Variables.Instance.currentBox == 0){
			buttonStore.SetActive(false);
			// The first level of box 0 opens RULES1 after 1 s. Box 0 hides the store button, and
			// every other box hides the rules button.
			if (Variables.Instance.currentLevel == 1) Invoke("ShowRules",1);
			hintRate = 2;
		}
		else buttonRules.SetActive(false);

		yield return new WaitForEndOfFrame ();
		NewSquares ();
		StartEnd ();
	}

	private void ShowRules(){
		Menu.Instance.Show ("RULES1");
	}

	/// <summary>
	/// Setting hint at once stops the hint timer in Update; the hint itself is applied 0.25 s later
	/// in ShowHint1.
	/// </summary>
	public void ShowHint(){
		Variables.Instance.hint = true;
		Invoke("ShowHint1",0.25f);
	}

	public void ShowHintConf(){
		Invoke("ShowHintConf1",0.5f);
	}

	/// <summary>
	/// Does the same as the box-0 branch of ShowHint1, half a second after the call, and also
	/// clears showHint.
	/// </summary>
	private void ShowHintConf1(){
		Variables.Instance.posSquares[Variables.Instance.selectedSquare.startNumPos].GetComponentInChildren<Square>().OnTouchEnter();
		Variables.Instance.selectedSquare.Unselect();
		Variables.Instance.showHint = false;
	}

	/// <summary>
	/// Without a selection the hint is cancelled and RULES4 is shown. In box 0 the hint applies at
	/// once by entering the slot whose index is the selected square's startNumPos, the cell where
	/// NewSquares created it and LoadLevelXML gave it its type; other boxes ask through CONFIRM
	/// first.
	/// </summary>
	private void ShowHint1(){
		if (Variables.Instance.selectedSquare == null) {
			Menu.Instance.Show ("RULES4");
			Variables.Instance.hint = false;
		}
		else if (Variables.Instance.currentBox == 0) {
			Variables.Instance.posSquares[Variables.Instance.selectedSquare.startNumPos].GetComponentInChildren<Square>().OnTouchEnter();
			Variables.Instance.selectedSquare.Unselect();
		}
		else Menu.Instance.Show ("CONFIRM");
	}

	/// <summary>
	/// Order matters: LoadLevelXML sets the types, fixNums and rndNums that SetNums and
	/// ShuffleSquares then read. A level number with no matching node sends the player back to
	/// SelectLevel.
	/// </summary>
	public void StartEnd(){
		if (!LoadLevelXML ()) {
			Application.LoadLevel ("SelectLevel");
			return;
		}

        SetNums ();
		ShuffleSquares ();

		// When hint or reload is set, the header and floor are snapped into place instead of
		// animated; reload is cleared below so the next normal load animates them again.
		if (Variables.Instance.hint || Variables.Instance.reload) {
			GameObject.Find ("HEAD").transform.localPosition = new Vector3 (0, 0,-5);
			GameObject.Find ("FLOOR").transform.localPosition = new Vector3 (0, 0,-5);	
		} else Invoke ("UpDownShow",0.75f);
		ShowSquares0 ();
		Invoke ("FDStart", 0.02f);

		Variables.Instance.reload = false;
	}

	/// <summary>
	/// Cycles background schemes by level through indices 4 to sh.Length-1, leaving the lower ones
	/// out; LevelComplete uses 3. For example with sh.Length 10, b0 is 6, level 1 gives 4, level 6
	/// gives 9 and level 7 wraps back to 4.
	/// </summary>
	private void FDStart(){
		int b0 = Assets.Instance.sh.Length - 4;
		int b = (Variables.Instance.currentLevel - 1) % b0 + 4;
		FonDown.Instance.StartSH (b);
		AudioManager.Instance.Play ("SoundFonGameStart");
	}
	
	private void UpDownShow(){
		AudioManager.Instance.Play ("SoundShowUpDown");
		GameObject.Find ("HEAD").GetComponent<Animation>().Play("HeadShow");
		GameObject.Find("FLOOR").GetComponent<Animation>().Play("FloorShow");	
	}

	private void UpDownHide(){
		AudioManager.Instance.Play ("SoundShowUpDown");
		GameObject.Find ("HEAD").GetComponent<Animation>().Play("HeadHide");
		GameObject.Find("FLOOR").GetComponent<Animation>().Play("FloorHide");	
	}

	/// <summary>
	/// Builds every per-cell list in the same row-major order, bottom row first, so index k means
	/// the same cell in posSquares, squaresDown, wayH and wayV. Each cell gets a slot object
	/// holding a new Square, an underlay under SQDOWN, and a right and an up connector, both
	/// hidden.
	/// </summary>
	public void NewSquares(){
        squares = new List<GameObject>();

		Variables.Instance.posSquares = new List<GameObject>();
		Variables.Instance.squaresDown = new List<GameObject>();
		Variables.Instance.numPos = new List<byte>();
		Variables.Instance.square = new List<Square>();
		Variables.Instance.wayV = new List<GameObject>();
		Variables.Instance.wayH = new List<GameObject>();
		Variables.Instance.wayVAnim = new List<Animation>();
		Variables.Instance.wayHAnim = new List<Animation>();
		Variables.Instance.wayVImg = new List<SpriteRenderer>();
		Variables.Instance.wayHImg = new List<SpriteRenderer>();

		field = GameObject.Find ("FIELDSIZE");
        parent = new GameObject("SQUARES");
        parent.transform.SetParent(field.transform);
		parent.transform.localPosition = new Vector3(0f, 0f, 0f);

		ways = new GameObject("WAYS");
		ways.transform.SetParent (field.transform);
		ways.transform.localPosition = new Vector3(0f, 0f, 0f);

		sqDown = new GameObject("SQDOWN");
		// SQDOWN sits at the screen point that Pos treats as the board centre.
		sqDown.transform.position = new Vector3 (320f, 480f, 2f);
		
		Vector3 posWay;
		Vector3 rotVector = new Vector3 (0, 0, 90);
        
        for (int i = 0; i < Variables.Instance.maxXY; i++) {
			for (int j = 0; j < Variables.Instance.maxXY; j++) {

				// Cells are 120 apart and centred on the parent: with maxXY 5, column 0 is at x
				// -240 and column 4 at 240. Each later slot's z is 0.02 lower, from -1 down to
				// -1.48 for 25 cells, so every slot has its own depth.
				posXYZ.x = (j - (Variables.Instance.maxXY - 1) / 2f) * 120; 
				posXYZ.y = (i - (Variables.Instance.maxXY - 1) / 2f) * 120; 
				posXYZ.z = -1f - (squares.Count / 50f);
				
                Variables.Instance.posSquares.Add (new GameObject ());
				Variables.Instance.posSquares.Last ().name = "SQ: " + (Variables.Instance.posSquares.Count - 1);
				Variables.Instance.posSquares.Last ().transform.SetParent (parent.transform);
				Variables.Instance.posSquares.Last ().transform.localPosition = posXYZ;

				squares.Add(Instantiate(Assets.Instance.square));
				squares.Last().name = "Square";
				squares.Last().transform.SetParent(Variables.Instance.posSquares.Last().transform);
				squares.Last().transform.localPosition = pos0;
				// numPos starts as the identity and startNumPos records the cell each square was
				// created at; ShuffleSquares changes neither.
				Variables.Instance.numPos.Add((byte) (squares.Count-1));

				Variables.Instance.square.Add (squares.Last().GetComponent<Square> ());
				Variables.Instance.square.Last().startNumPos = (byte) (squares.Count-1);

				Variables.Instance.squaresDown.Add(new GameObject("sqDown"));
				Variables.Instance.squaresDown.Last().transform.SetParent(sqDown.transform);
				posXYZ.z = 1.0f;
				Variables.Instance.squaresDown.Last().transform.localPosition = posXYZ;

				Variables.Instance.wayH.Add (Instantiate (Assets.Instance.way));
				Variables.Instance.wayH.Last ().name = "WayH: " + (Variables.Instance.posSquares.Count - 1);
				Variables.Instance.wayH.Last ().gameObject.SetActive (false);
				Variables.Instance.wayHImg.Add (Variables.Instance.wayH.Last ().GetComponent<SpriteRenderer> ());
				Variables.Instance.wayHImg.Last ().sprite = Assets.Instance.wayImg;
				Variables.Instance.wayHAnim.Add (Variables.Instance.wayH.Last ().GetComponent<Animation> ());
				
				// wayH sits halfway to the right neighbour and is rotated 90 degrees; wayV sits
				// halfway to the neighbour above. Connectors in the last column and top row are
				// created too, but ShowSquareWay keeps them off.
				posWay.x = Variables.Instance.posSquares.Last ().transform.localPosition.x + 60;
				posWay.y = Variables.Instance.posSquares.Last ().transform.localPosition.y;
				posWay.z = 1;

				Variables.Instance.wayH.Last ().transform.SetParent (ways.transform);
				Variables.Instance.wayH.Last ().transform.localPosition = posWay;
				Variables.Instance.wayH.Last ().transform.Rotate (rotVector);

				Variables.Instance.wayV.Add (Instantiate (Assets.Instance.way));
				Variables.Instance.wayV.Last ().name = "WayV: " + (Variables.Instance.posSquares.Count - 1);
				Variables.Instance.wayV.Last ().gameObject.SetActive (false);
				Variables.Instance.wayVImg.Add (Variables.Instance.wayV.Last ().GetComponent<SpriteRenderer> ());
				Variables.Instance.wayVImg.Last ().sprite = Assets.Instance.wayImg;
				Variables.Instance.wayVAnim.Add (Variables.Instance.wayV.Last ().GetComponent<Animation> ());
				
				posWay.y = Variables.Instance.posSquares.Last ().transform.localPosition.y + 60;
				posWay.x = Variables.Instance.posSquares.Last ().transform.localPosition.x;
				posWay.z = 1;
				
				Variables.Instance.wayV.Last ().transform.SetParent (ways.transform);
				Variables.Instance.wayV.Last ().transform.localPosition = posWay;
			}
		}
        if (Variables.Instance.maxXY > 5)
        {
			// This is the same 5/maxXY factor as fieldScale, so the field and the underlay scale together.
			field.transform.localScale = new Vector3(5f / Variables.Instance.maxXY,5f / Variables.Instance.maxXY,1);
			sqDown.transform.localScale = field.transform.localScale;
        }
    }

    /// <summary>
    /// rndNums maps slot to square index: square i is parented to the slot where i appears. With
    /// hint set, the identity is used, so every square stays in the cell it was created in.
    /// </summary>
    private void ShuffleSquares()
    {
		if (Variables.Instance.rndNums == null || Variables.Instance.hint) {
			Variables.Instance.rndNums = new List <byte> ();
			for (byte i = 0; i < Variables.Instance.maxSQ; i++)
				Variables.Instance.rndNums.Add (i);
		}

		// Each fixed square is swapped into its own slot. Example: rndNums [2,0,1] with square 0
		// fixed finds 0 at index 1, which takes the 2 from slot 0, giving [0,2,1]. A slot already
		// holding its own fixed index is never the swap target, so earlier fixed squares stay put.
		for (byte i = 0; i < Variables.Instance.maxSQ; i++)
			if (fixNums [i]) {
				int nextIndex = Variables.Instance.rndNums.FindIndex (x => x == i);
				Variables.Instance.rndNums [nextIndex] = Variables.Instance.rndNums [i];
				Variables.Instance.rndNums [i] = i;
			}
			
		for (int i = 0; i < Variables.Instance.maxSQ; i++) {
			squares [i].transform.SetParent (Variables.Instance.posSquares [Variables.Instance.rndNums.FindIndex (x => x == i)].transform);
			squares [i].transform.localPosition = pos0;
        }
    }
    
	/// <summary>
	/// Turns off all four connectors touching cell nSq: its own right and up ones, the left
	/// neighbour's right one unless in the first column, and the lower neighbour's up one unless in
	/// the bottom row.
	/// </summary>
	public void HideSquareWay(int nSq){
		Variables.Instance.wayV [nSq].SetActive (false);
		Variables.Instance.wayH [nSq].SetActive (false);
		if (nSq % Variables.Instance.maxXY != 0)
			Variables.Instance.wayH [nSq - 1].SetActive (false);
		if (nSq > Variables.Instance.maxXY - 1) 
			Variables.Instance.wayV [nSq - Variables.Instance.maxXY].SetActive (false);
	}

    /// <summary>
    /// nSq is a board position, and numPos turns it into a square. Only the right and upward
    /// connectors are handled, so calling this for every position covers each adjacent pair once.
    /// Types 0 and 9 never link, and a selected square links nothing.
    /// </summary>
    public void ShowSquareWay(int nSq)
    {
        sq = Variables.Instance.square[Variables.Instance.numPos[nSq]];
        if (sq.type == 0 || sq.type == 9) return;
		if (sq.selected) return;

		if ((nSq + 1) % Variables.Instance.maxXY != 0) {
            sqRight = Variables.Instance.square[Variables.Instance.numPos[nSq + 1]];
			// A link needs equal absolute types, so a negative fixed square joins positive squares
			// of the same magnitude. This only turns connectors on; one turns off here only on the
			// board edge, elsewhere through HideSquareWay. wayNums rises on both squares, so each
			// ends with its number of linked neighbours.
			if (Mathf.Abs (sq.type) != 0)
			if (!sqRight.selected) 
                if (Mathf.Abs(sq.type) == Mathf.Abs(sqRight.type)) 
                if (!sq.moving && !sqRight.moving) {
					Variables.Instance.wayHImg [nSq].color = sq.color;
                    if (!Variables.Instance.wayH[nSq].activeSelf)
                    {
                        Variables.Instance.wayH[nSq].SetActive(true);
                        Variables.Instance.wayHAnim[nSq].Play("WayScale");
                        soundJoin = true;
                    }
					sq.wayNums++;
                    sqRight.wayNums++;
                }
        }
        else Variables.Instance.wayH[nSq].SetActive(false);
                
		if (nSq < Variables.Instance.maxSQ - Variables.Instance.maxXY) {
            sqUp = Variables.Instance.square[Variables.Instance.numPos[nSq + Variables.Instance.maxXY]];
			if (Mathf.Abs (sq.type) != 0)
			if (!sqUp.selected)
                if (Mathf.Abs(sq.type) == Mathf.Abs(sqUp.type))
                if (!sq.moving && !sqUp.moving) {
					Variables.Instance.wayVImg [nSq].color = sq.color;
                    if (!Variables.Instance.wayV[nSq].activeSelf)
                    {
                        Variables.Instance.wayV[nSq].SetActive(true);
                        Variables.Instance.wayVAnim[nSq].Play("WayScale");
                        soundJoin = true;
                    }
					sq.wayNums++;
                    sqUp.wayNums++;
                }
        }
        else Variables.Instance.wayV[nSq].SetActive(false);
    }

    public void PlayWayScaleLoop()
    {
        for (int i = 0; i < Variables.Instance.maxSQ; i++)
        {
            if (Variables.Instance.wayH[i].activeSelf) Variables.Instance.wayHAnim[i].Play("ScaleLoop");
            if (Variables.Instance.wayV[i].activeSelf) Variables.Instance.wayVAnim[i].Play("ScaleLoop");
        }
    }

    /// <summary>
    /// Polls every 0.05 s until showedSQ reaches maxSQ, so links are drawn only after every square
    /// has been revealed.
    /// </summary>
    private void ShowWays0()
    {
        if (Variables.Instance.showedSQ < Variables.Instance.maxSQ) Invoke("ShowWays0", 0.05f);
        else ShowWays();
    }

    /// <summary>
    /// Rebuilds the link counts from scratch: wayNums is zeroed, ShowSquareWay runs for every
    /// position, and then squares that are complete, not moving and not selected are counted.
    /// </summary>
    public void ShowWays()
    {
		if (Variables.Instance.levelComplete) return;
		if (Variables.Instance.showedSQ < Variables.Instance.maxSQ) return;
        
        Variables.Instance.squareComplete = 0;
        soundJoin = false;
        
        for (int i = 0; i < Variables.Instance.maxSQ; i++)
			Variables.Instance.square[Variables.Instance.numPos[i]].wayNums = 0;
        
		for (int i0 = 0; i0 < Variables.Instance.maxSQ; i0++)
            ShowSquareWay(i0);
		
		for (int i0 = 0; i0 < Variables.Instance.maxSQ; i0++) {
			sq = Variables.Instance.square[Variables.Instance.numPos[i0]];
				if (sq.sqComplete && !sq.moving && !sq.selected)
					Variables.Instance.squareComplete ++;
		}
		// UnityEngine.Random.Range with int arguments excludes the maximum, so b is 1, 2 or 3.
		// PlayWayScaleLoop runs just after the 0.2 s sound window and switches every active
		// connector to its loop.
		if (soundJoin && lastSoundSQJoin < Time.time) {
			int b = Mathf.RoundToInt (UnityEngine.Random.Range (1, 4));
			AudioManager.Instance.Play ("SoundSQJoin" + b.ToString ());
			lastSoundSQJoin = Time.time + 0.2f;
			Invoke ("PlayWayScaleLoop", 0.21f);
		}
				
		// levelComplete is set now so later ShowWays calls return at once; LevelComplete itself
		// runs 0.25 s later.
		if (Variables.Instance.squareComplete == Variables.Instance.maxSQ) {
			AudioManager.Instance.Play ("SoundHint");
			Variables.Instance.levelComplete = true;
			Invoke ("LevelComplete", 0.25f);
        } 
        act = true;

		// The first ShowWays outside box 0 while freeHints is false grants 3 hints and resets
		// timeInGame.
		if (!Variables.Instance.freeHints && Variables.Instance.currentBox > 0) {
			Variables.Instance.timeInGame = 0;
			Variables.Instance.freeHints = true;
			Variables.Instance.AddHints (3);
		}
    }
    
	private void LevelComplete(){
		Variables.Instance.lastTime = Time.time + 3f;
		buttonHint.SetActive (false);
		buttonNext.SetActive(true);
		int b = Variables.Instance.rnd.Next();
		txtNext.text = Variables.Instance.txtNext [b];
		txtNextS.text = Variables.Instance.txtNext [b];
		buttonNext.GetComponent<Animation> ().Play ("ShowButtonPlay");
		buttonNext.GetComponent<SpriteRenderer>().color = FonDown.Instance.color1;
        lastSecTime = Time.time + 1f;
        nextAnim = true;
        AudioManager.Instance.Play("SoundGameEnd");
		if (b == 0) AudioManager.Instance.Play ("SoundLaughter");
		Variables.Instance.levelComplete = true;
		
		// The next level unlocks only when this is the highest open level in the box, so replaying
		// an older level changes nothing; Save runs afterwards so the unlock is stored.
		if (Variables.Instance.currentLevel == Variables.Instance.openLevesPack [Variables.Instance.currentBox])
			Variables.Instance.openLevesPack [Variables.Instance.currentBox]++;

		Variables.Instance.Save ();

		Dictionary<string, object> parameters = new Dictionary<string, object>();
		parameters.Add("BoxNum",Variables.Instance.currentBox);
		parameters.Add("LevelNum",Variables.Instance.currentLevel);
		parameters.Add("Time",Mathf.RoundToInt (Time.time - Variables.Instance.timeLevelStart));
		parameters.Add("Moves",Variables.Instance.numMoves);
		Analytics.CustomEvent("LevelComplete-8", parameters);

		// score counts the unlocked levels beyond the first in every box. For example
		// openLevesPack values of 13 and 14 give 12 + 13 = 25, one of the achievement values
		// below.
		Variables.Instance.score = 0;
		for (int i = 0; i < Variables.Instance.openLevesPack.Length; i++)
			Variables.Instance.score += Variables.Instance.openLevesPack [i] - 1;
		
		switch (Variables.Instance.score) {
		case 25: Cam.Instance.NewAchievment1();break;
		case 50: Cam.Instance.NewAchievment1();break;
		case 100:Cam.Instance.NewAchievment1();break;
		case 150:Cam.Instance.NewAchievment1();break;
		case 200:Cam.Instance.NewAchievment1();break;
		case 300:Cam.Instance.NewAchievment1();break;
		case 400:Cam.Instance.NewAchievment1();break;
		case 500:Cam.Instance.NewAchievment1();break;
		case 600:Cam.Instance.NewAchievment1();break;
		case 700:Cam.Instance.NewAchievment1();break;
		case 125:
				Dictionary<string, object> parametersR = new Dictionary<string, object>();
				parametersR.Add("Name","RateWindow");
				parametersR.Add("BoxNum",Variables.Instance.currentBox);
				parametersR.Add("LevelNum",Variables.Instance.currentLevel);
				Analytics.CustomEvent("Event", parametersR);
			Menu.Instance.Show("RATE");
			break;
		// Only scores that are not milestones or 125 add this level's seconds to timeInGame. Past
		// 100 the tally resets and the theme music restarts, and unless ads are removed BigAds is
		// logged and an ad shows 1.3 s later outside the editor.
		default:
			Variables.Instance.timeInGame += Mathf.RoundToInt (Time.time - Variables.Instance.timeLevelStart);
			if (Variables.Instance.timeInGame > 100) {
				Music.Instance.PlayMusicTheme();
				Variables.Instance.timeInGame = 0;
				if (!Variables.Instance.adsRemoved) {
					Dictionary<string, object> parameters1 = new Dictionary<string, object>();
					parameters1.Add("BoxNum",Variables.Instance.currentBox);
					parameters1.Add("LevelNum",Variables.Instance.currentLevel);
					Analytics.CustomEvent("BigAds", parameters1);
					if(!Variables.Instance.editor)
						Invoke ("ShowAds",1.3f);
				}
			}
		break;
		}
		// FlashSQ tells every square the level is done and plays the field's GetBox animation; the
		// field's loop animation follows 0.25 s later.
		FlashSQ();
		Invoke("FinAnim",0.25f);
		FonDown.Instance.StartSH (3);
		FonDown.Instance.lc = true;
    }
	private void ShowAds(){
		Cam.Instance.ShowAds ();
	}

	private void FinAnim() {
		field0.GetComponent<Animation>().Play("CompleteScaleLoop");
	}
    
    public void FlashSQ()
    {
		field0.GetComponent<Animation>().Play("GetBox");        
        for (int i = 0; i < Variables.Instance.maxSQ; i++)
            Variables.Instance.square[Variables.Instance.numPos[i]].LevelComplete();
        ShowWays();
    }
    
	/// <summary>
	/// Pushing lastSecTime 10 s ahead keeps a running Next blink from ending, with its animation
	/// and ButtonCloudLoad, before the scene changes about 1 s later.
	/// </summary>
	public void LevelNext()
    {
        buttonNext.GetComponent<Animation>().Play("ShowButtonPlay");
		lastSecTime = Time.time + 10;
		field0.GetComponent<Animation>().Play("SizeField");
		AudioManager.Instance.Play ("SoundNextLevel");
        Invoke("LevelNext1", 0.5f);
    }
    
	private void LevelNext1() {
		// act works as a one-shot guard: it is cleared at the end, so a second queued call does
		// nothing.
		if (!act)
			return;
		// After a hint the same level reloads with reload set, so StartEnd skips the header
		// animation. Otherwise the level advances, or after the last one, for example level 30 of
		// 30, LevelNext3 returns to the main menu.
		if (Variables.Instance.hint) {
			Variables.Instance.hint = false;
			Variables.Instance.reload = true;
			Application.LoadLevel ("Game");
		}
		else {
			UpDownHide ();
			if (Variables.Instance.currentLevel < Variables.Instance.numLevelsMax) {
				Variables.Instance.currentLevel++;
				Dictionary<string, object> parameters = new Dictionary<string, object>();
				parameters.Add("BoxNum",Variables.Instance.currentBox);
				parameters.Add("LevelNum",Variables.Instance.currentLevel);
				Analytics.CustomEvent("Level", parameters);
				Invoke ("LevelNext2", 0.5f);
			}
			else Invoke ("LevelNext3", 0.5f);
		}
		act = false;
	}
    
	private void LevelNext2() {
		Application.LoadLevel ("Game");
	}

    /// <summary>
    /// Reloads the same scene after 0.4 s without setting reload.
    /// </summary>
    public void Reload()
    {
        Invoke("Reload2", 0.4f);
    }

    private void Reload2()
    {
        Application.LoadLevel("Game");
    }

	private void LevelNext3(){
		Music.Instance.PlayMusicMenu ();
		Application.LoadLevel ("MainMenu");
	}

	public void BackSelectLevel(){
		Invoke("BackSelectLevel1",0.4f);
	}

	public void BackSelectLevel1(){
		UpDownHide ();
		Invoke ("BackSelectLevel2", 0.5f);
	}

	private void BackSelectLevel2 () {
		Application.LoadLevel ("SelectLevel");
	}
    
    /// <summary>
    /// Works on square[] by index, which is the layout as loaded before shuffling. Each square gets
    /// its number of same-magnitude neighbours among left, right, below and above, from 0 to 4. For
    /// example cell 0 of a 5-wide board checks only cells 1 and 5.
    /// </summary>
    private void SetNums()
    {
		for (byte i = 0; i < Variables.Instance.maxSQ; i++) {
            byte num = 0;
			if (i % Variables.Instance.maxXY != 0)
				if (Mathf.Abs (Variables.Instance.square [i - 1].type) == Mathf.Abs (Variables.Instance.square [i].type))
					num++;
			if ((i + 1) % Variables.Instance.maxXY != 0)
				if (Mathf.Abs (Variables.Instance.square [i + 1].type) == Mathf.Abs (Variables.Instance.square [i].type))
					num++;
			if (i > Variables.Instance.maxXY - 1)
				if (Mathf.Abs (Variables.Instance.square [i - Variables.Instance.maxXY].type) == Mathf.Abs (Variables.Instance.square [i].type))
					num++;
			if (i < Variables.Instance.maxSQ - Variables.Instance.maxXY)
				if (Mathf.Abs (Variables.Instance.square [i + Variables.Instance.maxXY].type) == Mathf.Abs (Variables.Instance.square [i].type))
					num++;
						
			Variables.Instance.square [i].SetNum (num);
        }
    }

    public void ShowSquares0() {
        Invoke("ShowSquares", 0.75f);
    }

    public void ShowSquares()
    {
        for (int i = 0; i < Variables.Instance.maxSQ; i++)
            Variables.Instance.square[i].Show();
        ShowWays0();
    }

    /// <summary>
    /// Maps each layout character to the same types as the switch in LoadLevelXML: digits keep
    /// their value, and a to g give -1 to -7.
    /// </summary>
    private static Dictionary<string, int> ja = new Dictionary<string, int>() { { "0",0 }, { "1",1 }, { "2",2 }, { "3",3 }, { "4",4 }, { "5",5 }, { "6",6 }, { "7",7 }, { "a",-1 }, { "b",-2 }, { "c",-3 }, { "d",-4 }, { "e",-5 }, { "f",-6 }, { "g",-7 }, { "9",9 } };

    /// <summary>
    /// Finds the level node whose n attribute equals currentLevel and returns false if none does.
    /// Its children are an optional slot order, then two 1-based colour indices, then maxXY rows of
    /// type characters.
    /// </summary>
    private bool LoadLevelXML()
    {
        XmlNodeList nodelist = Assets.Instance.nodelist[Variables.Instance.currentBox];
        string colorLevel;

        sbyte type = 0;
        fixNums = new List<bool>();
        int y = Variables.Instance.maxXY;
		int p = 2;

        foreach (XmlNode level in nodelist)
            if (level.Attributes.GetNamedItem("n").Value == Variables.Instance.currentLevel.ToString())
            {
                    // More than maxXY + 2 children means the first child is a stored
                    // comma-separated slot order, so p moves to 3; otherwise the slots are
                    // shuffled at random. For example with maxXY 5, 8 children use the stored
                    // order and 7 are shuffled.
                    if (level.ChildNodes.Count > y + p) {
                        p++;
						Variables.Instance.rndNums = new List <byte> ();
						foreach (string s in level.ChildNodes[0].InnerText.Split(',')) Variables.Instance.rndNums.Add (Convert.ToByte(s));
					}
                    else {
						Variables.Instance.rndNums = new List <byte> ();
						for (byte i1 = 0; i1 < Variables.Instance.maxSQ; i1++)
							Variables.Instance.rndNums.Add (i1);
						Shuffle(Variables.Instance.rndNums);
					}
				Variables.Instance.color1 = Variables.Instance.colors[(byte)Convert.ToInt16(level.ChildNodes[p-2].InnerText)-1];
				Variables.Instance.color2 = Variables.Instance.colors[(byte)Convert.ToInt16(level.ChildNodes[p-1].InnerText)-1];
					
					
                    // Rows are read from the last child back, so the last child is board row 0 at
                    // the bottom: with maxXY 5, p 2 and 7 children, child 6 fills positions 0 to 4
                    // and child 2 fills 20 to 24, which keeps fixNums in position order.
                    for (int i = level.ChildNodes.Count - 1; i >= p ; i--) {
                        colorLevel = level.ChildNodes[i].InnerText;
                        for (int j = 0; j < colorLevel.Length; j++) {
							numPos = (byte) (y * (y - 1 - i + p) + j);
							// An unrecognised character falls to default and reuses the previous
							// character's type, or 0 at the start.
							switch (colorLevel[j].ToString()) {
                                case "0": type = 0; break;
                                case "1": type = 1; break;
                                case "2": type = 2; break;
                                case "3": type = 3; break;
                                case "4": type = 4; break;
                                case "5": type = 5; break;
                                case "6": type = 6; break;
                                case "7": type = 7; break;
                                case "a": type = -1; break;
                                case "b": type = -2; break;
                                case "c": type = -3; break;
                                case "d": type = -4; break;
                                case "e": type = -5; break;
                                case "f": type = -6; break;
                                case "g": type = -7; break;
                                case "9": type = 9; break;
                                default: break;
                            }
							Variables.Instance.square [numPos].SetType (type);
							Variables.Instance.square [numPos].numPos = numPos;
							if (type <= 0)fixNums.Add (true);
							else fixNums.Add (false);
                        }
                    }
                return true;
            }

        return false;
    }

    /// <summary>
    /// Fisher–Yates shuffle in place: working down from the end, each index swaps with a random
    /// index at or below it. A new System.Random is created on every call.
    /// </summary>
    public void Shuffle<T>(IList<T> list)  
    {  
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
}
