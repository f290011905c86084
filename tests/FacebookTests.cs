/*
 * Drives FacebookControl against the scripted Facebook.instance, whose user, friends, requests log
 * and FailNext faults stand in for the graph. Each test builds a logged-in session through
 * LoggedIn, then triggers calls and advances time with Play.Events so that queued answers arrive.
 * Assertions read both the callbacks and the exact request strings, so they pin down how many
 * network calls each case costs. The cases cover friend caching, score posting, dialogs,
 * error-code handling, the friend cap, and picture loading.
 */
using System.IO;
using Prime31;
using UnityEngine;
using Xunit;

public class FacebookTests
{
	static Facebook Graph { get { return Facebook.instance; } }

	/// <summary>
	/// Only the first playing friends get installed, which is how GetFriends splits them into
	/// players and invitables. The first wait shows that the state stays LoggedOut until Login is
	/// called.
	/// </summary>
	static void LoggedIn(int playing, int invitable)
	{
		Play.Start();
		Graph.appId = FacebookControl.FACEBOOK_APP_ID;
		Graph.me = new FacebookUser { id = "me", name = "Player" };
		for (int i = 0; i < playing + invitable; i++)
			Graph.friends.Add(new FacebookUser { id = "f" + i, name = "Friend " + i, installed = i < playing });
		Play.Events("wait 0.1");
		Assert.Equal(FacebookControl.FacebookState.LoggedOut, FacebookControl.GetState());
		FacebookControl.Login();
		Play.Events("wait 0.1");
		Assert.Equal(FacebookControl.FacebookState.LoggedIn, FacebookControl.GetState());
	}

	[Fact]
	public void LoginMeFriendsAndScores()
	{
		LoggedIn(2, 3);
		Friend me = null;
		FacebookControl.GetMe(false, f => me = f);
		Assert.Equal("Player", me.name);
		Assert.True(me.isPlayer && me.plays);

		Friend[] playing = null, invitable = null;
		int answers = 0;
		FacebookControl.GetFriends(true, (p, i) => { playing = p; invitable = i; answers++; });
		FacebookControl.GetFriends(false, (p, i) => answers++);
		Play.Events("wait 0.1");
		Assert.Equal(2, answers);
		Assert.Equal(new[] { "Friend 0", "Friend 1" }, System.Array.ConvertAll(playing, f => f.name));
		Assert.Equal(3, invitable.Length);
		Assert.Single(Graph.requests.FindAll(r => r == "GET me/friends"));
		FacebookControl.GetFriends(true, null);
		Play.Events("wait 0.1");
		// From here on, answers and GETs both total four, so each non-null callback is answered
		// once, including the one sent into the injected code 100 error.
		Graph.FailNext(100, -1);
		FacebookControl.GetFriends(true, (p, i) => answers++);
		Play.Events("wait 0.1");
		FacebookControl.GetFriends(true, (p, i) => answers++);
		Play.Events("wait 0.1");
		Assert.Equal(4, answers);
		Assert.Equal(4, Graph.requests.FindAll(r => r == "GET me/friends").Count);

		bool posted = false;
		FacebookControl.PostScore(50, ok => posted = ok);
		Play.Events("wait 0.1");
		Assert.True(posted);
		// The first post asks for publish_actions before the POST goes out.
		Assert.Equal(new[] { "reauthorize publish_actions", "POST me/scores" }, Graph.requests.GetRange(Graph.requests.Count - 2, 2));
		// Forty is lower than the stored fifty, so no POST is sent and the callback gets false.
		FacebookControl.PostScore(40, ok => posted = ok);
		Play.Events("wait 0.1");
		Assert.False(posted);
		Assert.Single(Graph.requests.FindAll(r => r == "POST me/scores"));

		int score = 0;
		FacebookControl.GetScore("me", (id, s) => score = s);
		Play.Events("wait 0.1");
		Assert.Equal(50, score);
	}

	[Fact]
	public void DialogsReportTheirResultAndLogoutEndsTheSession()
	{
		LoggedIn(1, 1);
		bool? wall = null, friends = null;
		FacebookControl.PostToWall(ok => wall = ok);
		Play.Events("wait 0.1");
		// The injected cancel makes the friends dialog report false, while the wall post above
		// reports true.
		Graph.FailNext("dialog cancelled");
		FacebookControl.PostToFriends(ok => friends = ok);
		Play.Events("wait 0.1");
		// The invite both sends an analytics event and opens an apprequests dialog that carries
		// the friend's userId.
		FacebookControl.InviteFriend(new Friend { userId = "f1" });
		Assert.True(wall);
		Assert.False(friends);
		Assert.Contains("Facebook:Invite", GA.sent);
		Assert.Contains("apprequests:Invite a friend,Come bag groceries with me!,f1", FacebookAndroid.dialogs);

		FacebookControl.Logout();
		Assert.Equal(FacebookControl.FacebookState.LoggedOut, FacebookControl.GetState());
		Assert.False(FacebookControl.IsLoggedIn());
	}

