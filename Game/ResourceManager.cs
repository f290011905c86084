/*
 * Loads assets by name from one of three Resources subfolders; for example,
 * frontendBundle.RetrieveAsset("Logo") loads "Frontend/Logo", and Resources.Load gives null when
 * nothing is there.
 */
using UnityEngine;

/// <summary>
/// The asset bundles, each a folder under Resources/.
/// </summary>
public static class ResourceManager
{
	public static ResourceBundle frontendBundle = new ResourceBundle("Frontend");
	public static ResourceBundle commonBundle = new ResourceBundle("Common");
	public static ResourceBundle gameplayBundle = new ResourceBundle("Gameplay");
}

public class ResourceBundle
{
	string folder;

	public ResourceBundle(string folder)
	{
		this.folder = folder;
	}

	public Object RetrieveAsset(string assetName)
	{
		return Resources.Load(folder + "/" + assetName);
	}
}
