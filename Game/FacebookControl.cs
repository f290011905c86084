/*
 * Wraps the Prime31 Facebook plugin for Android in a static class that logs the player in, caches
 * the player's own profile and friend lists, reads and posts game scores, and opens share and
 * invite dialogs. Init attaches handlers to the plugin's session and dialog events and Dispose
 * detaches them, so the two must be paired. Graph requests run asynchronously, and each result
 * passes through DidErrorOccur. On failure HandleError may retry, reauthorize, show a popup or log
 * out. Cached data lives in the static fields me, playingFriendsArray and inviteFriendsArray,
 * which are cleared on logout and when a session opens.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Prime31;

public class FacebookControl
{
	/// <summary>
	/// Login status broadcast through FacebookStateChanged; this class itself only ever sets
	/// LoggedOut and LoggedIn.
	/// </summary>
	public enum FacebookState
	{
		LoggedOut,
		LoggedIn,
		Disconnected
	}
	// Facebook communication constants
	public const string FACEBOOK_APP_ID = "YOUR_FACEBOOK_APP_ID";
	/// <summary>
	/// Platform and variant suffixes chosen by GetSuffix from the build settings.
	/// </summary>
	public const string iPhoneSuffix = "iphone";
	public const string iPadSuffix = "ipad";
	public const string liteSuffix = "lite";
	public const string chinaSuffix = "chi";
	
	/// <summary>
	/// Image and link attached to the feed post built in PostToWall.
	/// </summary>
	private const string FACEBOOK_ICON_URL = "http://studio.example/filevault/games/bagit/BagIt_SeedyCoins.png";
	private const string FACEBOOK_UPSELL_URL = "http://www.studio.example/fb01share";
	
	/// <summary>
	/// Single slot for the action to run after a publish reauthorization succeeds; a second request
	/// before the first completes replaces it, and both outcome handlers clear it.
	/// </summary>
	private static Action reauthorizeCallback = null;
	public static event Action<FacebookState> FacebookStateChanged;
	/// <summary>
	/// Last value passed to SetState, returned by GetState.
	/// </summary>
	private static FacebookState facebookState = FacebookState.LoggedOut;
	/// <summary>
	/// Gates the post-score retry popup so only one is open at a time; it is cleared when the popup
	/// is shown and set again when its retry runs.
	/// </summary>
	private static bool showRetryPostScorePopup = true;
	/// <summary>
	/// One-shot result slot for PostToWall and PostToFriends, filled before the dialog opens and
	/// cleared by the dialog completion or failure handler.
	/// </summary>
	private static Action<bool> FacebookShared;
	
	// read/publish permissions that this app needs
	static readonly string[] readPermissions = new string[] { "public_profile", "user_friends" };
	/// <summary>
	/// Requested only when posting a score needs publish rights; the read permissions above are the
	/// ones requested at login.
	/// </summary>
	static readonly string[] publishPermissions = new string[] { "publish_actions" };
	
	public static void Init()
	{
		// Handlers are attached with +=, so calling Init twice without Dispose would run each
		// handler twice per event.
		FacebookManager.sessionOpenedEvent += OnSessionOpened;
		FacebookManager.loginFailedEvent += OnFacebookLoginFailed;
		FacebookManager.reauthorizationSucceededEvent += OnFacebookReauthorizationSucceeded;
		FacebookManager.reauthorizationFailedEvent += OnFacebookReauthorizationFailed;
		
		FacebookManager.dialogCompletedWithUrlEvent += OnFacebookDialogCompletedWithUrl;
		FacebookManager.dialogFailedEvent += OnFacebookDialogFailed;
		
		// Initializes the app with Facebook
		FacebookAndroid.init(true);
		// default is SSO (Single Sign On). This would switch Unity to a WebView if the Facebook app is not installed.
		FacebookAndroid.setSessionLoginBehavior(FacebookSessionLoginBehavior.SSOOnlyWithFallback);
		
		// The initial state follows whether the plugin already holds a valid session, and
		// FacebookStateChanged subscribers are notified in either case.
		if (IsLoggedIn())
		{
			SetState(FacebookState.LoggedIn);
		}
		else
		{
			SetState(FacebookState.LoggedOut);
		}
	}
	
	/// <summary>
	/// Detaches the six handlers Init attached; state and caches are left as they are.
	/// </summary>
	public static void Dispose()
	{
		FacebookManager.sessionOpenedEvent -= OnSessionOpened;
		FacebookManager.loginFailedEvent -= OnFacebookLoginFailed;
		FacebookManager.reauthorizationSucceededEvent -= OnFacebookReauthorizationSucceeded;
		FacebookManager.reauthorizationFailedEvent -= OnFacebookReauthorizationFailed;
		
		FacebookManager.dialogCompletedWithUrlEvent -= OnFacebookDialogCompletedWithUrl;
		FacebookManager.dialogFailedEvent -= OnFacebookDialogFailed;
	}
	
	/// <summary>
	/// Drops every waiting GetFriends callback; share and reauthorization callbacks are untouched.
	/// </summary>
	public static void ClearCallbacks()
	{
		FriendsReceived = null;
	}
	
	public static void Login()
	{
		// Only starts the login; the outcome arrives through OnSessionOpened or
		// OnFacebookLoginFailed.
		FacebookAndroid.loginWithReadPermissions(readPermissions);
	}
	
	public static void Logout()
	{
		FacebookAndroid.logout();
		
		// State changes before the cache is cleared, so FacebookStateChanged subscribers run while
		// me and the friend arrays still hold the old data.
		SetState(FacebookState.LoggedOut);
		
		Managers.Profile.FbLeaderboard_Initial_Set(true);
		
		// Invalidate the cache
		me = null;
		playingFriendsArray = null;
		inviteFriendsArray = null;
		
		// Analytics is only sent during a shift; the Intro gameplay state is reported as Intro and
		// every other state as Results.
		if (Managers.Game.currentShift != null)
		{
			if (Managers.Game.currentShift.gameplayState == GameState.Intro)
			{
				AnalyticsManager.Facebook_Logout(AnalyticsManager.AnalyticsLevelScreen.Intro);
			}
			else
			{
				AnalyticsManager.Facebook_Logout(AnalyticsManager.AnalyticsLevelScreen.Results);
			}
		}
	}
	
	public static bool IsLoggedIn()
	{
		// Asks the plugin each time instead of reading facebookState.
		return FacebookAndroid.isSessionValid();
	}
	
	public static void ReauthorizeWithReadPermissions()
	{
		FacebookAndroid.reauthorizeWithReadPermissions(readPermissions);
	}
	
	public static void ReauthorizeWithPublishPermissions(Action reauthCallback)
	{
		// Stored before the request starts so OnFacebookReauthorizationSucceeded can find it.
		reauthorizeCallback = reauthCallback;
		// Content published under the new permission defaults to a friends-only audience.
		FacebookAndroid.reauthorizeWithPublishPermissions(publishPermissions, FacebookSessionDefaultAudience.Friends);
	}
	
	/// <summary>
	/// Subscribers waiting for friend lists, receiving playing friends first and invitable friends
	/// second; it is set to null after each delivery, so each callback fires at most once.
	/// </summary>
	public static event Action<Friend[], Friend[]> FriendsReceived;
	
	public static void GetFriends(bool forceUpdate, Action<Friend[], Friend[]> requestCallback)
	{
		if (requestCallback != null) FriendsReceived += requestCallback;
		// After adding the caller, more than one subscriber means an earlier call is still waiting
		// for a response, so this call only queues and returns; that pending response delivers to
		// every subscriber.
		if (FriendsReceived != null && FriendsReceived.GetInvocationList().Length > 1) return;
		
		// A missing list or forceUpdate starts a network request; otherwise the cached arrays are
		// delivered synchronously and the event is cleared.
		if (playingFriendsArray == null || inviteFriendsArray == null || forceUpdate)
		{
			RequestFriends();
		}
		else if (FriendsReceived != null)
		{
			FriendsReceived(playingFriendsArray, inviteFriendsArray);
			FriendsReceived = null;
		}
	}
	
	public static void GetMe(bool forceUpdate, Action<Friend> requestCallback)
	{
		// A cached profile is handed over synchronously, and requestCallback is required on this
		// path since it is invoked directly; otherwise the profile is fetched and the callback
		// runs when it arrives.
		if (me != null && forceUpdate == false)
		{
			requestCallback(me);
		}
		else
		{
			RequestMe(requestCallback);
		}
	}
	
	public static void PostScore(int score, Action<bool> requestCallback)
	{
		// Without a valid session the caller gets false at once and no request is made.
		if(!IsLoggedIn()) {
			if (requestCallback != null) requestCallback(false);
			return;
		}
		
		GetMe(false, delegate(Friend me)
		{
			// Only a higher score is posted, and the cached score is raised before the post
			// succeeds. Example: cached 1200, score 1500 posts 1500; a later call with 1500 finds
			// 1500 < 1500 false and reports false.
			if (me.score < score)
			{
				me.score = score;
				RequestPostScore(score, requestCallback);
			}
			else if (requestCallback != null)
			{
				// A score that is not higher is not posted, and the caller is told so.
				requestCallback(false);
			}
		});
	}
	
	public static void GetScore(string pUserId, Action<string, int> pRequestCallback)
	{
		RequestGetScore(pUserId, pRequestCallback);
	}
	
	public static void InviteFriend(Friend pFriend)
	{
		// Firing an analytics event for sharing to facebook
		AnalyticsManager.Facebook_Invite();
		
		// The analytics event fires even when no friend is given, but the dialog only opens for a
		// non-null friend.
		if (pFriend != null)
		{
			// The message is read with an explicit "EN" argument, unlike the title, which uses
			// String_TryGetValue.
			string message = LanguageManager.String_GetValue("Facebook.Post.Invite", "EN");
			
			Dictionary<string, string> sendParams = new Dictionary<string, string>()
			{
				{ "title", LanguageManager.String_TryGetValue("Leaderboard.Invite") },
				{ "message", message },
				{ "to", pFriend.userId }
			};
			
			// The "to" entry addresses the request to that one friend. No caller is told the
			// outcome, though a still-pending FacebookShared slot would receive it from the dialog
			// events.
			FacebookAndroid.showDialog("apprequests", sendParams);
		}
	}
	
	public static void PostToWall(Action<bool> onPostToWall)
	{
		// Set before the dialog opens so the completion or failure event can report to this
		// caller; a second share before the first dialog ends replaces the earlier callback.
		FacebookShared = onPostToWall;
		
		Dictionary<string, string> feedParams = new Dictionary<string, string>()
		{
			{ "link", FACEBOOK_UPSELL_URL },
			{ "name", LanguageManager.String_TryGetValue("Facebook.Post.Title") },
			{ "caption", LanguageManager.String_TryGetValue("Facebook.Post.Caption") },
			{ "description", LanguageManager.String_TryGetValue("Facebook.Post.Promo.1") },
			{ "picture", FACEBOOK_ICON_URL }
		};
		// The "feed" dialog publishes a wall post built from the localized title, caption and
		// promo text.
		FacebookAndroid.showDialog("feed", feedParams);
	}
	
	public static void PostToFriends(Action<bool> onPostToFriends)
	{
		FacebookShared = onPostToFriends;
		
		Dictionary<string, string> requestParams = new Dictionary<string, string>()
		{
			{ "title", LanguageManager.String_TryGetValue("Leaderboard.Invite") },
			{ "message", LanguageManager.String_TryGetValue("Facebook.Post.Promo.3") }
		};
		
		// Without a "to" entry the request dialog is not addressed to a single friend, unlike
		// InviteFriend.
		FacebookAndroid.showDialog("apprequests", requestParams);
	}
	
	private static void RequestFriends()
	{
		// Friends are only requested once the player's profile is cached; otherwise the profile is
		// fetched first and this method is re-entered from its callback.
		if (me == null)
		{
			RequestMe(delegate(Friend friend)
			{
				RequestFriends();
			});
			return;
		}

		Dictionary<string, object> dict = new Dictionary<string, object>();
		// Requests name, install flag, a 100x100 picture and scores for each friend.
		dict.Add("fields", "name,installed,picture.width(100).height(100),scores");
		Facebook.instance.graphRequest("me/friends", HTTPVerb.GET, dict, new Action<string, object>(OnReceivedFriends));
	}
	
	private static void OnReceivedFriends(string pError, object pResult) 
	{
		if (DidErrorOccur(pError, pResult))
		{
			// The waiting callers get what the cache holds and are cleared, so a later GetFriends
			// starts a new request; a retry refills the cache.
			if (FriendsReceived != null)
			{
				FriendsReceived(playingFriendsArray, inviteFriendsArray);
				FriendsReceived = null;
			}
			// HandleError may call RequestFriends again, which delivers only to callers that
			// subscribe after the clearing above.
			HandleError(pError, pResult, delegate()
			{
				RequestFriends();
			});
			return;
		}
		// A result that is not a dictionary skips all parsing and falls through to delivering the
		// cache.
		if(pResult is Dictionary<string, object>) 
		{
			List<Friend> _playingFriends = new List<Friend>();
			List<Friend> _inviteFriends = new List<Friend>();
			
			Dictionary<string, object> friendData = (Dictionary<string, object>)pResult;
			
			if (friendData.ContainsKey("data") && friendData["data"] is List<object>)
			{
				List<object> friendsList = (List<object>)friendData["data"];
				
				// Caps the combined size of both lists at 100.
				int maxRecords = 100;
                // Each entry is cast as it is enumerated, so every element of the list must be a
                // dictionary; entries without a name come back null and do not count toward the
                // cap.
                foreach (Dictionary<string, object> dataEntry in friendsList)
				{
					if (_playingFriends.Count >= maxRecords) break;
					
					Friend friend = GetFriendFromHashtable(dataEntry);
					if (friend != null)
					{
						_playingFriends.Add(friend);
					}
				}
				
				// What remains of the cap goes to invitable friends. Example: 30 playing friends
				// leave 70 places; 100 leave 0, and the second request is skipped.
				maxRecords -= _playingFriends.Count;
				// Stored here too, so a filled cap still delivers the playing friends below.
				playingFriendsArray = _playingFriends.ToArray();
				inviteFriendsArray = _inviteFriends.ToArray();
				
				if (maxRecords > 0)
				{
					Dictionary<string, object> invitableParams = new Dictionary<string, object>();
					invitableParams.Add("fields", "id,name,picture.width(100).height(100)");
					// The inner callback closes over the two lists and maxRecords, so invitable
					// entries are appended to the same lists built above.
					Facebook.instance.graphRequest("me/invitable_friends", HTTPVerb.GET, invitableParams, new Action<string, object>(
					delegate(string invitableError, object invitableResult)
					{
						// An error here is only logged and HandleError is not called; the playing
						// friends are still cached and delivered, with an empty invite list.
						if (!DidErrorOccur(invitableError, invitableResult))
						{
						    Dictionary<string, object> dictVal = (Dictionary<string, object>)invitableResult;
                            
							if (dictVal.ContainsKey("data") && dictVal["data"] is List<object>)
							{
								List<object> invitableFriends = (List<object>)dictVal["data"];
                                foreach (Dictionary<string, object> dataEntry in invitableFriends)
								{
									if (_inviteFriends.Count >= maxRecords) break;
									
									Friend friend = GetFriendFromHashtable(dataEntry);
									if (friend != null)
									{
										_inviteFriends.Add(friend);
									}
								}
							}
						}
						else
						{
							Debug.Log("Got error for invitable friends: "+invitableError);
						}
						
						// Stored again because _inviteFriends has grown since the earlier copy.
						playingFriendsArray = _playingFriends.ToArray();
						inviteFriendsArray = _inviteFriends.ToArray();
						
						if (FriendsReceived != null)
						{
							FriendsReceived(playingFriendsArray, inviteFriendsArray);
							FriendsReceived = null;
						}
					}));
					// Returns so the fallback delivery below does not run; delivery happens in the
					// callback above instead.
					return;
				}
			}
		}
    	// Reached when the response has no usable "data" list or the cap is already filled.
    	// Subscribers then get whatever the cache holds: the playing friends for a filled cap,
    	// possibly null without a "data" list.
    	if (FriendsReceived != null)
		{
			FriendsReceived(playingFriendsArray, inviteFriendsArray);
			FriendsReceived = null;
		}
	}
	
	/// <summary>
	/// Cached profile of the logged-in player, filled by RequestMe and cleared on logout and when a
	/// session opens.
	/// </summary>
	private static Friend me;
	private static void RequestMe(Action<Friend> requestCallback)
	{
		Dictionary<string, object> dict = new Dictionary<string, object> ();
		dict.Add("fields", "name,id,picture.width(100).height(100),scores");

		// On error HandleError may re-run this request with the same callback, so the callback
		// fires only after a later success.
		Facebook.instance.graphRequest("me", HTTPVerb.GET, dict, delegate(string error, object obj) 
		{
			if(DidErrorOccur(error, obj))
			{
				HandleError(error, obj, delegate()
				{
					RequestMe(requestCallback);
				});
				return;
			}

			if (obj is Dictionary<string,object>) 
			{
				// The profile is parsed like a friend entry, then flagged as the player and as
				// playing, before the optional callback receives it.
				me = GetFriendFromHashtable((Dictionary<string,object>)obj);
				me.isPlayer = true;
				me.plays = true;
				if (requestCallback != null) requestCallback(me);
			}
		});
	}

	/// <summary>
	/// Friend lists from the last delivery in OnReceivedFriends; null until first filled, and again
	/// after logout or a session opening.
	/// </summary>
	private static Friend[] playingFriendsArray;
	private static Friend[] inviteFriendsArray;

	private static Friend GetFriendFromHashtable(Dictionary<string, object> friendData)
	{
		// Stays false when the install flag is missing or not a bool.
		bool appInstalled = false;
		if(friendData.ContainsKey("installed") && friendData["installed"] is bool)
		{
			appInstalled = (bool)friendData["installed"];
		}

        // Friends who have not installed the app will not have a name or userID
        if (friendData.ContainsKey("name") && friendData["name"] is string) 
		{
			Friend friend = new Friend();
			friend.dataSource = ScoreDataSource.Facebook;
			friend.name = (string)friendData["name"];
		
			// The picture may arrive as a nested object holding the URL or as a plain URL string.
			if (friendData.ContainsKey ("picture") && friendData["picture"] is Dictionary<string, object>) 
			{
				friend.imagePath = GetPictureUrlFromHashtable((Dictionary<string, object>)friendData["picture"]);
			}
			else if (friendData.ContainsKey ("picture") && friendData["picture"] is string)
			{
				friend.imagePath = (string)friendData["picture"];
			}
			
			// The id stays unset if missing; RequestPostScore and InviteFriend use it to address
			// their requests.
			if (friendData.ContainsKey ("id") && friendData["id"] is string) 
			{
				friend.userId = (string)friendData["id"];
			}
		
			// Scores field only included for friends who have the game
			if (friendData.ContainsKey ("scores") && friendData["scores"] is Dictionary<string, object>) 
			{
				// Scores are reduced to this app's score by GetScoreFromHashtable; a missing
				// scores object gives 0.
				friend.score = GetScoreFromHashtable((Dictionary<string, object>)friendData["scores"]);
			}
			else
			{
				friend.score = 0;
			}
			friend.plays = appInstalled;

			return friend;
		}
		// Null marks an unusable entry, which callers skip.
		return null;
	}
	
	private static string GetPictureUrlFromHashtable(Dictionary<string, object> pictureHash)
	{
		// An empty string means no usable picture.
		string ret = string.Empty;
				
		if (pictureHash.ContainsKey("data") && pictureHash["data"] is Dictionary<string, object>)
		{
			Dictionary<string, object> dict = (Dictionary<string, object>)pictureHash["data"];

			if (dict.ContainsKey ("url") && dict["url"] is string) 
			{
				ret = (string)dict["url"];
			}

			// A true silhouette flag discards any URL already read, so an empty path is returned.
			if (dict.ContainsKey("is_silhouette") && dict["is_silhouette"] is bool)
			{
				bool isSilhouette = (bool)dict["is_silhouette"];
				if (isSilhouette == true)
				{
					ret = string.Empty;
				}
			}
		}

		return ret;
	}

	private static void RequestPostScore(int score, Action<bool> requestCallback)
	{
		// Checks run in order: publish permission, then profile, then the post. Each missing
		// prerequisite is obtained and the whole method is re-entered.
		if (HasPermission ("publish_actions") == false)
		{
			// Reauthorize with publish actions and then retry
			ReauthorizeWithPublishPermissions(delegate()
			{
				RequestPostScore(score, requestCallback);
			});
			return;
		}
		if (me == null)
		{
			// Get user info and try again
			RequestMe(delegate(Friend friend)
			{
				RequestPostScore(score, requestCallback);
			});
			return;
		}

		Dictionary<string, object> scoreData = new Dictionary<string, object>();
		// The score is sent as its decimal string, to the scores edge of the cached player's
		// userId.
		scoreData.Add("score", score.ToString());
		Facebook.instance.graphRequest(me.userId + "/scores", HTTPVerb.POST, scoreData, delegate(string error, object obj) 
		{
			if(DidErrorOccur(error, obj))
			{
				HandleError(error, obj, delegate()
				{
					RequestPostScore(score, requestCallback);
				});
				// Only one retry popup exists at a time; the flag is set again only when that
				// popup's callback runs, and failures in the meantime skip the popup.
				if (showRetryPostScorePopup == true)
				{
					showRetryPostScorePopup = false;
					PopupCatalog.Popup_Facebook_CantConnect_Retry(delegate(Popup pPopup) 
					{ 
						showRetryPostScorePopup = true;
						RequestPostScore(score, requestCallback); 
					});
				}
				return;
			}
			// The caller hears true only on success; after an error it hears nothing until a retry
			// succeeds.
			if (requestCallback != null) requestCallback(true);
		});	
	}

	private static void RequestGetScore(string userId, Action<string, int> requestCallback)
	{
		Dictionary<string, object> data = new Dictionary<string, object>();
		// The current access token is passed explicitly as a request parameter.
		data.Add("access_token", Facebook.instance.accessToken);

		Facebook.instance.graphRequest(userId + "/scores", HTTPVerb.GET, data, delegate(string error, object obj) 
		{
			int score = 0;
			// On error no result is reported here, only after a successful retry; a non-dictionary
			// success result reports 0.
			if(DidErrorOccur(error, obj))
			{
				HandleError(error, obj, delegate()
				{
					RequestGetScore(userId, requestCallback);
				});
				return;
			}
			
			if(obj is Dictionary<string,object>) 
			{
				score = GetScoreFromHashtable((Dictionary<string,object>)obj);
			}
			if (requestCallback != null) requestCallback(userId, score);
		});	
	}

	private static int GetScoreFromHashtable(Dictionary<string, object> data)
	{
		int ret = 0;
		// Looks for the score entry belonging to this app by comparing application ids without
		// regard to case; only the first match is used.
		if (data.ContainsKey ("data") && data["data"] is List<object>) {
			List<object> dataList = (List<object>)data["data"];
			
			Dictionary<string, object> dataDict = null;
			for (int i = 0; i < dataList.Count; i++)
			{
				Dictionary<string, object> scoreEntry = dataList[i] as Dictionary<string, object>;
				if (scoreEntry.ContainsKey("application") && scoreEntry["application"] is Dictionary<string, object>)
				{
					Dictionary<string, object> application = (Dictionary<string, object>) scoreEntry["application"];
					if (application.ContainsKey("id") && application["id"] is string &&
						string.Compare(application["id"] as string, FACEBOOK_APP_ID, true) == 0)
					{
						dataDict = scoreEntry;
						break;
					}
				}
			}

			if (dataDict != null && dataDict.ContainsKey ("score")) {
				// ToString lets both numeric and string values parse, and TryParse leaves ret at 0
				// when the text is not an integer. Example: 1500 or "1500" both yield 1500.
				string scoreString = dataDict["score"].ToString();
				int.TryParse(scoreString, out ret);
			}
		}
		return ret;
	}
    
	private static void SetState(FacebookState newState)
	{
		// State is stored before notifying, so subscribers calling GetState see the new value; the
		// event fires even when the state is unchanged.
		facebookState = newState;
		if (FacebookStateChanged != null)
		{
			FacebookStateChanged(facebookState);
		}
	}
	
    public static FacebookState GetState() 
    {
		return facebookState;
    }   

	private static bool HasAppAccessToken()
	{
		if (Facebook.instance.appAccessToken != null)
		{
			return true;
		}
		return false;
	}

	private static bool HasPermission(string permission)
	{
		// Compares each granted session permission without regard to case; each entry is cast to
		// string.
		List<object> permissions = FacebookAndroid.getSessionPermissions();
		for (int i = 0; i < permissions.Count; i++)
		{
			string perm = (string)permissions[i];
			if (String.Compare(perm, permission, true) == 0)
			{
				return true;
			}
		}
		return false;
	}
	
	private static bool DidErrorOccur(string error, object data)
	{
		// Either a non-empty error string or an "error" object inside a dictionary result counts
		// as failure; a null result with no error string does not.
		bool ret = false;

		if(!string.IsNullOrEmpty(error)) {
			ret = true;
		}

		if(data is Dictionary<string, object>) {
			Dictionary<string, object> dict = (Dictionary<string, object>)data;

			if(dict.ContainsKey("error") && dict["error"] is Dictionary<string, object>) {
				ret = true;
			}
		}

		return ret;
	}
	
	/* Relevant Error Codes:
	   2, 4, 17, 341 (Recommend retrying)
	   190:
	    458, 459, 460, 463, 464, 467 (Recommend reauthorizing permissions)
	    
	   200-299 missing permissions, ex: 200- "Permissions error",  201- Missing publish_actions
	   102, 190 (Invalid accessToken)
	*/
	private static void HandleError(string error, object data, Action retryCallback)
	{
		// Transport errors arrive as text and are handled here alone: an SSL exception retries at
		// once, a file-not-found exception logs the player out, and any other text is only logged.
		// The data is not inspected on this path.
		if (string.IsNullOrEmpty(error) == false)
		{
			Debug.Log("Error occured while performing Facebook action: " + error);
			string lowerError = error.ToLower();
			if (lowerError.Contains("sslexception"))
			{
				Debug.Log("SSLException caught; retrying.");
				// Request failures with ssl exceptions aren't really valid, try again
				if (retryCallback != null) retryCallback();
			}
			else if (lowerError.Contains("filenotfoundexception"))
			{
				// Token has been marked as invalid by Facebook
				Logout();
			}
			return;
		}

		// Both codes stay -1 when the error body is absent or its values are not ints.
		int errorCode = -1;
		int errorSubCode = -1;

		if(data is Dictionary<string, object>) {
			Dictionary<string, object> dict = (Dictionary<string, object>)data;
			
			if(dict.ContainsKey("error") && dict["error"] is Dictionary<string, object>) {
				Dictionary<string, object> errorData = (Dictionary<string, object>)dict["error"];

				if (errorData.ContainsKey ("code") && errorData["code"] is int) {
					errorCode = (int)errorData["code"];
				}

				if (errorData.ContainsKey ("error_subcode") && errorData["error_subcode"] is int) {
					errorSubCode = (int)errorData["error_subcode"];
				}
			}
		}
		
		Debug.Log("FACEBOOKCONTROL: Error occurred (" + errorCode + ", " + errorSubCode + ")");

		// With neither code positive nothing more happens and retryCallback is not run.
		if ((errorCode > 0) || (errorSubCode > 0))
		{
			// Token errors 190 and 102 lead to read reauthorization or a retry popup depending on
			// the subcode, and unlisted subcodes do nothing. Example: code 190 with subcode 463
			// reauthorizes; with 459 it shows a popup whose callback runs the retry.
			if ((errorCode == 190) || (errorCode == 102))
			{
				if(errorSubCode == -1)
				{
					ReauthorizeWithReadPermissions();
				}
				else if(errorSubCode == 458) // User changed password/has more than one device logged in
				{
					ReauthorizeWithReadPermissions();
				}
				else if ((errorSubCode == 459) || (errorSubCode == 464)) // Account requires user attention
				{
					Debug.Log("User action is required.");
					PopupCatalog.Popup_Facebook_CantConnect_Retry(delegate(Popup popup)
					{
						if (retryCallback != null) retryCallback();
					});
				}
				else if (errorSubCode == 460) // Session invalidated
				{
					PopupCatalog.Popup_Facebook_CantConnect_Retry(delegate(Popup popup)
					{
						ReauthorizeWithReadPermissions();
					});
				}
				else if ((errorSubCode == 463) || (errorSubCode == 467)) // Expired
				{
					ReauthorizeWithReadPermissions();
				}
			}
			else if ((errorCode == 1) || (errorCode == 2))
			{
				// Service unavailable, retry in 1s
				Managers.instance.Invoke(1f, retryCallback);
			}
			else if ((errorCode == 4) || (errorCode == 17))
			{
				// Throttling encountered, retry in 1s
				Managers.instance.Invoke(1f, retryCallback);
			}
			else if ((errorCode == 10) || ((errorCode >= 200) && (errorCode <= 299)))
			{
				// Permission issue, reauthorize
				ReauthorizeWithReadPermissions();
			}
		}
	}
	
	/// <summary>
	/// Clears the same caches as Logout without changing the state.
	/// </summary>
	private static void InvalidateSessionData()
	{
		me = null;
		playingFriendsArray = null;
		inviteFriendsArray = null;
	}

	/// <summary>
	/// Apple builds always get the iphone suffix; other builds get lite for the Lite or AdUnlock
	/// variants, then chi for Chinese, else ipad. Example: a Lite Chinese build gets lite, since
	/// the variant is checked first.
	/// </summary>
	private static string GetSuffix()
	{
		string ret = string.Empty;
		if (BuildSettings.BuildTarget == HVBuildTarget.Apple)
		{
			ret = iPhoneSuffix;
		}
		else
		{
			if (BuildSettings.BuildVariant == HVBuildVariant.Lite || BuildSettings.BuildVariant == HVBuildVariant.AdUnlock)
			{
				ret = liteSuffix;
			}
			else if (BuildSettings.BuildLanguage == HVBuildLanguage.Chinese)
			{
				ret = chinaSuffix;
			}
			else
			{
				ret = iPadSuffix;
			}
		}
		return ret;
	}
	
	private static void OnSessionOpened()
	{
		// Old caches are dropped before the new player's profile is prefetched, and the state
		// event fires last.
		InvalidateSessionData();
		RequestMe(null);
		if (Managers.Game.currentShift != null)
		{
			if (Managers.Game.currentShift.gameplayState == GameState.Intro)
			{
				AnalyticsManager.Facebook_Login(AnalyticsManager.AnalyticsLevelScreen.Intro);
			}
			else
			{
				AnalyticsManager.Facebook_Login(AnalyticsManager.AnalyticsLevelScreen.Results);
			}
		}
		SetState(FacebookState.LoggedIn);
	}
	
	private static void OnFacebookLoginFailed(P31Error error)
	{
		// Only the plugin session is closed; facebookState and the caches are left unchanged.
		Debug.Log("FACEBOOK: Login Failed: " + error);
		FacebookAndroid.logout();
	}
		

	/// <summary>
	/// Called when reauthorization successfully completes.
	/// </summary>
	private static void OnFacebookReauthorizationSucceeded()
	{
		// Runs the stored action, such as a pending score post, then clears the slot so it runs
		// once.
		if (reauthorizeCallback != null) reauthorizeCallback();

		reauthorizeCallback = null;
	}


	/// <summary>
	/// Called when reauthorization fails.
	/// </summary>
	/// <param name="failure">Failure.</param>
	private static void OnFacebookReauthorizationFailed(P31Error failure)
	{
		// A failed reauthorization drops the pending action and logs the player out fully, so a
		// waiting score post gets no result.
		reauthorizeCallback = null;
		
		Debug.Log("FACEBOOK: Reauthorization failed: " + failure);
		Logout();
	}
	
	private static void OnFacebookDialogCompletedWithUrl(string url)
	{
		// Any completed dialog reports success to the waiting share callback, which is then
		// cleared.
		if (FacebookShared != null)
		{
			FacebookShared(true);
			FacebookShared = null;
		}
	}

	private static void OnFacebookDialogFailed(P31Error error)
	{
		if (FacebookShared != null)
		{
			FacebookShared(false);
			FacebookShared = null;
		}
	}
	
	public static void OnAppResume()
	{
		// Applies the same login behavior that Init sets.
		FacebookAndroid.setSessionLoginBehavior(FacebookSessionLoginBehavior.SSOOnlyWithFallback);
	}
}
