/*
 * Plays named sound effects through a single persistent AudioManager that rotates over three
 * AudioSource components on its GameObject. The static instance is set either by Awake or, if the
 * Instance getter runs first, by a scene search. Either way the chosen object is kept across scene
 * loads. Begin must run before Play, because Play indexes the source array that Begin fills. Play
 * does nothing while the sound-off flag in Variables is set; otherwise it moves to the next source
 * and maps the string name to a clip.
 */
using UnityEngine;
using System.Collections.Generic;

public class AudioManager : MonoBehaviour {
	/// <summary>
	/// Shared by the Instance getter and Awake; whichever runs first decides which object survives.
	/// </summary>
	private static AudioManager _instance;
	//Звуки
	public AudioClip SoundButton;
	public AudioClip SoundUpDown;
	public AudioClip SoundLogoUp;
	public AudioClip SoundShowButton;
	public AudioClip SoundError;
	public AudioClip SoundShowFonMain;
	public AudioClip SoundFonWave;
	public AudioClip SoundWelcomeHintMenu;
	public AudioClip SoundFonGameStart;
	public AudioClip SoundSQGet1, SoundSQGet2, SoundSQGet3;
	public AudioClip SoundSQDrop1, SoundSQDrop2, SoundSQDrop3;
	public AudioClip SoundSQMove1, SoundSQMove2, SoundSQMove3;
	public AudioClip SoundSQJoin1, SoundSQJoin2, SoundSQJoin3;
	public AudioClip SoundSQSwap1, SoundSQSwap2, SoundSQSwap3, SoundSQSwap4, SoundSQSwap5, SoundSQSwap6;
	public AudioClip SoundGameEnd;
	public AudioClip SoundScore;
	public AudioClip SoundNextLevel;
	public AudioClip SoundHint;
	public AudioClip SoundRW;
	public AudioClip SoundLaughter;

	/// <summary>
	/// Stays null until Begin runs, so Play needs Begin to have been called first; otherwise
	/// indexing the array throws a NullReferenceException.
	/// </summary>
	private AudioSource[] audio;
	/// <summary>
	/// Index of the source used last. It starts at 0, so the first Play uses source 1, and calls
	/// cycle 1, 2, 0, 1 and so on.
	/// </summary>
	private int channel;
	private int numMT;
	private static Dictionary <string, int > im;
	
    /// <summary>
    /// The property.
    /// </summary>
    /// <value>The instance.</value>
    public static AudioManager Instance {
		get {
			// Lazy lookup for callers that arrive before Awake. It needs an AudioManager in a
			// loaded scene, and it marks the found object to persist.
			if (_instance == null)
			{
				_instance = FindObjectOfType<AudioManager>();
				DontDestroyOnLoad(_instance.gameObject);
			}        
			return (_instance);
		}
	}

    /// <summary>
    /// The awake.
    /// </summary>
    
