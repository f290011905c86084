/*
 * Builds the game's levels in code. Boot hands the host a prefs file, registers a builder for each
 * level index and a logos prefab under its path, then loads the boot level. Each builder sets the
 * fields of the objects it creates to point at the children it creates, so the game scripts find
 * what a scene would give them. The level indexes must match those the game loads, so BuildBoot
 * copies them into the frenzy pack and frontendLevelIndex.
 */
using UnityEngine;

/// <summary>
/// Builds in code what the game's scenes would hold. Each scene is built under an inactive root and
/// then activated, so its objects wake with their fields set, as a loaded scene's do.
/// </summary>
public static class Scenes
{
	public const int BootLevel = 0;
	public const int FrontendLevel = 1;
	public const int GameplayLevel = 3;
	/// <summary>
	/// The menu receives this path through calmevanLogosPath, and Boot registers the prefab under
	/// it, so the two must stay equal.
	/// </summary>
	public const string CalmevanLogosPath = "Frontend/CalmevanLogos";

	/// <summary>
	/// Empties the engine, registers the levels and loads the boot level (boot and frontend); the
	/// frontend alone is loaded again when a shift ends.
	/// </summary>
	public static void Boot(string prefsFile)
	{
		Host.Reset(prefsFile);
		Host.RegisterLevel(BootLevel, BuildBoot);
		Host.RegisterLevel(FrontendLevel, BuildFrontend);
		Host.RegisterLevel(GameplayLevel, BuildGameplay);
		Host.RegisterResource(CalmevanLogosPath, CalmevanLogosPrefab());
		Application.LoadLevel(BootLevel);
	}

