using UnityEngine;

/// <summary>
/// The background behind every screen, with the two colours of the current level.
/// </summary>
public class FonDown : MonoBehaviour {
	public static FonDown Instance;

	public Color color1, color2;
	// the level-complete background is up
	public bool lc;

	void Awake () {
		Instance = this;
		DontDestroyOnLoad (this);
	}

	public void StartSH (int n) {
		GetComponent<SpriteRenderer> ().sprite = Assets.Instance.sh [n];
		color1 = Variables.Instance.HexToRGB (Variables.Instance.color1);
		color2 = Variables.Instance.HexToRGB (Variables.Instance.color2);
		lc = false;
	}
}
