// Stand-in for NGUI (UI toolkit): the tweeners hold their settings and play state; nothing is animated.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
    // 0 at the start of the tween, 1 at its end.
    public float tweenFactor;

    public void ResetToBeginning() { tweenFactor = 0f; }
    public void PlayForward() { enabled = true; }
}

public class TweenColor : UITweener
{
    public Color from = Color.white;
    public Color to = Color.white;
}

public class TweenAlpha : UITweener { }

public class TweenScale : UITweener { }
