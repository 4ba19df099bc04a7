// Plain stand-ins of two renderers: 2D Toolkit's sprite and EZ GUI's controls. Nothing is drawn;
// the example's `look` shows their scale, size and text, and `tap` calls the method a control is
// wired to, as EZ GUI would.
using UnityEngine;

public class tk2dSprite : MonoBehaviour
{
    public Vector3 scale = Vector3.one;
}

public class UIManager : MonoBehaviour
{
    public float dragThreshold = 8f;
}

/// <summary>A tappable control, wired to a method of a script.</summary>
public class UIButton : MonoBehaviour
{
    public MonoBehaviour scriptWithMethodToInvoke;
    public string methodToInvoke;
}

public class UIListItem : UIButton
{
    public float width, height;

    public void SetSize(float width, float height)
    {
        this.width = width;
        this.height = height;
    }
}

public class UIScrollList : MonoBehaviour
{
    public GameObject[] sceneItems;
}

public class SpriteText : MonoBehaviour
{
    public string Text;
    public void UpdateCamera() { }
}
