using UnityEngine;

[System.Serializable]
public class BAG_ShiftPack
{
	// The gameplay level that plays this pack.
	public int levelIndex;
}

/// <summary>
/// A shift of the gameplay level: it spawns its bags one after another, runs their checks from the
/// launch button and fails once a checked bag is not full enough.
/// </summary>
public class BAG_Shift : MonoBehaviour
{
	public bool showBaggingTutorial;
	public GameObject backgroundGO;
	public GameObject bagPrefab;
	public UIButton launchButton;
	public int bagCount = 3;
	public float bagCheckDuration = 2.0f;
	[HideInInspector]
	public Bag bag;
	[HideInInspector]
	public GameState gameplayState = GameState.Intro;

	int bagsSpawned;
	bool shiftFailed;

	void Awake()
	{
		Managers.Game.currentShift = this;
	}

	void Start()
	{
		launchButton.SetInputDelegate(LaunchButtonDelegate);
		NewBag();
	}

	void OnEnable()
	{
		EventManager.AddListener(OnBagCheckStarted, EventKind.EventBagCheckStarted);
		EventManager.AddListener(OnBagCheckFinished, EventKind.EventBagCheckFinished);
		EventManager.AddListener(OnBagFinished, EventKind.EventBagFinished);
	}

	void OnDisable()
	{
		EventManager.RemoveListener(OnBagCheckStarted, EventKind.EventBagCheckStarted);
		EventManager.RemoveListener(OnBagCheckFinished, EventKind.EventBagCheckFinished);
		EventManager.RemoveListener(OnBagFinished, EventKind.EventBagFinished);
	}

	public void NewBag()
	{
		bag = ((GameObject)Instantiate(bagPrefab)).GetComponent<Bag>();
		bagsSpawned++;
	}

	public bool ShouldSpawnNewBag()
	{
		return bagsSpawned < bagCount;
	}

	public bool ReachedShiftEnd()
	{
		return bagsSpawned >= bagCount;
	}

	public bool IsShiftFailed()
	{
		return shiftFailed;
	}

	void OnBagCheckStarted(EventBase evt)
	{
		gameplayState = GameState.GAMEPLAY;
	}

	void OnBagCheckFinished(EventBase evt)
	{
		BagData bagData = (BagData)evt.userInfo;
		if (bagData.fullnessPercent < bagData.minimumFullnessPercent)
			shiftFailed = true;
	}

	// The shift ends once its last bag has flown off or a checked bag failed it; the game leaves
	// through the level-end ad, back to the frontend.
	void OnBagFinished(EventBase evt)
	{
		if (bag == null || shiftFailed)
			Managers.instance.GetComponent<ChartBoostControl>().OnLeavingGameLevel(delegate
			{
				Application.LoadLevel(Managers.Game.frontendLevelIndex);
			});
	}

	// The check runs as the shift's coroutine, since the bag destroys itself before it ends.
	void LaunchButtonDelegate(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP && bag != null && !bag.beingBagged)
			StartCoroutine(bag.DoBagCheck(bagCheckDuration));
	}
}
