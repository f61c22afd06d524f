/*
 * Plays a named AudioController sound when an NGUI control sends the event picked by trigger, or
 * when Play is called. Hover and press share the mIsOver flag to skip repeated events with the
 * same value, and OnSelect reuses the hover path.
 */
using System;
using UnityEngine;

[AddComponentMenu("NGUI/Interaction/CUSTOM Play Sound")]
public class CustomUIPlaySound : MonoBehaviour
{
    public enum Trigger
    {
        OnClick,
        OnMouseOver,
        OnMouseOut,
        OnPress,
        OnRelease,
        Custom,
    }

    public string AudioToBePlayed = "GUIButton";
    [Range(0f, 1f)]
    public float volume = 1f;
    [Range(0f, 2f)]
    public float pitch = 1f;

    public bool OnlyPlayIfButtonIsEnabled = false;

    public Trigger trigger = Trigger.OnClick;

    bool mIsOver = false;

    /// <summary>
    /// Returns false for an empty sound name. When OnlyPlayIfButtonIsEnabled is set, an object with
    /// no UIButton still plays.
    /// </summary>
    bool canPlay
    {
        get
        {
            if (string.IsNullOrEmpty(AudioToBePlayed))
            {
                return false;
            }
            if (!OnlyPlayIfButtonIsEnabled)
            {
                return true;
            }

            UIButton btn = GetComponent<UIButton>();
            return (btn == null || btn.isEnabled);
        }
    }

    void PlaySound()
    {
        // Plays at the given volume with zero delay. Pitch is set afterwards, and only if Play
        // returned a sound object.
        AudioObject newSound = AudioController.Play(AudioToBePlayed, volume, 0f, 0);
        if (newSound)
        {
            newSound.pitch = pitch;
        }
    }

    void OnHover(bool isOver)
    {
        // Only the OnMouseOver trigger skips repeats. With OnMouseOut, every hover-out event
        // plays.
        if (trigger == Trigger.OnMouseOver)
        {
            if (mIsOver == isOver)
            {
                return;
            }

            mIsOver = isOver;
        }

        if (canPlay && (isOver && trigger == Trigger.OnMouseOver || !isOver && trigger == Trigger.OnMouseOut))
        {
            PlaySound();
        }
    }

    void OnPress(bool isPressed)
    {
        if (trigger == Trigger.OnPress)
        {
            if (mIsOver == isPressed)
            {
                return;
            }

            mIsOver = isPressed;
        }

        if (canPlay && (isPressed && trigger == Trigger.OnPress || !isPressed && trigger == Trigger.OnRelease))
        {
            PlaySound();
        }
    }

    void OnClick()
    {
        if (canPlay && trigger == Trigger.OnClick)
        {
            PlaySound();
        }
    }

    void OnSelect(bool isSelected)
    {
        // A deselect always counts as hover-out. A select counts as hover-in only under the
        // controller scheme.
        if (canPlay && (!isSelected || UICamera.currentScheme == UICamera.ControlScheme.Controller))
        {
            OnHover(isSelected);
        }
    }

    /// <summary>
    /// Manually trigger the event. Useful if you want to play sounds from your own SendMessage calls.
    /// </summary>

    public void Play() { PlaySound(); }
}
