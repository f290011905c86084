/*
 * Tracks the Game Center login state, the signed-in player and the friends list, and reacts to
 * authentication, logout, failure and profile-photo callbacks. Login and logout clear the stored
 * player and friends and their downloaded textures, and clear the two list callbacks. Each real
 * state change is announced through GameCenterStateChanged. Photo paths are cached by user id and
 * passed on to a matching Friend, which downloads the picture.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameCenterControl {
	public enum GameCenterState {
		LoggedOut,	// User is not logged in and there is not login flow ocurring
		LoggedIn,	// User is logged in to game center
	}

	private static GameCenterState	gameCenterState	= GameCenterState.LoggedOut;	// GameCenter's current state
	
	/// <summary>
	/// Keys are user ids taken from photo file names, and values are file URLs. For a repeated id,
	/// the first path is kept.
	/// </summary>
	private static Dictionary<string, string> profileImagePaths = new Dictionary<string, string>();

	private static Friend	player	= null;
	private static Friend[]	friends	= null;
	
	
	// Events
	public static event System.Action<GameCenterState>	GameCenterStateChanged	= (a) => { };	// for when the GameCenter state change (after an user logs in or logs out)
	private static event System.Action<Friend[]>		FriendsReceived			= (a) => { };	// for when the friends list is received
	private static event System.Action<Friend[]>		ScoresReceived			= (a) => { };	// for when the scores list is received

	/// <summary>
	/// Counts cancelled login attempts, up to 3. The count is copied to the profile settings each
	/// time it changes.
	/// </summary>
	private static int authenticationAttempts = 0;

	public static void Init() {
	}

	public static void Dispose() {
	}

	public static bool IsAvailable() {
		return false;
	}

	/// <summary>
	/// These events are set to null rather than back to their empty lambdas, so any later raise of
	/// them must check for null.
	/// </summary>
	public static void ClearCallbacks() {
		FriendsReceived = null;
		ScoresReceived = null;
	}

	public static void Login() {
	}

	public static bool IsLoggedIn() {
		return false;
	}

	public static Friend GetPlayer() {
		if (IsLoggedIn())
			return player;
		return null;
	}

	public static void GetFriends(System.Action<Friend[]> pRequestCallback) {
	}

	public static void GetScores(System.Action<Friend[]> pRequestCallback, string pCustomizedLeaderboardId) {
	}

	public static void PostScore(int pScore, string pCustomizedLeaderboardId) {
	}

	public static void SendChallenge(int pScore, string pLeaderboardId, string[] playerIds, string message) {
	}

	private static void EnableGameCenterCallbacks() {
	}

	private static void DisableGameCenterCallbacks() {
	}

	private static void SetState(GameCenterState pNewState) {
		if (gameCenterState != pNewState) {
			gameCenterState = pNewState;
			if (GameCenterStateChanged != null)
				GameCenterStateChanged(gameCenterState);
		}
	}

	public static GameCenterState GetState() {
		return gameCenterState;
	}

	private static void ClearFriends() {
		if (friends != null) {
			for (int i = 0; i < friends.Length; i++)
				friends[i].ClearPicture();
			friends = null;
		}
	}

	private static void ClearPlayer() {
		if (player != null) {
			player.ClearPicture();
			player = null;
		}
	}

	private static void OnPlayerAuthenticated() {
		Debug.Log("GAMECENTER: Player authenticated.");
		// The guard makes a repeated authenticated callback do nothing. Clearing the player and
		// friends destroys their textures before the references are dropped.
		if (GetState() != GameCenterState.LoggedIn) {
			authenticationAttempts = 0;
			Managers.Profile.Settings_SetGameCenterAttempts(authenticationAttempts);
			ClearPlayer();
			ClearFriends();
			ClearCallbacks();
			GetPlayer();
			SetState(GameCenterState.LoggedIn);
		}
	}

	private static void OnPlayerLoggedOut() {
		ClearPlayer();
		ClearFriends();
		ClearCallbacks();
		SetState(GameCenterState.LoggedOut);
	}

	private static void OnPlayerFailedToAuthenticate(string pError) {
		Debug.Log("GAMECENTER: Player failed to authenticate: " + pError);
		SetState(GameCenterState.LoggedOut);
		// Only errors containing "cancelled" in any case are counted. Counts of 0, 1 and 2 rise by
		// one, and at 3 the count stops.
		if (authenticationAttempts < 3 && pError.ToLower().Contains("cancelled")) {
			authenticationAttempts++;
			Managers.Profile.Settings_SetGameCenterAttempts(authenticationAttempts);
		}
	}

	private static void OnProfilePhotoLoaded(string pPath) {
		string fileUrl = "file://" + pPath;
		// Example: "/a/b/123.png" gives nameStart 5 and nameLength 3, so the id is "123". The path
		// needs a '.' after its last '/', or Substring throws.
		int nameStart = pPath.LastIndexOf('/') + 1;
		int nameLength = pPath.LastIndexOf('.') - nameStart;
		string photoUserId = pPath.Substring(nameStart, nameLength);

		if (!profileImagePaths.ContainsKey(photoUserId))
			profileImagePaths.Add(photoUserId, fileUrl);

		// Friends are matched first and the player second, with case ignored. Nothing is matched
		// while the friends list is null.
		if (friends != null) {
			Friend owner = null;
			for (int i = 0; i < friends.Length; i++) {
				if (string.Compare(photoUserId, friends[i].userId, true) == 0) {
					owner = friends[i];
					break;
				}
			}

			if (owner == null && player != null && string.Compare(photoUserId, player.userId, true) == 0)
				owner = player;

			// If the owner already holds a picture, RequestPicture skips the download and
			// re-raises PictureUpdated with the old picture.
			if (owner != null) {
				owner.imagePath = fileUrl;
				owner.GetPicture();
			}
		}
	}
}
