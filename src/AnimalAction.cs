/*
 * Holds the Inspector-editable settings for one timed animal action: its type, trigger time,
 * speed, sound, animation and camera zoom, height, orbit and look damping.
 */
using System;
using UnityEngine;

[Serializable]
public class AnimalAction
{
    public AnimalActionType m_actionType;
    public float m_triggerTime;
    public float m_movementSpeed;
    public AudioClip m_soundClip;
    public string m_animationName;
    public float m_animationStartTime;
    public float m_cameraActionDuration;
    public float m_cameraZoomDistance;
    public float m_cameraHeightDistance;
    public float m_cameraOrbitDegrees;
    public float m_cameraLookDamping; // = 2.0f
    /// <summary>
    /// Set in code at run time, not in the Inspector.
    /// </summary>
    [HideInInspector]
    public float m_actualTriggerTime;
    
    public AnimalAction()
    {
        m_cameraLookDamping = 2f;
    }
}
