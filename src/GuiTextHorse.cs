using System;
using UnityEngine;

[Serializable]
public class GuiTextHorse : MonoBehaviour
{
    
    public virtual void OnGUI()
    {
        // Three fixed 300x20 labels stacked 20 pixels apart from the top-left corner, redrawn on
        // every GUI event.
        GUI.Label(new Rect((float) 10, (float) 10, (float) 300, (float) 20), "Use the WASD keys  to move");
        GUI.Label(new Rect((float) 10, (float) 30, (float) 300, (float) 20), "Hold \'Shift\' to run");
        GUI.Label(new Rect((float) 10, (float) 50, (float) 300, (float) 20), "Press the keys 1-5 to test extra animations");
    }
    
    public virtual void Main()
    {
    }
}
