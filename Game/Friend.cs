using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Player or friend entry that owns at most one loaded picture, which it frees before replacing it.
/// </summary>
[Serializable]
public class Friend
{
	public string name;
	[SerializeField]
	private Texture2D picture;
	public int score = -1;
	public bool plays;
	public string imagePath = string.Empty;
	public bool isPlayer;
	public bool isFake;
	public ScoreDataSource dataSource;
	public string userId = string.Empty;

	public event Action<Texture2D> PictureUpdated;

	/// <summary>
	/// Downloads only when no picture is held and a path is set; listeners are told either way,
	/// possibly with null.
	/// </summary>
	public IEnumerator RequestPicture()
	{
		if (picture == null && imagePath != string.Empty)
		{
			WWW www = new WWW(imagePath);
			yield return www;
			// Each read of www.texture makes a new texture, so it is read once.
			Texture2D texture = www.texture;
			if (texture != null)
			{
				// Frees the old picture only after a download succeeds, so a failed load keeps it.
				ClearPicture();
				picture = texture;
			}
		}

		if (PictureUpdated != null)
			PictureUpdated(picture);
	}

	public void GetPicture()
	{
		Managers.Game.StartCoroutine(RequestPicture());
	}

	public void ClearPicture()
	{
		if (picture != null)
		{
			// A downloaded texture is no asset, so it is destroyed rather than unloaded.
			UnityEngine.Object.Destroy(picture);
			picture = null;
		}
	}
}
