using UnityEngine;

/// <summary>
/// Background music: one theme for the levels, one for the menus.
/// </summary>
public class Music : MonoBehaviour {
	public static Music Instance;

	public AudioClip musicTheme, musicMenu;

	void Awake () {
		Instance = this;
		DontDestroyOnLoad (this);
	}

	public void PlayMusicTheme () {
		Play (musicTheme);
	}

	public void PlayMusicMenu () {
		Play (musicMenu);
	}

	void Play (AudioClip clip) {
		AudioSource source = GetComponent<AudioSource> ();
		source.clip = clip;
		source.loop = true;
		source.Play ();
	}
}
