/*
 * Keeps a logged record of sounds rather than playing them. Each PlaySound takes the next id and
 * keeps the clip in playing under it, and pausing only lists that id in paused until ResumeSound
 * removes it. muted only changes PlaySound's log line, and musicVolume is only stored.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Plays the game's sounds; each playing sound has an id for pausing and resuming it.
/// </summary>
public class AudioManager : MonoBehaviour
{
	public bool muted;
	public float musicVolume = 1.0f;
	public Dictionary<int, AudioClip> playing = new Dictionary<int, AudioClip>();
	public List<int> paused = new List<int>();
	int nextSoundId;

	public int PlaySound(AudioClip clip)
	{
		if (clip == null)
		{
			Debug.LogError("AUDIO: no clip to play");
			// Ids count up from 0, so -1 is never a real id, and PauseSound ignores it because
			// playing has no such key.
			return -1;
		}
		int id = nextSoundId++;
		playing.Add(id, clip);
		Debug.Log("AUDIO: playing " + clip.name + (muted ? " (muted)" : ""));
		return id;
	}

	public void PauseSound(int id)
	{
		if (playing.ContainsKey(id) && !paused.Contains(id))
		{
			paused.Add(id);
			Debug.Log("AUDIO: paused " + playing[id].name);
		}
	}

	public void ResumeSound(int id)
	{
		if (paused.Remove(id))
			Debug.Log("AUDIO: resumed " + playing[id].name);
	}

	public void SetMusicVolume(float volume)
	{
		musicVolume = volume;
	}

	public void Mute(bool mute)
	{
		muted = mute;
		Debug.Log("AUDIO: muted " + mute);
	}
}
