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
	public void UpdateAnchors () { }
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
	public void MarkAsChanged () { }
}

public static class NGUIText
{
	public enum Alignment { Automatic, Left, Center, Right, Justified }
}

public class UILabel : UIWidget
{
	public enum Overflow { ShrinkContent, ClampContent, ResizeFreely, ResizeHeight }
	public enum Effect { None, Shadow, Outline, Outline8 }

	string mText = "";
	public string text { get { return mText; } set { mText = value ?? ""; } }
	public int fontSize = 20;
	public NGUIText.Alignment alignment = NGUIText.Alignment.Automatic;
	public Color effectColor = Color.black;
	public Effect effectStyle;
	public Overflow overflowMethod;
	public int maxLineCount;
	public bool supportEncoding = true;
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
	public enum Type { Simple, Sliced, Tiled, Filled, Advanced }

	public Flip flip = Flip.Nothing;
	public Type type = Type.Simple;
	public float fillAmount = 1f;
	public bool invert;
}

public class UISprite : UIBasicSprite
{
	public string spriteName = "";
}

public class UI2DSprite : UIBasicSprite
{
}

public class UITexture : UIBasicSprite
{
	public Texture mainTexture;
}

public class UIButtonColor : UIWidgetContainer
{
	public GameObject tweenTarget;
	public Color defaultColor = Color.white;
	public Color hover = Color.white;
	public Color pressed = Color.gray;
	public Color disabledColor = Color.gray;
	public float duration = 0.2f;
	public virtual bool isEnabled { get { return enabled; } set { enabled = value; } }
}

public class UIWidgetContainer : MonoBehaviour
{
}

public class UIButton : UIButtonColor
{
	bool mEnabled = true;
	public string normalSprite = "";
	public string hoverSprite = "";
	public string pressedSprite = "";
	public string disabledSprite = "";
	public List<EventDelegate> onClick = new List<EventDelegate> ();
	/// <summary>A disabled button takes no press or click.</summary>
	public override bool isEnabled { get { return enabled && mEnabled; } set { mEnabled = value; } }
	public void SetState (int state, bool immediate) { }
	public static UIButton current;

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

/// <summary>A callback that a button calls when clicked: a delegate, or a script's method by name
/// (which a clone of the button points at the clone's script).</summary>
[Serializable]
public class EventDelegate
{
	public delegate void Callback ();
	[NonSerialized] readonly Callback callback;
	public MonoBehaviour target;
	public string methodName;

	public EventDelegate (Callback call) { callback = call; }
	public EventDelegate (MonoBehaviour target, string methodName) { this.target = target; this.methodName = methodName; }

	/// <summary>Calls it; a method that takes a GameObject gets the button that was clicked.</summary>
	public void Execute ()
	{
		if (callback != null) {
			callback ();
			return;
		}
		if (target == null)
			return;
		var m = target.GetType ().GetMethods ().First (x => x.Name == methodName && x.GetParameters ().Length <= 1);
		m.Invoke (target, m.GetParameters ().Length == 0 ? null : new object[] { UIButton.current != null ? UIButton.current.gameObject : null });
	}
	public static void Execute (List<EventDelegate> list) { foreach (EventDelegate d in list.ToArray ()) d.Execute (); }
	public static void Set (List<EventDelegate> list, Callback call) { list.Clear (); list.Add (new EventDelegate (call)); }
	public static void Add (List<EventDelegate> list, Callback call) { list.Add (new EventDelegate (call)); }
}

public class UIEventListener : MonoBehaviour
{
	public delegate void VoidDelegate (GameObject go);
	public delegate void BoolDelegate (GameObject go, bool state);
	public VoidDelegate onClick;
	public BoolDelegate onPress;
	public static UIEventListener Get (GameObject go)
	{
		return go.GetComponent<UIEventListener> () ?? go.AddComponent<UIEventListener> ();
	}
	void OnClick () { onClick?.Invoke (gameObject); }
	void OnPress (bool pressed) { onPress?.Invoke (gameObject, pressed); }
}

public class UIGrid : UIWidgetContainer
{
	public enum Arrangement { Horizontal, Vertical, CellSnap }
	public enum Sorting { None, Alphabetic, Horizontal, Vertical, Custom }

	public Arrangement arrangement = Arrangement.Vertical;
	public Sorting sorting = Sorting.None;
	public int maxPerLine;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool hideInactive = true;
	public bool keepWithinPanel;
	public bool animateSmoothly;
	public bool repositionNow;
	public Action onReposition;

	/// <summary>The children in the order they are laid out; inactive ones are left out when hideInactive.</summary>
	public List<Transform> GetChildList ()
	{
		var list = new List<Transform> ();
		foreach (Transform t in transform)
			if (!hideInactive || t.gameObject.activeSelf)
				list.Add (t);
		if (sorting == Sorting.Alphabetic)
			list.Sort ((a, b) => string.CompareOrdinal (a.name, b.name));
		return list;
	}

