/*
 * Runs the start screen: it hides the play button and, after the first frame, registers itself and
 * sends a "StartGame" analytics event. It also starts the background and logo sound. The button
 * appears after one second and switches to a looping animation 0.25 s later. Next loads the
 * "MainMenu" scene after 0.2 s.
 */
using UnityEngine;
using UnityEngine.Analytics;
using System.Collections;
using System.Collections.Generic;

public class SPPreloader : MonoBehaviour
{
	GameObject logo;

	bool loaded = false;
	
	GameObject buttonPlay;
	
	IEnumerator Start()
	{
		// Pushes lastTime ten seconds ahead at startup; ShowButtonPlay2 later resets it to five
		// seconds ahead.
		Variables.Instance.lastTime = Time.time + 10.0f;
		
		buttonPlay = GameObject.Find("ButtonPlay");
		buttonPlay.SetActive(false);
		
		logo = GameObject.Find("Logo");
		
		yield return new WaitForEndOfFrame();
		
		Variables.Instance.windowName = "Preloader";
		Variables.Instance.spPreloader = this;
		
		Dictionary<string, object> logEvent = new Dictionary<string, object>{
			{ "Name", "StartGame" }
		};
		
		Analytics.CustomEvent("Event", logEvent);
		
		Invoke("ShowButtonPlay",1.0f);
		
		FonDown.Instance.StartSH(0);
		AudioManager.Instance.Play("SoundLogoUp");
	}
	
	void ShowButtonPlay() {
		buttonPlay.SetActive(true);
		buttonPlay.GetComponent<Animation>().Play("ShowButtonPlay");
		
		AudioManager.Instance.Play("SoundShowButton");
		
		Invoke("ShowButtonPlay2",0.25f);
	}
	
	void ShowButtonPlay2() {
		
		Variables.Instance.lastTime = Time.time + 5.0f;
		
		buttonPlay.GetComponent<Animation>().Play("CompleteScaleLoop");
	}
	
	void ShowFon() {
	}
	
	public void Next() {
		Invoke("OpenMainMenu",0.2f);
	}
	void OpenGame() {
		Variables.Instance.currentLevel = 1;
		Variables.Instance.currentBox = 0;
		
		Music.Instance.PlayMusicTheme();
		
		Application.LoadLevel("Game");
	}
	 
	void OpenMainMenu() {
		Application.LoadLevel("MainMenu");
	}
}
