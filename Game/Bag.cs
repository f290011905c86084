/*
 * Keeps one grocery bag in play and runs its end-of-bag sequence. Grocery added and broken events
 * keep bagData.groceries, the grid and a per-type tally for the one-of-each achievement in step.
 * DoBagCheck ducks the music, starts the bagging sound and fires EventBagCheckStarted. It then
 * runs DoBagPhysics, which shows the device panel, darkens and sways the background, enables
 * physics through ApplyPhysics and waits the given duration. After that it scores fullness, and
 * unless the shift failed it runs DoBagFinish, which launches the bag, may ask the shift for a new
 * one, and destroys the groceries and this object. Start must run before DoBagCheck because it
 * builds the panels and caches the colliders.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Bag : MonoBehaviour
{
	public BagData bagData;
	public Sprite flameSprite;
	public GameObject rocketVFX;

	public GameObject baggingDevicePrefab;
	public GameObject baggingTutorialPrefab;
	public BAG_Grid grid;

	private UIPanel baggingDevicePanel;
	private UIPanel baggingTutorialPanel;
	private BAG_GroceryGyro groceryGyro;
	private List<GameObject> decals = new List<GameObject>();

	/// <summary>
	/// Tally of unbroken groceries added, one slot per GroceryType cast to int; it is updated only
	/// while the one-of-each achievement is unachieved.
	/// </summary>
	private int[] groceryCounts;

	/// <summary>
	/// Set when a bag check begins; nothing in this class clears it.
	/// </summary>
	public bool beingBagged;
	public bool physicsActive;

	private Collider[] bagColliders;

	/// <summary>
	/// Handle of the looping bagging sound; -1 means none has been started, so pause events are
	/// ignored.
	/// </summary>
	private int baggingSoundInstance = -1;

	void Awake()
	{
		// bagData gets its back reference here so its groceries and fullness logic can reach this
		// bag.
		bagData.Init(this);
		groceryCounts = new int[11];
	}

	void Start ()
	{
		// The device panel starts inactive with zero scale above the bag, and DoBagPhysics later
		// shows it with BringIn.
		GameObject baggingDevice = Instantiate(baggingDevicePrefab) as GameObject;
		baggingDevicePanel = baggingDevice.GetComponent<UIPanel>();
		baggingDevice.SetActive(false);
		baggingDevicePanel.transform.localScale = Vector3.zero;
		baggingDevicePanel.transform.parent = transform;
		baggingDevicePanel.transform.localPosition = new Vector3(0, 7.6f, 0);     

        // The tutorial panel exists only when the current shift asks for it; otherwise
        // baggingTutorialPanel stays null.
        if (Managers.Game.currentShift != null && Managers.Game.currentShift.showBaggingTutorial) {
            GameObject baggingTutorial = Instantiate(baggingTutorialPrefab) as GameObject;
            baggingTutorialPanel = baggingTutorial.GetComponent<UIPanel>();
            baggingTutorial.SetActive(false);
            baggingTutorialPanel.transform.parent = transform;
            baggingTutorialPanel.transform.localPosition = new Vector3(0, 6.5f, 2.5f);
        }

		flameSprite.Hide(true);

		// Colliders under the bag at Start stay disabled so nothing collides with the bag until
		// ApplyPhysics turns them on.
		bagColliders = GetComponentsInChildren<Collider>();
		for (int i = 0; i < bagColliders.Length; i++)
			bagColliders[i].enabled = false;
	}

	private void OnEnable()
	{
		// Listeners are paired with OnDisable, so a disabled bag receives no grocery or pause
		// events.
		EventManager.AddListener(OnGroceryAdded, EventKind.EventGroceryAdded);
		EventManager.AddListener(OnGroceryBroken, EventKind.EventGroceryBroken);
		EventManager.AddListener(OnGamePaused, EventKind.EventGamePaused);
	}

	private void OnDisable()
	{
		EventManager.RemoveListener(OnGroceryAdded, EventKind.EventGroceryAdded);
		EventManager.RemoveListener(OnGroceryBroken, EventKind.EventGroceryBroken);
		EventManager.RemoveListener(OnGamePaused, EventKind.EventGamePaused);
	}

	public void OnGroceryAdded(EventBase evtBase)
	{
		EventGroceryAdded evt = (EventGroceryAdded)evtBase;
		AddGrocery(evt.groceryData.owner);
	}

	public void OnGroceryBroken(EventBase evtBase)
	{
		EventGroceryBroken evt = (EventGroceryBroken)evtBase;
		RemoveGrocery(evt.groceryData.owner);
	}

	public void OnGamePaused(EventBase evtBase)
	{
		// The pause event carries the new paused state as a boxed bool in userInfo.
		bool isGamePaused = (bool)(evtBase.userInfo);
		if (baggingSoundInstance != -1)
		{
			if (isGamePaused)
				Managers.Audio.PauseSound(baggingSoundInstance);
			else
				Managers.Audio.ResumeSound(baggingSoundInstance);
		}
 	}

	public void AddGrocery(BAG_Grocery groceryToAdd)
	{
		bagData.groceries.Add(groceryToAdd.groceryData);
        groceryToAdd.transform.parent = grid.transform;

		if (!AchievementManager.instance.achGameObjectsOneOfEach.IsAchieved() && !groceryToAdd.groceryData.isBroken)
		{
			// Broken groceries are never tallied, so a broken item does not help the achievement.
			groceryCounts[(int)groceryToAdd.groceryData.groceryType]++;
			bool allAbove0 = true;
			// The scan starts at slot 1, so slot 0 is not required. For example, tallies of 0 in
			// slot 0 and 1 in slots 1 to 10 give allAbove0 true, and Increment(1) is called.
			for (int i = 1;i < groceryCounts.Length;i++)
			{
				if (groceryCounts[i] < 1)
				{
					allAbove0 = false;
					break;
				}
			}
			if (allAbove0)
				AchievementManager.instance.achGameObjectsOneOfEach.Increment(1);
		}

		grid.GridHasChanged();
	}

	public void RemoveGrocery(BAG_Grocery groceryToRemove)
	{
		bagData.groceries.Remove(groceryToRemove.groceryData);
        groceryToRemove.transform.parent = null;

		// The greater-than-zero check keeps a tally from going negative, for example when removing
		// a broken grocery that was never counted.
		if (!AchievementManager.instance.achGameObjectsOneOfEach.IsAchieved() && groceryCounts[(int)groceryToRemove.groceryData.groceryType] > 0)
			groceryCounts[(int)groceryToRemove.groceryData.groceryType]--;

		grid.GridHasChanged();
	}

	/// <summary>
	/// Scans bagData.groceries and returns the owning BAG_Grocery of each entry of the given type;
	/// the result is an empty list when none match.
	/// </summary>
	public List<BAG_Grocery> GetGroceriesOfType(GroceryType type)
	{
		List<BAG_Grocery> retVal = new List<BAG_Grocery>();
		int groceryCount = bagData.groceries.Count;
		for (int i = 0; i < groceryCount; i++)
		{
			if (bagData.groceries[i].groceryType == type)
				retVal.Add(bagData.groceries[i].owner);
		}
		return retVal;
	}

	public void ApplyPhysics(bool pGroceriesInvincible)
	{
		physicsActive = true;

		for (int i = 0; i < bagColliders.Length; i++)
			bagColliders[i].enabled = true;

		// The gyro component is added once and reused on later calls, and its grocery list is
		// refreshed each time.
		if (groceryGyro == null)
			groceryGyro = gameObject.AddComponent<BAG_GroceryGyro>();    
		groceryGyro.SetAffectedGroceries(bagData.groceries);

		int groceryCount = bagData.groceries.Count;
		for (int i = 0; i < groceryCount; i++)
		{
			// Enable physics for valid groceries
			GroceryData groceryData = bagData.groceries[i];
			// Entries without an owner or marked notGameplayRelated keep their current physics
			// state.
			if (groceryData.owner != null && !groceryData.owner.notGameplayRelated)
			{
				// Passing true turns fragility off before physics starts, so those groceries
				// cannot break while simulated.
				if (pGroceriesInvincible)
					groceryData.owner.fragility.fragilityEnabled = false;
				groceryData.owner.SetPhysics(true);
			}
		}
	}

	/// <summary>
	/// Destroys each earlier decal whose renderer bounds overlap the new one, then stores the new
	/// one. The loop walks backwards so RemoveAt does not shift entries still to be checked, and
	/// null entries stay in the list.
	/// </summary>
	public void AddDecal(GameObject decalObject)
	{
		Bounds decalBounds = decalObject.GetComponentInChildren<Renderer>().bounds;
		for (int i = decals.Count - 1; i >= 0; i--)
		{
			GameObject decalToDestroy = decals[i];
			if (decalToDestroy != null)
			{
				Bounds decalToDestroyBounds = decalToDestroy.GetComponentInChildren<Renderer>().bounds;
				if (decalBounds.Intersects(decalToDestroyBounds))
				{
					Destroy(decalToDestroy.gameObject);
					decals.RemoveAt(i);
				}
			}
		}
		decals.Add(decalObject);
	}

	public IEnumerator DoBagCheck(float duration)
	{
		// With an empty bag, the checks, events and payout are skipped and only the closing delays
		// and EventBagFinished run.
		if (bagData.groceries.Count > 0)
		{
			beingBagged = true;
			bagData.bagEndTime = Time.timeSinceLevelLoad;

			// Music drops to 0.2 for the bagging phase and returns to 1.0 once the physics
			// coroutine ends.
			Managers.Audio.SetMusicVolume(0.2f);
			baggingSoundInstance = Managers.Audio.PlaySound((AudioClip)ResourceManager.gameplayBundle.RetrieveAsset("sfx_baggingMode"));
		
			grid.CheckGroupings();
	
			EventManager.FireEvent(new EventBase(EventKind.EventBagCheckStarted, bagData));

			yield return StartCoroutine(DoBagPhysics(duration));

			Managers.Audio.SetMusicVolume(1.0f);

			// Fullness is measured against the grid size, and only exactly 100 counts toward the
			// full-bag achievement.
			bagData.fullnessPercent = bagData.GetFullnessPercentage(grid.gridX, grid.gridY);
			if (bagData.fullnessPercent == 100.0f)
				AchievementManager.instance.achGameFullBags.Increment(1);

			EventManager.FireEvent(new EventBase(EventKind.EventBagCheckFinished, bagData));

			if (!Managers.Game.currentShift.IsShiftFailed())
			{
				yield return StartCoroutine(DoBagFinish()); // Bag Payout	
			}
		}

		// When no new bag follows, the wait is 0.8 plus 0.5 seconds, 1.3 in total, before
		// EventBagFinished; otherwise it is 0.5 seconds.
		if (!Managers.Game.currentShift.ShouldSpawnNewBag())
		{
			yield return new WaitForSeconds(0.8f);
		}

		yield return new WaitForSeconds(0.5f);
		EventManager.FireEvent(new EventBase(EventKind.EventBagFinished, bagData));
	}

	private IEnumerator DoBagPhysics(float duration)
	{
		baggingDevicePanel.gameObject.SetActive(true);
		baggingDevicePanel.BringIn();

        if (Managers.Game.currentShift.showBaggingTutorial) {
            baggingTutorialPanel.gameObject.SetActive(true);
            baggingTutorialPanel.BringIn();
        }

		// Shake and sway have UpdateWhenPaused off, so they freeze while the game is paused.
		SmoothCrash backgroundCrash = SmoothCrash.Do(Managers.Game.currentShift.backgroundGO, new Vector3(0.3f, 0.5f, 0), new Vector3(2.0f, 1.0f, 0), 4.0f, 0.2f);
		backgroundCrash.UpdateWhenPaused = false;

		var backgroundRotate = AnimateRotation.Do(Managers.Game.currentShift.backgroundGO, EZAnimation.ANIM_MODE.FromTo, new Vector3(0, 0, -0.6f), new Vector3(0, 0, 0.6f), new EZAnimation.Interpolator(EZAnimation.sinusInOut),-0.6f);
		backgroundRotate.UpdateWhenPaused = false;

		foreach (Transform child in Managers.Game.currentShift.backgroundGO.transform)
		{
			SpriteRoot backgroundSprite = child.gameObject.GetComponent<SpriteRoot>();
			if (backgroundSprite != null)
			{
				// Each background sprite's colour is lowered by 0.5 per channel, with alpha
				// untouched; the matching +0.5 fade after the wait restores it.
				var backgroundFade = FadeSprite.Do(backgroundSprite, EZAnimation.ANIM_MODE.By, new Color(-0.5f, -0.5f, -0.5f, 0f), new EZAnimation.Interpolator(EZAnimation.linear), 0.2f);
				backgroundFade.UpdateWhenPaused = false;
			}
		}
		
		// Passing false leaves fragility on, so groceries can break while the bag is shaken.
		ApplyPhysics(false);

		yield return new WaitForSeconds(duration);

		baggingDevicePanel.Dismiss();
		if (Managers.Game.currentShift.showBaggingTutorial) {
			baggingTutorialPanel.Dismiss();
		}

		backgroundRotate.End();
		// After the sway ends, the background eases back to zero rotation over 0.5 seconds.
		AnimateRotation.Do(Managers.Game.currentShift.backgroundGO, EZAnimation.ANIM_MODE.To, Vector3.zero, new EZAnimation.Interpolator(EZAnimation.linear), 0.5f);

		foreach (Transform child in Managers.Game.currentShift.backgroundGO.transform)
		{
			SpriteRoot backgroundSprite = child.gameObject.GetComponent<SpriteRoot>();
			if (backgroundSprite != null)
                FadeSprite.Do(backgroundSprite, EZAnimation.ANIM_MODE.By, new Color(0.5f, 0.5f, 0.5f, 0f), new EZAnimation.Interpolator(EZAnimation.linear), 0.2f);
		}
	}

	public IEnumerator DoBagFinish()
	{
		// The level-complete sound plays only when this bag ends the shift and the shift has not
		// failed.
		if (Managers.Game.currentShift.ReachedShiftEnd() && !Managers.Game.currentShift.IsShiftFailed())
		{
			Managers.Audio.PlaySound((AudioClip)ResourceManager.gameplayBundle.RetrieveAsset("sfx_level_complete"));
		}

		for (int i = 0; i < bagData.groceries.Count; i++)
		{
			BAG_Grocery grocery = bagData.groceries[i].owner;
			// Each grocery is parented to the bag, made unbreakable and stripped of its rigidbody.
			// It is then put to sleep so it rides along with the launch instead of being
			// simulated.
			grocery._transform.parent = transform;
			grocery.fragility.fragilityEnabled = false;
			Destroy(grocery.rigidbody);
			grocery.GotoState(GroceryState.SLEEP);
			if (grocery.groceryAnim != null)
			{
				grocery.groceryAnim.StopAllFaceAnim();
				grocery.groceryAnim.PlayFaceAnim(ReactionType.LookDown);
			}
		}

		// The bag rises 50 units over one second with an accelerating curve while shaking, and the
		// flame fades in over 0.2 seconds.
		AnimatePosition.Do(gameObject, EZAnimation.ANIM_MODE.By, Vector3.up * 50f, new EZAnimation.Interpolator(EZAnimation.expIn), 1.0f, 0);
		ShakeRotation.Do(gameObject, Vector3.one, 4.0f, 1.0f, 0);
		flameSprite.Hide(false);
        FadeSprite.Do(flameSprite, EZAnimation.ANIM_MODE.FromTo, Color.clear, Color.white, new EZAnimation.Interpolator(EZAnimation.linear), 0.2f);

		Vector3 sparkleSpawn = GetComponentInChildren<Sprite>().transform.position;
		GameObject sparkles = Instantiate(rocketVFX, sparkleSpawn, Quaternion.identity) as GameObject;
		sparkles.transform.parent = transform;

		// The exit sound needs fullness strictly above 89; for example, 90 plays it and 89 does
		// not.
		if (bagData.GetFullnessPercentage(grid.gridX, grid.gridY) > 89.0f)
			Managers.Audio.PlaySound((AudioClip)ResourceManager.gameplayBundle.RetrieveAsset("sfx_bag_exit"));

		// A new bag slides in from 2 units forward over one second and fades in from 0.2 alpha;
		// otherwise the shift's bag reference is cleared.
		if (Managers.Game.currentShift.ShouldSpawnNewBag())
		{
			Managers.Game.currentShift.NewBag();
			Vector3 endPos = Managers.Game.currentShift.bag.transform.position;
			Vector3 startPos = endPos + Vector3.forward * 2.0f;
			AnimatePosition.Do(Managers.Game.currentShift.bag.gameObject, EZAnimation.ANIM_MODE.FromTo, startPos, endPos, new EZAnimation.Interpolator(EZAnimation.linear), 1.0f, 0);
            FadeSprite.Do(Managers.Game.currentShift.bag.GetComponentInChildren<Sprite>(), EZAnimation.ANIM_MODE.FromTo, new Color(1f, 1f, 1f, 0.2f), Color.white, new EZAnimation.Interpolator(EZAnimation.linear), 1.5f, 0);
		}
		else
			Managers.Game.currentShift.bag = null;

		// After one second each grocery is destructed and unlinked from its data, and then the bag
		// object itself is destroyed.
		yield return new WaitForSeconds(1.0f);

		foreach(GroceryData groceryData in bagData.groceries)
		{
			groceryData.owner.Destruct();
			groceryData.owner = null;
		}

		Destroy(gameObject);
	}
}
