using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// The start of the game: kept across levels, it holds the game's managers, starts each part and
/// hands app pause, resume and quit on.
/// </summary>
public class Managers : MonoBehaviour
{
	public static Managers instance;
	public static GameManager Game { get; private set; }
	public static ProfileManager Profile { get; private set; }
	public static GuiManager Gui { get; private set; }
	public static AudioManager Audio { get; private set; }
	public static EZGUIManager EZGUI { get; private set; }

	void Awake()
	{
		instance = this;
		DontDestroyOnLoad(gameObject);
		Game = gameObject.AddComponent<GameManager>();
		Profile = gameObject.AddComponent<ProfileManager>();
		Gui = gameObject.AddComponent<GuiManager>();
		Audio = gameObject.AddComponent<AudioManager>();
		EZGUI = gameObject.AddComponent<EZGUIManager>();
		gameObject.AddComponent<GameAnalyticsManager>();
		gameObject.AddComponent<ChartBoostControl>();
	}

	void Start()
	{
		MoneyManager.Init();
		FacebookControl.Init();
		GameCenterControl.Init();
		Game.SetState(GameState.MAIN_MENU);
	}

	void Update()
	{
		DeviceManager.CheckButtons();
	}

	void OnApplicationPause(bool paused)
	{
		EventManager.FireEvent(new EventBase(EventKind.EventGamePaused, paused));
		if (paused)
		{
			MoneyManager.OnAppSuspend();
		}
		else
		{
			MoneyManager.OnAppResume();
			FacebookControl.OnAppResume();
		}
	}

	void OnApplicationQuit()
	{
		MoneyManager.OnAppQuit();
	}

	/// <summary>
	/// Runs the action after that many seconds.
	/// </summary>
	public void Invoke(float seconds, Action action)
	{
		StartCoroutine(InvokeAfter(seconds, action));
	}

	IEnumerator InvokeAfter(float seconds, Action action)
	{
		yield return new WaitForSeconds(seconds);
		if (action != null)
			action();
	}
}
