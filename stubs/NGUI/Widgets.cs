// Stand-in for NGUI (UI toolkit): the widgets hold their values (colour, size, depth, text, texture, sprite); nothing is drawn.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public enum AspectRatioSource { Free, BasedOnWidth }

    [SerializeField] Color mColor = Color.white;
    [SerializeField] int mWidth = 100;
    [SerializeField] int mHeight = 100;
    [SerializeField] AspectRatioSource mKeepAspectRatio;
    public float aspectRatio = 1f;

    public Color color { get { return mColor; } set { mColor = value; } }

    // Switching to a kept ratio records the current one; the followed side then tracks the other.
    public AspectRatioSource keepAspectRatio
    {
        get { return mKeepAspectRatio; }
        set { if (value != AspectRatioSource.Free && mKeepAspectRatio != value) RecordRatio(); mKeepAspectRatio = value; }
    }

    public int width
    {
        get { return mWidth; }
        set
        {
            mWidth = value;
            if (mKeepAspectRatio == AspectRatioSource.BasedOnWidth && aspectRatio > 0f) mHeight = Mathf.RoundToInt(mWidth / aspectRatio);
        }
    }

    void RecordRatio() { if (mHeight != 0) aspectRatio = mWidth / (float)mHeight; }

    // Sizes the widget to its art's native size, when it has any.
    public virtual void MakePixelPerfect() { }

    protected void SetNativeSize(int w, int h)
    {
        mWidth = w;
        mHeight = h;
        RecordRatio();
    }
}

public class UILabel : UIWidget
{
    [SerializeField] string mText = "";
    public string text { get { return mText; } set { mText = value ?? ""; } }
}

public class UITexture : UIWidget
{
    [SerializeField] Texture mTexture;
    public Texture mainTexture { get { return mTexture; } set { mTexture = value; } }

    public override void MakePixelPerfect()
    {
        if (mTexture != null) SetNativeSize(mTexture.width, mTexture.height);
    }
}

public class UI2DSprite : UIWidget
{
    [SerializeField] Sprite mSprite;
    public Sprite sprite2D { get { return mSprite; } set { mSprite = value; } }
}

public class UIPanel : MonoBehaviour
{
    [SerializeField] int mDepth;
    public int depth { get { return mDepth; } set { mDepth = value; } }
}
