using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Shared sound player for one persistent object; callers pass the case label, not the field name,
/// e.g. "SoundShowUpDown" plays SoundUpDown.
/// </summary>
public class AudioManager : MonoBehaviour {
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

	private AudioSource[] audio;
	private int nS;
	private int numMT;
	private static Dictionary <string, int > im;
	
    /// <summary>
    /// The property.
    /// </summary>
    /// <value>The instance.</value>
    public static AudioManager Instance {
		get {
			if (_instance == null)
			{
				// Falls back to a scene search when Instance is read before any Awake has run, and
				// marks the found object to survive scene loads. If no AudioManager exists in the
				// scene, the next line throws.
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
		// The first instance to wake keeps itself across scene loads; a copy brought in by a later
		// scene destroys its whole GameObject, so other components on that object go with it.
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
		// Begin must run before the first Play with sound on, or audio is null. The GameObject
		// needs at least three AudioSource components; the first three returned are used.
		audio = new AudioSource[3];
		audio[0] = this.GetComponents<AudioSource>()[0];
		audio[1] = this.GetComponents<AudioSource>()[1];
		audio[2] = this.GetComponents<AudioSource>()[2];
	}


/// <summary>
/// Plays the named clip on the next of the three channels in turn, so up to three sounds can
/// overlap and a fourth cuts off the oldest. An unknown name advances the channel and plays
/// nothing.
/// </summary>
public void Play(string nameSound)
	{
		// When the player has switched sound off, the call returns before the channel counter
		// moves.
		if (Variables.Instance.checkBoxSoundOff)
			return;

		// The counter is advanced before the switch and before any clip is chosen, so calls that
		// play nothing still move the rotation: after 2 it wraps to 0, giving 1, 2, 0, 1, and so
		// on.
		nS++;
		if (nS>2) nS=0;
		switch(nameSound)
		{
			case "SoundButton": //Нажатие на кнопку
				audio[nS].clip = SoundButton;
				audio[nS].Play();
			break;
			case "SoundShowUpDown": //появление верхники и нижники
				audio[nS].clip = SoundUpDown;
				audio[nS].Play();
			break;
			// Hiding reuses the same clip as showing; SoundLogoHide below does too.
			case "SoundHideUpDown": //уход верхники и нижники
				audio[nS].clip = SoundUpDown;
				audio[nS].Play();
			break;
			case "SoundLogoUp": //появление логотипа игры (Андроник)
				audio[nS].clip = SoundLogoUp;
				audio[nS].Play();
			break;
			case "SoundLogoHide": //исчезновение (Андроник)
				audio[nS].clip = SoundUpDown;
				audio[nS].Play();
			break;
			case "SoundShowButton":  //появление кнопок
				audio[nS].clip = SoundShowButton;
				audio[nS].Play();
			break;
			// Recognised names with no sound: the channel still advances but nothing plays.
			case "SoundShowLock": //появление замка
			break;
			case "SoundError": // ошибка
				audio[nS].clip = SoundError;
				audio[nS].Play();
			break;
			case "SoundShowFonMain": //появление подложки в тексте
				audio[nS].clip = SoundShowFonMain;
				audio[nS].Play();
			break;
			case "SoundFonWave": // волна и огонёк в заставке
				audio[nS].clip = SoundFonWave;
				audio[nS].Play();
			break;
			case "SoundLevelsShowHide": // Появление (исчезновение) карты прогресса
			break;
			case "SoundWelcomeHintMenu": // Появление карты прогрессса
				audio[nS].clip = SoundWelcomeHintMenu;
				audio[nS].Play();
			break;
			case "SoundFonGameStart": // Появление поля в игре
				audio[nS].clip = SoundFonGameStart;
				audio[nS].Play();
			break;
			case "SoundSQGet1": // Взяли квадратик 1
				audio[nS].clip = SoundSQGet1;
				audio[nS].Play();
			break;
			case "SoundSQGet2": // Взяли квадратик 2
				audio[nS].clip = SoundSQGet2;
				audio[nS].Play();
			break;
			case "SoundSQGet3": // Взяли квадратик 3
				audio[nS].clip = SoundSQGet3;
				audio[nS].Play();
			break;
			case "SoundSQDrop1": // Бросили квадратик  1
				audio[nS].clip = SoundSQDrop1;
				audio[nS].Play();
			break;
			case "SoundSQDrop2": // Бросили квадратик  2
				audio[nS].clip = SoundSQDrop2;
				audio[nS].Play();
			break;
			case "SoundSQDrop3": // Бросили квадратик  3
				audio[nS].clip = SoundSQDrop3;
				audio[nS].Play();
			break;
			case "SoundSQMove1": // Перемещение 1
				audio[nS].clip = SoundSQMove1;
				audio[nS].Play();
			break;
			case "SoundSQMove2": // Перемещение 2
				audio[nS].clip = SoundSQMove2;
				audio[nS].Play();
			break;
			case "SoundSQMove3": // Перемещение 3
				audio[nS].clip = SoundSQMove3;
				audio[nS].Play();
			break;
			case "SoundSQJoin1": // Соединение 1
				audio[nS].clip = SoundSQJoin1;
				audio[nS].Play();
			break;
			case "SoundSQJoin2": // Соединение 2
				audio[nS].clip = SoundSQJoin2;
				audio[nS].Play();
			break;
			case "SoundSQJoin3": // Соединение 3
				audio[nS].clip = SoundSQJoin3;
				audio[nS].Play();
			break;
			case "SoundGameEnd": // Окончание игры
				audio[nS].clip = SoundGameEnd;
				audio[nS].Play();
			break;
			case "SoundScore": // Сколько набрали
				audio[nS].clip = SoundScore;
				audio[nS].Play();
			break;
			case "SoundNextLevel": // Перерисовка и переход на следующий уровень
				audio[nS].clip = SoundNextLevel;
				audio[nS].Play();
			break;
			case "SoundHint": // Подсказка
				audio[nS].clip = SoundHint;
				audio[nS].Play();
			break;
			case "SoundRW": // Возвращение ряда
				audio[nS].clip = SoundRW;
				audio[nS].Play();
			break;
			case "SoundSQSwap1": // Перемещение 
				audio[nS].clip = SoundSQSwap1;
				audio[nS].Play();
			break;
			case "SoundSQSwap2": // Перемещение 
				audio[nS].clip = SoundSQSwap2;
				audio[nS].Play();
			break;
			case "SoundSQSwap3": // Перемещение 
				audio[nS].clip = SoundSQSwap3;
				audio[nS].Play();
			break;
			case "SoundSQSwap4": // Перемещение 
				audio[nS].clip = SoundSQSwap4;
				audio[nS].Play();
			break;
			case "SoundSQSwap5": // Перемещение 
				audio[nS].clip = SoundSQSwap5;
				audio[nS].Play();
			break;
			case "SoundSQSwap6": // Перемещение 
				audio[nS].clip = SoundSQSwap6;
				audio[nS].Play();
			break;
			case "SoundLaughter": // смех
				audio[nS].clip = SoundLaughter;
				audio[nS].Play();
			break;
		}
	}
}
