/*
 * Controls one tile of a swap puzzle grid: its sprite, digit and colour, the press-and-drag input
 * that swaps it with other tiles, and the animated glide into its slot. Shared grid state lives in
 * Variables.Instance. There, numPos maps each slot index to the startNumPos of the square in it,
 * posSquares holds the slot objects squares are parented to, and selectedSquare is the one square
 * being dragged. OnTouchDown selects a square or swaps it with the selected one, NewPos drags it,
 * and Sdvig settles the gesture. Every reparenting is followed by StartMoving, after which Update
 * lerps the square to its slot's origin. When no glide is running, Update plays the level-complete
 * colour fade instead.
 */
using UnityEngine;

public class Square : MonoBehaviour
{
	// type - тип, 0 - квадрат с цыфрой на закрашенном поле
	public sbyte type;

	// num - цифра в квадрате
	public byte num;

	// wayNums - количество ходов (в квадрате собрано число)
	public byte _wayNums;

	/// <summary>
	/// Counts presses since the last swap or Unselect. When Sdvig finds no swap and sel is above 1,
	/// it treats the release as a second tap on the same square and unselects it.
	/// </summary>
	public byte sel;

	/// <summary>
	/// Set on the selected square once another square has been swapped with it during the drag, so
	/// Sdvig only drops it. StartMoving clears it.
	/// </summary>
	public bool sdv;
	/// <summary>
	/// Set by Unselect in hint mode. When the return glide ends, Update negates type, so the square
	/// becomes fixed.
	/// </summary>
	public bool selHint;

	// selectMove - перемещается ли Выбранный квадрат
	private bool selectMove;

	// selectMove2 - квадрат пришел к началу перемещения
	private bool selectMove2;

	/// <summary>
	/// Pointer offset from the press point, which is startPos + startPosD.
	/// </summary>
	private float dX;
	private float dY;

	// startPos - начальная позиция отщелчка
	private Vector2 startPos;


	// numPos - позиция квадрата в массиве
	public byte _numPos;

	// startNumPos - начальная позиция квадрата в массиве - нужна для установки значения в массиве квадратов 
	public byte startNumPos;

	// lastPos - позиция в массиве до перемещения - нужна для возврата квадрата обратно
	private int lastPos;

	// показывает что в квадрате собрано число
	public bool sqComplete;

	// selected - квадрат выбран для перемещения
	public bool selected;

	// Идет перемещение квадрата
	public bool moving;

	public bool showed;

	// Перемещение квадрата - показывает новую позицию квадрата
	private Vector3 posXYZ;			
	/// <summary>
	/// Glide start and target in the parent slot's local space. The target stays at the slot origin
	/// (0,0) set in Awake.
	/// </summary>
	private Vector2 posXYStart;
	private Vector2 posXYEnd;
	private Vector3 posNull = new Vector3 (0f, 0f, -1f);
	private Vector2 posXY;
	private float time;
	private float startTime;
	private float startTimeComplete;

	private Vector2 mouseXY;
	private SpriteRenderer squaresImg;
	private GameObject numObj;
	private SpriteRenderer numImg;

	public Color32 color;
	private Color32 colorsRGB;

	public int levelComplete;
	readonly Color32 colorLight = new Color32(255, 255, 255, 255);
	/// <summary>
	/// Endpoints of the level-complete colour fade, which moves from color1 to color2.
	/// </summary>
	private Color32 color1;
	private Color32 color2;
	private byte r;
	private byte g;
	private byte b;
	/// <summary>
	/// Fade rate, as the share of the fade done per second, so 5 gives 0.2 s.
	/// </summary>
	private float speed;

	/// <summary>
	/// Glide rate, as the share of the glide done per second, set by StartMoving.
	/// </summary>
	private float speedM;
		
	private int rnd123;
	private bool soundDrop;
	/// <summary>
	/// Pixel distances: dragThreshold must be passed on either axis before a drag or swap starts. A
	/// diagonal swap needs both axes past diagonalThreshold.
	/// </summary>
	private int dragThreshold = 33;
	private int diagonalThreshold = 25;
	