	public void Reposition ()
	{
		repositionNow = false;
		int i = 0;
		foreach (Transform t in GetChildList ()) {
			int line = maxPerLine > 0 ? i / maxPerLine : 0, col = maxPerLine > 0 ? i % maxPerLine : i;
			t.localPosition = arrangement == Arrangement.Horizontal
				? new Vector3 (cellWidth * col, -cellHeight * line, t.localPosition.z)
				: new Vector3 (cellWidth * line, -cellHeight * col, t.localPosition.z);
			i++;
		}
		onReposition?.Invoke ();
	}

	void Start () { Reposition (); }
	void Update () { if (repositionNow) Reposition (); }
}

public class UITable : UIGrid
{
}

public class UIPanel : UIRect
{
	public int depth;
	public Vector4 baseClipRegion = new Vector4 (0, 0, 300, 400);
	public Vector2 clipOffset = Vector2.zero;
	public Vector2 clipSoftness;
	public void Refresh () { }
}

public class UIScrollView : MonoBehaviour
{
	public enum Movement { Horizontal, Vertical, Unrestricted, Custom }
	public Movement movement = Movement.Vertical;
	public bool restrictWithinPanel = true;
	public void ResetPosition ()
	{
		UIPanel panel = GetComponent<UIPanel> ();
		if (panel != null)
			panel.clipOffset = Vector2.zero;
		transform.localPosition = Vector3.zero;
	}
	public void UpdatePosition () { }
	public void SetDragAmount (float x, float y, bool updateScrollbars) { }
	public void MoveRelative (Vector3 relative) { transform.localPosition += relative; }
}

public class UIToggle : UIWidgetContainer
{
	public static UIToggle current;
	public int group;
	public bool startsActive;
	bool mValue;
	bool hasValue;
	public List<EventDelegate> onChange = new List<EventDelegate> ();

	/// <summary>Setting the value calls the toggle's change handlers, as a tap on it does.</summary>
	public bool value {
		get { return hasValue ? mValue : startsActive; }
		set {
			hasValue = true;
			if (mValue == value)
				return;
			mValue = value;
			UIToggle previous = current;
			current = this;
			EventDelegate.Execute (onChange);
			current = previous;
		}
	}
	void OnClick () { value = !value; }
}

public class UIInput : UIWidgetContainer
{
	public delegate char OnValidate (string text, int charIndex, char addedChar);
	public OnValidate onValidate;
	public UILabel label;
	UILabel Label { get { return label != null ? label : GetComponent<UILabel> (); } }
	/// <summary>The typed text; each character passes the validator, as the keyboard's do.</summary>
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
		}
	}
}

public class UIAnchor : MonoBehaviour
{
	public enum Side { BottomLeft, Left, TopLeft, Top, TopRight, Right, BottomRight, Bottom, Center }
	public Side side = Side.Center;
	public Vector2 relativeOffset = Vector2.zero;
	public Vector2 pixelOffset = Vector2.zero;
}

public class UICamera : MonoBehaviour
{
	public static List<UICamera> list = new List<UICamera> ();
	public static Camera currentCamera;
	/// <summary>The touch that is being handed to the UI: the host sets it while it delivers a tap.</summary>
	public static int currentTouchID = -1;
	public static GameObject hoveredObject;
	public bool useTouch = true;
	public bool useMouse = true;
	public bool useKeyboard = true;
	public Camera cachedCamera { get { return GetComponent<Camera> (); } }
	void Awake ()
	{
		if (!list.Contains (this))
			list.Add (this);
		if (currentCamera == null)
			currentCamera = cachedCamera;
	}
	void OnDestroy () { list.Remove (this); }
}

public class UIRoot : MonoBehaviour
{
	public static List<UIRoot> list = new List<UIRoot> ();
	public int manualHeight = 1334;
	public float pixelSizeAdjustment { get { return (float)manualHeight / Screen.height; } }
	void Awake ()
	{
		if (!list.Contains (this))
			list.Add (this);
	}
	void OnDestroy () { list.Remove (this); }
}

public class UITweener : MonoBehaviour
{
	public float duration = 1f;
	public float delay;
	public bool ignoreTimeScale = true;
	public List<EventDelegate> onFinished = new List<EventDelegate> ();
	protected float factor;
	bool forward = true;

	public void ResetToBeginning () { factor = forward ? 0f : 1f; Sample (factor); }
	public void PlayForward () { Play (true); }
	public void PlayReverse () { Play (false); }
	public void Play (bool playForward)
	{
		forward = playForward;
		enabled = true;
	}
	void Update ()
	{
		factor += (forward ? 1f : -1f) * Time.deltaTime / Mathf.Max (duration, 0.0001f);
		if (factor >= 1f || factor <= 0f) {
			factor = Mathf.Clamp01 (factor);
			Sample (factor);
			enabled = false;
			EventDelegate.Execute (onFinished);
			return;
		}
		Sample (factor);
	}
	protected virtual void Sample (float f) { }
}

public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;
	protected override void Sample (float f)
	{
		UIRect rect = GetComponent<UIRect> ();
		if (rect != null)
			rect.alpha = Mathf.Lerp (from, to, f);
	}
}

public class TweenPosition : UITweener
{
	public Vector3 from, to;
	protected override void Sample (float f) { transform.localPosition = Vector3.Lerp (from, to, f); }
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one, to = Vector3.one;
	protected override void Sample (float f) { transform.localScale = Vector3.Lerp (from, to, f); }
}
