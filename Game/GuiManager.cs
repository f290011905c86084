using UnityEngine;
using System.Collections;

/// <summary>
/// Places the screen anchors, fades the screen and plays the button sounds.
/// </summary>
public class GuiManager : MonoBehaviour
{
	public Sprite fadeSprite;

	void Awake()
	{
		fadeSprite = new GameObject("Fade").AddComponent<Sprite>();
		fadeSprite.transform.parent = transform;
		fadeSprite.SetColor(Color.clear);
	}

	/// <summary>
	/// Puts the bottom slots at the bottom corners of the main camera's view.
	/// </summary>
	public void PositionScreenAnchors()
	{
		PlaceAnchor("Bottom_Left_Slot1", new Vector3(0, 0, 0));
		PlaceAnchor("Bottom_Right_Slot1", new Vector3(1, 0, 0));
	}

	void PlaceAnchor(string anchorName, Vector3 viewportPoint)
	{
		GameObject anchor = GameObject.Find(anchorName);
		Vector3 p = Camera.main.ViewportToWorldPoint(viewportPoint);
		anchor.transform.position = new Vector3(p.x, p.y, anchor.transform.position.z);
	}

	public IEnumerator FadeIn(float time)
	{
		Color c = fadeSprite.color;
		return Fade(new Color(c.r, c.g, c.b, 1), new Color(c.r, c.g, c.b, 0), time);
	}

	public IEnumerator FadeOut(float time, Color color)
	{
		return Fade(new Color(color.r, color.g, color.b, 0), color, time);
	}

	IEnumerator Fade(Color from, Color to, float time)
	{
		for (float t = 0; t < time; t += Time.deltaTime)
		{
			fadeSprite.SetColor(Color.Lerp(from, to, t / time));
			yield return null;
		}
		fadeSprite.SetColor(to);
	}

	public void PlayForwardButtonPress()
	{
		Managers.Audio.PlaySound((AudioClip)ResourceManager.commonBundle.RetrieveAsset("sfx_button_forward"));
	}
}
