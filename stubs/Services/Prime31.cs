// Stand-in for the Prime31 Facebook plug-in and the Facebook graph, not the plug-in: a session, its
// permissions and a small graph of users that the host or a test adds. Answers come on a later frame.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
	public enum HTTPVerb { GET, POST }
	public enum FacebookSessionLoginBehavior { SSOWithFallback, SSOOnlyWithFallback }
	public enum FacebookSessionDefaultAudience { OnlyMe, Friends, Everyone }

	public class P31Error
	{
		public string message;
		public P31Error(string message) { this.message = message; }
		public override string ToString() { return message; }
	}

	public static class FacebookManager
	{
		public static event Action sessionOpenedEvent;
		public static event Action<P31Error> loginFailedEvent;
		public static event Action reauthorizationSucceededEvent;
		public static event Action<P31Error> reauthorizationFailedEvent;
		public static event Action<string> dialogCompletedWithUrlEvent;
		public static event Action<P31Error> dialogFailedEvent;

		static FacebookManager()
		{
			Host.reset += delegate
			{
				sessionOpenedEvent = reauthorizationSucceededEvent = null;
				loginFailedEvent = reauthorizationFailedEvent = dialogFailedEvent = null;
				dialogCompletedWithUrlEvent = null;
			};
		}

		internal static void SessionOpened() { if (sessionOpenedEvent != null) sessionOpenedEvent(); }
		internal static void LoginFailed(P31Error e) { if (loginFailedEvent != null) loginFailedEvent(e); }
		internal static void Reauthorized() { if (reauthorizationSucceededEvent != null) reauthorizationSucceededEvent(); }
		internal static void ReauthorizationFailed(P31Error e) { if (reauthorizationFailedEvent != null) reauthorizationFailedEvent(e); }
		internal static void DialogCompleted(string url) { if (dialogCompletedWithUrlEvent != null) dialogCompletedWithUrlEvent(url); }
		internal static void DialogFailed(P31Error e) { if (dialogFailedEvent != null) dialogFailedEvent(e); }
	}

	public static class FacebookAndroid
	{
		internal static bool sessionValid;
		internal static readonly List<object> permissions = new List<object>();
		public static readonly List<string> dialogs = new List<string>();

		static FacebookAndroid()
		{
			Host.reset += delegate
			{
				sessionValid = false;
				permissions.Clear();
				dialogs.Clear();
			};
		}

		/// <summary>
		/// Both calls have empty bodies in this stub, so printDebug and loginBehavior have no
		/// effect, unlike the plug-in, which starts the Facebook SDK here.
		/// </summary>
		public static void init(bool printDebug) { }
		public static void setSessionLoginBehavior(FacebookSessionLoginBehavior loginBehavior) { }
		public static bool isSessionValid() { return sessionValid; }
		public static List<object> getSessionPermissions() { return new List<object>(permissions); }

		/// <summary>
		/// No login dialog appears. On the next frame the session opens with every permission asked
		/// for granted if me is set, and fails otherwise, where the real SDK lets the user approve
		/// or decline.
		/// </summary>
		public static void loginWithReadPermissions(string[] readPermissions)
		{
			Host.NextFrame(delegate
			{
				if (Facebook.instance.me == null)
				{
					FacebookManager.LoginFailed(new P31Error("no user signed in on this device"));
					return;
				}
				sessionValid = true;
				permissions.Clear();
				permissions.AddRange(readPermissions);
				Facebook.instance.accessToken = "token-" + Facebook.instance.me.id;
				FacebookManager.SessionOpened();
			});
		}

		public static void logout()
		{
			sessionValid = false;
			permissions.Clear();
			Facebook.instance.accessToken = null;
		}

		public static void reauthorizeWithReadPermissions(string[] readPermissions) { Reauthorize(readPermissions); }
		/// <summary>
		/// The default audience is ignored here, unlike the real SDK, where it sets who can see
		/// what the app publishes.
		/// </summary>
		public static void reauthorizeWithPublishPermissions(string[] publishPermissions, FacebookSessionDefaultAudience defaultAudience) { Reauthorize(publishPermissions); }

		static void Reauthorize(string[] added)
		{
			Facebook.instance.requests.Add("reauthorize " + string.Join(",", added));
			Host.NextFrame(delegate
			{
				if (!sessionValid)
				{
					FacebookManager.ReauthorizationFailed(new P31Error("no session"));
					return;
				}
				foreach (string p in added)
					if (!permissions.Contains(p))
						permissions.Add(p);
				FacebookManager.Reauthorized();
			});
		}

		public static void showDialog(string dialogType, Dictionary<string, string> options)
		{
			dialogs.Add(dialogType + ":" + string.Join(",", options.Values));
			string failure = Facebook.instance.TakeFailure();
			Host.NextFrame(delegate
			{
				if (failure != null || !sessionValid)
					FacebookManager.DialogFailed(new P31Error(failure ?? "no session"));
				else
					FacebookManager.DialogCompleted("fbconnect://success?dialog=" + dialogType);
			});
		}
	}

	public class FacebookUser
	{
		public string id;
		public string name;
		public string pictureUrl = string.Empty;
		public bool installed = true;
		public readonly Dictionary<string, int> scores = new Dictionary<string, int>();
	}

	public class Facebook
	{
		public static Facebook instance = new Facebook();

		public string accessToken;
		public string appAccessToken;

		/// <summary>The app id that scores are kept under, and the graph's users; me is the device's user.</summary>
		public string appId = string.Empty;
		public FacebookUser me;
		public readonly List<FacebookUser> friends = new List<FacebookUser>();
		public readonly List<string> requests = new List<string>();
		string failureError;
		Dictionary<string, object> failureBody;

		static Facebook()
		{
			Host.reset += delegate { instance = new Facebook(); };
		}

		/// <summary>The next answer fails with this transport error.</summary>
		public void FailNext(string transportError) { failureError = transportError; }

		/// <summary>The next answer carries an "error" object with this code and subcode (-1: none).</summary>
		public void FailNext(int code, int subcode)
		{
			Dictionary<string, object> error = new Dictionary<string, object> { { "code", code }, { "message", "stand-in error" } };
			if (subcode != -1)
				error.Add("error_subcode", subcode);
			failureBody = new Dictionary<string, object> { { "error", error } };
		}

		internal string TakeFailure()
		{
			string failure = failureError ?? (failureBody != null ? "error" : null);
			failureError = null;
			failureBody = null;
			return failure;
		}

		public void graphRequest(string graphPath, HTTPVerb httpMethod, Dictionary<string, object> parameters, Action<string, object> completionHandler)
		{
			requests.Add(httpMethod + " " + graphPath);
			string error = failureError;
			object body = failureBody;
			failureError = null;
			failureBody = null;
			if (error == null && body == null)
				body = Answer(graphPath, httpMethod, parameters, out error);
			Host.NextFrame(delegate { completionHandler(error, body); });
		}

		/// <summary>
		/// Only me, me/friends, me/invitable_friends and a known user's /scores get an answer here,
		/// and any other path gives a not-found error, while the real graph serves many more paths.
		/// </summary>
		object Answer(string path, HTTPVerb verb, Dictionary<string, object> parameters, out string error)
		{
			error = null;
			if (!FacebookAndroid.sessionValid || me == null)
			{
				error = "java.io.FileNotFoundException: no valid session";
				return null;
			}
			if (path == "me")
				return UserData(me);
			if (path == "me/friends" || path == "me/invitable_friends")
			{
				List<object> data = new List<object>();
				foreach (FacebookUser f in friends)
					if (f.installed == (path == "me/friends"))
						data.Add(UserData(f));
				return new Dictionary<string, object> { { "data", data } };
			}
			FacebookUser user = Find(path.Replace("/scores", string.Empty));
			if (path.EndsWith("/scores") && user != null)
			{
				if (verb == HTTPVerb.POST)
				{
					user.scores[appId] = int.Parse((string)parameters["score"]);
					return true;
				}
				return Scores(user);
			}
			error = "java.io.FileNotFoundException: " + path;
			return null;
		}

		FacebookUser Find(string id)
		{
			if (me != null && me.id == id)
				return me;
			return friends.Find(f => f.id == id);
		}

		static Dictionary<string, object> Scores(FacebookUser user)
		{
			List<object> data = new List<object>();
			foreach (KeyValuePair<string, int> s in user.scores)
				data.Add(new Dictionary<string, object> { { "score", s.Value }, { "application", new Dictionary<string, object> { { "id", s.Key } } } });
			return new Dictionary<string, object> { { "data", data } };
		}

		static Dictionary<string, object> UserData(FacebookUser user)
		{
			Dictionary<string, object> picture = new Dictionary<string, object> { { "url", user.pictureUrl }, { "is_silhouette", user.pictureUrl == string.Empty } };
			Dictionary<string, object> data = new Dictionary<string, object>
			{
				{ "id", user.id }, { "name", user.name }, { "installed", user.installed },
				{ "picture", new Dictionary<string, object> { { "data", picture } } }
			};
			if (user.scores.Count > 0)
				data.Add("scores", Scores(user));
			return data;
		}
	}
}
