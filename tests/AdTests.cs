/*
 * Checks when ad locations show, mute the audio and let play go on. It does this by scripting play
 * through Play, then counting the exact log lines an ad announcement prints, reading the events in
 * GA.sent and the counters kept in PlayerPrefs. Most tests first seed PlayerPrefs counters such as
 * Analytics_BootCount or Chartboost_AdsShown to steer which branch the ad code takes.
 */
using System;
using UnityEngine;
using Xunit;

public class AdTests
{
	/// <summary>
	/// Reached through Managers.instance, so it is usable only after Play.Start, or Play.Setup with
	/// Scenes.Boot, has built the scene.
	/// </summary>
	static ChartBoostControl Ads { get { return Managers.instance.GetComponent<ChartBoostControl>(); } }

	/// <summary>
	/// Counts exact matches only, so a location shown twice gives 2 and any differently worded line
	/// counts 0.
	/// </summary>
	static int Shown(string location) { return Host.log.FindAll(l => l == "CHARTBOOST (stand-in): showing the ad at " + location).Count; }

	[Fact]
	public void FirstBootShowsTheCrossPromoAndAResumeAdOnceCached()
	{
		Play.Start("Chartboost", "Lite");
		Play.Events("wait 2");
		Assert.Equal(1, Shown("OnStartUpCrossPromo"));
		Assert.Equal(0, Shown("OnStartUpGame"));
		Assert.True(Managers.Audio.muted);
		Play.Events("adclose");
		Assert.False(Managers.Audio.muted);

		// The pause is where the shown count is expected in PlayerPrefs; the resume then brings
		// the OnStartUpGame ad and mutes again.
		Play.Events("pause");
		Assert.Equal(1, PlayerPrefs.GetInt("Chartboost_AdsShown"));
		Play.Events("resume\nwait 0.1");
		Assert.Equal(1, Shown("OnStartUpGame"));
		Assert.True(Managers.Audio.muted);
	}

	[Fact]
	public void ALaterBootShowsTheStartupAdMutedUntilItsOwnClose()
	{
		Play.Start("Chartboost", "Lite");
		// With one earlier boot recorded, the startup game ad is expected instead of the cross
		// promo, which noad also keeps from showing.
		PlayerPrefs.SetInt("Analytics_BootCount", 1);
		Play.Events("noad OnStartUpCrossPromo\nwait 2");
		Assert.Equal(1, Shown("OnStartUpGame"));
		Assert.True(Managers.Audio.muted);

		// A failed ad elsewhere leaves the mute to the location that muted.
		Ads.ShowDebugLocation();
		Play.Events("wait 0.1");
		Assert.Contains("AdRequested:Debug:NoShow", GA.sent);
		Assert.True(Managers.Audio.muted);
		Play.Events("adclose");
		Assert.False(Managers.Audio.muted);

		// Pausing and resuming right after that ad must not show it again, and Host.Quit must
		// leave the lifetime count at 1.
		Play.Events("pause\nresume\nwait 0.1");
		Assert.Equal(1, Shown("OnStartUpGame"));
		Host.Quit();
		Assert.Equal(1, PlayerPrefs.GetInt("Chartboost_AdsShown"));
	}

	[Theory]
	[InlineData("Full", "")]
	[InlineData("Lite Chartboost", "IAP_GameUnlock")]
	public void FullOrUnlockedBuildsShowNoAd(string build, string owned)
	{
		// Split turns "Lite Chartboost" into two separate build flags for Play.Start.
		Play.Start(build.Split(' '));
		PlayerPrefs.SetInt("Analytics_BootCount", 1);
		if (owned != "")
			PlayerPrefs.SetInt(owned, 1);
		Play.Events("noad OnStartUpCrossPromo\nwait 2\npause\nresume\nwait 0.1");
		Assert.Equal(0, Shown("OnStartUpGame"));
		int continued = 0;
		// The callback must run during the call itself, since continued is checked without waiting
		// a frame.
		Ads.OnLeavingGameLevel(() => continued++);
		Assert.Equal(1, continued);
		Assert.Empty(GA.sent.FindAll(e => e.StartsWith("TryShowAd")));
	}

