using UnityEngine;

/// <summary>
/// A grocery's face: the reaction it plays.
/// </summary>
public class BAG_GroceryAnim : MonoBehaviour
{
	public ReactionType playing = ReactionType.None;

	public void StopAllFaceAnim()
	{
		playing = ReactionType.None;
	}

	public void PlayFaceAnim(ReactionType reaction)
	{
		playing = reaction;
	}
}
