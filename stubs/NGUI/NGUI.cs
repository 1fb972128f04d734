// Replacement for the UI toolkit the scripts are built on (NGUI widgets, global namespace).
// Plain state holders: a widget keeps its text, sprite, colour, size and the like, a grid lays its
// children out in a column, a toggle keeps its value, a tween runs over the engine's clock; nothing
// is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIRect : MonoBehaviour
{
	protected float rectAlpha = 1f;
	public virtual float alpha { get { return rectAlpha; } set { rectAlpha = value; } }
	public void ResetAndUpdateAnchors () { }
}

public class UIWidget : UIRect
{
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

	public Color color = Color.white;
	public Pivot pivot = Pivot.Center;
	public int depth;
	public int width = 100;
	public int height = 100;
	public bool autoResizeBoxCollider;

	public override float alpha { get { return color.a; } set { color.a = value; } }
	public Vector2 localSize { get { return new Vector2 (width, height); } }
	public void SetDimensions (int w, int h) { width = w; height = h; }
	public void MakePixelPerfect () { }
	public void ResizeCollider () { }
}

public static class NGUIText
{
	public enum Alignment { Automatic, Left, Center, Right, Justified }
}

public class UILabel : UIWidget
{
	string mText = "";
	public string text { get { return mText; } set { mText = value ?? ""; } }
	public int fontSize = 20;
	public NGUIText.Alignment alignment = NGUIText.Alignment.Automatic;
	public Color effectColor = Color.black;
	/// <summary>The text as printed: the toolkit's colour and style codes in brackets are left out.</summary>
	public string processedText { get { return System.Text.RegularExpressions.Regex.Replace (mText, @"\[(?:[0-9a-fA-F]{6}|[0-9a-fA-F]{8}|-|/?[bius]|/?sub|/?sup|/?url(=[^\]]*)?)\]", ""); } }
	/// <summary>An estimate of the printed size: a character is about half the font size wide.</summary>
	public Vector2 printedSize {
		get {
			string[] lines = processedText.Split ('\n');
			return new Vector2 (lines.Max (l => l.Length) * fontSize * 0.5f, lines.Length * fontSize);
		}
	}
}

public class UIBasicSprite : UIWidget
{
	public enum Flip { Nothing, Horizontally, Vertically, Both }

	public Flip flip = Flip.Nothing;
	public float fillAmount = 1f;
}

public class UISprite : UIBasicSprite
{
	public string spriteName = "";
}

public class UIButton : MonoBehaviour
{
	public static UIButton current;

	bool mEnabled = true;
	public Color defaultColor = Color.white;
	public Color hover = Color.white;
	public Color pressed = Color.gray;
	public Color disabledColor = Color.gray;
	public string normalSprite = "";
	public List<EventDelegate> onClick = new List<EventDelegate> ();

	/// <summary>A disabled button takes no press or click.</summary>
	public bool isEnabled { get { return enabled && mEnabled; } set { mEnabled = value; } }

	/// <summary>A click on an enabled button calls its handlers.</summary>
	void OnClick ()
	{
		if (!isEnabled)
			return;
		UIButton previous = current;
		current = this;
		try {
			EventDelegate.Execute (onClick);
		} finally {
			current = previous;
		}
	}
}

/// <summary>A script's method that a button or toggle calls, by name, so that a clone of the button
/// calls the clone's script.</summary>
[Serializable]
public class EventDelegate
{
	public MonoBehaviour target;
	public string methodName;
	/// <summary>What a method with a parameter gets, as the scene sets it; else the clicked button.</summary>
	public object parameter;

	public EventDelegate (MonoBehaviour target, string methodName)
	{
		this.target = target;
		this.methodName = methodName;
	}

	/// <summary>Calls it; a method that takes a parameter gets the one set, or the button that was clicked.</summary>
	public void Execute ()
	{
		if (target == null)
			return;
		var m = target.GetType ().GetMethods ().First (x => x.Name == methodName && x.GetParameters ().Length <= 1);
		m.Invoke (target, m.GetParameters ().Length == 0 ? null : new object[] { parameter ?? (UIButton.current != null ? UIButton.current.gameObject : null) });
	}

	public static void Execute (List<EventDelegate> list)
	{
		foreach (EventDelegate d in list.ToArray ())
			d.Execute ();
	}
}

public class UIGrid : MonoBehaviour
{
	const float CellHeight = 200f;

	public bool hideInactive = true;
	public bool repositionNow;

