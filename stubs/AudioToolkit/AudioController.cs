// Stand-in for Audio Toolkit: no audio device; each call logs what would play, and the controller keeps the current
// music, the category volumes and DisableAudio.
using System.Collections.Generic;
using UnityEngine;

// A playing sound. An Object, so `if (audioObject)` and `!= null` work as with the toolkit's.
public class AudioObject : Object
{
    public string audioID;
    public string category;
    public float volume = 1f;
    public float pitch = 1f;
}

public class AudioController : MonoBehaviour
{
    static AudioController mInstance;
    static AudioController() { EngineHost.Resetting += () => mInstance = null; }

    // Found in the scene when asked for before its Awake.
    public static AudioController Instance
    {
        get
        {
            if (mInstance == null) mInstance = FindObjectOfType<AudioController>();
            return mInstance;
        }
    }

    public bool DisableAudio;
    // The categories the scene's controller puts its music and its sounds in.
    public string musicCategory = "Music";
    public string soundCategory = "SFX";

    readonly Dictionary<string, float> mCategoryVolumes = new Dictionary<string, float>();
    AudioObject mMusic;

    void Awake() { mInstance = this; }

    static AudioController Get()
    {
        var controller = Instance;
        if (controller == null) Debug.LogWarning("[Audio] no AudioController in the scene");
        return controller;
    }

    public static AudioObject Play(string audioID) { return Play(audioID, 1f); }

    public static AudioObject Play(string audioID, float volume, float delay = 0f, float startTime = 0f)
    {
        var c = Get();
        return c == null ? null : c.PlayItem(audioID, c.soundCategory, volume,
            delay > 0f || startTime > 0f ? string.Format(" after {0} s from {1} s", delay, startTime) : "");
    }

    public static AudioObject Play(string audioID, Vector3 worldPosition)
    {
        var c = Get();
        return c == null ? null : c.PlayItem(audioID, c.soundCategory, 1f, " at " + worldPosition);
    }

    // Stops the current music, then plays the new one.
    public static AudioObject PlayMusic(string audioID)
    {
        var c = Get();
        if (c == null) return null;
        StopMusic();
        c.mMusic = c.PlayItem(audioID, c.musicCategory, 1f, "");
        return c.mMusic;
    }

    public static AudioObject GetCurrentMusic()
    {
        var c = Get();
        return c == null ? null : c.mMusic;
    }

    public static void StopMusic()
    {
        var c = Get();
        if (c == null || c.mMusic == null) return;
        Debug.Log("[Audio] stop music " + c.mMusic.audioID);
        c.mMusic = null;
    }

    public static void PauseMusic(float fadeOut = 0f)
    {
        var c = Get();
        if (c == null || c.mMusic == null) return;
        // This only logs, and the music stays current as if it were still playing, whereas the
        // toolkit silences paused music until UnpauseMusic.
        Debug.Log(string.Format("[Audio] pause music {0} (fade out {1} s)", c.mMusic.audioID, fadeOut));
    }

    public static void UnpauseMusic(float fadeIn = 0f)
    {
        var c = Get();
        if (c == null || c.mMusic == null) return;
        Debug.Log(string.Format("[Audio] unpause music {0} (fade in {1} s)", c.mMusic.audioID, fadeIn));
    }

    public static void StopAll()
    {
        var c = Get();
        if (c == null) return;
        Debug.Log("[Audio] stop all");
        c.mMusic = null;
    }

    public static void SetCategoryVolume(string category, float volume)
    {
        var c = Get();
        if (c == null) return;
        // The stored volume only shows in PlayItem's log line; nothing gets louder or softer,
        // unlike the toolkit.
        c.mCategoryVolumes[category] = volume;
        Debug.Log(string.Format("[Audio] category {0} volume {1}", category, volume));
    }

    public static float GetCategoryVolume(string category)
    {
        var c = Get();
        float volume;
        return c != null && c.mCategoryVolumes.TryGetValue(category, out volume) ? volume : 1f;
    }

    AudioObject PlayItem(string audioID, string category, float volume, string detail)
    {
        if (DisableAudio)
        {
            Debug.Log("[Audio] audio disabled: " + audioID + " not played");
            return null;
        }
        Debug.Log(string.Format("[Audio] play {0}{1} (volume {2}, category vol {3})", audioID, detail, volume, GetCategoryVolume(category)));
        // Nothing sounds: the returned object only records the ID, category and volume, where the
        // toolkit plays the clip through an audio source.
        return new AudioObject { name = audioID, audioID = audioID, category = category, volume = volume };
    }
}
