using System;
using Assets.BrateVex.Scripts.GUI;
using Assets.BrateVex.Scripts.Infra;
using UnityEngine;

/// <summary>
/// Full-screen texture whose alpha is lerped to fade the scene in or out over TimeToFade seconds.
/// </summary>
public class FadeController : BaseGUIController {

    // <summary>
    // Time to complete the fading.
    // <summary>
    private const float TimeToFade = 2.0f;

    // <summary>
    // Object of the fade texture.
    // </summary>
    public UITexture FadeTexture;

    // <summary>
    // Time elapsed in the current fade.
    // </summary>
    private float _targetCurrentLerpTime;

    // <summary>
    // Callback method for when the fade is done. (Nullable)
    // </summary>
    private Action _callback;

    // <summary>
    // If the fade is running.
    // </summary>
    private bool _isFading = true;

    // <summary>
    // Target alpha of the fade.
    // </summary>
    private float _targetAlpha = 1.0f;

    // <summary>
    // Base alpha of the fade.
    // </summary>
    private float _baseAlpha = 1.0f;

    // <summary>
    // If this fade process is running or not.
    // </summary>
    public bool IsFading
    {
        get { return _isFading; }
    }

    public void Start()
    {
        // Checking if texture is not initialized
        if (FadeTexture != null)
        {
            FadeTexture.enabled = true;
        }
        else 
        {
          // Without an assigned texture, the first UITexture among the children is used.
          FadeTexture = GetComponentInChildren<UITexture>();
        }

        // The fade should be always at front
        SendToFront();
    }

    // <summary>
    // Fading process enabling the scene.
    // </summary>
    public void FadeIn(Action callback = null) {

        _targetAlpha = 0.0f;
        _baseAlpha = 1.0f;
        _targetCurrentLerpTime = 0.0f;

        // A null callback keeps one still waiting for an earlier fade; a callback runs once.
        if (callback != null) {
            _callback = callback;
        }

        _isFading = true;
    }

    // <summary>
    // Fading process disabling the scene.
    // </summary>
    public void FadeOut(FadeType fadeType, Action callback = null) {

        // All puts the fade above every panel. Game puts it 50 below the lowest panel, so other UI
        // panels stay visible over it.
        if(fadeType == FadeType.All) {

          SendToFront();
        } 
        else {

          SendToBack();
        }

        _targetAlpha = 1.0f;
        _baseAlpha = 0.0f;
        _targetCurrentLerpTime = 0.0f;

        if (callback != null) {
            _callback = callback;
        }

        _isFading = true;
    }

    public void Update()
    {
        var currentAlpha = FadeTexture.color.a;

        if (Mathf.Approximately(currentAlpha, _targetAlpha))
        {
            // _isFading is cleared right after, so the callback runs only on the first frame the
            // target is reached.
            if (_isFading && _callback != null)
            {
                var callback = _callback;
                _callback = null;
                callback();
            }

            _isFading = false;
            return;
        }

        // This uses scaled time, so while a modal has timeScale at 0 the fade does not advance.
        _targetCurrentLerpTime += Time.deltaTime;

        // InverseLerp clamps t to 0..1. For example, a fade-in 1 s in gives alpha 0.5, and at 2 s
        // it reaches 0.
        var newAlpha = Mathf.Lerp(_baseAlpha, _targetAlpha, Mathf.InverseLerp(0f, TimeToFade, _targetCurrentLerpTime));
        var oldColor = FadeTexture.color;
        FadeTexture.color = new Color(oldColor.r, oldColor.g, oldColor.b, newAlpha);
    }

    public enum FadeType {
        All,
        Game
    }
}
