// Stand-in for the NGUI interface library: widgets, buttons with their event delegates, tables, scroll
// views, popup lists, progress bars, tweens and the helpers the game's scripts call. A small working
// replacement: nothing is drawn; the start prints the labels and the buttons that can be pressed.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public Color color = Color.white;
    public int depth;
    public int height = 100;
}

public class UILabel : UIWidget
{
    public string text = "";
}

public class UI2DSprite : UIWidget
{
    public Sprite sprite2D;
}

public class UISprite : UIWidget { }

/// <summary>A script method to call, by name, as NGUI's event lists hold them.</summary>
[Serializable]
public class EventDelegate
{
    public MonoBehaviour target;
    public string methodName;

    public EventDelegate() { }
    public EventDelegate(MonoBehaviour target, string methodName) { this.target = target; this.methodName = methodName; }

    public static void Execute(List<EventDelegate> list)
    {
        foreach (var d in list.ToArray())
        {
            if (d.target) EngineHost.Send(d.target, d.methodName);
        }
    }
}

public class UIButton : MonoBehaviour
{
    public List<EventDelegate> onClick = new List<EventDelegate>();

    void OnClick()
    {
        if (enabled) EventDelegate.Execute(onClick);
    }
}

public class UIEventTrigger : MonoBehaviour
{
    public List<EventDelegate> onPress = new List<EventDelegate>();
    public List<EventDelegate> onRelease = new List<EventDelegate>();

    void OnPress(bool pressed)
    {
        EventDelegate.Execute(pressed ? onPress : onRelease);
    }
}

public class UICamera : MonoBehaviour
{
    public static Camera mainCamera;
}

public class UIRoot : MonoBehaviour
{
    public int manualHeight = 800;
}

public class UIPanel : MonoBehaviour
{
    public float height = 600;
}

public class UIProgressBar : MonoBehaviour
{
    public float value;
}

public class UIScrollView : MonoBehaviour
{
    public void MoveRelative(Vector3 relative)
    {
        transform.localPosition += relative;
    }
}

/// <summary>Lays its active children in a column, each below the one before by its height.</summary>
public class UITable : MonoBehaviour
{
    public Action onReposition;

    public void Reposition()
    {
        float y = 0;
        foreach (var child in GetComponentsInChildren<Transform>())
        {
            if (child.parent != transform) continue;
            child.localPosition = new Vector3(0, -y, 0);
            var widget = child.GetComponent<UIWidget>();
            y += widget != null ? widget.height : 0;
        }
        if (onReposition != null) onReposition();
    }
}

public class UIPopupList : MonoBehaviour
{
    public static UIPopupList current;
    public List<string> items = new List<string>();
    public string value;
    public List<EventDelegate> onChange = new List<EventDelegate>();
}

/// <summary>While enabled, moves tweenFactor from 0 to 1 over duration and applies the value.</summary>
public abstract class UITweener : MonoBehaviour
{
    public float duration = 0.3f;
    public float tweenFactor;

    public void Play()
    {
        enabled = true;
    }

    void Update()
    {
        tweenFactor = Mathf.Clamp01(tweenFactor + Time.deltaTime / duration);
        Apply(tweenFactor);
        if (tweenFactor >= 1) enabled = false;
    }

    protected abstract void Apply(float factor);
}

public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one;
    public Vector3 to = Vector3.one;

    protected override void Apply(float factor)
    {
        transform.localScale = from + (to - from) * factor;
    }
}

public class TweenAlpha : UITweener
{
    public float from = 1;
    public float to = 0;

    protected override void Apply(float factor)
    {
        var widget = GetComponent<UIWidget>();
        widget.color = new Color(widget.color.r, widget.color.g, widget.color.b, Mathf.Lerp(from, to, factor));
    }
}

public class TweenColor : UITweener
{
    public Color from = Color.white;
    public Color to = Color.white;

    protected override void Apply(float factor)
    {
        var widget = GetComponent<UIWidget>();
        widget.color = new Color(Mathf.Lerp(from.r, to.r, factor), Mathf.Lerp(from.g, to.g, factor),
                                 Mathf.Lerp(from.b, to.b, factor), Mathf.Lerp(from.a, to.a, factor));
    }
}

public static class NGUITools
{
    /// <summary>Clones the prefab under the parent.</summary>
    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        // Unlike NGUI's AddChild, which resets the clone's local position to zero and its scale to
        // one and gives it the parent's layer, this stub keeps the prefab's own local position and
        // scale, and it reads parent.transform with no null check, so a null parent throws here.
        var go = (GameObject)UnityEngine.Object.Instantiate(prefab);
        go.transform.parent = parent.transform;
        return go;
    }

    public static T FindInParents<T>(GameObject go) where T : Component
    {
        return FindInParents<T>(go.transform);
    }

    public static T FindInParents<T>(Transform t) where T : Component
    {
        for (; t != null; t = t.parent)
        {
            var found = t.GetComponent<T>();
            if (found != null) return found;
        }
        return null;
    }
}
