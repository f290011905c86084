/*
 * Opens a URL through Application.OpenURL, passing it on unchanged.
 */
using UnityEngine;

public static class WWWManager
{
	public static void OpenURL(string url)
	{
		Application.OpenURL(url);
	}
}
