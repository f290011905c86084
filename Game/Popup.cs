/*
 * Builds popups at run time. Create closes any popup still showing, makes a new object that
 * survives level loads, sets its text from the language key and brings its panel in. AddButton
 * returns the popup so calls can chain. current holds the popup showing, and Close clears it only
 * when it is that popup.
 */
using UnityEngine;
using System;

/// <summary>
/// A popup: a panel with its text and its buttons, each button named after its label. One shows at
/// a time.
/// </summary>
public class Popup : MonoBehaviour
{
	public UIPanel panel;
	public SpriteText text;

	static Popup current;

	public static Popup Create(string popupName, string textKey)
	{
		if (current != null)
			current.Close();

		GameObject go = new GameObject(popupName);
		DontDestroyOnLoad(go);
		Popup popup = go.AddComponent<Popup>();
		popup.panel = go.AddComponent<UIPanel>();
		popup.text = new GameObject("Text").AddComponent<SpriteText>();
		popup.text.transform.parent = go.transform;
		popup.text.text = LanguageManager.String_TryGetValue(textKey);
		popup.panel.BringIn();
		current = popup;
		Debug.Log("POPUP: " + popupName + ": " + popup.text.text);
		return popup;
	}

	public Popup AddButton(string label, Action<Popup> onTap)
	{
		UIButton button = new GameObject(label).AddComponent<UIButton>();
		button.transform.parent = transform;
		button.SetInputDelegate(delegate(ref POINTER_INFO ptr)
		{
			// Only taps reach onTap; every other input event is ignored.
			if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
				onTap(this);
		});
		return this;
	}

	public void Close()
	{
		panel.Dismiss();
		gameObject.SetActive(false);
		Destroy(gameObject);
		if (current == this)
			current = null;
	}
}
