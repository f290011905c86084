using UnityEngine;

/// <summary>
/// The globe button of the main menu and the flags it shows.
/// </summary>
public class BAG_LanguageSelect : MonoBehaviour
{
	public UIPanel globePanel;
	public UIPanel flagsPanel;

	public void LanguageSelectButtonDelegate(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			if (flagsPanel.isShowing)
				HideFlags();
			else
				flagsPanel.BringIn();
		}
	}

	public void BringIn()
	{
		globePanel.BringIn();
	}

	public void Dismiss()
	{
		globePanel.Dismiss();
	}

	public void HideFlags()
	{
		flagsPanel.Dismiss();
	}
}
