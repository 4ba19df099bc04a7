using UnityEngine;

/// <summary>
/// Scales a 2D Toolkit sprite so one sprite unit matches one screen pixel under the puzzle camera.
/// </summary>
public class AutoScaleSprite : MonoBehaviour
{
    //Hide this so we can more easily resize in the inspector
    [HideInInspector]
    public float m_pixelScale = 1;

    //Ensure we can force start if necessary (e.g. background)
    private bool m_started = false;
    
    /// <summary>
    /// Guarded so the scale is applied once, even if Start runs after an earlier ForceStart.
    /// </summary>
    public virtual void ForceStart()
    {
        if (m_started)
        {
            return;
        }
        
        m_started = true;
        
        // World units per screen pixel, e.g. orthographicSize 5 on a 1000px-high screen gives
        // 0.01.
        m_pixelScale = (2.0f * GameControl.s_instance.m_puzzleCamera.orthographicSize) / Screen.height;
        tk2dSprite tksprite = GetComponent(typeof(tk2dSprite)) as tk2dSprite;
        // Multiplies the existing scale, so applying it a second time would shrink the sprite
        // again.
        tksprite.scale = new Vector3(tksprite.scale.x * m_pixelScale, tksprite.scale.y * m_pixelScale, 1);
    }

    public virtual void Start()
    {
        ForceStart();
    }
}