	public byte wayNums
	{
		get  {return _wayNums;}
		// Every change re-evaluates the sprite and sqComplete against num.
		set  {_wayNums = value; ShowImg();}
	}
		
	public byte numPos
	{
		get  {return _numPos;}
		// While a square is selected, the slot this square leaves gets the selected square's
		// startNumPos in Variables.numPos, because a swap moves the selected square into that
		// slot. The new slot then records this square's startNumPos.
		set {
			if (Variables.Instance.selectedSquare != null) {
				Variables.Instance.numPos[_numPos] = (byte)Variables.Instance.startNPS;
			}
			_numPos = value; 
			Variables.Instance.numPos[_numPos] = startNumPos;
		}
	}


	void Awake () 		
	{
		levelComplete = 0;
		// Squares start hidden, and Show activates them.
		gameObject.SetActive (false);
		squaresImg = GetComponent <SpriteRenderer> ();			
		squaresImg.sprite = Assets.Instance.squareNormal;
		posXYEnd = new Vector3 (0f, 0f, -2f);			
		gameObject.name = "SQ";
		numObj = new GameObject ("Num");  
		numObj.transform.parent = transform;
		numImg = numObj.AddComponent <SpriteRenderer> ();
		// The digit sprite sits on a child slightly toward the camera (z -0.01), so it draws over
		// the tile sprite.
		numObj.transform.localPosition = new Vector3 (0f, 0f, -0.01f);
	}


	void Update() 
	{			
		if (moving) {			
			// Lerp clamps t = time*speedM at 1, so a glide lasts 1/speedM seconds. With speedM 25,
			// it takes 0.04 s. The exact equality check below becomes true only once t reaches 1.
			time = Time.time - startTime;
			posXYZ.x = Mathf.Lerp (posXYStart.x, posXYEnd.x, time * speedM);
			posXYZ.y = Mathf.Lerp (posXYStart.y, posXYEnd.y, time * speedM);
			posXYZ.z = -2;						
			transform.localPosition = posXYZ;
			if (selected) {
				// Keeps the selection highlight on the selected square while it glides.
				Variables.Instance.selectSQ.transform.position = transform.position;
			}
			if ((Vector2)posXYZ == posXYEnd) {
				moving = false;
				posXYZ = transform.localPosition;
				// Restores z to 0 after a move, which raises the square to -2 for the glide.
				posXYZ.z = 0;
				transform.localPosition = posXYZ;	
				if (Variables.Instance.windowName == "Tutorial") Variables.Instance.spTutor.ShowWays ();
				else Variables.Instance.spGame.ShowWays ();
				// Ends a hint move: the square is cleared as the selection, negated into a fixed
				// type, and its digit is redrawn by SetNum.
				if (selHint) {
					Variables.Instance.selectedSquare = null;
					type = (sbyte)(-1 * type);
					SetNum (num);
					soundDrop = true;
					Variables.Instance.hint = false;
				}

				if (soundDrop) {				
	            	// The integer overload of Random.Range excludes the upper bound, so this picks
	            	// one of three drop sounds, 1 to 3.
	            	rnd123 = Mathf.RoundToInt(UnityEngine.Random.Range(1, 4));            	
	                AudioManager.Instance.Play("SoundSQDrop" + rnd123);
					soundDrop = false;
				}
			}
		} else {			

			// levelComplete 1 fades from the square's colour to white. It then switches to phase
			// 2, which fades back to the colour at speed 2 and ends at 0. Phase 3, set by
			// LevelNext, stops at 0 once white is reached, so the square stays white. The same
			// colour is copied to the path segments at this slot.
			if (levelComplete > 0) {
				time = Time.time - startTimeComplete;	
				color.r = (byte)Mathf.RoundToInt(Mathf.Lerp(color1.r, color2.r, time * speed));
				color.g = (byte)Mathf.RoundToInt(Mathf.Lerp(color1.g, color2.g, time * speed));
				color.b = (byte)Mathf.RoundToInt(Mathf.Lerp(color1.b, color2.b, time * speed));
				squaresImg.color = color;	
				if (Variables.Instance.wayH[numPos].activeSelf) {
					Variables.Instance.wayHImg[numPos].color = color;
				}
				if (Variables.Instance.wayV[numPos].activeSelf) {
					Variables.Instance.wayVImg[numPos].color = color;
				}
				if (color.r == color2.r && color.g == color2.g && color.b == color2.b) {
					if (levelComplete == 1) {
						color1 = color2;
						color2 = Variables.Instance.HexToRGB(Variables.Instance.colors[Mathf.Abs(type)-1]);
						startTimeComplete = Time.time;
						speed = 2f;
						levelComplete = 2;
					} else {
						levelComplete = 0;
					}
				}
			}
		}
	}


