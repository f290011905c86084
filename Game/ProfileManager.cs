/*
 * Reads and writes the player's profile values, each under its own PlayerPrefs key. A key never
 * written reads as 0, so a new player starts with no boots, unlocks, ended levels or ads shown.
 * Flags are stored as 1 or 0 and read as true only for exactly 1.
 */
using UnityEngine;

/// <summary>
/// The player's profile, kept in PlayerPrefs.
/// </summary>
public class ProfileManager : MonoBehaviour
{
	public void Analytics_RecordBoot()
	{
		// The count is read before the write, so a first boot stores 1 and logs 1.
		PlayerPrefs.SetInt("Analytics_BootCount", Analytics_BootCount() + 1);
		Debug.Log("PROFILE: boot " + Analytics_BootCount());
	}

	public int Analytics_BootCount()
	{
		return PlayerPrefs.GetInt("Analytics_BootCount");
	}

	// The unlocks are written only by a successful purchase.
	public bool IAP_GameUnlock_Unlocked_Get()
	{
		return PlayerPrefs.GetInt("IAP_GameUnlock") == 1;
	}

	public void IAP_GameUnlock_Unlocked_Set(bool unlocked)
	{
		PlayerPrefs.SetInt("IAP_GameUnlock", unlocked ? 1 : 0);
	}

	public bool IAP_AdFree_Get()
	{
		return PlayerPrefs.GetInt("IAP_AdFree") == 1;
	}

	public void IAP_AdFree_Set(bool adFree)
	{
		PlayerPrefs.SetInt("IAP_AdFree", adFree ? 1 : 0);
	}

	public int Progress_Levels_Ended_Get()
	{
		return PlayerPrefs.GetInt("Progress_Levels_Ended");
	}

	public void Progress_Levels_Ended_Set(int levelsEnded)
	{
		PlayerPrefs.SetInt("Progress_Levels_Ended", levelsEnded);
	}

	public int ChartboostAdsShown_Get()
	{
		return PlayerPrefs.GetInt("Chartboost_AdsShown");
	}

	public void ChartboostAdsShown_Set(int adsShown)
	{
		PlayerPrefs.SetInt("Chartboost_AdsShown", adsShown);
	}

	public void Settings_SetGameCenterAttempts(int attempts)
	{
		PlayerPrefs.SetInt("Settings_GameCenterAttempts", attempts);
	}

	public void FbLeaderboard_Initial_Set(bool initial)
	{
		PlayerPrefs.SetInt("FbLeaderboard_Initial", initial ? 1 : 0);
	}
}
