// Plain stand-in for NGUI's widgets (UIWidget, UILabel, UISprite, UITexture, UIButton, UIGrid, UIInput,
// UISpriteAnimation), for running the game's scripts headless. Written from the callers in src/, not recalled
// from the real library. Widgets only keep their state; nothing is drawn.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public Color color = Color.white;
    public int width = 100;
    public int height = 100;
    public int depth;

    /// <summary>The alpha of the widget's colour.</summary>
    public float alpha
    {
        get { return color.a; }
        set { color.a = value; }
    }

    /// <summary>No art to measure: the size stays as it is.</summary>
    public virtual void MakePixelPerfect()
    {
    }

    public void SetDimensions(int w, int h)
    {
        width = w;
        height = h;
    }
}

public class UILabel : UIWidget
{
    public string text = "";
}

public class UISprite : UIWidget
{
    public string spriteName;
    public float fillAmount = 1f;
}

public class UITexture : UIWidget
{
    public Texture mainTexture;
}

public class UIButton : MonoBehaviour
{
    /// <summary>The button being clicked. Whoever simulates a click sets it before calling the handler.</summary>
    public static UIButton current { get; set; }

    public string normalSprite;
}

public class UIGrid : MonoBehaviour
{
    /// <summary>Asks for the children to be laid out again; layout is not simulated.</summary>
    public bool repositionNow;
}

public class UIInput : MonoBehaviour
{
    /// <summary>The typed text; the host sets it to type.</summary>
    public string value = "";
}

public class UISpriteAnimation : MonoBehaviour
{
    /// <summary>Restarts the frame animation; there are no frames to show here.</summary>
    public void ResetToBeginning()
    {
    }
}