	// Перемещает квадрат
	public void NewPos(Vector2 _mouseXY)
	{			
		if (!selectMove) { 
			// The drag only begins once the pointer leaves the press point by more than
			// dragThreshold. Until then, nothing moves.
			dX = _mouseXY.x - (startPos.x + Variables.Instance.startPosD.x);
			dY = _mouseXY.y - (startPos.y + Variables.Instance.startPosD.y);
			// The drag only starts after the pointer moves more than dragThreshold units from where it was
			// pressed; smaller moves count as a tap.
			if (Mathf.Abs(dX) > dragThreshold || Mathf.Abs(dY) > dragThreshold) {
				startTime = Time.time;
				selectMove2 = false;
				selectMove = true;
			}
		} else {
			// For the first frames after the threshold is passed, the square eases toward the
			// pointer at rate 5 instead of jumping there. After that, it tracks the pointer offset
			// directly.
			if (!selectMove2) {
				time = Time.time - startTime;
				posXY.x = Mathf.Lerp (startPos.x, _mouseXY.x - Variables.Instance.startPosD.x, time * 5f);			
				posXY.y = Mathf.Lerp (startPos.y, _mouseXY.y - Variables.Instance.startPosD.y, time * 5f);			
				if (posXY == _mouseXY) {selectMove2 = true;}
			} else {
				posXY = _mouseXY - Variables.Instance.startPosD;			
			}
			posXYZ = posXY;
			posXYZ.z = -6;
			transform.position = posXYZ;
			// Passes the dragged square's position on to the game screen.
			Variables.Instance.spGame.NewPos (_mouseXY - Variables.Instance.startPosD);
		}
	}


