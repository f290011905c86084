/// <summary>
/// Sends the game's own analytics events, one design event each.
/// </summary>
public static class AnalyticsManager
{
	public enum AnalyticsState { MainMenu }
	public enum AnalyticsButtonEvent { Classic, Challenge, Merch }
	public enum AnalyticsLite { MainMenuLogo }
	public enum AnalyticsLevelScreen { Intro, Results }

	/// <summary>
	/// Each method sends one event named by a fixed prefix and the enum member's name, so
	/// State_Set(MainMenu) sends "State:MainMenu" and renaming a member changes the name sent.
	/// </summary>
	public static void State_Set(AnalyticsState state)
	{
		GA.API.Design.NewEvent("State:" + state);
	}

	public static void ButtonEvent_Set(AnalyticsButtonEvent buttonEvent)
	{
		GA.API.Design.NewEvent("Button:" + buttonEvent);
	}

	public static void Lite_Upsell(AnalyticsLite source)
	{
		GA.API.Design.NewEvent("Lite:Upsell:" + source);
	}

	/// <summary>
	/// Login and logout take the level screen enum, so Facebook_Login(Intro) sends
	/// "Facebook:Login:Intro"; Invite always sends the same name.
	/// </summary>
	public static void Facebook_Login(AnalyticsLevelScreen screen)
	{
		GA.API.Design.NewEvent("Facebook:Login:" + screen);
	}

	public static void Facebook_Logout(AnalyticsLevelScreen screen)
	{
		GA.API.Design.NewEvent("Facebook:Logout:" + screen);
	}

	public static void Facebook_Invite()
	{
		GA.API.Design.NewEvent("Facebook:Invite");
	}
}