	/// <summary>The children in the order they are laid out; inactive ones are left out when hideInactive.</summary>
	public List<Transform> GetChildList ()
	{
		var list = new List<Transform> ();
		foreach (Transform t in transform)
			if (!hideInactive || t.gameObject.activeSelf)
				list.Add (t);
		return list;
	}

	/// <summary>Lays the children out in a column, one cell apart.</summary>
	public void Reposition ()
	{
		repositionNow = false;
		int i = 0;
		foreach (Transform t in GetChildList ())
			t.localPosition = new Vector3 (0f, -CellHeight * i++, t.localPosition.z);
	}

	void Start () { Reposition (); }
	void Update () { if (repositionNow) Reposition (); }
}

public class UIPanel : UIRect
{
	public Vector4 baseClipRegion = new Vector4 (0, 0, 300, 400);
	public Vector2 clipOffset = Vector2.zero;
}

public class UIScrollView : MonoBehaviour
{
	public void ResetPosition ()
	{
		UIPanel panel = GetComponent<UIPanel> ();
		if (panel != null)
			panel.clipOffset = Vector2.zero;
		transform.localPosition = Vector3.zero;
	}
}

public class UIToggle : MonoBehaviour
{
	bool mValue;
	public List<EventDelegate> onChange = new List<EventDelegate> ();

	/// <summary>Setting the value calls the toggle's change handlers, as a tap on it does.</summary>
	public bool value {
		get { return mValue; }
		set {
			if (mValue == value)
				return;
			mValue = value;
			EventDelegate.Execute (onChange);
		}
	}
	void OnClick () { value = !value; }
}

public class UIInput : MonoBehaviour
{
	public delegate char OnValidate (string text, int charIndex, char addedChar);
	public OnValidate onValidate;
	public UILabel label;
	public List<EventDelegate> onChange = new List<EventDelegate> ();
	UILabel Label { get { return label != null ? label : GetComponent<UILabel> (); } }

	/// <summary>The typed text; each character passes the validator, as the keyboard's do, and the change
	/// handlers are called.</summary>
	public string value {
		get { return Label != null ? Label.text : ""; }
		set {
			var typed = new System.Text.StringBuilder ();
			foreach (char ch in value ?? "") {
				char c = onValidate != null ? onValidate (typed.ToString (), typed.Length, ch) : ch;
				if (c != 0)
					typed.Append (c);
			}
			if (Label != null)
				Label.text = typed.ToString ();
			EventDelegate.Execute (onChange);
		}
	}
}

public class UIAnchor : MonoBehaviour
{
	public Vector2 pixelOffset = Vector2.zero;
}

public class UICamera : MonoBehaviour
{
	public static List<UICamera> list = new List<UICamera> ();
	public static Camera currentCamera;
	/// <summary>The touch that is being handed to the UI: the host sets it while it delivers a tap.</summary>
	public static int currentTouchID = -1;
	public bool useTouch = true;
	public bool useMouse = true;

	void Awake ()
	{
		list.Add (this);
		if (currentCamera == null)
			currentCamera = GetComponent<Camera> ();
	}
	void OnDestroy () { list.Remove (this); }
}

public class UIRoot : MonoBehaviour
{
	public static List<UIRoot> list = new List<UIRoot> ();
	public int manualHeight = 1334;
	public float pixelSizeAdjustment { get { return (float)manualHeight / Screen.height; } }

	void Awake () { list.Add (this); }
	void OnDestroy () { list.Remove (this); }
}

/// <summary>A tween of a widget's alpha from one value to another, played forward or back.</summary>
public class TweenAlpha : MonoBehaviour
{
	public float from = 1f;
	public float to = 1f;
	public float duration = 1f;
	float factor;
	bool forward = true;

	public void ResetToBeginning () { factor = forward ? 0f : 1f; Sample (); }
	public void PlayForward () { Play (true); }
	public void Play (bool playForward)
	{
		forward = playForward;
		enabled = true;
	}

	void Update ()
	{
		factor = Mathf.Clamp01 (factor + (forward ? 1f : -1f) * Time.deltaTime / Mathf.Max (duration, 0.0001f));
		Sample ();
		if (factor >= 1f || factor <= 0f)
			enabled = false;
	}

	void Sample ()
	{
		UIRect rect = GetComponent<UIRect> ();
		if (rect != null)
			rect.alpha = Mathf.Lerp (from, to, factor);
	}
}
