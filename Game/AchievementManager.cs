/*
 * Keeps each achievement's progress as a counter in PlayerPrefs under "Achievement_" plus its id,
 * read back on every call; AchievementManager.instance holds the game's two achievements.
 */
using UnityEngine;

/// <summary>
/// An achievement whose progress is kept in PlayerPrefs; it is achieved at its target.
/// </summary>
public class Achievement
{
	public string id;
	public int target;

	public Achievement(string id, int target)
	{
		this.id = id;
		this.target = target;
	}

	public int Progress()
	{
		return PlayerPrefs.GetInt("Achievement_" + id);
	}

	public bool IsAchieved()
	{
		return Progress() >= target;
	}

	public void Increment(int amount)
	{
		if (IsAchieved())
			return;
		// The stored value is capped at the target. For example, FullBags at 8 plus 5 stores 10,
		// not 13, so the log fires once and later calls return at the first check.
		PlayerPrefs.SetInt("Achievement_" + id, System.Math.Min(Progress() + amount, target));
		if (IsAchieved())
			Debug.Log("ACHIEVEMENT: " + id + " achieved");
	}
}

public class AchievementManager
{
	public static AchievementManager instance = new AchievementManager();

	public Achievement achGameObjectsOneOfEach = new Achievement("ObjectsOneOfEach", 1);
	public Achievement achGameFullBags = new Achievement("FullBags", 10);
}
