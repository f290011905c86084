public enum HVBuildTarget { Apple, Google, Amazon, Calmevan, Melrito }
public enum HVBuildVariant { Full, Lite, AdUnlock }
public enum HVBuildAdvertising { None, Chartboost }
public enum HVBuildLanguage { English, Chinese }
public enum HVBuildBlitz { None, Blitz }

/// <summary>
/// The flavour of this build; by default a Google Play full English build without ads or blitz.
/// </summary>
public static class BuildSettings
{
	public static HVBuildTarget BuildTarget = HVBuildTarget.Google;
	public static HVBuildVariant BuildVariant = HVBuildVariant.Full;
	public static HVBuildAdvertising BuildAdvertising = HVBuildAdvertising.None;
	public static HVBuildLanguage BuildLanguage = HVBuildLanguage.English;
	public static HVBuildBlitz BuildBlitz = HVBuildBlitz.None;
}
