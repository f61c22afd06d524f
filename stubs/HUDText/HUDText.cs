// Stand-in for the HUDText add-on for NGUI: the root, the floating texts (kept with their time, nothing drawn), the follow script.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class HUDRoot : MonoBehaviour
{
    public static GameObject go;
    public static HUDRoot HudRoot;
    public HUDText HudText;

    static HUDRoot() { EngineHost.Resetting += () => { go = null; HudRoot = null; }; }

    void Awake()
    {
        go = gameObject;
        HudRoot = this;
    }
}

public class HUDText : MonoBehaviour
{
    public class Entry
    {
        public string text;
        public float time;
        public float stay;
    }

    // An entry shows for its stay duration, then fades out for a second.
    const float FadeOut = 1f;
    readonly List<Entry> mEntries = new List<Entry>();

    public void Add(object text, Color color, float stayDuration)
    {
        mEntries.Add(new Entry { text = text == null ? "" : text.ToString(), time = Time.realtimeSinceStartup, stay = stayDuration });
    }

    public List<Entry> entries { get { Prune(); return mEntries; } }
    public string[] texts { get { return entries.Select(e => e.text).ToArray(); } }

    void Prune()
    {
        var now = Time.realtimeSinceStartup;
        mEntries.RemoveAll(e => now - e.time > e.stay + FadeOut);
    }

    void Update() { Prune(); }
}

public class UIFollowTarget : MonoBehaviour
{
    public Transform target;
    public Camera gameCamera;
    public Camera uiCamera;
}
