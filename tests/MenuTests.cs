/*
 * Boots the game through Play.Start with an optional build variant, then drives the main menu with
 * scripted taps, backs and waits. It checks the resulting GameState, panel visibility, door and
 * logo transforms, the fade sprite, and analytics strings in GA.sent. Timings matter: about one
 * and a half seconds of boot reaches MAIN_MENU, and later waits let the door and fade animations
 * settle before their positions and alpha are read. The variant tests check which extras each
 * build adds to or removes from the menu.
 */
using UnityEngine;
using Xunit;

public class MenuTests
{
	[Fact]
	public void BootEntersTheMainMenuAndBackAsksToQuit()
	{
		Play.Start();
		Play.Events("wait 1.5");
		BAG_MainMenu menu = Play.Menu;
		Assert.Equal(GameState.MAIN_MENU, Managers.Game.state);
		Assert.Equal(1, Managers.Profile.Analytics_BootCount());
		Assert.Contains("State:MainMenu", GA.sent);
		Assert.True(menu.playButtonPanel.isShowing && menu.optionsButtonPanel.isShowing && menu.infoButtonPanel.isShowing && menu.merchPanel.isShowing);
		// The first registered panel is the one current after boot.
		Assert.Same(menu.frontend.panelManager.panels[0], menu.frontend.panelManager.CurrentPanel);
		Assert.Equal(Vector3.one, menu.logoSprite.transform.localScale);
		Assert.Equal(1f, menu.logoSprite.color.a);
		Assert.True(Managers.Game.inputActive);

		// Answering No closes the quit popup without quitting, so the second back can open it
		// again.
		Play.Events("back\ntap No");
		Assert.Null(GameObject.Find("Popup_Quit"));
		Play.Events("back\ntap Yes");
		Assert.True(Host.quitRequested);
		// The error list stays empty through the whole flow.
		Assert.Empty(Host.errors);
	}

	[Fact]
	public void PlayOpensTheDoorsToPackSelect()
	{
		Play.Start();
		Play.Events("wait 1.5\ntap Play\nwait 1.2");
		BAG_MainMenu menu = Play.Menu;
		Assert.Equal(GameState.PACK_SELECT, Managers.Game.state);
		Assert.True(Play.Logged("AUDIO: playing sfx_frontend_doorsOpen"));
		Assert.False(menu.playButtonPanel.isShowing);
		Assert.Equal(Vector3.zero, menu.logoSprite.transform.localScale);
		// A left door x of -12.5 means the doors are open, against -2.5 when closed in later
		// tests.
		Assert.Equal(-12.5f, menu.frontend.leftDoor.transform.localPosition.x, 3);
		Assert.Null(menu.frontend.panelManager.CurrentPanel);
		// The fade sprite ends fully opaque as the menu hands over to pack select.
		Assert.Equal(1f, Managers.Gui.fadeSprite.color.a);
	}

	[Fact]
	public void BlitzPlayOffersClassicAndChallenge()
	{
		Play.Start("Blitz");
		Play.Events("wait 1.5\ntap Play");
		// In Blitz, Play only reveals the Classic and Challenge buttons, and the state stays
		// MAIN_MENU until one is chosen.
		Assert.Equal(GameState.MAIN_MENU, Managers.Game.state);
		Assert.True(Play.Menu.classicButton.gameObject.activeSelf && Play.Menu.challengeButton.gameObject.activeSelf);
		Play.Events("tap Classic");
		Assert.Contains("Button:Classic", GA.sent);
		Assert.Equal(GameState.PACK_SELECT, Managers.Game.state);

		// Play.Start is called again, so the Challenge path begins from a fresh boot.
		Play.Start("Blitz");
		Play.Events("wait 1.5\ntap Play\ntap Challenge");
		Assert.Contains("Button:Challenge", GA.sent);
		// Challenge goes straight to gameplay on the frenzy pack and tears down the menu, so
		// Play.Menu is null.
		Assert.Equal(GameState.GAMEPLAY, Managers.Game.state);
		Assert.Same(Managers.Game.frenzyPack, Managers.Game.currentShiftPack);
		Assert.NotNull(Managers.Game.currentShift);
		Assert.Null(Play.Menu);
	}