	public void Sdvig(Vector2 _mouseXY)
	{
		// A swap already happened during this drag, so the release only drops the square.
		if (sdv) {
			Unselect ();
			return;
		}
		dX = _mouseXY.x - (startPos.x + Variables.Instance.startPosD.x);
		dY = _mouseXY.y - (startPos.y + Variables.Instance.startPosD.y);
		bool press = false;
		if (Mathf.Abs(dX) > dragThreshold || Mathf.Abs(dY) > dragThreshold) {
			// Diagonal swaps are tried before straight ones and need both offsets above diagonalThreshold. Each
			// branch checks the grid edge first: (numPos + 1) % maxXY != 0 means not the last
			// column, numPos % maxXY != 0 means not the first column, numPos < maxSQ - maxXY means
			// not the bottom row and numPos > maxXY - 1 means not the top row. Without these
			// checks the index would wrap to another row or go outside the array.
			if (dX > diagonalThreshold && dY >  diagonalThreshold && ((numPos + 1) % Variables.Instance.maxXY) != 0 && numPos < (Variables.Instance.maxSQ-Variables.Instance.maxXY)
					&& Variables.Instance.square[Variables.Instance.numPos[numPos+Variables.Instance.maxXY+1]].type > 0) {
				Variables.Instance.square[Variables.Instance.numPos[numPos+Variables.Instance.maxXY+1]].OnTouchDown (_mouseXY);
				press = true;
			} else if (dX > diagonalThreshold && dY < -diagonalThreshold && ((numPos + 1) % Variables.Instance.maxXY) != 0 && numPos > Variables.Instance.maxXY-1
					&& Variables.Instance.square[Variables.Instance.numPos[numPos-Variables.Instance.maxXY+1]].type > 0) {
				Variables.Instance.square[Variables.Instance.numPos[numPos-Variables.Instance.maxXY+1]].OnTouchDown (_mouseXY);
				press = true;
			} else if (dX < -diagonalThreshold && dY >  diagonalThreshold && (numPos % Variables.Instance.maxXY) != 0 && numPos < (Variables.Instance.maxSQ-Variables.Instance.maxXY)
					&& Variables.Instance.square[Variables.Instance.numPos[numPos+Variables.Instance.maxXY-1]].type > 0) {
				Variables.Instance.square[Variables.Instance.numPos[numPos+Variables.Instance.maxXY-1]].OnTouchDown (_mouseXY);
				press = true;
			} else if (dX < -diagonalThreshold && dY < -diagonalThreshold && (numPos % Variables.Instance.maxXY != 0 && numPos > Variables.Instance.maxXY-1)
					&& Variables.Instance.square[Variables.Instance.numPos[numPos-Variables.Instance.maxXY-1]].type > 0) {
				Variables.Instance.square[Variables.Instance.numPos[numPos-Variables.Instance.maxXY-1]].OnTouchDown (_mouseXY);
				press = true;
			} else if (dX > dragThreshold && ((numPos + 1) % Variables.Instance.maxXY) != 0 && Variables.Instance.square[Variables.Instance.numPos[numPos+1]].type > 0) {
				Variables.Instance.square[Variables.Instance.numPos[numPos+1]].OnTouchDown (_mouseXY);
				press = true;
			} else if (dX < -dragThreshold && (numPos % Variables.Instance.maxXY) != 0 && Variables.Instance.square[Variables.Instance.numPos[numPos-1]].type > 0) {
				Variables.Instance.square[Variables.Instance.numPos[numPos-1]].OnTouchDown (_mouseXY);
				press = true;
			} else if (dY > dragThreshold && numPos < (Variables.Instance.maxSQ-Variables.Instance.maxXY)
					&& Variables.Instance.square[Variables.Instance.numPos[numPos+Variables.Instance.maxXY]].type > 0) {
				Variables.Instance.square[Variables.Instance.numPos[numPos+Variables.Instance.maxXY]].OnTouchDown (_mouseXY);
				press = true;
			} else if (dY < -dragThreshold && numPos > Variables.Instance.maxXY-1
					&& Variables.Instance.square[Variables.Instance.numPos[numPos-Variables.Instance.maxXY]].type > 0) {
				Variables.Instance.square[Variables.Instance.numPos[numPos-Variables.Instance.maxXY]].OnTouchDown (_mouseXY);
				press = true;
			}
		}
		// With no neighbour swapped, a second tap unselects the square. A first tap sends it back
		// to its slot and leaves it selected.
		if (!press) {
			if (sel > 1) {					
				Unselect ();
			} else {					
				StartMoving ();
			}
		} else {
			Unselect ();
		}
	}

		
	public void LevelNext()
	{
		if (type == 0 || type == 9) {return;}
		LevelComplete ();
		// Overrides the phase 1 set by LevelComplete, so the fade ends on white.
		levelComplete = 3;
	}

	
	public void LevelComplete()
	{		
		if (type == 0 || type == 9) {return;}
		speed = 5f;
		startTimeComplete = Time.time;
		// The fade starts from the square's own colour. With type -2, for example, that is
		// colors[1].
		color1 = Variables.Instance.HexToRGB(Variables.Instance.colors[Mathf.Abs(type)-1]);
		color2 = colorLight;
		levelComplete = 1;				
	}
	

	// Отображение квадрата после запуска уровня
	public void Show()
	{		
		gameObject.SetActive(true);		
		GetComponent<Animation>().Play("ShowSquare");
		// A slot's index in posSquares is its grid position.
		numPos = (byte)Variables.Instance.posSquares.IndexOf (transform.parent.gameObject);
	}
		

