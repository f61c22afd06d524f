// Stand-in for NGUI (UI toolkit): the tweeners hold their settings and play state; nothing is animated.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
    public float duration = 1f;
    public float delay;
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

public class TweenAlpha : UITweener
{
    public float from = 1f;
    public float to = 1f;
}

public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one;
    public Vector3 to = Vector3.one;
}
