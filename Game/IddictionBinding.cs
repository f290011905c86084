/*
 * Wraps three native functions so game code can start a promotion service, show a promotion and
 * ask whether one is ready; each call reaches native code only on the iPhone player, so other
 * platforms do nothing.
 */
using System.Runtime.InteropServices;

using UnityEngine;

public class IddictionBinding {
    /// <summary>
    /// "__Internal" resolves these functions from code linked into the app itself, as in iOS
    /// builds.
    /// </summary>
    [DllImport("__Internal")]private static extern void _iddictionInit (string appId, string appSecret, bool debug);
    [DllImport("__Internal")]private static extern void _iddictionDisplayPromotion();
    [DllImport("__Internal")]private static extern bool _iddictionHasPromotionAvailable();

    public static void Init(string appId, string appSecret, bool debug){
        if (Application.platform == RuntimePlatform.IPhonePlayer) {
            _iddictionInit(appId, appSecret, debug);
        }
    }

    public static void DisplayPromotion(){
        if (Application.platform == RuntimePlatform.IPhonePlayer) {
            _iddictionDisplayPromotion();
        }
    }

    public static bool HasPromotionAvailable(){
        // Stays false on every other platform, where the native query is never called.
        bool hasPromotion = false;
        if (Application.platform == RuntimePlatform.IPhonePlayer) {
            hasPromotion = _iddictionHasPromotionAvailable();
        }
        return hasPromotion;
    }
}
