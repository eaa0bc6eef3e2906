/*
 * Turns the finger's screen position into world coordinates, finds the collider under it and hands
 * the press, move or release to the controller of the screen named in Variables.windowName, which
 * each screen registers in Variables. A press stores the name under the finger in pressed, and a
 * release counts as a tap only over that same name, so sliding off a button cancels it. While a
 * window over the board is open, releases go only to Menu.Tap. The remaining methods report to the
 * platform's social API when the user is signed in.
 */
using UnityEngine;

/// <summary>
/// The persistent camera: puts the bars on the screen's edges, routes the finger to the open screen's
/// handlers, and reports to the leaderboard, achievements and ads.
/// </summary>
public class Cam : MonoBehaviour {
	public static Cam Instance;

	/// <summary>
	/// World positions of the screen's top and bottom edges and a half-screen sideways offset; on a
	/// 640 by 960 screen they are (320, 960), (320, 0) and (320, 0, 0).
	/// </summary>
	public Vector3 posUpMenu, posDownMenu, sdvigRight, sdvigLeft;
	// world units per screen pixel: 640 units across the screen, centred on (320, 480)
	float unitsPerPixel;
	// the object under the finger when it went down
	string pressed = string.Empty;

	void Awake () {
		Instance = this;
		DontDestroyOnLoad (this);
		// Computed once on wake, so later changes to Screen.width are not seen.
		unitsPerPixel = 640f / Screen.width;
		posUpMenu = new Vector3 (320f, 480f + Screen.height * unitsPerPixel / 2f, 0f);
		posDownMenu = new Vector3 (320f, 480f - Screen.height * unitsPerPixel / 2f, 0f);
		sdvigRight = new Vector3 (Screen.width * unitsPerPixel / 2f, 0f, 0f);
		sdvigLeft = -sdvigRight;
		AudioManager.Instance.Begin ();
	}

	void Update () {
		bool down = Input.GetMouseButtonDown (0), up = Input.GetMouseButtonUp (0);
		// Frames in which the button is neither pressed, held nor released are ignored.
		if (!down && !up && !Input.GetMouseButton (0)) return;
		// On a 1280 by 1920 screen unitsPerPixel is 0.5, so pixel (1280, 1920) maps to (640, 960).
		Vector2 p = new Vector2 (320f + (Input.mousePosition.x - Screen.width / 2f) * unitsPerPixel, 480f + (Input.mousePosition.y - Screen.height / 2f) * unitsPerPixel);
		Collider2D hit = Physics2D.OverlapPoint (p);
		string under = hit != null ? hit.name : string.Empty;
		if (down) pressed = under;
		// a button answers when the finger leaves it where it went down
		bool tap = up && under == pressed;

		if (Variables.Instance.hintMenu) {
			if (up) Menu.Instance.Tap (hit);
			return;
		}
		switch (Variables.Instance.windowName) {
		case "Preloader":
			if (tap && under == "ButtonPlay") Variables.Instance.spPreloader.Next ();
			break;
		case "MainMenu":
			MainMenu (p, down, up, tap);
			break;
		case "SelectLevel":
			LevelButton button = hit != null ? hit.GetComponent<LevelButton> () : null;
			// A press anywhere else is handled like a move and goes to the level button being
			// dragged.
			if (down && button != null) button.OnTouchDown (p);
			else if (Variables.Instance.selectLevelButton != null) {
				if (up) Variables.Instance.selectLevelButton.OnTouchUp ();
				else Variables.Instance.selectLevelButton.OnTouchMove (p);
			}
			if (tap && under == "ButtonBack") Application.LoadLevel ("MainMenu");
			break;
		case "Game":
			Game (p, down, up, tap, under);
			break;
		case "Tutorial":
			SPTutor tutor = Variables.Instance.spTutor;
			if (!tap) break;
			if (under == "ButtonNextTutor") tutor.LevelNext ();
			else if (under == "ButtonContinue") tutor.ContinueLevel ();
			else if (under == "ButtonReload") tutor.Reload ();
			else if (under == "ButtonBack") tutor.BackSelectLevel ();
			break;
		}
	}

	void MainMenu (Vector2 p, bool down, bool up, bool tap) {
		SPMainMenu menu = Variables.Instance.spMainMenu;
		bool pack = pressed.StartsWith ("ButtonSelectBox");
		// Presses that start on these buttons answer only taps and never reach the pack scroller.
		if (pressed == "ButtonLeft" || pressed == "ButtonRight" || pressed == "ButtonShare") {
			if (tap && pressed == "ButtonLeft") menu.ButtonLeft ();
			if (tap && pressed == "ButtonRight") menu.ButtonRight ();
			if (tap && pressed == "ButtonShare") GetComponent<PhotoTaker> ().Share ();
		} else if (down) {
			if (pack) Variables.Instance.selectBox = true;
			menu.OnTouchDown (p);
		} else if (up) {
			menu.OnTouchUp (p);
			// A tap on "ButtonSelectBox3" opens pack 3.
			if (tap && pack) menu.PressButtonPlay (int.Parse (pressed.Substring ("ButtonSelectBox".Length)));
		} else menu.OnTouchMove (p);
	}

	void Game (Vector2 p, bool down, bool up, bool tap, string under) {
		SPGame game = Variables.Instance.spGame;
		// A press that starts on any object whose name begins with Button keeps the whole touch
		// away from the board.
		if (pressed.StartsWith ("Button")) {
			if (!tap) return;
			if (under == "ButtonNext") game.LevelNext ();
			else if (under == "ButtonHint") game.ShowHint ();
			else if (under == "ButtonReload") game.Reload ();
			else if (under == "ButtonBack") game.BackSelectLevel ();
			else if (under == "ButtonRules") Menu.Instance.Show ("RULES1");
		} else if (game.act) {
			// the board takes touches once it is built
			if (down) game.Pos (p);
			else if (Variables.Instance.selectedSquare != null) {
				if (up) Variables.Instance.selectedSquare.Sdvig (p);
				else Variables.Instance.selectedSquare.NewPos (p);
			}
		}
	}

	public void ButtonCloudLoad () {
		if (Social.localUser.authenticated)
			Social.ReportScore (Variables.Instance.score, "LEADERBOARD_ID", (bool success) => {});
	}

	/// <summary>
	/// The first-start achievement.
	/// </summary>
	public void NewAchievment0 () {
		if (Social.localUser.authenticated)
			Social.ReportProgress ("ACHIEVEMENT_START", 100.0, (bool success) => {});
	}

	/// <summary>
	/// The achievement for the score milestone just reached.
	/// </summary>
	public void NewAchievment1 () {
		if (Social.localUser.authenticated)
			Social.ReportProgress ("ACHIEVEMENT_" + Variables.Instance.score, 100.0, (bool success) => {});
	}

	public void ShowAds () {
		Prime31.ChartboostAndroid.showInterstitial ("ItemStore");
	}
}