   public void Awake () {
		// The first instance to wake claims the slot and persists. A copy in a later scene sees
		// the slot taken and destroys its whole GameObject, so one manager remains.
		if (_instance == null)
		{
			_instance = this;
			DontDestroyOnLoad(this);
		}
		else
		{
			if(this != _instance)
			{
				Destroy(this.gameObject);
			}
		}
	}
    /// <summary>
    /// The begin.
    /// </summary>
    
public void Begin()
	{
		// Needs at least three AudioSource components on this GameObject, taken in component
		// order. With fewer, an index here throws IndexOutOfRangeException.
		audio = new AudioSource[3];
		audio[0] = this.GetComponents<AudioSource>()[0];
		audio[1] = this.GetComponents<AudioSource>()[1];
		audio[2] = this.GetComponents<AudioSource>()[2];
	}


public void Play(string nameSound)
	{
		// The mute check comes before the channel advance, so muted calls leave the rotation
		// unchanged.
		if (Variables.Instance.checkBoxSoundOff)
			return;

		// Three sources let up to three clips overlap. A fourth call reuses the source the first
		// call used, and Play restarts it, cutting that clip off.
		channel++;
		if (channel>2) channel=0;
		// A name that matches no case plays nothing, but the channel has already advanced.
		switch(nameSound)
		{
			case "SoundButton": //Нажатие на кнопку
				audio[channel].clip = SoundButton;
				audio[channel].Play();
			break;
			// The show and hide variants, and the logo-hide name below, all play the same
			// SoundUpDown clip.
			case "SoundShowUpDown": //появление верхники и нижники
				audio[channel].clip = SoundUpDown;
				audio[channel].Play();
			break;
			case "SoundHideUpDown": //уход верхники и нижники
				audio[channel].clip = SoundUpDown;
				audio[channel].Play();
			break;
			case "SoundLogoUp": //появление логотипа игры (Андроник)
				audio[channel].clip = SoundLogoUp;
				audio[channel].Play();
			break;
			case "SoundLogoHide": //исчезновение (Андроник)
				audio[channel].clip = SoundUpDown;
				audio[channel].Play();
			break;
			case "SoundShowButton":  //появление кнопок
				audio[channel].clip = SoundShowButton;
				audio[channel].Play();
			break;
			// This case and the progress-map case play nothing; they only consume a channel step.
			case "SoundShowLock": //появление замка
			break;
			case "SoundError": // ошибка
				audio[channel].clip = SoundError;
				audio[channel].Play();
			break;
			case "SoundShowFonMain": //появление подложки в тексте
				audio[channel].clip = SoundShowFonMain;
				audio[channel].Play();
			break;
			case "SoundFonWave": // волна и огонёк в заставке
				audio[channel].clip = SoundFonWave;
				audio[channel].Play();
			break;
			case "SoundLevelsShowHide": // Появление (исчезновение) карты прогресса
			break;
			case "SoundWelcomeHintMenu": // Появление карты прогрессса
				audio[channel].clip = SoundWelcomeHintMenu;
				audio[channel].Play();
			break;
			case "SoundFonGameStart": // Появление поля в игре
				audio[channel].clip = SoundFonGameStart;
				audio[channel].Play();
			break;
			// Each numbered get, drop, move and join name maps to its own clip; the caller picks
			// the variant.
			case "SoundSQGet1": // Взяли квадратик 1
				audio[channel].clip = SoundSQGet1;
				audio[channel].Play();
			break;
			case "SoundSQGet2": // Взяли квадратик 2
				audio[channel].clip = SoundSQGet2;
				audio[channel].Play();
			break;
			case "SoundSQGet3": // Взяли квадратик 3
				audio[channel].clip = SoundSQGet3;
				audio[channel].Play();
			break;
			case "SoundSQDrop1": // Бросили квадратик  1
				audio[channel].clip = SoundSQDrop1;
				audio[channel].Play();
			break;
			case "SoundSQDrop2": // Бросили квадратик  2
				audio[channel].clip = SoundSQDrop2;
				audio[channel].Play();
			break;
			case "SoundSQDrop3": // Бросили квадратик  3
				audio[channel].clip = SoundSQDrop3;
				audio[channel].Play();
			break;
			case "SoundSQMove1": // Перемещение 1
				audio[channel].clip = SoundSQMove1;
				audio[channel].Play();
			break;
			case "SoundSQMove2": // Перемещение 2
				audio[channel].clip = SoundSQMove2;
				audio[channel].Play();
			break;
			case "SoundSQMove3": // Перемещение 3
				audio[channel].clip = SoundSQMove3;
				audio[channel].Play();
			break;
			case "SoundSQJoin1": // Соединение 1
				audio[channel].clip = SoundSQJoin1;
				audio[channel].Play();
			break;
			case "SoundSQJoin2": // Соединение 2
				audio[channel].clip = SoundSQJoin2;
				audio[channel].Play();
			break;
			case "SoundSQJoin3": // Соединение 3
				audio[channel].clip = SoundSQJoin3;
				audio[channel].Play();
			break;
			case "SoundGameEnd": // Окончание игры
				audio[channel].clip = SoundGameEnd;
				audio[channel].Play();
			break;
			case "SoundScore": // Сколько набрали
				audio[channel].clip = SoundScore;
				audio[channel].Play();
			break;
			case "SoundNextLevel": // Перерисовка и переход на следующий уровень
				audio[channel].clip = SoundNextLevel;
				audio[channel].Play();
			break;
			case "SoundHint": // Подсказка
				audio[channel].clip = SoundHint;
				audio[channel].Play();
			break;
			case "SoundRW": // Возвращение ряда
				audio[channel].clip = SoundRW;
				audio[channel].Play();
			break;
			// The six swap names map one-to-one onto the six swap clips.
			case "SoundSQSwap1": // Перемещение 
				audio[channel].clip = SoundSQSwap1;
				audio[channel].Play();
			break;
			case "SoundSQSwap2": // Перемещение 
				audio[channel].clip = SoundSQSwap2;
				audio[channel].Play();
			break;
			case "SoundSQSwap3": // Перемещение 
				audio[channel].clip = SoundSQSwap3;
				audio[channel].Play();
			break;
			case "SoundSQSwap4": // Перемещение 
				audio[channel].clip = SoundSQSwap4;
				audio[channel].Play();
			break;
			case "SoundSQSwap5": // Перемещение 
				audio[channel].clip = SoundSQSwap5;
				audio[channel].Play();
			break;
			case "SoundSQSwap6": // Перемещение 
				audio[channel].clip = SoundSQSwap6;
				audio[channel].Play();
			break;
			// The last mapped name; any other string drops out of the switch silently.
			case "SoundLaughter": // смех
				audio[channel].clip = SoundLaughter;
				audio[channel].Play();
			break;
		}
	}
}
