/*
 * Drives one level-select button. On wake it numbers itself, picks a colour and a locked or
 * unlocked look, hides, and reappears after a stagger. Touch down enlarges an unlocked button and
 * marks it as the selected one. Moving more than 20 units cancels the press. Touch up with the
 * press still intact records the level and opens it.
 */
using UnityEngine;

public class LevelButton : MonoBehaviour {
	
	public int num;
	public bool unlocked;
	Vector2 mouseXY;
	public bool animScaleLoop;
	
	bool pressMouse;
	float dX;
	float dY;
	
	Animation anim;
	SpriteRenderer img;
	
	void Awake () {
		// The number comes from the list's current count, so it depends on how many buttons that
		// list already holds when this Awake runs.
		num =  Variables.Instance.spSelectLevel.levelButton.Count + 1;
		img = GetComponent<SpriteRenderer>();
		// Integer division changes the colour every 25 levels and cycles through 7 entries: num 1
		// gives index 1, and num 26 gives index 2.
		int idcolor = Mathf.RoundToInt( (num - 1 + 25)/25) % 7;
		Color32 matColor = Variables.Instance.HexToRGB (Variables.Instance.colors[idcolor]);
		
		if (Variables.Instance.spSelectLevel.openLevels >= num) {
			img.sprite = Assets.Instance.levelUnlock;
			img.color = matColor;
			unlocked = true;
			GetComponentsInChildren<TextMesh>()[0].text = num.ToString();
			GetComponentsInChildren<TextMesh>()[1].text = num.ToString();
			if (Variables.Instance.spSelectLevel.openLevels == num) {
				animScaleLoop = true;
			}
		} else {
			GetComponentsInChildren<TextMesh>()[0].text = string.Empty;
			GetComponentsInChildren<TextMesh>()[1].text = string.Empty;
		}
		StartShow ();
	}
	
	void StartShow () {
		gameObject.SetActive(false);
		anim = gameObject.GetComponent<Animation>();
		// Staggers buttons within each group of five by 0.1 s each: num 7 waits 0.1 s, and num 10
		// waits 0.4 s.
		Invoke ("Show", 0f + (num - 1)%5/10f);
	}
	
	public void Show() {
		gameObject.SetActive(true);
		// Only buttons in the current chapter animate, and chapterCurrent is compared negated: num
		// 30 gives 1, which matches a chapterCurrent of -1.
		if (Mathf.RoundToInt((num - 1) / 25) == -Variables.Instance.spSelectLevel.chapterCurrent) {
			anim.Play("ShowLB");
		}
		if (animScaleLoop) {
			img.sprite = Assets.Instance.squareNormal;
			Invoke ("ShowLoop", 0.5f);
		}
	}
	
	void ShowLoop() {
		anim.Play("LBScaleLoop");
	}
	
	void Hide2() {
		if (Mathf.RoundToInt((num - 1) / 25) == -Variables.Instance.spSelectLevel.chapterCurrent) {
			anim.Play("HideLB");
		}
	}
	
	public void Hide() {
		Invoke ("Hide2", 0f + (num - 1)%5/10f);
	}

	public void OnTouchMove (Vector2 _mouseXY) {
		if (pressMouse == true) {
			dX = mouseXY.x - _mouseXY.x;
			dY = mouseXY.y - _mouseXY.y;
			
			// A drag of more than 20 units on either axis clears pressMouse, so the later
			// OnTouchUp will not open the level.
			if (Mathf.Abs(dX) > 20 || Mathf.Abs(dY) > 20) {
				pressMouse = false;
				transform.localScale = new Vector3(1f,1f,1f);
				Variables.Instance.selectLevelButton = null;
				if (animScaleLoop) {
					anim.Play("LBScaleLoop");
				}
			}
		}
	}
	
	public void OnTouchDown (Vector2 _mouseXY) {
		if (unlocked == false) {
			anim.Play("SizeField");
			return;
		}
		anim.Stop();
		transform.localScale = new Vector3(1.2f,1.2f,1f);
		pressMouse = true;
		mouseXY = _mouseXY;
		Variables.Instance.selectLevelButton = this;
	}
	
	public void OnTouchUp () {
		if (unlocked == false) {
			return;
		}
		transform.localScale = new Vector3(1f,1f,1f);
		if (animScaleLoop) {
			anim.Play("LBScaleLoop");
		}
		if (pressMouse == true) {
			AudioManager.Instance.Play("SoundButton");
			
			Variables.Instance.currentLevel = num;
			Invoke("OpenLevel", 0.1f);
			anim.Play("SizeField");
			Music.Instance.PlayMusicTheme();

		}
		pressMouse = false;
		Variables.Instance.selectLevelButton = null;
	}
	
	void OpenLevel () {
		Variables.Instance.spSelectLevel.OpenLevel();
	}
	
}
