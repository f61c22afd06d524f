// Stand-in for NGUI (UI toolkit): buttons, toggles, slider, grid and camera; a click is the OnClick message the host sends.
using System.Collections.Generic;
using UnityEngine;

public class UIButton : MonoBehaviour
{
    public Color defaultColor = Color.white;
    public List<EventDelegate> onClick = new List<EventDelegate>();
    [SerializeField] bool mIsEnabled = true;

    // A disabled button also turns off its object's collider, as NGUI does.
    public bool isEnabled
    {
        get { return enabled && mIsEnabled; }
        set
        {
            mIsEnabled = value;
            var col = GetComponent<Collider>();
            if (col != null) col.enabled = value;
        }
    }

    void OnClick()
    {
        if (isEnabled) EventDelegate.Execute(onClick);
    }
}

public class UIToggle : MonoBehaviour
{
    // The toggle whose onChange delegates are running.
    public static UIToggle current;

    public int group;
    public List<EventDelegate> onChange = new List<EventDelegate>();
    [SerializeField] bool mValue;

    public bool value { get { return mValue; } set { Set(value); } }

    void Set(bool state)
    {
        if (mValue == state) return;
        mValue = state;
        if (state && group != 0)
            foreach (var other in FindObjectsOfType<UIToggle>())
                if (other != this && other.group == group && other.mValue) other.Set(false);
        var previous = current;
        current = this;
        try { EventDelegate.Execute(onChange); }
        finally { current = previous; }
    }

    // A click flips the toggle; within a group it only turns it on.
    void OnClick()
    {
        if (enabled) value = group == 0 ? !mValue : true;
    }
}

public class UISlider : MonoBehaviour
{
    [SerializeField] float mValue = 1f;
    public UIWidget foregroundWidget;
    public float value { get { return mValue; } set { mValue = Mathf.Clamp01(value); } }
}

public class UIGrid : MonoBehaviour
{
    public enum Arrangement { Horizontal }
    public Arrangement arrangement = Arrangement.Horizontal;
    public float cellWidth = 200f;
    public float cellHeight = 200f;
    public int maxPerLine;
    public bool repositionNow;

    // Lays the active children out in cells, in child order: along a row (or a column), wrapping after maxPerLine.
    public void Reposition()
    {
        int x = 0, y = 0;
        for (int i = 0; i < transform.childCount; i++)
        {
            var child = transform.GetChild(i);
            if (!child.gameObject.activeSelf) continue;
            var z = child.localPosition.z;
            child.localPosition = arrangement == Arrangement.Horizontal
                ? new Vector3(cellWidth * x, -cellHeight * y, z)
                : new Vector3(cellWidth * y, -cellHeight * x, z);
            if (++x >= maxPerLine && maxPerLine > 0) { x = 0; y++; }
        }
    }

    void Update()
    {
        if (!repositionNow) return;
        repositionNow = false;
        Reposition();
    }
}

public class UIButtonScale : MonoBehaviour { }

public class UICamera : MonoBehaviour
{
    public enum ControlScheme { Mouse, Touch, Controller }
    public static ControlScheme currentScheme = ControlScheme.Touch;
    static UICamera() { EngineHost.Resetting += () => currentScheme = ControlScheme.Touch; }
}

public class UITooltip : MonoBehaviour
{
    // Nothing is drawn: no tooltip shows.
    public static void ShowText(string tooltipText) { }
}

public static class NGUITools
{
    // Instantiates the prefab under the parent, at its origin, unrotated, unscaled, on the parent's layer.
    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        var go = (GameObject)Object.Instantiate(prefab);
        if (parent != null)
        {
            var t = go.transform;
            t.parent = parent.transform;
            t.localPosition = Vector3.zero;
            t.localRotation = Quaternion.identity;
            t.localScale = Vector3.one;
            go.layer = parent.layer;
        }
        return go;
    }
}
