// Stand-in for NGUI (Unity UI library): widgets, panels, sliders and input fields.
using UnityEngine;

// 只查找已有组件, 不在占位物体上补组件
static class NGUIFind
{
    public static T On<T>(GameObject go) where T : Component
    {
        T[] all = go.GetComponents<T>();
        return all.Length > 0 ? all[0] : null;
    }

    public static T InParents<T>(Transform t) where T : Component
    {
        for (; t != null; t = t.parent)
        {
            T c = On<T>(t.gameObject);
            if (c != null) return c;
        }
        return null;
    }
}

public abstract class UIRect : MonoBehaviour
{
    public abstract float alpha { get; set; }

    // 最近的上级 UIRect
    public UIRect parent
    {
        get { return NGUIFind.InParents<UIRect>(transform.parent); }
    }
}

// 没有渲染: 画布上的绘制批次不存在
public class UIDrawCall : MonoBehaviour
{
    public int renderQueue = 3000;
}

public class UIWidget : UIRect
{
    Color mColor = Color.white;
    int mWidth = 100;
    int mHeight = 100;

    public Color color
    {
        get { return mColor; }
        set { mColor = value; }
    }

    public override float alpha
    {
        get { return mColor.a; }
        set { mColor.a = value; }
    }

    public int width
    {
        get { return mWidth; }
        set { mWidth = value; }
    }

    public int height
    {
        get { return mHeight; }
        set { mHeight = value; }
    }

    public UIDrawCall drawCall
    {
        get { return null; }
    }

    // 位置取整, 缩放还原
    public virtual void MakePixelPerfect()
    {
        Vector3 pos = transform.localPosition;
        transform.localPosition = new Vector3(Mathf.Round(pos.x), Mathf.Round(pos.y), Mathf.Round(pos.z));
        Vector3 ls = transform.localScale;
        transform.localScale = new Vector3(ls.x < 0f ? -1f : 1f, ls.y < 0f ? -1f : 1f, 1f);
    }
}

public class UIBasicSprite : UIWidget
{
    float mFillAmount = 1f;

    public float fillAmount
    {
        get { return mFillAmount; }
        set { mFillAmount = Mathf.Clamp01(value); }
    }
}

public class UISpriteData
{
    public string name;
    public int paddingLeft;
    public int paddingRight;
}

public class UISprite : UIBasicSprite
{
    string mSpriteName;

    public string spriteName
    {
        get { return mSpriteName; }
        set { mSpriteName = value; }
    }

    // 没有图集: 图元没有留白
    public UISpriteData GetAtlasSprite()
    {
        UISpriteData data = new UISpriteData();
        data.name = mSpriteName;
        return data;
    }
}

public class UITexture : UIBasicSprite
{
    Texture mTexture;

    public Texture mainTexture
    {
        get { return mTexture; }
        set { mTexture = value; }
    }
}

public class UILabel : UIWidget
{
    string mText = "";
    int mSpacingX;
    int mSpacingY;

    // 原样保存, 包括 [FF0000]..[-] 颜色标记
    public string text
    {
        get { return mText; }
        set { mText = value ?? ""; }
    }

    public int spacingX
    {
        get { return mSpacingX; }
        set { mSpacingX = value; }
    }

    public int spacingY
    {
        get { return mSpacingY; }
        set { mSpacingY = value; }
    }
}

public class UIPanel : UIRect
{
    float mAlpha = 1f;
    int mDepth;
    Vector2 mClipOffset = Vector2.zero;
    Vector4 mClipRange = Vector4.zero;

    public override float alpha
    {
        get { return mAlpha; }
        set { mAlpha = Mathf.Clamp01(value); }
    }

    public int depth
    {
        get { return mDepth; }
        set { mDepth = value; }
    }

    public Vector2 clipOffset
    {
        get { return mClipOffset; }
        set { mClipOffset = value; }
    }

    public Vector4 baseClipRegion
    {
        get { return mClipRange; }
        set { mClipRange = value; }
    }
}

public class UIProgressBar : MonoBehaviour
{
    float mValue = 1f;

    public float value
    {
        get { return mValue; }
        set { mValue = Mathf.Clamp01(value); }
    }
}

public class UISlider : UIProgressBar
{
}

public class UIInput : MonoBehaviour
{
    string mValue = "";

    // 物体或子物体上的 UILabel, 没有就建一个
    public UILabel label
    {
        get
        {
            UILabel lab = NGUIFind.On<UILabel>(gameObject);
            if (lab == null)
            {
                UILabel[] labs = GetComponentsInChildren<UILabel>(true);
                if (labs.Length > 0) lab = labs[0];
            }
            if (lab == null)
            {
                GameObject go = new GameObject("Label");
                go.transform.parent = transform;
                go.transform.localPosition = Vector3.zero;
                go.transform.localRotation = Quaternion.identity;
                go.transform.localScale = Vector3.one;
                lab = go.AddComponent<UILabel>();
            }
            return lab;
        }
    }

    public string value
    {
        get { return mValue; }
        set
        {
            mValue = value ?? "";
            label.text = mValue;
        }
    }
}
