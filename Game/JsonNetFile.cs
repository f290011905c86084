/*
 * Fetches one JSON object from Settings.dataURL when constructed, running the request as a
 * coroutine on Managers.instance and reporting REQUESTING, then SUCCEEDED or FAILED, through
 * RequestStateUpdated. Unity runs a coroutine up to its first yield inside StartCoroutine, so
 * REQUESTING fires within the constructor, before a caller can subscribe.
 */
using UnityEngine;
using System;
using System.Collections;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

/// <summary>
/// A JSON file loaded from Settings.dataURL through WWW; RequestStateUpdated follows the request.
/// </summary>
public class JsonNetFile
{
	public enum RequestState
	{
		REQUESTING,
		SUCCEEDED,
		FAILED,
	}

	public event Action<RequestState> RequestStateUpdated;
	public RequestState requestState;
	JObject data;

	public JsonNetFile(string folder, string file)
	{
		Managers.instance.StartCoroutine(Request(Settings.dataURL + "/" + folder + "/" + file));
	}

	IEnumerator Request(string url)
	{
		SetState(RequestState.REQUESTING);
		WWW www = new WWW(url);
		yield return www;
		if (string.IsNullOrEmpty(www.error))
			data = Parse(url, www.text);
		else
			Debug.Log("JSON: could not load " + url + ": " + www.error);
		// A network error and unparsable text both end as FAILED, because data stays null in
		// either case.
		SetState(data != null ? RequestState.SUCCEEDED : RequestState.FAILED);
	}

	static JObject Parse(string url, string text)
	{
		try
		{
			return JObject.Parse(text);
		}
		catch (JsonException e)
		{
			Debug.Log("JSON: could not parse " + url + ": " + e.Message);
			return null;
		}
	}

	void SetState(RequestState state)
	{
		requestState = state;
		if (RequestStateUpdated != null)
			RequestStateUpdated(state);
	}

	public int GetIntValue(string key)
	{
		// Reads from data, which is set only by a successful load.
		return data.Value<int>(key);
	}
}
