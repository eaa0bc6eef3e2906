/*
 * Drives a paged chapter menu: a "Screen" object slides sideways between pages, moved by touch
 * drags or by the arrow buttons, and FixedUpdate eases it into place. Start builds one indicator
 * square per page and unlocks chapter buttons by the total of completed levels. It then shows the
 * background, the buttons and the header and floor on timed Invokes. chapterCurrent runs from 0
 * down to -(pages-1). Its negation indexes the indicator lists, and chapterCurrent*sdX gives the
 * screen's target x. Picking an unlocked chapter hides the menu and loads the "SelectLevel" scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class SPMainMenu : MonoBehaviour
{
	GameObject[] buttonPlay;
	GameObject[] imgPlay, imgLock;
	/// <summary>
	/// Unlock flag for each chapter, filled in Start; PressButtonPlay checks it before opening a
	/// chapter.
	/// </summary>
	bool[] acess;

	public GameObject screen;
	GameObject buttonTools;
	TextMesh txtTotal;
	int rnd123;
	Color tempColor;
	Vector2 mouseXY, posXY, startPos, _posXY;
	/// <summary>
	/// True while FixedUpdate eases the screen from startPos toward endPos.
	/// </summary>
	bool sdvig = false;
	/// <summary>
	/// Becomes true once a drag passes 5 units horizontally; until then OnTouchMove leaves the
	/// screen still.
	/// </summary>
	bool moving = false;
	public bool pressMouse = false;
	float timeStart, time;
	int speed = 7;
	int chapters = 8;
	int pages = 2; // страниц с ячейками
	
	int xMax = 0;
	int dX, dY;
	/// <summary>
	/// Width of one page in local units, so page 1 (chapterCurrent -1) sits at x = -680.
	/// </summary>
	int sdX = 680;
	Vector3 newEndPoin;
	Vector3 endPos;
	List<SpriteRenderer> sqCh;
	List<GameObject> sqGo;
	
	public int chapterCurrent;
	
	/// <summary>
	/// The Lerp factor is elapsed time * speed, so with speed 7 the slide reaches endPos after
	/// about 0.14 s. Lerp clamps the factor, so the screen stays at endPos after that.
	/// </summary>
	void FixedUpdate() {
		if(sdvig) {
			time = Time.time - timeStart;
			
			newEndPoin.y = endPos.y;

			newEndPoin.x = Mathf.Lerp(startPos.x, endPos.x, time * speed); 
				
			newEndPoin.z = endPos.z;
			screen.transform.localPosition = newEndPoin;
				
			// Snapping within 1 unit ends the slide exactly on endPos and clears the shared
			// sdvigChapters flag.
			if (Mathf.Abs(screen.transform.localPosition.x-endPos.x) < 1) {
				screen.transform.localPosition = endPos;
				sdvig = false;
				Variables.Instance.sdvigChapters = false;
			}
		}
	}
	
	/// <summary>
	/// The anchor is recorded only on the first down, so repeated downs during one press keep drag
	/// offsets relative to the original touch point.
	/// </summary>
	public void OnTouchDown(Vector2 _mouseXY) {
		if (!pressMouse) {
			pressMouse = true;
			
			mouseXY = _mouseXY;
			posXY = screen.transform.localPosition;
		}
		
		Variables.Instance.lastTime = Time.time + 1.0f;
	}
	
	/// <summary>
	/// Dims the current indicator (alpha 0.3, scale 0.7) and steps one page toward more negative
	/// indices. At the last page the index is clamped, so no sound or slide starts, and showColor
	/// re-highlights the same indicator.
	/// </summary>
	public void ButtonRight() {
		startPos = screen.transform.localPosition;

		tempColor = sqCh[-chapterCurrent].color;
		tempColor.a = 0.3f;
		sqCh[-chapterCurrent].color = tempColor;
		sqGo[-chapterCurrent].transform.localScale = new Vector3(0.7f,0.7f,1.0f);
		
		chapterCurrent--;
		if (chapterCurrent < -(pages-1)){
			chapterCurrent = -(pages-1);
		}
		else {
			
			// The integer overload of Random.Range excludes the upper bound, so this picks one of
			// SoundSQMove1 to SoundSQMove3.
			rnd123 = Mathf.RoundToInt(Random.Range(1,4));
			AudioManager.Instance.Play("SoundSQMove"+rnd123.ToString()); 
			
			endPos.x = chapterCurrent*sdX;
			timeStart = Time.time;
			sdvig = true;
			
			Variables.Instance.lastTime = Time.time + 1.0f;
		}
		
		showColor(1);
	}
	
	/// <summary>
	/// Mirror of ButtonRight: steps toward page 0 and clamps there.
	/// </summary>
	public void ButtonLeft() {
		startPos = screen.transform.localPosition;
		
		tempColor = sqCh[-chapterCurrent].color;
		tempColor.a = 0.3f;
		sqCh[-chapterCurrent].color = tempColor;
		sqGo[-chapterCurrent].transform.localScale = new Vector3(0.7f,0.7f,1.0f);
		
		chapterCurrent++;
		if (chapterCurrent > 0) {
			chapterCurrent = 0;
		}
		else {
			
			rnd123 = Mathf.RoundToInt(Random.Range(1,4));
			AudioManager.Instance.Play("SoundSQMove"+rnd123.ToString()); 
			
			endPos.x = chapterCurrent*sdX;
			timeStart = Time.time;
			sdvig = true;
			
			Variables.Instance.lastTime = Time.time + 1.0f;
		}
		
		showColor(2);
	}
	
	/// <summary>
	/// dX is the touch-down x minus the release x, so a positive value means the finger moved left.
	/// For example, down at 400 and up at 350 gives dX 50, which moves chapterCurrent from 0 to -1
	/// and sets the target to -680.
	/// </summary>
	public void OnTouchUp(Vector2 _mouseXY) {
		if (pressMouse) {
			pressMouse = false;
			moving = false;
			
			dX = (int)(mouseXY.x - _mouseXY.x);
			startPos = screen.transform.localPosition;
			// endPos starts as a copy of the current position, so y and z are kept and only x is
			// retargeted below.
			endPos = startPos;
			if (dX > 25) {
				tempColor = sqCh[-chapterCurrent].color;
				tempColor.a = 0.3f;
				sqCh[-chapterCurrent].color = tempColor;
				sqGo[-chapterCurrent].transform.localScale = new Vector3(0.7f,0.7f,1.0f);
				
				chapterCurrent--;
				if (chapterCurrent < -(pages-1)){
					chapterCurrent = -(pages-1);
				}

				rnd123 = Mathf.RoundToInt(Random.Range(1,4));
				AudioManager.Instance.Play("SoundSQMove"+rnd123.ToString()); 
				
				showColor(1);
			}
			else
			if (dX < -25) {
				tempColor = sqCh[-chapterCurrent].color;
				tempColor.a = 0.3f;
				sqCh[-chapterCurrent].color = tempColor;
				sqGo[-chapterCurrent].transform.localScale = new Vector3(0.7f,0.7f,1.0f);
				
				chapterCurrent++;
				if (chapterCurrent > 0){
					chapterCurrent = 0;
				}
				
				rnd123 = Mathf.RoundToInt(Random.Range(1,4));
				AudioManager.Instance.Play("SoundSQMove"+rnd123.ToString()); 
				
				showColor(2);
			}
			
			// A slide always starts here, so a drag of 25 units or less snaps back to the current
			// page.
			endPos.x = chapterCurrent*sdX;
			timeStart = Time.time;
			sdvig = true;
		}
		
		Variables.Instance.lastTime = Time.time + 1.0f;
	}
	
	public void OnTouchMove(Vector2 _mouseXY) {
		// Until moving is set, dX is measured from the touch-down point. Once it passes 5,
		// mouseXY.x is reset to the current x, so the screen does not jump by the threshold.
		dX = (int)(mouseXY.x - _mouseXY.x);
		dY = (int)(mouseXY.y - _mouseXY.y);
		if (moving) {
			
			// A drag over 25 units on either axis clears selectBox, which PressButtonPlay
			// requires, so a swipe does not count as pressing a chapter.
			if ((Variables.Instance.selectBox)&&((Mathf.Abs(dX) > 25) || (Mathf.Abs(dY) > 25))) {
				Variables.Instance.selectBox = false;
			}
			
			_posXY = posXY;
			_posXY.x = _posXY.x - dX;
			screen.transform.localPosition = _posXY;
		} else {
			
			if (Mathf.Abs(dX) > 5) {
				
				mouseXY.x = _mouseXY.x;
				moving = true;
			}
		}
		
		Variables.Instance.lastTime = Time.time + 1.0f;
	}

	IEnumerator Start()
	{
		Variables.Instance.lastTime = Time.time + 3.0f;
		Variables.Instance.windowName = "MainMenu";
		
		GameObject.Find("UPMENU").transform.position = Cam.Instance.posUpMenu;
		GameObject.Find("DOWNMENU").transform.position = Cam.Instance.posDownMenu;
		GameObject.Find("UpRight").transform.localPosition = Cam.Instance.sdvigRight;
		GameObject.Find("UpLeft").transform.localPosition = Cam.Instance.sdvigLeft;
		GameObject.Find("DownRight").transform.localPosition = Cam.Instance.sdvigRight;
		GameObject.Find("DownLeft").transform.localPosition = Cam.Instance.sdvigLeft;
		
		screen = GameObject.Find("Screen");
		
		sqCh = new List<SpriteRenderer>();
		sqGo = new List<GameObject>();
		
		txtTotal = GameObject.Find("TxtTotal").GetComponent<TextMesh>();
		int total = 0, complete = 0;
		// complete adds openLevesPack[a]-1 for every pack, so a pack value of 1 adds nothing.
		for (int a = 0; a < Variables.Instance.openLevesPack.Length; a++) {
			complete += (Variables.Instance.openLevesPack[a]-1);
			total += Assets.Instance.nodelist[a].Count;
		}
		txtTotal.text = complete.ToString()+"l";
		
		// Chapters 0–3 open the menu on page 0, and higher ones open it on page -1.
		if (Variables.Instance.currentBox < 4) {
			chapterCurrent = 0;
		} else {
			chapterCurrent = -1;
		}
		
		endPos = screen.transform.localPosition;
		endPos.x = chapterCurrent * sdX;
		
		screen.transform.localPosition = endPos;
		
		buttonTools = GameObject.Find("ButtonTools");
		
		int levelsComplete = 0;
		// For each chapter this writes "done/total" into its TxtNum label, with negative counts
		// shown as 0.
		for (int i = 0; i <= chapters; i++) {

			if (i < chapters) {
				levelsComplete = Variables.Instance.openLevesPack[i]-1;
			}
			if (levelsComplete < 0) {
				levelsComplete = 0;
			}
			
			if (i < chapters) {
				string txtScore = levelsComplete.ToString()+"/"+Assets.Instance.nodelist[i].Count.ToString();
    			GameObject.Find("TxtNum"+i.ToString()).GetComponent<TextMesh>().text = txtScore;
			}
		}
		
		for (int i = 0; i < pages; i++) {
			
			sqGo.Add(new GameObject());
			sqGo.Last().transform.SetParent(GameObject.Find("FLOOR").transform);
			// For pages=2 the squares land at x = -25 and x = 25, spaced 50 apart and centred on
			// the floor.
			sqGo.Last().transform.localPosition = new Vector3(50f*(i-1)-50f*(pages-2)/2f+25f,0,-1);
			
			sqCh.Add(sqGo.Last().AddComponent<SpriteRenderer>());
			sqCh.Last().sprite = Assets.Instance.squareChapter;
			tempColor = Variables.Instance.HexToRGB(Variables.Instance.boxColors[i]);
			tempColor.a = 0.3f;
			sqCh.Last().color = tempColor;
			sqGo.Last().transform.localScale = new Vector3(0.7f,0.7f,1.0f);
		}
		
		buttonPlay = new GameObject[chapters+1];
		imgPlay = new GameObject[chapters+1];
		imgLock = new GameObject[chapters+1];
		acess = new bool[chapters+1];
		
		for (int a = 0; a <= chapters; a++) {
			buttonPlay[a] = GameObject.Find("ButtonSelectBox"+a.ToString());
			imgPlay[a] = GameObject.Find("Play"+a.ToString());
			imgLock[a] = GameObject.Find("Lock"+a.ToString());
			
			bool bP = false;
			// Unlock thresholds on complete: chapter 0 always, then 25, 50, 100, 200, 300, 400 and
			// 500. For example, complete 120 unlocks chapters 0 through 3.
			switch(a){
				case 0:
					if (complete >= (0)) {
						bP = true;
					}
				break;
				case 1:
					if (complete >= (25)) {
						bP = true;
					}
				break;
				case 2:
					if (complete >= (50)) {
						bP = true;
					}
				break;
				case 3:
					if (complete >= (100)) {
						bP = true;
					}
				break;
				case 4:
					if (complete >= (200)) {
						bP = true;
					}
				break;
				case 5:
					if (complete >= (300)) {
						bP = true;
					}
				break;
				case 6:
					if (complete >= (400)) {
						bP = true;
					}
				break;
				case 7:
					if (complete >= (500)) {
						bP = true;
					}
				break;
			}
			
			if (a < chapters) {
				acess[a] = bP;
				imgPlay[a].SetActive(bP);
				imgLock[a].SetActive(!bP);
				
				if (!bP) {
					// Locked buttons are tinted dark grey, and their second text is tinted a
					// lighter grey.
					buttonPlay[a].GetComponent<SpriteRenderer>().color = new Color32(61,61,61,255);
					buttonPlay[a].GetComponentsInChildren<TextMesh>()[0].color = new Color32(61,61,61,255);
					buttonPlay[a].GetComponentsInChildren<TextMesh>()[1].color = new Color32(161,161,161,255);
				}
				
				// Every configured button starts inactive; ShowButtonPlay activates and animates
				// them later.
				buttonPlay[a].SetActive(false);
			}
		}

		yield return new WaitForEndOfFrame();
		
		ShowFon();
		ShowPacks();
		
		showColor(1);
		
		Variables.Instance.spMainMenu = this;
		Variables.Instance.color1 = "000000";
		Variables.Instance.color2 = "ffffff";

		Cam.Instance.NewAchievment0();
	}
	
	/// <summary>
	/// Highlights the indicator for chapterCurrent (alpha 1, scale 1), reversing the dimming done
	/// before each page change.
	/// </summary>
	void showColor(int ns = 1){
		tempColor = sqCh[-chapterCurrent].color;
		tempColor.a = 1.0f;
		sqCh[-chapterCurrent].color = tempColor;
		sqGo[-chapterCurrent].transform.localScale = new Vector3(1.0f,1.0f,1.0f);
	}
	
	void ShowFon() {
		FonDown.Instance.StartSH(0);
		AudioManager.Instance.Play("SoundShowFonMain");
	}
	
	void HideUpDown() {
		
		AudioManager.Instance.Play("SoundHideUpDown");
		
		GameObject.Find("HEAD").GetComponent<Animation>().Play("HeadHide");
		GameObject.Find("FLOOR").GetComponent<Animation>().Play("FloorHide");
	}
	void ShowUpDown() {
		
		AudioManager.Instance.Play("SoundHideUpDown");
		
		GameObject.Find("HEAD").GetComponent<Animation>().Play("HeadShow");
		GameObject.Find("FLOOR").GetComponent<Animation>().Play("FloorShow");
	}
	
	/// <summary>
	/// The press animation plays even for locked chapters, which only get the error sound. An
	/// unlocked chapter stores currentBox and runs HidePacks(false), which loads the scene at 1.2
	/// s.
	/// </summary>
	public void PressButtonPlay(int nB) {
		if (!Variables.Instance.selectBox) {
			return;
		}
		buttonPlay[nB].GetComponent<Animation>().Play("ShowButtonPlay");
		if (acess[nB]) {
			
			Variables.Instance.currentBox = nB;
			AudioManager.Instance.Play("SoundButton");
			HidePacks(false);
		}
		else {
			AudioManager.Instance.Play("SoundError");
		}
	}
	
	public void ShowPacks() {
		// Invoke finds methods by name, so these strings must match the method names. Buttons
		// appear at 0.75 s and the header and floor at 1.15 s.
		Invoke("ShowButtonPlay",0.75f);
		Invoke("ShowUpDown",1.15f);
	}
	
	void ShowButtonPlay() {
		for (int a = 0; a <= chapters-1; a++) {
			
			buttonPlay[a].SetActive(true);
			buttonPlay[a].GetComponent<Animation>().Play("ShowButtonPlay");
		}
		AudioManager.Instance.Play("SoundShowButton");
	}
	
	/// <summary>
	/// Buttons start their hide animation at 0.4 s and are deactivated with the header and floor at
	/// 0.9 s. SelectLevel loads at 1.2 s unless pr is true.
	/// </summary>
	public void HidePacks(bool pr = false) {
		Invoke("HideButtonPlay",0.4f);
		
		Invoke("HideEnd",0.9f);
		if (!pr) {
			Invoke("SelectBox",1.2f);
		}
	}
	
	void HideButtonPlay() {
		for (int a = 0; a <= chapters-1; a++) {
			buttonPlay[a].GetComponent<Animation>().Play("HideButtonPlay");
		}
		AudioManager.Instance.Play("SoundShowButton");
	}
	
	void HideEnd() {
		for (int a = 0; a <= chapters-1; a++) {
			buttonPlay[a].SetActive(false);
		}
		HideUpDown();
	}
	
	void SelectBox() {
		Application.LoadLevel("SelectLevel");
	}
}
