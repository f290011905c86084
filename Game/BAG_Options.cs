using UnityEngine;

/// <summary>
/// The options panel, and its upgrade button for the builds that sell an unlock.
/// </summary>
public class BAG_Options : MonoBehaviour
{
	public UIPanel optionsPanel;
	public GameObject liteButton;

	public void OptionsButtonDelegate(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			if (optionsPanel.isShowing)
				optionsPanel.Dismiss();
			else
				optionsPanel.BringIn();
		}
	}

	public void Hide()
	{
		optionsPanel.Dismiss();
	}

	public void HideLiteButton(float time, float delay)
	{
		AnimateScale.Do(liteButton, EZAnimation.ANIM_MODE.To, Vector3.zero, EZAnimation.linear, time, delay, null, null);
	}

	public void ShowLiteButton(float time, float delay)
	{
		AnimateScale.Do(liteButton, EZAnimation.ANIM_MODE.To, Vector3.one, EZAnimation.spring, time, delay, null, null);
	}
}