	public void ShowEnd()
	{
		showed = true;
		Variables.Instance.showedSQ++;		
	}
	

	// Устанавливает образ квадрата
	public void ShowImg()
	{
		if (selected) { 			
			return;
		} else if (type <= 0 || type == 9) {
			sqComplete = true; 
		} else if (wayNums == num) {
			squaresImg.sprite = Assets.Instance.squareFull;
			sqComplete = true; 
		} else {
			sqComplete = false; 
			squaresImg.sprite = Assets.Instance.squareNormal;
		}					
	}


	// Отображает анимацию затемнения квадрата
	void SqDownShow()
	{		
		var sqImg = Variables.Instance.squaresDown[startNumPos].AddComponent <SpriteRenderer> ();
        sqImg.sprite = Assets.Instance.squareDown;
	}
		

	// Устанавливает тип квадрата
	public void SetType(sbyte _type)
	{
		type = _type;
		if (type != 0) { 
			// Staggers the darkening effect per square. For rndNums 10 and maxSQ 20, the delay is
			// 0.1 + 10/20/2 = 0.35 s.
			float timeDelay = 0.1f + ((float)Variables.Instance.rndNums[startNumPos] / Variables.Instance.maxSQ / 2f);
			Invoke("SqDownShow", timeDelay);
		}		
		if (type == 0 || type == 9) {return;}
		color = Variables.Instance.HexToRGB(Variables.Instance.colors[Mathf.Abs(type)-1]);
		squaresImg.color = color;
	}	


	public void SetNum(byte _num)
	{
		if (type == 9) {
			squaresImg.sprite = null;
		} else if (type == 0) {
			squaresImg.sprite = Assets.Instance.squareFix;			
		} else if (type < 0) {
			squaresImg.sprite = Assets.Instance.squareFixColor;
			if (Variables.Instance.hint) {
				numImg.transform.localScale = new Vector3(0.5f, 0.5f, 1f);
				numImg.color = new Color (0f, 0f, 0f);
			} else {
				numImg.sprite = null;
			}
		} else {
			num = _num;		
			numImg.sprite = Assets.Instance.nums[num];
		}		
	}


	// Отменяет выбор и перемещение квадрата
	public void Unselect()
	{		
		Variables.Instance.lastTime = Time.time + 1f;
		// Only the square that is both flagged selected and referenced as selectedSquare may clear
		// the shared selection.
		if (!selected || Variables.Instance.selectedSquare != this) { 
			return; 
		} else {
			Variables.Instance.selectSQ.SetActive(false);
			// Each finished selection counts as one move.
			Variables.Instance.numMoves++;
			Variables.Instance.blockSelected = false;
			Variables.Instance.selectedSquare = null;	
			Variables.Instance.parentSelected = null;			
			selected = false;
			sel = 0;
			soundDrop = true;
			selectMove = false;
			StartMoving();
			if (Variables.Instance.hint) {selHint = true;}
		}		
	}	


	public void OnTouchEnter()
	{
		if (moving) { return; }
		sel = 0;
		if (type > 0 ) { 		
			Variables.Instance.spGame.HideSquareWay (numPos);
			var tc = transform.parent;
			// Swaps slots with the selected square. The first child of the selected square's
			// current slot moves into this square's slot, this square takes that slot, and
			// parentSelected follows the selected square to its new slot.
			Variables.Instance.parentSelected.GetChild(0).transform.parent = tc;
			transform.parent = Variables.Instance.parentSelected;
			Variables.Instance.parentSelected = tc;
            #region Sound SQ swap
			rnd123 = Mathf.RoundToInt(UnityEngine.Random.Range(1, 7));            
            AudioManager.Instance.Play("SoundSQSwap" + rnd123);
            #endregion Sound SQ swap
			GetComponent<Animation>().Play("GetBox");
			StartMoving ();						
		}				
	}
		
	
	// Запускает перемещения квадрата
	public void StartMoving()
	{		
		posXYZ = transform.localPosition;
		posXYZ.z = -2f;
		transform.localPosition = posXYZ;
		posXYStart = posXYZ;
		startTime = Time.time;		
		numPos = (byte)Variables.Instance.posSquares.IndexOf (transform.parent.gameObject);			
		sdv = false;
		moving = true;		
		// The glide gets slower for longer distances, using the fourth root of the distance. At
		// distance 16, s = 27 - 2 = 25. At distance 10000, s = 17. It is clamped to at least 8,
		// and halved in hint mode.
		float s = 27 - Mathf.Sqrt(Mathf.Sqrt(Mathf.Pow(posXYStart.x - posXYEnd.x, 2) + Mathf.Pow(posXYStart.y - posXYEnd.y, 2)));
		if (s < 8) { s = 8f; }
		speedM = s;
		if (Variables.Instance.hint) {
			speedM = speedM / 2;
		}
		Variables.Instance.lastTime = Time.time + 1f;
	}