	[Fact]
	public void LevelEndsAreCountedAgainstTheTuningFile()
	{
		Play.Start("Chartboost", "Lite");
		PlayerPrefs.SetInt("Chartboost_AdsShown", 3);
		Play.Events("wait 2\nadclose");
		int continued = 0;
		Action next = () => continued++;
		// Starting from three ads shown, each of the seven ends must continue at once while GA
		// records why no ad was tried.
		for (int i = 0; i < 7; i++)
			Ads.OnLeavingGameLevel(next);
		Assert.Equal(7, continued);
		Assert.Contains("TryShowAd:OnLevelComplete:TooFewInitialLevels = 5", GA.sent);
		Assert.Contains("TryShowAd:OnLevelComplete:TooFewLevels = 2", GA.sent);

		// Four ads shown: the ad-free offer replaces this ad and the count restarts.
		Ads.OnLeavingGameLevel(next);
		Play.Events("wait 0.1");
		Assert.Contains("TryShowAd:OnLevelComplete:UpsellInstead", GA.sent);
		Assert.Equal(0, Shown("OnLevelComplete"));

		// This end shows the ad, and continued reaches 9 (7 earlier plus 2) only after the short
		// wait.
		Ads.OnLeavingGameLevel(next);
		Play.Events("wait 0.1");
		Assert.Equal(1, Shown("OnLevelComplete"));
		Assert.Equal(9, continued);
	}

	// Three shifts of a Chartboost Lite build, each failed by a nearly empty bag; the lifetime count
	// is past the tuning's five, so the third end in this session reaches the ad.
	static void ThirdShiftEnds(int adsShown)
	{
		Play.Start("Blitz", "Chartboost", "Lite");
		PlayerPrefs.SetInt("Progress_Levels_Ended", 10);
		PlayerPrefs.SetInt("Chartboost_AdsShown", adsShown);
		Play.Events("noad OnStartUpCrossPromo\nwait 2");
		for (int i = 0; i < 3; i++)
		{
			Assert.Equal(GameState.MAIN_MENU, Managers.Game.state);
			// Each pass plays one shift with a single Soup in the bag and must end back in the
			// main menu, which the next pass asserts first.
			Play.Events("tap Play\ntap Challenge\nwait 0.1\nplace Soup 0 0\ntap Launch\nwait 3");
		}
	}

	[Fact]
	public void TheShiftsEndShowsTheLevelEndAdAndTheMenuComesBack()
	{
		ThirdShiftEnds(0);
		Assert.Equal(1, Shown("OnLevelComplete"));
		Assert.True(Managers.Audio.muted);
		Play.Events("adclose\nwait 0.1");
		Assert.False(Managers.Audio.muted);
		Assert.Equal(GameState.MAIN_MENU, Managers.Game.state);
		Assert.True(Play.Menu.playButtonPanel.isShowing);
	}

	[Fact]
	public void TheUpsellInPlaceOfTheAdLetsTheMenuComeBack()
	{
		ThirdShiftEnds(4);
		Assert.Contains("TryShowAd:OnLevelComplete:UpsellInstead", GA.sent);
		Assert.Equal(0, Shown("OnLevelComplete"));
		Assert.Equal(GameState.MAIN_MENU, Managers.Game.state);
		Assert.NotNull(GameObject.Find("Popup_AdFree"));
		Play.Events("tap Close\ntap Play\ntap Challenge\nwait 0.1");
		Assert.Equal(GameState.GAMEPLAY, Managers.Game.state);
	}

	[Fact]
	public void AFailedTuningRequestKeepsTheDefaults()
	{
		Play.Setup("Chartboost", "Lite");
		// A file address that does not exist makes the tuning request fail, so TooFewLevels = 1
		// after one end reflects the defaults.
		Settings.dataURL = "file:///nowhere";
		Scenes.Boot(null);
		Play.Events("wait 0.1");
		int continued = 0;
		Ads.OnLeavingGameLevel(() => continued++);
		Assert.Contains("TryShowAd:OnLevelComplete:TooFewLevels = 1", GA.sent);
		Assert.Equal(1, continued);
	}

	[Fact]
	public void AFailedAdLetsTheGameContinue()
	{
		Play.Start("Chartboost", "Lite");
		PlayerPrefs.SetInt("Progress_Levels_Ended", 10);
		// With OnLevelComplete set to fail, TryShowAd still reports Success, yet nothing is shown
		// and all three ends continue.
		Play.Events("noad OnLevelComplete\nwait 2\nadclose");
		int continued = 0;
		for (int i = 0; i < 3; i++)
			Ads.OnLeavingGameLevel(() => continued++);
		Play.Events("wait 0.1");
		Assert.Contains("TryShowAd:OnLevelComplete:Success", GA.sent);
		Assert.Equal(3, continued);
		Assert.Equal(0, Shown("OnLevelComplete"));
	}
}