	[Fact]
	public void RetryOnTheScorePostPopupPostsTheScore()
	{
		LoggedIn(0, 0);
		Graph.FailNext("java.net.UnknownHostException: graph.facebook.com");
		bool posted = false;
		FacebookControl.PostScore(1600, ok => posted = ok);
		Play.Events("wait 0.1");
		// A transport failure leaves the score unstored until the player taps Retry on the popup.
		Assert.False(Graph.me.scores.ContainsKey(Graph.appId));
		Play.Events("tap Retry\nwait 0.1");
		Assert.Equal(1600, Graph.me.scores[Graph.appId]);
		Assert.True(posted);
	}

	[Theory]
	[InlineData(190, -1, null, 1, "reauthorize public_profile,user_friends")]
	[InlineData(4, -1, null, 2, null)]
	[InlineData(190, 459, null, 2, "popup")]
	[InlineData(0, 0, "javax.net.ssl.SSLException: reset", 2, null)]
	[InlineData(0, 0, "java.io.FileNotFoundException", 1, "logout")]
	public void ErrorsAreHandledByTheirCode(int code, int subcode, string transport, int requests, string then)
	{
		// In each row, the number of answers is requests minus one: a callback fires only once a
		// retried request succeeds. For example, code 4 is retried on its own, giving two GETs and
		// one answer. Code 190 with no subcode instead asks again for read permissions and sends
		// no second GET.
		LoggedIn(0, 0);
		if (transport != null)
			Graph.FailNext(transport);
		else
			Graph.FailNext(code, subcode);
		int answers = 0;
		FacebookControl.GetScore("me", (id, s) => answers++);
		// The two waits leave time for an automatic retry, and the Retry tap falls between them
		// for the popup row.
		Play.Events("wait 0.5");
		if (then == "popup")
			Play.Events("tap Retry\nwait 0.1");
		Play.Events("wait 0.6");
		Assert.Equal(requests, Graph.requests.FindAll(r => r == "GET me/scores").Count);
		Assert.Equal(requests - 1, answers);
		if (then != null && then.StartsWith("reauthorize"))
			Assert.Contains(then, Graph.requests);
		Assert.Equal(then == "logout" ? FacebookControl.FacebookState.LoggedOut : FacebookControl.FacebookState.LoggedIn, FacebookControl.GetState());
	}

	[Theory]
	[InlineData(120, 10, 100, 0)]
	[InlineData(30, 100, 30, 70)]
	public void FriendsAreCappedAtAHundredInAll(int playing, int invitable, int playingGot, int invitableGot)
	{
		// Players fill the cap first and invitables get what is left of a hundred. With 30 players
		// and 100 invitables, that is 30 and 70.
		LoggedIn(playing, invitable);
		Friend[] p = null, i = null;
		FacebookControl.GetFriends(true, (a, b) => { p = a; i = b; });
		Play.Events("wait 0.1");
		Assert.Equal(playingGot, p.Length);
		Assert.Equal(invitableGot, i.Length);
	}

	[Fact]
	public void FriendPictureIsDownloadedAndKept()
	{
		Play.Start();
		string file = Path.GetTempFileName();
		File.WriteAllBytes(file, new byte[] { 1, 2, 3 });
		Friend friend = new Friend { imagePath = "file://" + file };
		Texture2D told = null;
		friend.PictureUpdated += t => told = t;
		friend.GetPicture();
		Play.Events("wait 0.1");
		Assert.NotNull(told);
		Texture2D first = told;
		File.Delete(file);
		// The source file is gone by now, so seeing the same texture again shows that the first
		// download was kept.
		friend.GetPicture();
		Play.Events("wait 0.1");
		Assert.Same(first, told);
		friend.ClearPicture();
		Play.Events("wait 0.1");
		// The comparison uses Unity's overloaded equality, so this holds only once ClearPicture
		// has destroyed the texture.
		Assert.True(first == null);

		Friend missing = new Friend { imagePath = "file://" + file };
		missing.PictureUpdated += t => told = t;
		missing.GetPicture();
		Play.Events("wait 0.1");
		// Assert.Null checks the plain reference, so told must have been set to null by an event
		// and not merely destroyed.
		Assert.Null(told);
	}

	[Fact]
	public void GameCenterIsNotAvailableInThisBuild()
	{
		GameCenterControl.Init();
		GameCenterControl.Login();
		// None of the GameCenterControl calls make it available or log it in.
		Assert.False(GameCenterControl.IsAvailable());
		Assert.False(GameCenterControl.IsLoggedIn());
		Assert.Equal(GameCenterControl.GameCenterState.LoggedOut, GameCenterControl.GetState());
		Assert.Null(GameCenterControl.GetPlayer());
	}
}