	// Выбирает квадрат для перемещения, запускает анимацию "Выбранного квадрата"
	public void OnTouchDown(Vector2 _startPos, bool tap = false)
	{
		if (moving || Variables.Instance.levelComplete) { return; } // Если квадрат в движении выход

		#region sel
		sel++;
		// A press on another square while one is already selected becomes a swap. Non-positive
		// types refuse it but keep the sel increment.
		if (Variables.Instance.selectedSquare != null && !selected) {    	
			if (type <=0 ) {return;}
            if (type != 9) {
                squaresImg.sprite = Assets.Instance.squareNormal;
            }
            Variables.Instance.selectedSquare.sdv = true;
			OnTouchEnter ();
			if (tap) {
				// On a tap, startPosD is re-based on this square so later drag offsets stay
				// consistent.
				Variables.Instance.startPosD = -(Vector2)transform.position + _startPos;
			}
			return;
		}
		#endregion sel
		if (type == 9 || type <= 0) {
			sel = 0; 
			return;
		}
		// A repeat press on the selected square only raises sel, which Sdvig reads as a second
		// tap.
		if (selected) { return; }
        // Запоминаем координаты нажания - нужно высчитывать перемещение квадрата
		startPos = transform.position;
		Variables.Instance.startPosD = -(Vector2)transform.position + _startPos;		
		// In hint mode, only the press point is recorded, and the square is not selected.
		if (Variables.Instance.hint || Variables.Instance.levelComplete) { return; }
		sqComplete = false; 
        squaresImg.sprite = Assets.Instance.squareNormal;
		Variables.Instance.parentSelected = transform.parent;
		Variables.Instance.blockSelected = true;
		Variables.Instance.selectSQ.transform.parent = transform;
		Variables.Instance.selectSQ.transform.localPosition = new Vector3 (0f, 0f, -1f);
		Variables.Instance.selectSQ.SetActive (true);
		GetComponent<Animation>().Play("GetBox");
		selected = true;
		Variables.Instance.startNPS = startNumPos;
		Variables.Instance.spGame.HideSquareWay (numPos);
		Variables.Instance.selectedSquare = this;
		rnd123 = Mathf.RoundToInt(UnityEngine.Random.Range(1, 4));
		AudioManager.Instance.Play("SoundSQGet" + rnd123);
        Variables.Instance.spGame.ShowWays();							
	}
		

	public void sqUp()
	{		
		if (type > 0 && type != 9) {
			squaresImg.sprite = Assets.Instance.squareNormal;
		}
	}


	public void sqMoveRight()
	{
		if (type > 0) {
			// Sends the square to its home slot posSquares[startNumPos] and remembers its current
			// slot, so sqMoveOriginal can bring it back.
			transform.parent = Variables.Instance.posSquares[startNumPos].transform;
			lastPos = numPos;
			StartMoving ();						
			selected = false;
		}
	}
	
	public void sqMoveOriginal()
	{
		if (type > 0) {
			transform.parent = Variables.Instance.posSquares[lastPos].transform;
			StartMoving ();
		}
	}

}
