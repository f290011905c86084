using System;
using System.IO;
using UnityEngine;

/// <summary>
/// The host: builds the scenes, runs frames at a fixed step and reads host events from standard
/// input, one a line. Arguments name the build's flavour (Lite, AdUnlock, Chartboost, Blitz, Chinese,
/// Amazon, Apple, Calmevan, Melrito) and --prefs FILE the player prefs file.
/// </summary>
public static class Program
{
	public const float Step = 0.02f;

	public static int Main(string[] args)
	{
		string prefs = Path.Combine(AppContext.BaseDirectory, "playerprefs.txt");
		for (int i = 0; i < args.Length; i++)
		{
			if (args[i] == "--prefs" && i + 1 < args.Length)
				prefs = args[++i];
			else if (!SetBuild(args[i]))
			{
				Console.Error.WriteLine("unknown argument: " + args[i]);
				return 2;
			}
		}
		Scenes.Boot(prefs);
		foreach (EventKind kind in Enum.GetValues(typeof(EventKind)))
			EventManager.AddListener(PrintEvent, kind);
		string line;
		while (!Host.quitRequested && (line = Console.ReadLine()) != null)
			Handle(line);
		Console.WriteLine("> quit");
		Host.Quit();
		return 0;
	}

	/// <summary>Sets one flavour of the build from its name; false when no flavour has it.</summary>
	public static bool SetBuild(string name)
	{
		if (name == "None")
			return false;
		HVBuildTarget target;
		HVBuildVariant variant;
		HVBuildAdvertising advertising;
		HVBuildLanguage language;
		HVBuildBlitz blitz;
		if (Enum.TryParse(name, out target)) BuildSettings.BuildTarget = target;
		else if (Enum.TryParse(name, out variant)) BuildSettings.BuildVariant = variant;
		else if (Enum.TryParse(name, out advertising)) BuildSettings.BuildAdvertising = advertising;
		else if (Enum.TryParse(name, out language)) BuildSettings.BuildLanguage = language;
		else if (Enum.TryParse(name, out blitz)) BuildSettings.BuildBlitz = blitz;
		else return false;
		return true;
	}

	/// <summary>
	/// Runs one host event, then a frame: tap NAME, back, pause, resume, quit, wait SECONDS, adclick,
	/// adclose, noad LOCATION, place NAME X Y, hit NAME SPEED.
	/// </summary>
	public static void Handle(string line)
	{
		string[] word = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		if (word.Length == 0)
			return;
		Console.WriteLine("> " + line.Trim());
		switch (word[0])
		{
			case "tap": Report(UIControl.Tap(word[1]), "no active button " + word[1]); break;
			case "back": Host.PressKey(KeyCode.Escape); break;
			case "pause": Host.Pause(true); break;
			case "resume": Host.Pause(false); break;
			case "quit": Application.Quit(); break;
			case "wait": Host.Run(float.Parse(word[1]), Step); return;
			case "adclick": Report(ChartboostSDK.Chartboost.UserTaps(true), "no ad on screen"); break;
			case "adclose": Report(ChartboostSDK.Chartboost.UserTaps(false), "no ad on screen"); break;
			case "noad": ChartboostSDK.Chartboost.noAdsAt.Add(word[1]); break;
			case "place": Place(word[1], int.Parse(word[2]), int.Parse(word[3])); break;
			case "hit": Report(Hit(word[1], float.Parse(word[2])), "no grocery " + word[1]); break;
			default: Console.WriteLine("unknown event: " + word[0]); return;
		}
		Host.Frame(Step);
	}

	static void PrintEvent(EventBase evt)
	{
		BagData bagData = evt.userInfo as BagData;
		Console.WriteLine("EVENT: " + evt.kind + (bagData != null ? " (bag " + bagData.fullnessPercent + "% full)" : ""));
	}

	static void Report(bool done, string otherwise)
	{
		if (!done)
			Console.WriteLine(otherwise);
	}

	static BAG_Grocery Grocery(string name)
	{
		GameObject go = GameObject.Find(name);
		return go == null ? null : go.GetComponent<BAG_Grocery>();
	}

	// The player drops the grocery into the current bag at that cell.
	static void Place(string name, int x, int y)
	{
		BAG_Grocery grocery = Grocery(name);
		BAG_Shift shift = Managers.Game.currentShift;
		if (grocery == null || shift == null || shift.bag == null)
		{
			Console.WriteLine("no grocery " + name + " or no bag");
			return;
		}
		grocery.transform.parent = shift.bag.grid.transform;
		grocery.transform.localPosition = new Vector3(x, y, 0);
		grocery.GotoState(GroceryState.IN_BAG);
	}

	static bool Hit(string name, float speed)
	{
		BAG_Grocery grocery = Grocery(name);
		if (grocery != null)
			Host.Collide(grocery.gameObject, speed);
		return grocery != null;
	}
}