	/// <summary>
	/// The object is parented before its position is set, so localPosition is measured from the
	/// parent.
	/// </summary>
	static GameObject Child(GameObject parent, string name, Vector3 localPosition)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		go.transform.localPosition = localPosition;
		return go;
	}

	static T Add<T>(GameObject parent, string name) where T : Component
	{
		return Child(parent, name, Vector3.zero).AddComponent<T>();
	}

	static void BuildBoot()
	{
		// Managers is created first, because the lines after it read Managers.EZGUI and
		// Managers.Game.
		new GameObject("Managers").AddComponent<Managers>();
		Managers.EZGUI.defaultFontMaterial = new Material { name = "DefaultFont" };
		// Frenzy shifts load the gameplay level, and GameManager returns to the main menu when the
		// frontend index loads during GAMEPLAY.
		Managers.Game.frenzyPack.levelIndex = GameplayLevel;
		Managers.Game.frontendLevelIndex = FrontendLevel;
		BuildFrontend();
	}

	static void BuildFrontend()
	{
		new GameObject("Main Camera").AddComponent<Camera>().transform.position = new Vector3(0, 0, -10);
		GameObject root = new GameObject("Frontend");
		root.SetActive(false);
		Add<UIPanel>(root, "Bottom_Left_Slot1");
		Add<UIPanel>(root, "Bottom_Right_Slot1");

		BAG_Frontend frontend = root.AddComponent<BAG_Frontend>();
		frontend.panelManager = Add<UIPanelManager>(root, "PanelManager");
		// The main menu panel is index 0 in the manager's list, the index that BringInImmediate(0)
		// shows.
		frontend.panelManager.panels.Add(Add<UIPanel>(frontend.panelManager.gameObject, "MainMenuPanel"));
		// The doors sit 2.5 units either side of centre at z 1, behind the menu at z 0 as seen
		// from the camera at z -10.
		frontend.leftDoor = Child(root, "LeftDoor", new Vector3(-2.5f, 0, 1));
		frontend.rightDoor = Child(root, "RightDoor", new Vector3(2.5f, 0, 1));

		BAG_MainMenu menu = Add<BAG_MainMenu>(root, "MainMenu");
		GameObject m = menu.gameObject;
		menu.frontend = frontend;
		menu.calmevanLogosPath = CalmevanLogosPath;
		menu.playButtonPanel = Add<UIPanel>(m, "PlayButtonPanel");
		menu.playButton = Add<UIButton>(menu.playButtonPanel.gameObject, "Play");
		menu.optionsButtonPanel = Add<UIPanel>(m, "OptionsButtonPanel");
		menu.optionsButton = Add<UIButton>(menu.optionsButtonPanel.gameObject, "Options");
		menu.optionsPanel = Add<UIPanel>(m, "OptionsPanel");
		menu.optionsScript = menu.optionsPanel.gameObject.AddComponent<BAG_Options>();
		menu.optionsScript.optionsPanel = menu.optionsPanel;
		// The lite button is a bare object with no UIControl, so UIControl.Tap("UpgradeButton")
		// finds no control and returns false.
		menu.optionsScript.liteButton = Child(menu.optionsPanel.gameObject, "UpgradeButton", Vector3.zero);
		menu.infoButtonPanel = Add<UIPanel>(m, "InfoButtonPanel");
		menu.infoButton = Add<UIButton>(menu.infoButtonPanel.gameObject, "Info");
		menu.logoSprite = Add<Sprite>(m, "Logo");
		// The logo sprite and its 3D button share one object, so a tap by the name "Logo" reaches
		// the logo button.
		menu.logoButton = menu.logoSprite.gameObject.AddComponent<UIButton3D>();
		menu.languageButton = Add<UIButton3D>(m, "Language");
		menu.languageButtonGO = menu.languageButton.gameObject;
		menu.languageSelectScript = menu.languageButtonGO.AddComponent<BAG_LanguageSelect>();
		// The globe panel sits on the language button's own object, while the flags panel is a
		// child of it.
		menu.languageSelectScript.globePanel = menu.languageButtonGO.AddComponent<UIPanel>();
		menu.languageSelectScript.flagsPanel = Add<UIPanel>(menu.languageButtonGO, "Flags");
		menu.merchPanel = Add<UIPanel>(m, "MerchPanel");
		menu.merchPanel2 = Add<UIPanel>(m, "MerchPanel2");
		menu.merchButton = Add<UIButton3D>(menu.merchPanel.gameObject, "Merch");
		menu.classicButton = Add<UIButton3D>(m, "Classic");
		menu.challengeButton = Add<UIButton3D>(m, "Challenge");
		menu.mainMenuAnim = Add<MainMenuAnim>(m, "MainMenuAnim");
		root.SetActive(true);
	}

	static GameObject CalmevanLogosPrefab()
	{
		GameObject logos = Host.Prefab("CalmevanLogos");
		Add<Sprite>(logos, "CalmevanLogo");
		// Only the second logo is a button, so "TheApps" can be tapped by name and "CalmevanLogo"
		// cannot.
		Add<Sprite>(logos, "TheApps").gameObject.AddComponent<UIButton3D>();
		return logos;
	}

	static GameObject PanelPrefab(string name)
	{
		GameObject panel = Host.Prefab(name);
		panel.AddComponent<UIPanel>();
		return panel;
	}

	static GameObject BagPrefab()
	{
		GameObject bag = Host.Prefab("Bag");
		Add<Sprite>(bag, "BagSprite");
		Sprite flame = Add<Sprite>(bag, "Flame");
		BAG_Grid grid = Add<BAG_Grid>(bag, "Grid");
		// Grid cells are one unit wide, centred on integer positions. Shifting by (-1.5, -2) puts
		// the 4 by 5 cell centres at x -1.5 to 1.5 and y -2 to 2, centred on the bag.
		grid.transform.localPosition = new Vector3(-1.5f, -2, 0);
		Add<Collider>(bag, "LeftWall");
		Add<Collider>(bag, "RightWall");
		Add<Collider>(bag, "Bottom");
		Bag b = bag.AddComponent<Bag>();
		b.grid = grid;
		b.flameSprite = flame;
		b.rocketVFX = Host.Prefab("RocketVFX");
		b.baggingDevicePrefab = PanelPrefab("BaggingDevice");
		b.baggingTutorialPrefab = PanelPrefab("BaggingTutorial");
		return bag;
	}

	// name, type and shape in cells: ten types filling the 4 by 5 bag, 20 cells in all.
	static readonly object[][] groceries =
	{
		new object[] { "Watermelon", GroceryType.Produce, "0,0 1,0 0,1 1,1" },
		new object[] { "Milk", GroceryType.Dairy, "0,0 0,1" },
		new object[] { "Bread", GroceryType.Bakery, "0,0 1,0" },
		new object[] { "Steak", GroceryType.Meat, "0,0 1,0" },
		new object[] { "Fish", GroceryType.Seafood, "0,0 1,0" },
		new object[] { "Pizza", GroceryType.Frozen, "0,0 1,0" },
		new object[] { "Soup", GroceryType.Canned, "0,0" },
		new object[] { "Soda", GroceryType.Beverage, "0,0 0,1" },
		new object[] { "Chips", GroceryType.Snack, "0,0 1,0" },
		new object[] { "Soap", GroceryType.Household, "0,0" },
	};

	static void BuildGameplay()
	{
		GameObject level = new GameObject("Gameplay");
		level.SetActive(false);
		Add<Camera>(level, "Main Camera").transform.localPosition = new Vector3(0, 0, -10);
		GameObject background = Child(level, "Background", new Vector3(0, 0, 10));
		Add<Sprite>(background, "Wall");
		Add<Sprite>(background, "Floor");

		BAG_Shift shift = Add<BAG_Shift>(level, "Shift");
		shift.backgroundGO = background;
		shift.launchButton = Add<UIButton>(level, "Launch");
		shift.bagPrefab = BagPrefab();
		shift.bagCount = 2;
		shift.showBaggingTutorial = true;

		for (int i = 0; i < groceries.Length; i++)
		{
			// The groceries start in a row at y 4, one unit apart from x -6, so the tenth one sits
			// at x 3.
			GameObject go = Child(level, (string)groceries[i][0], new Vector3(-6 + i, 4, 0));
			// The rigidbody and collider give BAG_Grocery's break check and SetPhysics something
			// to act on.
			go.AddComponent<Rigidbody>();
			go.AddComponent<Collider>();
			BAG_Grocery grocery = go.AddComponent<BAG_Grocery>();
			grocery.groceryAnim = go.AddComponent<BAG_GroceryAnim>();
			grocery.groceryData.groceryType = (GroceryType)groceries[i][1];
			// The shape string is split on spaces into cells, and each cell on its comma; for
			// example, "0,0 0,1" gives (0,0,0) and (0,1,0), a cell and the one above it.
			string[] cells = ((string)groceries[i][2]).Split(' ');
			grocery.groceryData.shape = new Vector3[cells.Length];
			for (int c = 0; c < cells.Length; c++)
			{
				string[] xy = cells[c].Split(',');
				grocery.groceryData.shape[c] = new Vector3(int.Parse(xy[0]), int.Parse(xy[1]), 0);
			}
		}
		// Activating the level last wakes the groceries with their types and shapes already set,
		// and each Awake then links its GroceryData back to its grocery.
		level.SetActive(true);
	}
}
