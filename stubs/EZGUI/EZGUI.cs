// Stand-in for the EZ GUI plug-in (global namespace), not the plug-in: the panels, buttons, sprites
// and animations that the game calls. Animations set their end value at once and then call their
// completion delegate; shakes and crashes leave the object where it was.
using System;
using System.Collections.Generic;
using UnityEngine;

public struct POINTER_INFO
{
	public enum INPUT_EVENT { NO_CHANGE, TAP }

	public INPUT_EVENT evt;
}

public delegate void EZInputDelegate(ref POINTER_INFO ptr);

public class UIPanel : MonoBehaviour
{
	public bool isShowing;

	/// <summary>
	/// In this stub, BringIn and Dismiss switch at once, whereas EZ GUI first plays the panel's
	/// transition.
	/// </summary>
	public void BringIn() { BringInImmediate(); }
	public void Dismiss() { DismissImmediate(); }
	public void BringInImmediate() { Show(true); }
	public void DismissImmediate() { Show(false); }

	// The stand-in's screen is the log: a panel that comes or goes is printed.
	void Show(bool showing)
	{
		if (isShowing != showing)
			Debug.Log("UI: " + name + (showing ? " in" : " out"));
		isShowing = showing;
	}
}

public class UIPanelManager : MonoBehaviour
{
	public List<UIPanel> panels = new List<UIPanel>();
	public UIPanel CurrentPanel;

	public void BringInImmediate(int index)
	{
		DismissImmediate();
		CurrentPanel = panels[index];
		CurrentPanel.BringInImmediate();
	}

	public void DismissImmediate()
	{
		if (CurrentPanel != null)
			CurrentPanel.DismissImmediate();
		CurrentPanel = null;
	}
}

public class SpriteRoot : MonoBehaviour
{
	public Color color = Color.white;

	protected virtual void Awake()
	{
		if (GetComponent<Renderer>() == null)
			gameObject.AddComponent<Renderer>();
	}

	public void SetColor(Color c) { color = c; }
	public void Hide(bool tf)
	{
		if (renderer.enabled == tf)
			Debug.Log("UI: " + name + (tf ? " hidden" : " shown"));
		renderer.enabled = !tf;
	}
	public bool IsHidden() { return !renderer.enabled; }
}

public class Sprite : SpriteRoot { }

public class SpriteText : SpriteRoot
{
	public enum Anchor_Pos { Middle_Center }
	public enum Alignment_Type { Center }

	public string text = string.Empty;
	public float characterSize = 1;
	public Anchor_Pos anchor;
	public Alignment_Type alignment;

	public float CharacterSpacing { get; set; }
	public void SetCharacterSize(float size) { characterSize = size; }
	public void SetAnchor(Anchor_Pos a) { anchor = a; }
	public void SetAlignment(Alignment_Type a) { alignment = a; }
}

/// <summary>A control that the host can tap: its input delegate gets a TAP.</summary>
public class UIControl : MonoBehaviour
{
	EZInputDelegate inputDelegate;

	public void SetInputDelegate(EZInputDelegate del) { inputDelegate = del; }

	/// <summary>The host's tap on the active control of that name; false when there is none.</summary>
	public static bool Tap(string name)
	{
		GameObject go = GameObject.Find(name);
		UIControl control = go == null ? null : go.GetComponent<UIControl>();
		if (control == null || control.inputDelegate == null)
			return false;
		POINTER_INFO ptr = new POINTER_INFO { evt = POINTER_INFO.INPUT_EVENT.TAP };
		control.inputDelegate(ref ptr);
		return true;
	}
}

public class UIButton : UIControl { }
public class UIButton3D : UIControl { }

public class EZAnimation
{
	public enum ANIM_MODE { To, By, FromTo }

	public delegate float Interpolator(float time, float start, float delta, float duration);
	public delegate void CompletionDelegate(EZAnimation anim);

	public bool UpdateWhenPaused = true;
	public bool pingPong;
	public bool running;

	public static float linear(float t, float b, float c, float d) { return c * t / d + b; }
	public static float spring(float t, float b, float c, float d) { return linear(t, b, c, d); }
	public static float cubicIn(float t, float b, float c, float d) { t /= d; return c * t * t * t + b; }
	public static float circOut(float t, float b, float c, float d) { t = t / d - 1; return c * (float)Math.Sqrt(1 - t * t) + b; }
	public static float sinusInOut(float t, float b, float c, float d) { return -c / 2 * ((float)Math.Cos(Math.PI * t / d) - 1) + b; }
	public static float expIn(float t, float b, float c, float d) { return t == 0 ? b : c * (float)Math.Pow(2, 10 * (t / d - 1)) + b; }

