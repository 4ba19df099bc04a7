using UnityEngine;

/// <summary>
/// Scales the UI drag threshold to screen density.
/// </summary>
public class DPIScaleUIManager : MonoBehaviour
{
    public virtual void Start()
    {
        UIManager ui = (UIManager)GetComponent(typeof(UIManager));
        // Dividing by DpiScale sets the new threshold, so the same physical finger move triggers a
        // drag on any screen.
        ui.dragThreshold = ui.dragThreshold / DisplayMetrics.DpiScale; //If we are bigger, then we need a bigger drag distance to trigger the same relative drag on the actual screen
    }
}
