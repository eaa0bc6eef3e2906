using UnityEngine;

/// <summary>
/// The windows over the board (RULES1, RULES4, CONFIRM, RATE), children of MENU. While one is open,
/// every tap comes here.
/// </summary>
public class Menu : MonoBehaviour {
	public static Menu Instance;

	GameObject window;

	void Awake () {
		Instance = this;
	}

	public void Show (string name) {
		window = transform.Find (name).gameObject;
		window.SetActive (true);
		Variables.Instance.hintMenu = true;
	}

	/// <summary>
	/// ButtonYes spends a hint (CONFIRM) or opens the game's page (RATE); any tap closes the window.
	/// </summary>
	public void Tap (Collider2D hit) {
		bool yes = hit != null && hit.name == "ButtonYes";
		window.SetActive (false);
		Variables.Instance.hintMenu = false;
		if (window.name == "RATE" && yes) {
			Application.OpenURL ("http://number-puzzle.example");
		} else if (window.name == "CONFIRM") {
			if (yes && Variables.Instance.hintsToday > 0) {
				Variables.Instance.AddHints (-1);
				Variables.Instance.spGame.ShowHintConf ();
			} else {
				// the board takes touches again
				Variables.Instance.hint = false;
			}
		}
	}
}
