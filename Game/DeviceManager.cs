using UnityEngine;
using System;

/// <summary>
/// The Android buttons: the back key (Escape) runs the back action of the current screen.
/// </summary>
public static class DeviceManager
{
	static Action backAction;

	public static void Android_Buttons_Set(Action back, Action menu, Action home)
	{
		backAction = back;
	}

	public static void CheckButtons()
	{
		if (Input.GetKeyDown(KeyCode.Escape) && backAction != null)
			backAction();
	}
}
