/*
 * Sets which screen orientations may auto-rotate, by default both landscape sides and no portrait.
 * After one second it switches the screen to AutoRotation.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class RotationFixer : MonoBehaviour
{
    public bool m_landscapeLeft; // = true
    public bool m_landscapeRight; // = true
    public bool m_portrait; // = false
    public bool m_portraitUpsideDown; // = false
    
    public RotationFixer()
    {
        m_landscapeLeft = true;
        m_landscapeRight = true;
    }
    
    public virtual IEnumerator Start()
    {
        Screen.autorotateToLandscapeLeft = m_landscapeLeft;
        Screen.autorotateToLandscapeRight = m_landscapeRight;
        Screen.autorotateToPortrait = m_portrait;
        Screen.autorotateToPortraitUpsideDown = m_portraitUpsideDown;
        // Start is a coroutine, so this pause waits without blocking; orientation changes only
        // after the limits are in place.
        yield return new WaitForSeconds(1);
        Screen.orientation = ScreenOrientation.AutoRotation;
    }
    
    public virtual void Main()
    {
    }
}
