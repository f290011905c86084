/*
 * Drives interstitial ads and a startup cross promotion through the Chartboost SDK. Awake
 * registers three tracked locations and calls Init, which requests tuning values from a JSON file,
 * adds the SDK component and requests caching. Start restores the saved counters and runs the
 * startup sequence, which shows the cross promo first and then a startup ad. OnLeavingGameLevel
 * decides for each finished level between an ad, the ad-free popup and nothing. The caller's
 * callback runs once, either directly or from the SDK show or failure callbacks. Counters are
 * saved on pause and quit, and a resume may show a startup ad.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Collections;

public class ChartBoostControl : MonoBehaviour
{

    ChartboostSDK.CBLocation crossPromoLocation = ChartboostSDK.CBLocation.locationFromName("OnStartUpCrossPromo");
    ChartboostSDK.CBLocation startupLocation = ChartboostSDK.CBLocation.locationFromName("OnStartUpGame");
    ChartboostSDK.CBLocation levelCompleteLocation = ChartboostSDK.CBLocation.locationFromName("OnLevelComplete");
    ChartboostSDK.CBLocation debugLocation = ChartboostSDK.CBLocation.locationFromName("Debug");
    ChartboostSDK.Chartboost chartboost;
    /// <summary>
    /// The class's own record of which locations have a cached ad. The debug location is not in it,
    /// so its cache events change nothing here and RecacheAll skips it.
    /// </summary>
    Dictionary<ChartboostSDK.CBLocation, bool> cacheState = new Dictionary<ChartboostSDK.CBLocation, bool>();
    /// <summary>
    /// Counts level ends past the initial threshold; it is reset to zero only when a level-complete
    /// ad actually displays.
    /// </summary>
    int currentSessionLevelEndCount;
    int allTimeLevelEndCount;
    int adShowCount;
    /// <summary>
    /// These defaults apply until the tuning file loads; levelEndsBeforeAds starts at 0.
    /// </summary>
    int levelEndsBetweenAds = 20;
    int levelEndsBeforeAds;
    int showUpsellInterval = 10;
    /// <summary>
    /// A one-shot continuation, run and cleared by ContinueWithGame.
    /// </summary>
    Action continueWithGame;
    bool receivedCrossPromoResponse = false;
    bool wasCrossPromoDisplayed = false;
    JsonNetFile adTuningData;
    /// <summary>
    /// Non-empty while an ad that muted audio is on screen; CheckUnmuteAudio clears it.
    /// </summary>
    string showingLocation = string.Empty;
    TimeSpan timeBetweenResumeAds;
    DateTime lastResumeAdTime;
    bool savedAudioSetting;

    void Awake()
    {
        cacheState.Add(crossPromoLocation, false);
        cacheState.Add(startupLocation, false);
        cacheState.Add(levelCompleteLocation, false);

        timeBetweenResumeAds = TimeSpan.FromMinutes(10);
        // Starting five days back makes the first resume pass the ten-minute gap.
        lastResumeAdTime = DateTime.Now.AddDays(-5);

        Init();
    }

    // Use this for initialization
    void Start()
    {
        allTimeLevelEndCount = Managers.Profile.Progress_Levels_Ended_Get();
        adShowCount = Managers.Profile.ChartboostAdsShown_Get();

        StartCoroutine(DisplayStartupInterstitial());
    }

    void OnEnable()
    {
        if (BuildSettings.BuildAdvertising == HVBuildAdvertising.Chartboost)
        {
            ChartboostSDK.Chartboost.didCacheInterstitial += OnCacheInterstitial;
            ChartboostSDK.Chartboost.didFailToLoadInterstitial += OnFailToLoadInterstitial;
            ChartboostSDK.Chartboost.didDisplayInterstitial += OnShowInterstitial;
            ChartboostSDK.Chartboost.didClickInterstitial += OnClickInterstitial;
            ChartboostSDK.Chartboost.didCloseInterstitial += OnCloseInterstitial;
        }
    }

    void OnDisable()
    {
        if (BuildSettings.BuildAdvertising == HVBuildAdvertising.Chartboost)
        {
            ChartboostSDK.Chartboost.didCacheInterstitial -= OnCacheInterstitial;
            ChartboostSDK.Chartboost.didFailToLoadInterstitial -= OnFailToLoadInterstitial;
            ChartboostSDK.Chartboost.didDisplayInterstitial -= OnShowInterstitial;
            ChartboostSDK.Chartboost.didClickInterstitial -= OnClickInterstitial;
            ChartboostSDK.Chartboost.didCloseInterstitial -= OnCloseInterstitial;
        }
    }

    void OnApplicationPause(bool paused)
    {
        // Pausing saves the counters to the profile; resuming asks again for any uncached tracked
        // location.
        if (paused)
        {
            Managers.Profile.ChartboostAdsShown_Set(adShowCount);
            Managers.Profile.Progress_Levels_Ended_Set(allTimeLevelEndCount);
        }
        else
        {
            RecacheAll();
        }

        if (!AllowAdvertisements())
        {
            return;
        }

        if (paused == false)
        {
            TimeSpan timeSinceLastAd = DateTime.Now - lastResumeAdTime;
            
            // For example, resuming 12 minutes after the last startup ad tries one, but only if it
            // is already cached. The time is updated only when a startup ad actually displays.
            if (timeSinceLastAd > timeBetweenResumeAds)
            {
                DisplayInterstitial(startupLocation, true);
            }
        }
    }

    void OnApplicationQuit()
    {
        Managers.Profile.ChartboostAdsShown_Set(adShowCount);
        Managers.Profile.Progress_Levels_Ended_Set(allTimeLevelEndCount);
    }

    /// <summary>
    /// The player is trying to leave a completed level
    /// </summary>
    public void OnLeavingGameLevel(Action callback)
    {
        continueWithGame = callback;

        if (!AllowAdvertisements())
        {
            ContinueWithGame();
            return;
        }

        // Allow X levels to pass before we show any ads
        allTimeLevelEndCount++;
        if (allTimeLevelEndCount > levelEndsBeforeAds)
        {
            currentSessionLevelEndCount++;
            if (currentSessionLevelEndCount >= levelEndsBetweenAds)
            {
                Debug.Log("Showing ad after " + currentSessionLevelEndCount);

                // Once adShowCount reaches the upsell interval, the ad-free popup replaces one ad
                // and the count restarts; the game goes on behind the popup.
                if (adShowCount >= showUpsellInterval)
                {
                    // Show ad-free/upsell instead of ad.
                    GA.API.Design.NewEvent("TryShowAd:" + levelCompleteLocation.ToString() + ":UpsellInstead");
                    // After the popup the session count is left as is, so the next qualifying
                    // level end tries again.
                    PopupCatalog.Popup_AdFree();

                    // reset ad showing
                    adShowCount = 0;
                    ContinueWithGame();
                }
                else
                {
                    GA.API.Design.NewEvent("TryShowAd:" + levelCompleteLocation.ToString() + ":Success");
                    // The ad must already be cached; otherwise DisplayInterstitial requests one
                    // and continues the game at once.
                    DisplayInterstitial(levelCompleteLocation, true);
                }
            }
            else
            {
                GA.API.Design.NewEvent("TryShowAd:" + levelCompleteLocation.ToString() + ":TooFewLevels", Convert.ToSingle(currentSessionLevelEndCount));
                ContinueWithGame();
            }
        }
        else
        {
            GA.API.Design.NewEvent("TryShowAd:" + levelCompleteLocation.ToString() + ":TooFewInitialLevels", Convert.ToSingle(allTimeLevelEndCount));
            ContinueWithGame();
        }
    }

    public void ShowDebugLocation(bool mustBeCached = false)
    {
        DisplayInterstitial(debugLocation, mustBeCached);
    }

    #region Chartboost Delegate Methods

    void OnCacheInterstitial(ChartboostSDK.CBLocation location)
    {
        Debug.Log("CHARTBOOST: OnCacheInterstitial: " + location);

        GA.API.Design.NewEvent("AdRequested:" + location.ToString() + ":Cached");

        if (cacheState.ContainsKey(location))
        {
            // Only tracked locations are marked cached; others are just logged.
            cacheState[location] = true;
        }
    }

    void OnFailToLoadInterstitial(ChartboostSDK.CBLocation location, ChartboostSDK.CBImpressionError error)
    {
        Debug.Log("CHARTBOOST: OnFailToLoadInterstitial: " + location + " : " + error);

        GA.API.Design.NewEvent("AdRequested:" + location.ToString() + ":NoShow");

        if (cacheState.ContainsKey(location))
        {
            cacheState[location] = false;
        }

        // A failed cross promo still unblocks the startup wait, recording that nothing was shown.
        if (IsCampaignLocation(location.ToString(), crossPromoLocation.ToString()))
        {
            receivedCrossPromoResponse = true;
            wasCrossPromoDisplayed = false;
        }

        CheckUnmuteAudio(location.ToString());
        ContinueWithGame();
    }

    void OnShowInterstitial(ChartboostSDK.CBLocation location)
    {
        Debug.Log("CHARTBOOST: OnShowInterstitial: " + location);

        GA.API.Design.NewEvent("AdRequested:" + location.ToString() + ":Show");

        if (cacheState.ContainsKey(location))
        {
            // A displayed ad is used up, so the location is marked uncached and a new one is
            // requested.
            cacheState[location] = false;

            // This will help with getting ads faster.
            CacheInterstitial(location);
        }

        if (IsCampaignLocation(location.ToString(), crossPromoLocation.ToString()))
        {
            Debug.Log("CHARTBOOST: Showed a cross promo.");
            receivedCrossPromoResponse = true;
            wasCrossPromoDisplayed = true;
        }
        if (IsCampaignLocation(location.ToString(), levelCompleteLocation.ToString()))
        {
            Debug.Log("CHARTBOOST: Showed a level complete ad.");
            currentSessionLevelEndCount = 0;
        }
        if (IsCampaignLocation(location.ToString(), startupLocation.ToString()))
        {
            Debug.Log("CHARTBOOST: Showed a startup ad.");
            lastResumeAdTime = DateTime.Now;
        }

        // Only the first display while none is marked showing saves the sfx setting and mutes. The
        // matching click, close or failure for that location restores it.
        if (string.IsNullOrEmpty(showingLocation))
        {
            showingLocation = location.ToString();
            savedAudioSetting = Settings.Audio.sfxEnabled;
            Debug.Log("Saved audio setting is " + savedAudioSetting);
            Managers.Audio.Mute(true);
        }

        // Every displayed ad counts toward the upsell interval, cross promos included.
        adShowCount++;

        // The game continues when the ad appears, not when it closes.
        ContinueWithGame();
    }

    void OnClickInterstitial(ChartboostSDK.CBLocation location)
    {
        GA.API.Design.NewEvent("AdReact:Click");
        CheckUnmuteAudio(location.ToString());
    }

    void OnCloseInterstitial(ChartboostSDK.CBLocation location)
    {
        GA.API.Design.NewEvent("AdReact:Close");
        CheckUnmuteAudio(location.ToString());
    }

    #endregion

    #region Private Members

    void Init()
    {
        // With neither ads nor cross promo allowed, no tuning file, SDK component or cache
        // requests are set up.
        if (!AllowAdvertisements() && !AllowCrossPromo())
        {
            return;
        }

        if (AllowAdvertisements() && adTuningData == null)
        {
            adTuningData = new JsonNetFile("Ads", "bag_ads.txt");
            adTuningData.RequestStateUpdated += OnAdTuningDataUpdated;
        }

        if (chartboost == null)
            chartboost = gameObject.AddComponent<ChartboostSDK.Chartboost>();

        RecacheAll();
    }

    IEnumerator DisplayStartupInterstitial()
    {        
        yield return new WaitForSeconds(1.5f);

        bool displayedCrossPromo = false;
        if (AllowCrossPromo())
        {
            receivedCrossPromoResponse = false;
            DisplayInterstitial(crossPromoLocation);
            // Polls once per frame until the show or failure callback for the cross promo sets the
            // flag.
            while (receivedCrossPromoResponse == false)
            {
                yield return null;
            }
            displayedCrossPromo = wasCrossPromoDisplayed;
        }

        if (!AllowAdvertisements())
        {
            // do not show our own ads
            yield break;
        }

        // A startup ad is tried only from the second boot onward and only when no cross promo was
        // shown; it does not require a cached ad.
        if (!displayedCrossPromo && Managers.Profile.Analytics_BootCount() > 1)
        {            
            DisplayInterstitial(startupLocation);
        }
    }

    /// <summary>
    /// A disallowed location continues the game at once. When mustBeCached is set and nothing is
    /// cached, a cache request is made and the game continues. Otherwise the show request relies on
    /// the SDK show or failure callback to continue.
    /// </summary>
    void DisplayInterstitial(ChartboostSDK.CBLocation location, bool mustBeCached = false)
    {
        if (!AllowInterstitial(location.ToString()))
        {
            ContinueWithGame();
            return;
        }

        if (mustBeCached == true && !ChartboostSDK.Chartboost.hasInterstitial(location))
        {
            Debug.Log("CHARTBOOST: Not displaying interstitial for " + location + " because none is cached and the 'mustBeCached' flag is set.");
            CacheInterstitial(location);
            ContinueWithGame();
            return;
        }

        Debug.Log("CHARTBOOST: Trying to display interstitial for " + location);
        ChartboostSDK.Chartboost.showInterstitial(location);

        // This will help with getting ads faster.
        CacheInterstitial(location);
    }

    void CacheInterstitial(ChartboostSDK.CBLocation location)
    {
        if (!AllowInterstitial(location.ToString()))
        {
            return;
        }

        // Cache requests reach the SDK only in builds whose advertiser is Chartboost.
        if (BuildSettings.BuildAdvertising == HVBuildAdvertising.Chartboost)
        {
            ChartboostSDK.Chartboost.cacheInterstitial(location);
        }
    }

    void ContinueWithGame()
    {
        if (continueWithGame != null)
        {
            continueWithGame();
            continueWithGame = null;
        }
    }

    void RecacheAll()
    {
        foreach (var location in cacheState)
        {
            if (!IsCached(location.Key.ToString()) && AllowInterstitial(location.Key.ToString()))
            {
                CacheInterstitial(location.Key);
            }
        }
    }

    /// <summary>
    /// Rebuilds the location from its name to look it up; untracked locations count as not cached.
    /// </summary>
    bool IsCached(string location)
    {
        var key = ChartboostSDK.CBLocation.locationFromName(location);
        if (cacheState.ContainsKey(key))
        {
            return cacheState[key];
        }
        return false;
    }

    bool IsCampaignLocation(string location, string campaign)
    {
        // Names are compared ignoring case.
        if (String.Compare(location, campaign, true) == 0)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// The cross promo needs only a Chartboost build; every other location needs
    /// AllowAdvertisements.
    /// </summary>
    bool AllowInterstitial(string location)
    {
        bool isCrossPromoLocation = IsCampaignLocation(location, crossPromoLocation.ToString());

        if (isCrossPromoLocation && AllowCrossPromo())
        {
            return true;
        }

        if (AllowAdvertisements())
        {
            return true;
        }

        return false;
    }

    bool AllowCrossPromo()
    {
        if (BuildSettings.BuildAdvertising != HVBuildAdvertising.Chartboost)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Ads are allowed only in Chartboost builds of the Lite or AdUnlock variants. Lite stops once
    /// the game-unlock purchase is owned, and AdUnlock stops once the ad-free purchase is owned.
    /// </summary>
    bool AllowAdvertisements()
    {
        if (BuildSettings.BuildAdvertising != HVBuildAdvertising.Chartboost)
        {
            return false;
        }

        if (BuildSettings.BuildVariant != HVBuildVariant.Lite &&
            BuildSettings.BuildVariant != HVBuildVariant.AdUnlock)
        {
            return false;
        }

        if (BuildSettings.BuildVariant == HVBuildVariant.Lite &&
            Managers.Profile.IAP_GameUnlock_Unlocked_Get() == true)
        {
            return false;
        }

        if (BuildSettings.BuildVariant == HVBuildVariant.AdUnlock &&
            Managers.Profile.IAP_AdFree_Get() == true)
        {
            return false;
        }

        return true;
    }

    void CheckUnmuteAudio(string location)
    {
        if (String.Compare(location, showingLocation, true) == 0)
        {
            showingLocation = string.Empty;
            Debug.Log("Setting mute state to " + !savedAudioSetting);
            // Audio is muted exactly when sfx was off before the ad, restoring the saved state.
            Managers.Audio.Mute(!savedAudioSetting);
        }
    }

    void OnAdTuningDataUpdated(JsonNetFile.RequestState requestState)
    {
        // Tuning values replace the defaults only after a successful load.
        if (requestState == JsonNetFile.RequestState.SUCCEEDED)
        {
            levelEndsBeforeAds = adTuningData.GetIntValue("Level_Ends_Before_Ads");
            levelEndsBetweenAds = adTuningData.GetIntValue("Level_Ends_Between_Ads");
            showUpsellInterval = adTuningData.GetIntValue("Show_Upsell_Interval");
        }
    }

    #endregion

}