	// A negative duration loops until End.
	protected static T Run<T>(T anim, float duration, Action apply, CompletionDelegate del) where T : EZAnimation
	{
		apply();
		anim.running = duration < 0;
		if (del != null)
			del(anim);
		return anim;
	}

	protected static Vector3 Target(ANIM_MODE mode, Vector3 current, Vector3 dest) { return mode == ANIM_MODE.By ? current + dest : dest; }

	public void End() { running = false; }
}

public class AnimateScale : EZAnimation
{
	public static AnimateScale Do(GameObject sub, ANIM_MODE mode, Vector3 dest, Interpolator interp, float dur, float delay, CompletionDelegate startDel, CompletionDelegate del)
	{
		return Run(new AnimateScale(), dur, () => sub.transform.localScale = Target(mode, sub.transform.localScale, dest), del);
	}
}

public class AnimatePosition : EZAnimation
{
	/// <summary>
	/// startDel is never called in this stub, whereas EZ GUI calls it when the animation begins.
	/// </summary>
	public static AnimatePosition Do(GameObject sub, ANIM_MODE mode, Vector3 dest, Interpolator interp, float dur, float delay, CompletionDelegate startDel = null, CompletionDelegate del = null)
	{
		return Run(new AnimatePosition(), dur, () => sub.transform.localPosition = Target(mode, sub.transform.localPosition, dest), del);
	}

	public static AnimatePosition Do(GameObject sub, ANIM_MODE mode, Vector3 start, Vector3 dest, Interpolator interp, float dur, float delay, CompletionDelegate startDel = null, CompletionDelegate del = null)
	{
		// The start value is ignored here, unlike EZ GUI, where a FromTo animation first sets the
		// object to start.
		return Do(sub, mode, dest, interp, dur, delay, startDel, del);
	}
}

public class AnimateRotation : EZAnimation
{
	public static AnimateRotation Do(GameObject sub, ANIM_MODE mode, Vector3 dest, Interpolator interp, float dur, float delay = 0, CompletionDelegate startDel = null, CompletionDelegate del = null)
	{
		return Run(new AnimateRotation(), dur, () => sub.transform.localEulerAngles = Target(mode, sub.transform.localEulerAngles, dest), del);
	}

	public static AnimateRotation Do(GameObject sub, ANIM_MODE mode, Vector3 start, Vector3 dest, Interpolator interp, float dur, float delay = 0, CompletionDelegate startDel = null, CompletionDelegate del = null)
	{
		return Do(sub, mode, dest, interp, dur, delay, startDel, del);
	}
}

public class FadeSprite : EZAnimation
{
	public static FadeSprite Do(SpriteRoot sub, ANIM_MODE mode, Color dest, Interpolator interp, float dur, float delay = 0, CompletionDelegate startDel = null, CompletionDelegate del = null)
	{
		return Run(new FadeSprite(), dur, () => sub.SetColor(mode == ANIM_MODE.By ? sub.color + dest : dest), del);
	}

	public static FadeSprite Do(SpriteRoot sub, ANIM_MODE mode, Color start, Color dest, Interpolator interp, float dur, float delay = 0, CompletionDelegate startDel = null, CompletionDelegate del = null)
	{
		return Do(sub, mode, dest, interp, dur, delay, startDel, del);
	}
}

public class FadeSpriteAlpha : EZAnimation
{
	public static FadeSpriteAlpha Do(SpriteRoot sub, ANIM_MODE mode, Color dest, Interpolator interp, float dur, float delay, CompletionDelegate startDel, CompletionDelegate del)
	{
		Color c = sub.color;
		return Run(new FadeSpriteAlpha(), dur, () => sub.SetColor(new Color(c.r, c.g, c.b, mode == ANIM_MODE.By ? c.a + dest.a : dest.a)), del);
	}
}

public class ShakeRotation : EZAnimation
{
	public static ShakeRotation Do(GameObject sub, Vector3 magnitude, float oscillations, float duration, float delay)
	{
		return Run(new ShakeRotation(), duration, () => { }, null);
	}
}

public class SmoothCrash : EZAnimation
{
	public static SmoothCrash Do(GameObject sub, Vector3 magnitude, Vector3 oscillations, float duration, float delay)
	{
		return Run(new SmoothCrash(), duration, () => { }, null);
	}
}
