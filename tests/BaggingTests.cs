/*
 * Plays gameplay levels through scripted taps and grocery placements, then checks bag contents,
 * fullness, the order of bag events, the bag flying off, decals and the shift's end. GameplayLevel
 * enters a Blitz challenge and returns a list that grows with each bag check and bag finished
 * event in the order fired.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class BaggingTests
{
	/// <summary>
	/// Ten placements whose shapes fill the bag grid to exactly 100 percent.
	/// </summary>
	const string FullBag = "place Watermelon 0 0\nplace Bread 2 0\nplace Steak 2 1\nplace Fish 0 2\nplace Pizza 2 2\nplace Milk 0 3\nplace Soda 1 3\nplace Chips 2 3\nplace Soup 2 4\nplace Soap 3 4";

	static BAG_Shift Shift { get { return Managers.Game.currentShift; } }

	static List<EventKind> GameplayLevel()
	{
		Play.Start("Blitz");
		Play.Events("wait 1.5\ntap Play\ntap Challenge\nwait 0.1");
		List<EventKind> fired = new List<EventKind>();
		foreach (EventKind kind in new[] { EventKind.EventBagCheckStarted, EventKind.EventBagCheckFinished, EventKind.EventBagFinished })
			EventManager.AddListener(e => fired.Add(e.kind), kind);
		return fired;
	}

	[Fact]
	public void AFullBagIsCheckedScoredAndFliesOff()
	{
		List<EventKind> fired = GameplayLevel();
		Bag bag = Shift.bag;
		Play.Events(FullBag);
		Assert.Equal(10, bag.bagData.groceries.Count);
		Assert.Same(bag.grid.transform, GameObject.Find("Milk").transform.parent);
		Assert.Equal(100f, bag.bagData.GetFullnessPercentage());
		Assert.Equal(new[] { "Milk" }, bag.GetGroceriesOfType(GroceryType.Dairy).ConvertAll(g => g.name));
		Assert.True(AchievementManager.instance.achGameObjectsOneOfEach.IsAchieved());

		Host.Acceleration = new Vector3(1, 0, 0);
		// Launching then pausing must stop after the check started, show the bag's panel and the
		// tutorial, dim the background red to 0.5 and pause one sound.
		Play.Events("tap Launch\npause");
		Assert.Equal(new[] { EventKind.EventBagCheckStarted }, fired);
		Assert.Equal(GameState.GAMEPLAY, Shift.gameplayState);
		Assert.True(bag.GetComponentInChildren<UIPanel>().isShowing);
		Assert.True(GameObject.Find("BaggingTutorial(Clone)").GetComponent<UIPanel>().isShowing);
		Assert.Equal(0.5f, Shift.backgroundGO.GetComponentInChildren<Sprite>().color.r);
		Assert.Single(Managers.Audio.paused);
		Play.Events("resume\nwait 0.5");
		Assert.Empty(Managers.Audio.paused);
		Assert.True(bag.physicsActive);
		Assert.True(GameObject.Find("Soup").GetComponent<Rigidbody>().velocity.x > 0);

		// After the check the background returns to 1, the exit sound plays and a new bag replaces
		// the old one.
		Play.Events("wait 1.6");
		Assert.Equal(100f, bag.bagData.fullnessPercent);
		Assert.Equal(1, AchievementManager.instance.achGameFullBags.Progress());
		Assert.Equal(1f, Shift.backgroundGO.GetComponentInChildren<Sprite>().color.r);
		Assert.True(Play.Logged("AUDIO: playing sfx_bag_exit"));
		Assert.NotSame(bag, Shift.bag);
		Assert.Equal(ReactionType.LookDown, GameObject.Find("Soup").GetComponent<BAG_GroceryAnim>().playing);
		Play.Events("wait 2.4");
		// The old bag is destroyed by now, so it compares equal to null.
		Assert.True(bag == null);
		Assert.Null(GameObject.Find("Soup"));
		Assert.Equal(new[] { EventKind.EventBagCheckStarted, EventKind.EventBagCheckFinished, EventKind.EventBagFinished }, fired);

		// The last bag, empty: no check, no new bag.
		Bag last = Shift.bag;
		// An empty last bag sends only EventBagFinished, as the fourth event, and the shift spawns
		// no further bag.
		Play.Events("tap Launch\nwait 1.4");
		Assert.Equal(EventKind.EventBagFinished, fired[3]);
		Assert.Same(last, Shift.bag);
		Assert.False(Shift.ShouldSpawnNewBag());
		Assert.Empty(Host.errors);
	}

	[Fact]
	public void FullnessSumsTheShapesOverTheGrid()
	{
		List<GroceryData> groceries = new List<GroceryData>();
		foreach (int size in new[] { 4, 2, 1, 5 })
			groceries.Add(new GroceryData { shape = new Vector3[size] });
		BagData data = new BagData { groceries = groceries };
		// Shapes of 4, 2, 1 and 5 cells give 12 cells over a 4 by 5 grid of 20, so 60 percent; a
		// zero width divides by zero and gives infinity, while the parameterless form must give 0
		// for this data.
		Assert.Equal(60f, data.GetFullnessPercentage(4, 5), 3);
		Assert.True(float.IsInfinity(data.GetFullnessPercentage(0, 5)));
		Assert.Equal(0f, data.GetFullnessPercentage());
	}

	[Fact]
	public void OneOfEachSkipsBrokenGroceriesAndRemovals()
	{
		GameplayLevel();
		Bag bag = Shift.bag;
		Play.Events("place Watermelon 0 0\nplace Bread 2 0\nplace Steak 2 1\nplace Fish 0 2\nplace Pizza 2 2\nplace Milk 0 3\nplace Soda 1 3\nplace Chips 2 3\nplace Soup 2 4");
		// A light hit on Milk and a heavy hit on Bread with fragility off keep nine groceries; the
		// heavy hit on Soup removes it, unparents it and leaves 90 percent.
		Play.Events("hit Milk 2");
		GameObject.Find("Bread").GetComponent<BAG_Grocery>().fragility.fragilityEnabled = false;
		Play.Events("hit Bread 9");
		Assert.Equal(9, bag.bagData.groceries.Count);
		Play.Events("hit Soup 9");
		Assert.Equal(8, bag.bagData.groceries.Count);
		Assert.Null(GameObject.Find("Soup").transform.parent);
		Assert.Equal(90f, bag.bagData.GetFullnessPercentage());

		// Soup placed again is still broken, so the one of each achievement stays unmet.
		Play.Events("place Soap 3 4\nplace Soup 2 4");
		Assert.True(GameObject.Find("Soup").GetComponent<BAG_Grocery>().groceryData.isBroken);
		Assert.False(AchievementManager.instance.achGameObjectsOneOfEach.IsAchieved());
	}

	[Fact]
	public void ANewDecalDestroysTheOlderOneItOverlaps()
	{
		GameplayLevel();
		GameObject[] decals = new GameObject[3];
		// Renderer bounds are one unit wide at scale one, so decal 2 at 0.5 spans 0 to 1 and
		// overlaps decal 0 spanning -0.5 to 0.5, while decal 1 at 5 overlaps neither.
		float[] x = { 0, 5, 0.5f };
		for (int i = 0; i < 3; i++)
		{
			decals[i] = new GameObject("Decal" + i);
			decals[i].AddComponent<Renderer>();
			decals[i].transform.position = new Vector3(x[i], 0, 0);
			Shift.bag.AddDecal(decals[i]);
		}
		// Destroy is queued, so the overlapped decal reads as null only after a frame has run.
		Host.Frame(Program.Step);
		Assert.True(decals[0] == null);
		Assert.True(decals[1] != null && decals[2] != null);
	}

	[Fact]
	public void TheLastBagFlyingOffEndsTheShiftBackInTheMenu()
	{
		List<EventKind> fired = GameplayLevel();
		// Two bags of three and four groceries each sent three events; the menu comes back only
		// after a further half second.
		Play.Events("place Watermelon 0 0\nplace Bread 2 0\nplace Milk 0 2\ntap Launch\nwait 4");
		Play.Events("place Steak 0 0\nplace Fish 2 0\nplace Pizza 0 1\nplace Soda 0 2\ntap Launch\nwait 4");
		Assert.Equal(GameState.GAMEPLAY, Managers.Game.state);
		Play.Events("wait 0.5");
		Assert.Equal(6, fired.Count);
		Assert.True(Play.Logged("AUDIO: playing sfx_level_complete"));
		Assert.Equal(GameState.MAIN_MENU, Managers.Game.state);
		Assert.True(Play.Menu.playButtonPanel.isShowing);
	}

	[Fact]
	public void ABagUnderItsMinimumFailsTheShiftWithoutPayout()
	{
		List<EventKind> fired = GameplayLevel();
		Bag bag = Shift.bag;
		// A single Soup fills only 5 percent, which fails the shift, keeps the same bag and plays
		// no exit sound, though the bag still finishes as the third event.
		Play.Events("place Soup 0 0\ntap Launch\nwait 4");
		Assert.Equal(5f, bag.bagData.fullnessPercent);
		Assert.True(Shift.IsShiftFailed());
		Assert.Same(bag, Shift.bag);
		Assert.False(Play.Logged("AUDIO: playing sfx_bag_exit"));
		Assert.Equal(EventKind.EventBagFinished, fired[2]);
	}
}
