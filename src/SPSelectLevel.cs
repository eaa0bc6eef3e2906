using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The level-select screen: one LevelButton per level of the current pack, five to a row.
/// </summary>
public class SPSelectLevel : MonoBehaviour {
	public List<LevelButton> levelButton = new List<LevelButton> ();
	public int openLevels;
	// a pack holds at most 25 levels, one page
	public int chapterCurrent;

	void Start () {
		Variables.Instance.windowName = "SelectLevel";
		Variables.Instance.spSelectLevel = this;
		openLevels = Variables.Instance.openLevesPack [Variables.Instance.currentBox];
		Transform screen = GameObject.Find ("Screen").transform;
		for (int i = 0; i < Assets.Instance.nodelist [Variables.Instance.currentBox].Count; i++) {
			// LevelButton numbers itself from the buttons already in the list.
			GameObject button = Instantiate (Assets.Instance.levelButton);
			levelButton.Add (button.GetComponent<LevelButton> ());
			button.transform.SetParent (screen);
			button.transform.localPosition = new Vector3 (80 + i % 5 * 120, 720 - i / 5 * 120, 0);
		}
	}

	public void OpenLevel () {
		Application.LoadLevel ("Game");
	}
}
