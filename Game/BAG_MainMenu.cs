/*
 * Animates the main menu in and out as the game moves between states, and routes taps on its
 * buttons to state changes, popups and analytics. Awake may instantiate an extra logo prefab.
 * Start then wires the button delegates, lays out the edge-anchored panels and may create the FREE
 * label. Enter and Exit take the state being left or entered. Enter hides the logo and the button
 * panels before animating them in, and Exit animates them out only when heading to pack select.
 * Purchase events received while the menu is enabled can remove the FREE label, and the label's
 * visibility is rechecked on each Enter.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Drives the main menu's entry and exit animations for each game state. It also wires the menu
/// buttons and adds the per-build extras: the FREE tag, the upgrade offer, the merch panel and the
/// Calmevan logos.
/// </summary>
public class BAG_MainMenu : MonoBehaviour
{
	/// <summary>
	/// Supplies the door animations and the panel manager that Enter brings in and Exit dismisses.
	/// </summary>
	public BAG_Frontend frontend;
	
	public UIPanel playButtonPanel;
	public UIButton playButton;
	
	public UIPanel optionsButtonPanel;
	public UIButton optionsButton;
	public UIPanel optionsPanel;
	public BAG_Options optionsScript;
	
	public UIPanel infoButtonPanel;
	public UIButton infoButton;
	
	public SpriteRoot logoSprite;
	public UIButton3D logoButton;
	
	public GameObject languageButtonGO;
	public UIButton3D languageButton;
	public BAG_LanguageSelect languageSelectScript;
	
	public UIPanel merchPanel;
	public UIPanel merchPanel2;
	public UIButton3D merchButton;
	
	public UIButton3D classicButton;
	public UIButton3D challengeButton;
	
	public MainMenuAnim mainMenuAnim;
	
	/// <summary>
	/// Resources path of the logo prefab, read only in Awake for the Calmevan build target.
	/// </summary>
	public string calmevanLogosPath;
	/// <summary>
	/// Stays null outside that build or when the prefab fails to load; Enter_CalmevanLogos,
	/// Exit_CalmevanLogos and the layout code check it first.
	/// </summary>
	GameObject calmevanLogos;
	/// <summary>
	/// Exists only in Lite and AdUnlock builds; once OnProductPurchaseAttempted destroys it,
	/// Unity's overloaded null comparison makes the later checks treat it as null.
	/// </summary>
	SpriteText liteText;
	
	void Awake()
	{
		// The Calmevan logos are loaded from Resources only in that build, so no other build needs
		// the prefab. A missing prefab is logged, and every later use checks calmevanLogos for
		// null.
		if(BuildSettings.BuildTarget == HVBuildTarget.Calmevan)
		{
			GameObject calmevanLogosPrefab = Resources.Load(calmevanLogosPath) as GameObject;
			if(calmevanLogosPrefab != null)
			{
				calmevanLogos = (GameObject)Instantiate(calmevanLogosPrefab);
				// Parenting under the menu makes the logos move with it, and
				// PositionUIForScreenWidth later sets their local position.
				calmevanLogos.transform.parent = transform;
				
				//Set custom input delegate for The Apps button
				UIButton3D theAppsButton = calmevanLogos.GetComponentInChildren<UIButton3D>();
				// Only the first UIButton3D found in the prefab's hierarchy is wired, and the
				// prefab may have none.
				if(theAppsButton != null)
				{
					theAppsButton.SetInputDelegate(TheAppsButtonDelegate);
				}
			}
			else
			{
				Debug.LogError("Could not find calmevan logos in Resource folder at " + calmevanLogosPath);
			}
		}
	}

	void Start()
	{
		// Wired once here, so these delegates stay set across every Enter and Exit; options and
		// language taps are handled by their own scripts.
		playButton.SetInputDelegate(PlayButtonDelegate);
		optionsButton.SetInputDelegate(optionsScript.OptionsButtonDelegate);
		infoButton.SetInputDelegate(InfoButtonDelegate);
		languageButton.SetInputDelegate(languageSelectScript.LanguageSelectButtonDelegate);
		merchButton.SetInputDelegate(MerchButtonDelegate);
		
		// Anchors are positioned first because PositionUIForScreenWidth reads the anchor slot
		// positions to place the edge panels.
		Managers.Gui.PositionScreenAnchors();
		PositionUIForScreenWidth();

		if(BuildSettings.BuildTarget == HVBuildTarget.Melrito)
		{
			// Deactivating the panel also makes Enter and Exit skip both merch panels, since they
			// check merchPanel's activeSelf; the delegate set above is cleared here, so this must
			// follow the wiring.
			merchPanel.gameObject.SetActive(false);
			merchButton.SetInputDelegate(null);
		}
		
		if( BuildSettings.BuildVariant == HVBuildVariant.Lite || BuildSettings.BuildVariant == HVBuildVariant.AdUnlock )
		{
			//create a lite text sprite that the lite purchase will disable.
			liteText = new GameObject("Lite_Text").AddComponent<SpriteText>();
			liteText.gameObject.layer = LayerMask.NameToLayer("HUD");
			liteText.renderer.material = Managers.EZGUI.defaultFontMaterial;
			liteText.SetCharacterSize(1.0f);
			liteText.CharacterSpacing = 1.0f;
			liteText.text = "FREE";
			liteText.SetColor(new Color(1.0f, .93f, .71f,1.0f));
			liteText.SetAnchor(SpriteText.Anchor_Pos.Middle_Center);
			liteText.SetAlignment(SpriteText.Alignment_Type.Center);
			// Parenting to the logo makes the label follow the logo's scale-up from zero;
			// localScale is set after parenting, so it ends at one relative to the logo.
			liteText.transform.parent = logoSprite.transform;
			// Offset right of and below the logo's centre, then tilted 10 degrees about z.
			liteText.transform.localPosition = new Vector3(2.8f, -2.6f, -1);
			liteText.transform.Rotate(0, 0, 10.0f);
			liteText.transform.localScale = Vector3.one;
		}
	}
	
	void OnEnable()
	{
		// Subscribed only while enabled and removed in OnDisable, so a disabled menu gets no
		// purchase callbacks.
		MoneyManager.ProductPurchaseAttempted += OnProductPurchaseAttempted;
	}
	
	void OnDisable()
	{
		MoneyManager.ProductPurchaseAttempted -= OnProductPurchaseAttempted;
	}
	
	/// <summary>
	/// Only the PROLOGUE path yields, waiting 0.1 s before the fade starts; the fade runs as its
	/// own coroutine, so Enter does not wait for it. Element animations are started without
	/// waiting, and input is enabled at the end.
	/// </summary>
	public IEnumerator Enter(GameState fromState)
	{
		if(fromState == GameState.PROLOGUE)
		{
			//track the end of the boot process for freemium installs
			Managers.Profile.Analytics_RecordBoot();
		}
		
		frontend.panelManager.BringInImmediate(0);
		
		// Mode buttons stay hidden until Play is tapped in a build whose BuildBlitz is not None.
		classicButton.gameObject.SetActive(false);
		challengeButton.gameObject.SetActive(false);

		
		optionsScript.Hide();
		
		// Zeroed so these elements start hidden and appear only through the entry animations
		// below.
		logoSprite.transform.localScale = Vector3.zero;
		playButtonPanel.transform.localScale = Vector3.zero;
		optionsButtonPanel.transform.localScale = Vector3.zero;
		infoButtonPanel.transform.localScale = Vector3.zero;
		merchPanel.transform.localScale = Vector3.zero;
		
		if( fromState == GameState.PROLOGUE || fromState == GameState.ACHIEVEMENTS )
		{
			//close doors to open
			frontend.CloseDoors(0f);
			
			if(fromState == GameState.PROLOGUE)
			{
				yield return new WaitForSeconds(.1f);
			}
			
			StartCoroutine(Managers.Gui.FadeIn( 1f ));
		}
		
		if( fromState == GameState.PACK_SELECT )
		{
			//close doors to leave
			frontend.CloseDoors(1f);
		}
		
		//wire the logo to open full game background if lite version
		if (BuildSettings.BuildVariant == HVBuildVariant.Lite)
		{
			// The field is refetched from the logo, replacing what it held. While the game is
			// locked, taps on the logo open the upsell popup; once unlocked, the delegate is
			// cleared.
			logoButton = logoSprite.GetComponent<UIButton3D>();
			if( Managers.Profile.IAP_GameUnlock_Unlocked_Get() == false )
			{
				logoButton.SetInputDelegate( LiteUpsellDelegate );
				//show a lite text thing
				if( liteText != null )
				{
					liteText.Hide(false);
				}
			}
			else
			{
				logoButton.SetInputDelegate( null );
				//hide the lite text thing
				if( liteText != null )
				{
					liteText.Hide(true);
				}
			}
		}
		
		// AdUnlock ties the FREE label to the ad-free purchase instead of the game unlock, and
		// does not touch the logo's delegate.
		if ( BuildSettings.BuildVariant == HVBuildVariant.AdUnlock )
		{
			if( Managers.Profile.IAP_AdFree_Get() == false )
			{
				//show a lite text thing
				if( liteText != null )
				{
					liteText.Hide(false);
				}
			}
			else
			{
				//hide the lite text thing
				if( liteText != null )
				{
					liteText.Hide(true);
				}
			}
		}

		
		Enter_Logo();
		if(BuildSettings.BuildTarget == HVBuildTarget.Calmevan)
		{
			Enter_CalmevanLogos();
		}
		Enter_Play();
		
		optionsButtonPanel.BringIn();
		infoButtonPanel.BringIn();
		
		//Tell the languageSelectScript to bring the globe UI in.
		//It will determine based on it's own rules if it should be displayed.
		languageSelectScript.BringIn();
		
		// merchPanel2 follows merchPanel's active state, so it is not brought in when the merch
		// panel was disabled for Melrito.
		if(merchPanel.gameObject.activeSelf)
		{
			merchPanel.BringIn();
			merchPanel2.BringIn();
		}
		
		mainMenuAnim.PlayAnim();
		
		// show the "update from lite" button in the options screen
		if (BuildSettings.BuildVariant == HVBuildVariant.Lite && !Managers.Profile.IAP_GameUnlock_Unlocked_Get() ||
			BuildSettings.BuildVariant == HVBuildVariant.AdUnlock && !Managers.Profile.IAP_AdFree_Get() )
		{
			// Because && binds tighter than ||, this runs for Lite without the game unlock or for
			// AdUnlock without ad-free. The button is hidden instantly before being shown again.
			optionsScript.HideLiteButton(0, 0);
			optionsScript.ShowLiteButton(0.5f, 1.5f);
		}
		
		AnalyticsManager.State_Set( AnalyticsManager.AnalyticsState.MainMenu );

		// Runs on every entry, so each visit installs the quit popup handler again.
		AndroidButtons_Set();
		
		// Input is turned on only after every entry animation has been started.
		Managers.Game.inputActive = true;
		
		yield break;
	}
	
	/// <summary>
	/// Only PACK_SELECT animates elements out, then waits 1 s to match the one-second door opening
	/// and fade. CREDITS closes the doors instantly, and ACHIEVEMENTS does nothing extra.
	/// </summary>
	public IEnumerator Exit(GameState toState)
	{
		optionsScript.Hide();
		languageSelectScript.Dismiss();
		languageSelectScript.HideFlags();
		mainMenuAnim.StopAnim();
		
		if(toState == GameState.PACK_SELECT)
		{
			Exit_Logo();
			Exit_Play();
			// Runs even if the mode buttons were never shown, since it only scales them to zero.
			Exit_Modes();
			
			optionsButtonPanel.Dismiss();
			infoButtonPanel.Dismiss();
			if(merchPanel.gameObject.activeSelf)
			{
				merchPanel.Dismiss();
				merchPanel2.Dismiss();
			}
			// hide the "update from lite" button in the options screen
			if (BuildSettings.BuildVariant == HVBuildVariant.Lite || BuildSettings.BuildVariant == HVBuildVariant.AdUnlock)
			{
				optionsScript.HideLiteButton(0.5f, 0);
			}
			
			if(BuildSettings.BuildTarget == HVBuildTarget.Calmevan)
			{
				Exit_CalmevanLogos();
			}
			
			//open doors
			frontend.OpenDoors(1.0f);
			
			StartCoroutine(Managers.Gui.FadeOut(1f, Color.white));
			
			yield return new WaitForSeconds(1f);
		}
		else if(toState == GameState.CREDITS)
		{
			//close doors
			frontend.CloseDoors(0f);

			// hide the "update from lite" button in the options screen
			if (BuildSettings.BuildVariant == HVBuildVariant.Lite || BuildSettings.BuildVariant == HVBuildVariant.AdUnlock)
			{
				optionsScript.HideLiteButton(0, 0);
			}
		}
		else if(toState == GameState.ACHIEVEMENTS)
		{
		}
		
		// Runs on every path, after the PACK_SELECT wait, so panels are removed only once their
		// exit animations have had time to play.
		frontend.panelManager.DismissImmediate();
		
		yield break;
	}
	
	void Enter_Logo()
	{
		logoSprite.transform.localScale = Vector3.zero;
		logoSprite.SetColor(new Color(1,1,1,0));
		
		// The logo grows with a spring over 0.6 s and fades to opaque over 0.5 s, both after a 0.2
		// s delay; starting from zero scale and alpha 0 makes each entry replay fully.
		AnimateScale.Do(logoSprite.gameObject, EZAnimation.ANIM_MODE.To, Vector3.one, EZAnimation.spring, .6f, .2f, null, null);
		
		FadeSpriteAlpha.Do(logoSprite, EZAnimation.ANIM_MODE.To, Color.white, EZAnimation.linear, .5f, .2f, null, null);
	}
	
	void Exit_Logo()
	{
		// Shrink ends at 0.1 + 0.3 = 0.4 s and fade at 0.2 + 0.2 = 0.4 s, both well inside the
		// one-second wait in Exit.
		AnimateScale.Do(logoSprite.gameObject, EZAnimation.ANIM_MODE.To, Vector3.zero, EZAnimation.cubicIn, .3f, .1f, null, null);
		
		FadeSpriteAlpha.Do(logoSprite, EZAnimation.ANIM_MODE.To, new Color(1,1,1,0), EZAnimation.linear, .2f, .2f, null, null);
	}
	
	void Enter_CalmevanLogos()
	{
		if(calmevanLogos != null)
		{
			// Every sprite in the prefab is reset to transparent and faded in, so logos made of
			// several sprites appear together.
			SpriteRoot[] calmevanSprites = calmevanLogos.GetComponentsInChildren<SpriteRoot>();
			for(int i = 0; i < calmevanSprites.Length; i++)
			{
				calmevanSprites[i].SetColor(new Color(1,1,1,0));
				FadeSpriteAlpha.Do(calmevanSprites[i], EZAnimation.ANIM_MODE.To, Color.white, EZAnimation.linear, .6f, .2f, null, null);
			}
		}
	}
	
	void Exit_CalmevanLogos()
	{
		if(calmevanLogos != null)
		{
			SpriteRoot[] calmevanSprites = calmevanLogos.GetComponentsInChildren<SpriteRoot>();
			for(int i = 0; i < calmevanSprites.Length; i++)
			{
				FadeSpriteAlpha.Do(calmevanSprites[i], EZAnimation.ANIM_MODE.To, new Color(1,1,1,0), EZAnimation.linear, .5f, .2f, null, null);
			}
		}
	}
	
	void Enter_Play()
	{
		playButtonPanel.BringIn();
	}
	
	void Exit_Play()
	{
		playButtonPanel.Dismiss();
	}
	
	void Enter_Modes()
	{
		// Reactivated because Enter deactivated them; zero scale and a 1 degree tilt give the
		// starting pose for the animations below.
		classicButton.gameObject.SetActive(true);
		challengeButton.gameObject.SetActive(true);
		
		classicButton.transform.localScale = Vector3.zero;
		challengeButton.transform.localScale = Vector3.zero;
		
		classicButton.transform.rotation = Quaternion.Euler(0, 0, -1);
		challengeButton.transform.rotation = Quaternion.Euler(0, 0, -1);
			
		// Each button scales up over 0.5 s with no delay, and its completion delegate then starts
		// a ping-pong rotation about z, giving a rocking motion.
		AnimateScale.Do
		(
			classicButton.gameObject, 
			EZAnimation.ANIM_MODE.To, Vector3.one, EZAnimation.circOut, 
			.5f, 0, null,
			delegate(EZAnimation anim)
			{
				AnimateRotation ar = AnimateRotation.Do(classicButton.gameObject, EZAnimation.ANIM_MODE.By, new Vector3(0, 0, -1), new Vector3(0, 0, 1), EZAnimation.sinusInOut, -.6f, 0, null, null);
				ar.pingPong = true;
			}
		);
		
		AnimateScale.Do
		(
			challengeButton.gameObject, 
			EZAnimation.ANIM_MODE.To, Vector3.one, EZAnimation.circOut, 
			.5f, 0, null,
			delegate(EZAnimation anim)
			{
				AnimateRotation ar = AnimateRotation.Do(challengeButton.gameObject, EZAnimation.ANIM_MODE.By, new Vector3(0, 0, -1), new Vector3(0, 0, 1), EZAnimation.sinusInOut, -.6f, 0, null, null);
				ar.pingPong = true;
			}
		);
		
		// Taps are wired only once the buttons are being shown.
		classicButton.SetInputDelegate(ClassicButtonDelegate);
		challengeButton.SetInputDelegate(ChallengeButtonDelegate);
	}
	
	void Exit_Modes()
	{
		AnimateScale.Do(classicButton.gameObject, EZAnimation.ANIM_MODE.To, Vector3.zero, EZAnimation.circOut, .5f, 0, null, null);
		AnimateScale.Do(challengeButton.gameObject, EZAnimation.ANIM_MODE.To, Vector3.zero, EZAnimation.circOut, .5f, 0, null, null);
	}
	
	
	void PositionUIForScreenWidth()
	{
		// Moved to bottom of screen.  View frustrum changes with different aspect ratios.
		// Actual bottom area may not be visible on some screens.
		var screenLeftCut = GameObject.Find( "Bottom_Left_Slot1" ).transform.position;
		var screenRightCut = GameObject.Find( "Bottom_Right_Slot1" ).transform.position;

		Vector3 optionsPos = optionsButtonPanel.transform.localPosition;
		// Options and merch sit 0.1 left of the left slot, and info sits 0.1 right of the right
		// slot; with the left slot at x -4.5, options goes to -4.6.
		optionsPos.x = screenLeftCut.x - 0.1f;
		optionsButtonPanel.transform.localPosition = optionsPos;
		
		// The options panel takes the button's new world position pushed one unit along z, so it
		// follows the button's x.
		optionsPanel.transform.position = optionsButtonPanel.transform.position + Vector3.forward;
		
		Vector3 infoPos = infoButtonPanel.transform.localPosition;
		infoPos.x = screenRightCut.x + 0.1f;
		infoButtonPanel.transform.localPosition = infoPos;
		
		//position language controls into the mask area in the top right corner if they're active
		if(languageButtonGO.activeInHierarchy)
		{
			// Viewport (1,1) is the top-right corner, and only its x is used, keeping the button's
			// own y and z.
			Vector3 topRightScreen = Camera.main.ViewportToWorldPoint(Vector3.one);
			languageButtonGO.transform.position = new Vector3(topRightScreen.x, languageButtonGO.transform.position.y, languageButtonGO.transform.position.z);
		}
		
		Vector3 merchPos = merchPanel.transform.localPosition;
		merchPos.x = screenLeftCut.x - 0.1f;
		merchPanel.transform.localPosition = merchPos;
		
		if(BuildSettings.BuildTarget == HVBuildTarget.Calmevan && calmevanLogos != null)
		{
			//Move off calmevan logos to top left corner
			Vector3 topLeftScreen = Camera.main.ViewportToWorldPoint(new Vector3(0,1,0));
			Vector3 center = Camera.main.ViewportToWorldPoint(new Vector3(0.5f,0.5f,0));
			// Offset from the screen centre to the top-left corner: a top-left of (-5, 3) and a
			// centre of (0, 0) give local (-5, 3), with z then forced to -2.
			Vector3 newPos = topLeftScreen - center;
			newPos.z = -2;
			calmevanLogos.transform.localPosition = newPos;
			
			//move logo down
			playButtonPanel.transform.Translate(Vector3.down);
			logoButton.transform.Translate(Vector3.down);
		}
	}
	
	void PositionUIForAds()
	{
	}
	
	void OnProductPurchaseAttempted( IAPProduct product, bool success, bool wasPurchaseRestore )
	{
		// Only a successful AdFree purchase, restored or new, removes the label; a Lite game
		// unlock leaves it for Enter to hide.
		if( product == IAPProduct.AdFree && success && liteText != null )
		{
			Destroy( liteText.gameObject );
		}
	}
	
	//EZ GUI DELEGATES//
	void PlayButtonDelegate(ref POINTER_INFO ptr)
	{
		if(ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			Managers.Gui.PlayForwardButtonPress();
			
			// With BuildBlitz None, Play goes straight to pack select; otherwise it swaps the play
			// panel for the classic and challenge mode buttons.
			if(BuildSettings.BuildBlitz == HVBuildBlitz.None)
			{
				Managers.Audio.PlaySound((AudioClip)ResourceManager.frontendBundle.RetrieveAsset("sfx_frontend_doorsOpen"));
				Managers.Game.SetState(GameState.PACK_SELECT);	
			}
			else
			{
				Exit_Play();
				Enter_Modes();
			}
		}
	}
	
	void InfoButtonDelegate(ref POINTER_INFO ptr)
	{
		if(ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			Managers.Gui.PlayForwardButtonPress();
			
			Managers.Game.SetState(GameState.CREDITS);	
		}
	}
	
	void LiteUpsellDelegate(ref POINTER_INFO ptr)
	{
		if(ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			PopupCatalog.Popup_Lite_Upsell( AnalyticsManager.AnalyticsLite.MainMenuLogo );
		}
	}
	
	void TheAppsButtonDelegate(ref POINTER_INFO ptr)
	{
		if(ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			// Opens a fixed external page on tap.
			WWWManager.OpenURL("http://content.partnerstore.example/mobile/index.html?gid=bag");	
		}
	}
	
	void ChallengeButtonDelegate(ref POINTER_INFO ptr)
	{
		if(ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			Managers.Gui.PlayForwardButtonPress();
			AnalyticsManager.ButtonEvent_Set( AnalyticsManager.AnalyticsButtonEvent.Challenge );
			// The frenzy pack is assigned as the current pack before the state change to gameplay.
			Managers.Game.currentShiftPack = Managers.Game.frenzyPack;
			Managers.Game.SetState(GameState.GAMEPLAY);	
		}
	}
	
	void ClassicButtonDelegate(ref POINTER_INFO ptr)
	{
		if(ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			AnalyticsManager.ButtonEvent_Set( AnalyticsManager.AnalyticsButtonEvent.Classic );
			
			// Plays the same door sound as Play does in a BuildBlitz None build, and also leads to
			// pack select.
			Managers.Audio.PlaySound((AudioClip)ResourceManager.frontendBundle.RetrieveAsset("sfx_frontend_doorsOpen"));
			
			Managers.Game.SetState(GameState.PACK_SELECT);	
		}
	}
	
	//Both the Merch button on the main merch menu and the tap area on the main panel can trigger this popup
	void MerchButtonDelegate(ref POINTER_INFO ptr)
	{
		if(ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			AnalyticsManager.ButtonEvent_Set( AnalyticsManager.AnalyticsButtonEvent.Merch );
			Managers.Gui.PlayForwardButtonPress();
			PopupCatalog.Popup_Merch((AudioClip)ResourceManager.commonBundle.RetrieveAsset("sfx_popup_appear"));
		}
	}
	
	public void AndroidButtons_Set()
	{
		// Registers the quit popup as the first handler, with null for the other two.
		DeviceManager.Android_Buttons_Set(
			PopupCatalog.Popup_Quit,
			null,
			null );
	}
}
