/*
 * Slides two door objects apart and back together with linear tweens. Awake stores each door's
 * starting local position as its closed spot, so the scene decides where closed is; OpenDoors
 * moves each door doorTravel outward along x from there, and CloseDoors returns it.
 */
using UnityEngine;

/// <summary>
/// The frontend: its panel manager and the two doors, closed where the scene puts them.
/// </summary>
public class BAG_Frontend : MonoBehaviour
{
	public UIPanelManager panelManager;
	public GameObject leftDoor;
	public GameObject rightDoor;
	public float doorTravel = 10.0f;

	Vector3 leftClosed;
	Vector3 rightClosed;

	void Awake()
	{
		leftClosed = leftDoor.transform.localPosition;
		rightClosed = rightDoor.transform.localPosition;
	}

	public void CloseDoors(float time)
	{
		MoveDoors(leftClosed, rightClosed, time);
	}

	public void OpenDoors(float time)
	{
		// With doorTravel 10 and the left door closed at x 0, the left door ends at x -10.
		MoveDoors(leftClosed + Vector3.left * doorTravel, rightClosed + Vector3.right * doorTravel, time);
	}

	void MoveDoors(Vector3 left, Vector3 right, float time)
	{
		AnimatePosition.Do(leftDoor, EZAnimation.ANIM_MODE.To, left, EZAnimation.linear, time, 0);
		AnimatePosition.Do(rightDoor, EZAnimation.ANIM_MODE.To, right, EZAnimation.linear, time, 0);
	}
}
