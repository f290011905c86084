/*
 * Swings the object's z rotation between -2 and 2 degrees with a sine ease, ping-ponging, until
 * StopAnim ends the animation.
 */
using UnityEngine;

/// <summary>
/// The main menu's looping sway.
/// </summary>
public class MainMenuAnim : MonoBehaviour
{
	public AnimateRotation sway;

	public void PlayAnim()
	{
		sway = AnimateRotation.Do(gameObject, EZAnimation.ANIM_MODE.FromTo, new Vector3(0, 0, -2), new Vector3(0, 0, 2), EZAnimation.sinusInOut, -1.5f, 0, null, null);
		sway.pingPong = true;
	}

	public void StopAnim()
	{
		if (sway != null)
			sway.End();
	}
}
