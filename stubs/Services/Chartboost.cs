// Stand-in for the Chartboost ad network SDK, not the SDK: answers on a later frame, as a network
// would. A cache request makes an ad ready for its location; a show uses a ready ad up or fails.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ChartboostSDK
{
	public enum CBImpressionError { NoAdFound }

	public sealed class CBLocation
	{
		readonly string name;

		CBLocation(string name) { this.name = name; }

		public static CBLocation locationFromName(string name) { return new CBLocation(name); }
		public override string ToString() { return name; }
		public override bool Equals(object obj) { return obj is CBLocation && ((CBLocation)obj).name == name; }
		public override int GetHashCode() { return name.GetHashCode(); }
	}

	public class Chartboost : MonoBehaviour
	{
		static readonly HashSet<CBLocation> ready = new HashSet<CBLocation>();
		static CBLocation showing;

		/// <summary>Locations for which the network has no ad; a test or the host may add to it.</summary>
		public static readonly HashSet<string> noAdsAt = new HashSet<string>();
		public static bool noAds;

		public static event Action<CBLocation> didCacheInterstitial;
		public static event Action<CBLocation, CBImpressionError> didFailToLoadInterstitial;
		public static event Action<CBLocation> didDisplayInterstitial;
		public static event Action<CBLocation> didClickInterstitial;
		public static event Action<CBLocation> didCloseInterstitial;

		static Chartboost()
		{
			Host.reset += delegate
			{
				ready.Clear();
				noAdsAt.Clear();
				noAds = false;
				showing = null;
				didCacheInterstitial = didDisplayInterstitial = didClickInterstitial = didCloseInterstitial = null;
				didFailToLoadInterstitial = null;
			};
		}

		static bool HasAd(CBLocation location) { return !noAds && !noAdsAt.Contains(location.ToString()); }

		public static bool hasInterstitial(CBLocation location) { return ready.Contains(location); }

		public static void cacheInterstitial(CBLocation location)
		{
			Host.NextFrame(delegate
			{
				if (HasAd(location))
				{
					ready.Add(location);
					if (didCacheInterstitial != null) didCacheInterstitial(location);
				}
				else if (didFailToLoadInterstitial != null)
					didFailToLoadInterstitial(location, CBImpressionError.NoAdFound);
			});
		}

		public static void showInterstitial(CBLocation location)
		{
			Host.NextFrame(delegate
			{
				if (ready.Remove(location))
				{
					showing = location;
					Debug.Log("CHARTBOOST (stand-in): showing the ad at " + location);
					if (didDisplayInterstitial != null) didDisplayInterstitial(location);
				}
				else if (didFailToLoadInterstitial != null)
					didFailToLoadInterstitial(location, CBImpressionError.NoAdFound);
			});
		}

		/// <summary>The user taps the ad on screen (click) or its close button; false when none shows.</summary>
		public static bool UserTaps(bool click)
		{
			CBLocation location = showing;
			if (location == null)
				return false;
			showing = null;
			Action<CBLocation> handler = click ? didClickInterstitial : didCloseInterstitial;
			if (handler != null) handler(location);
			return true;
		}
	}
}
