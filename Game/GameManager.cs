/*
 * Holds the game state and reacts when it changes. SetState logs the change, starts the main
 * menu's Exit or Enter coroutine when a menu is in the scene, and loads the current pack's level
 * on GAMEPLAY. Loading the frontend level during GAMEPLAY sends the state back to MAIN_MENU.
 */
using UnityEngine;

public enum GameState
{
	PROLOGUE,
	MAIN_MENU,
	PACK_SELECT,
	CREDITS,
	ACHIEVEMENTS,
	GAMEPLAY,
	Intro,
}

/// <summary>
/// Keeps the game's state and runs the frontend's change between states.
/// </summary>
public class GameManager : MonoBehaviour
{
	public GameState state = GameState.PROLOGUE;
	public BAG_Shift currentShift;
	public BAG_ShiftPack currentShiftPack;
	public BAG_ShiftPack frenzyPack;
	// The frontend's level, loaded again when a shift ends.
	public int frontendLevelIndex;
	public bool inputActive;

	public void SetState(GameState nextState)
	{
		GameState previousState = state;
		state = nextState;
		Debug.Log("GAME: state " + previousState + " -> " + nextState);

		BAG_MainMenu mainMenu = (BAG_MainMenu)FindObjectOfType(typeof(BAG_MainMenu));
		if (mainMenu != null)
		{
			if (previousState == GameState.MAIN_MENU)
				mainMenu.StartCoroutine(mainMenu.Exit(nextState));
			if (nextState == GameState.MAIN_MENU)
				mainMenu.StartCoroutine(mainMenu.Enter(previousState));
		}

		if (nextState == GameState.GAMEPLAY)
			Application.LoadLevel(currentShiftPack.levelIndex);
	}

	void OnLevelWasLoaded(int level)
	{
		if (level == frontendLevelIndex && state == GameState.GAMEPLAY)
			SetState(GameState.MAIN_MENU);
	}
}
