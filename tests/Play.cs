using System.Collections.Generic;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Boots the game through the example's scene building and drives it with the host's events.
/// </summary>
static class Play
{
	static readonly string defaultDataURL = Settings.dataURL;

	/// <summary>A default build with the named flavours; nothing runs yet.</summary>
	public static void Setup(params string[] build)
	{
		BuildSettings.BuildTarget = HVBuildTarget.Google;
		BuildSettings.BuildVariant = HVBuildVariant.Full;
		BuildSettings.BuildAdvertising = HVBuildAdvertising.None;
		BuildSettings.BuildLanguage = HVBuildLanguage.English;
		BuildSettings.BuildBlitz = HVBuildBlitz.None;
		Settings.Audio.sfxEnabled = true;
		Settings.dataURL = defaultDataURL;
		foreach (string flavour in build)
			Assert.True(Program.SetBuild(flavour), flavour);
		Host.echo = false;
	}

	/// <summary>Sets the build up and loads the boot level; player prefs start empty.</summary>
	public static void Start(params string[] build)
	{
		Setup(build);
		Scenes.Boot(null);
	}

	public static void Events(string lines)
	{
		foreach (string line in lines.Split('\n'))
			Program.Handle(line);
	}

	public static BAG_MainMenu Menu { get { return (BAG_MainMenu)Object.FindObjectOfType(typeof(BAG_MainMenu)); } }

	public static bool Logged(string line) { return Host.log.Contains(line); }

	/// <summary>Records each ProductPurchaseAttempted as "product success restore".</summary>
	public static List<string> PurchaseAttempts()
	{
		List<string> attempts = new List<string>();
		MoneyManager.ProductPurchaseAttempted += (p, s, r) => attempts.Add(p + " " + s + " " + r);
		return attempts;
	}
}
