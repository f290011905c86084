/*
 * Sends GameAnalytics events from one object that persists across scenes: session start and end, a
 * one-off SKU classification, and purchase outcomes. The levels-played counter is shared by the
 * session methods and by level loads, and it is reset whenever a session starts or ends. Start
 * waits one second, then subscribes to purchase attempts and records the session start and the
 * SKU, so purchases attempted before then are not reported.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
public class GameAnalyticsManager : MonoBehaviour
{
    private int levelsPlayedInSession = 0;

    public static string GA_DEV_GAMEKEY = "YOUR_GA_DEV_GAMEKEY";
    public static string GA_DEV_SECRETKEY = "YOUR_GA_DEV_SECRETKEY";
    public static string GA_DEV_DATAKEY = "YOUR_GA_DEV_DATAKEY";

    public static string GA_PROD_GAMEKEY = "YOUR_GA_PROD_GAMEKEY";
    public static string GA_PROD_SECRETKEY = "YOUR_GA_PROD_SECRETKEY";
    public static string GA_PROD_DATAKEY = "YOUR_GA_PROD_DATAKEY";

    public static string GA_LITE_GAMEKEY = "YOUR_GA_LITE_GAMEKEY";
    public static string GA_LITE_SECRETKEY = "YOUR_GA_LITE_SECRETKEY";
    public static string GA_LITE_DATAKEY = "YOUR_GA_LITE_DATAKEY";

    void Awake()
    {
        // Without this the object would be destroyed on the next scene load, and the session
        // counter would be lost.
        DontDestroyOnLoad(this.gameObject);
    }

    IEnumerator Start()
    {
        yield return new WaitForSeconds(1f);

        MoneyManager.ProductPurchaseAttempted += OnProductPurchaseAttempted;

        this.RecordSessionStart();
        this.RecordSku();
    }

	void OnApplicationPause(bool paused)
    {
        if (paused)
        {
            this.RecordSessionEnd();
        }
        else
        {
            // Resuming opens a new session and resets the counter, so each pause and resume
            // produces an end event followed by a start event.
            this.RecordSessionStart();
        }
    }

    void OnApplicationQuit()
    {
        this.RecordSessionEnd();
    }
    
    void OnLevelWasLoaded(int level)
    {
        //track the number of levels played per session
        if (level >= 3)
        {
            this.levelsPlayedInSession++;
        }
    }

    private void RecordSessionStart()
    {
        GA.API.Design.NewEvent("Session:Start");
        this.levelsPlayedInSession = 0;
    }

    private void RecordSessionEnd()
    {
        // The number of levels played is sent as the event value, then cleared so the next session
        // counts from zero.
        GA.API.Design.NewEvent("Session:End", (float)this.levelsPlayedInSession);
        this.levelsPlayedInSession = 0;
    }

    private void RecordSku()
    {
        bool full = false;
        bool adsOnly = false;
        bool adsFree = false;
        bool lite = false;

        // Flags are set per build. For example, a Chartboost AdUnlock build without the ad-free
        // purchase sets only adsOnly and sends only Sku:Ads, while a Chartboost Chinese build sets
        // full and adsOnly and sends Sku:Full and Sku:Ads.
        if (BuildSettings.BuildAdvertising == HVBuildAdvertising.Chartboost)
        {
            if (BuildSettings.BuildVariant == HVBuildVariant.Lite)
            {
                if (Managers.Profile.IAP_GameUnlock_Unlocked_Get() == true)
                {
                    full = true;
                    adsFree = true;
                }
                else
                {
                    adsOnly = true;
                    lite = true;
                }
            }
            else if (BuildSettings.BuildVariant == HVBuildVariant.AdUnlock)
            {
                if (Managers.Profile.IAP_AdFree_Get() == true)
                {
                    full = true;
                    adsFree = true;
                }
                else
                {
                    adsOnly = true;
                }
            }
            else if (BuildSettings.BuildLanguage == HVBuildLanguage.Chinese)
            {
                full = true;
                adsOnly = true;
            }
            else
            {
                full = true;
            }
        }
        else
        {
            if (BuildSettings.BuildVariant == HVBuildVariant.Lite)
            {
                lite = true;
            }
            else
            {
                full = true;
            }
        }

        if (full)
        {
            GA.API.Design.NewEvent("Sku:Full");
        }

        if (lite)
        {
            GA.API.Design.NewEvent("Sku:Lite");
        }

        // adsOnly takes precedence over adsFree here, although no branch above sets both.
        if (adsOnly)
        {
            GA.API.Design.NewEvent("Sku:Ads");
        }
        else if (adsFree)
        {
            GA.API.Design.NewEvent("Sku:AdsFree");
        }
    }

    private void OnProductPurchaseAttempted(IAPProduct product, bool success, bool wasPurchaseRestore)
    {
        if (success)
        {
            // Restores are skipped so that items already owned are not reported as revenue a
            // second time.
            if (wasPurchaseRestore == false)
            {
                Debug.Log("Recording purchase - not a purchase restore.");
                GA.API.Design.NewEvent("PurchaseSuccess:" + product.ToString());
                // The price is sent in cents, truncated by the int cast; for example, 2.50 becomes
                // 250.
                GA.API.Business.NewEvent("Purchase:" + product.ToString(), "USD", (int)(MoneyManager.GetPrice(product) * 100));
            }
            else
            {
                Debug.Log("Ignoring purchase restore.");
            }
        }
        else
        {
            // Failures are recorded whether or not they came from a restore.
            GA.API.Design.NewEvent("PurchaseFailure:" + product.ToString());
        }
    }
}