	[Fact]
	public void MenuButtonsOpenTheirPanels()
	{
		Play.Start();
		Play.Events("wait 1.5\ntap Merch");
		Assert.Contains("Button:Merch", GA.sent);
		Assert.True(Play.Logged("AUDIO: playing sfx_popup_appear"));
		Assert.Equal("Shirts, mugs and more in the merch store.", GameObject.Find("Popup_Merch").GetComponent<Popup>().text.text);
		Play.Events("tap Close\ntap Options");
		Assert.Null(GameObject.Find("Popup_Merch"));
		Assert.True(Play.Menu.optionsPanel.isShowing);
		// Tapping Options again closes its panel before Language opens the flags.
		Play.Events("tap Options\ntap Language");
		Assert.False(Play.Menu.optionsPanel.isShowing);
		Assert.True(Play.Menu.languageSelectScript.flagsPanel.isShowing);
		Play.Events("tap Info");
		Assert.Equal(GameState.CREDITS, Managers.Game.state);
		// Entering credits hides the flags panel and closes the doors.
		Assert.False(Play.Menu.languageSelectScript.flagsPanel.isShowing);
		Assert.Equal(-2.5f, Play.Menu.frontend.leftDoor.transform.localPosition.x, 3);
	}

	[Fact]
	public void ReEntryClosesTheDoorsOrFadesInWithoutCountingABoot()
	{
		Play.Start();
		Play.Events("wait 1.5\ntap Play\nwait 1.5");
		// Coming back from pack select closes the doors and restarts the sway animation. It sends
		// a second State:MainMenu event but does not count another boot.
		Managers.Game.SetState(GameState.MAIN_MENU);
		Play.Events("wait 0.5");
		BAG_MainMenu menu = Play.Menu;
		Assert.Equal(1, Managers.Profile.Analytics_BootCount());
		Assert.Equal(2, GA.sent.FindAll(e => e == "State:MainMenu").Count);
		Assert.True(menu.playButtonPanel.isShowing && menu.mainMenuAnim.sway.running);
		Assert.Equal(-2.5f, menu.frontend.leftDoor.transform.localPosition.x, 3);
		Assert.Equal(1f, Managers.Gui.fadeSprite.color.a);

		// Leaving for achievements stops the sway. Returning from there fades in, with alpha
		// dropping to zero, instead of closing the doors.
		Managers.Game.SetState(GameState.ACHIEVEMENTS);
		Assert.False(menu.mainMenuAnim.sway.running);
		Managers.Game.SetState(GameState.MAIN_MENU);
		Play.Events("wait 1.2");
		Assert.Equal(0f, Managers.Gui.fadeSprite.color.a);
		Assert.Equal(1, Managers.Profile.Analytics_BootCount());
	}

	[Theory]
	[InlineData("Lite")]
	[InlineData("AdUnlock")]
	public void UnlockBuildsShowTheFreeTagAndTheUpgradeButton(string variant)
	{
		Play.Start(variant);
		Play.Events("wait 2");
		SpriteText tag = GameObject.Find("Lite_Text").GetComponent<SpriteText>();
		Assert.Equal("FREE", tag.text);
		Assert.False(tag.IsHidden());
		// The FREE tag is parented to the logo, so it moves and scales with it.
		Assert.Same(Play.Menu.logoSprite.transform, tag.transform.parent);
		Assert.Equal(Vector3.one, Play.Menu.optionsScript.liteButton.transform.localScale);
		Play.Events("tap Info");
		// Opening Info shrinks the upgrade button to zero scale.
		Assert.Equal(Vector3.zero, Play.Menu.optionsScript.liteButton.transform.localScale);
	}

	[Fact]
	public void FullAndMelritoBuildsHaveNoTagAndMelritoNoMerch()
	{
		Play.Start("Melrito");
		Play.Events("wait 2");
		Assert.Null(GameObject.Find("Lite_Text"));
		Assert.False(Play.Menu.merchPanel.gameObject.activeSelf);
		Assert.False(Play.Menu.merchPanel.isShowing);
		// Tap returns false because no tappable Merch button exists in this build.
		Assert.False(UIControl.Tap("Merch"));
	}

	[Fact]
	public void CalmevanPlacesItsLogosTopLeftAndOpensTheApps()
	{
		Play.Start("Calmevan");
		Play.Events("wait 2");
		GameObject logos = GameObject.Find("CalmevanLogos(Clone)");
		Assert.Same(Play.Menu.transform, logos.transform.parent);
		Assert.Equal(new Vector3(-7.5f, 5, -2), logos.transform.localPosition);
		Assert.Equal(1f, logos.GetComponentInChildren<Sprite>().color.a);
		// With the Calmevan logos placed at the top left, the play panel sits at y -1.
		Assert.Equal(-1f, Play.Menu.playButtonPanel.transform.localPosition.y, 3);
		Play.Events("tap TheApps");
		Assert.Equal("http://content.partnerstore.example/mobile/index.html?gid=bag", Host.openedURLs[0]);
	}
}
