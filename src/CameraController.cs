using System;
using UnityEngine;
using System.Collections;

/// <summary>
/// Follows the target by its position change each step and runs timed zoom, lift and orbit moves on
/// the parent holder.
/// </summary>
[Serializable]
public class CameraController : MonoBehaviour
{
    // Public properties to handle tracking the object
    public Transform m_targetTransform;
    public Vector3 m_lookCenterOffset;
    
    // Cached components for fast look up in update()
    private Transform m_transform;
    /// <summary>
    /// Moves act on the parent holder, while this transform only follows the target and turns to
    /// look.
    /// </summary>
    private Transform m_cameraHolder;
    
    // Private model variables
    private Vector3 m_targetPosition;
    private Transform m_lookTransform;
    
    // Use this for initialization
    public virtual void Start()
    {
        m_transform = transform;
        m_cameraHolder = m_transform.parent;
        
        //Follow object position
        m_targetPosition = m_targetTransform.position;
        
        //Set look target to center of object, with offset
        m_lookTransform = new GameObject("CameraLookTarget").transform;
        // Looks at the target's CharacterController center plus the offset, so the target must
        // carry a CharacterController.
        m_lookTransform.position = m_targetPosition + ((CharacterController)m_targetTransform.GetComponent(typeof(CharacterController))).center + m_lookCenterOffset;
        
        //Make object child of player, so rotates and follows with player rotation, since lookAt does not respect parent rotation
        m_lookTransform.parent = m_targetTransform;
    }
    
    public virtual void FixedUpdate()
    {
        // Adds only the target's position change, so camera offsets made by MoveCamera are kept.
        m_transform.position += m_targetTransform.position - m_targetPosition;
        m_targetPosition = m_targetTransform.position;
    }
    
    /// <summary>
    /// Spreads each change evenly over duration, e.g. zoom 4 over 2s moves 2 units per second; a
    /// duration of zero gives infinite or NaN speeds.
    /// </summary>
    public virtual IEnumerator MoveCamera(float duration, float zoomDistance, float heightDistance, float orbitDegrees, float lookDamping)
    {
        float finishTime = Time.fixedTime + duration;
        float zoomSpeed = zoomDistance / duration;
        float heightSpeed = heightDistance / duration;
        float orbitSpeed = orbitDegrees / duration;
        
        while (Time.fixedTime <= finishTime)
        {
            if (zoomSpeed != 0)
            {
                m_cameraHolder.Translate(Vector3.forward * zoomSpeed * Time.fixedDeltaTime);
            }
            
            if (heightSpeed != 0)
            {
                m_cameraHolder.Translate(Vector3.up * heightSpeed * Time.fixedDeltaTime);
            }
            
            if (orbitSpeed != 0)
            {
                m_cameraHolder.RotateAround(m_lookTransform.position, m_lookTransform.up, orbitSpeed * Time.fixedDeltaTime);
            }
            
            Quaternion wantedRotation = Quaternion.LookRotation(m_lookTransform.position - m_transform.position);
            // Look rotation eases toward the target; larger lookDamping turns faster.
            m_transform.rotation = Quaternion.Slerp(m_transform.rotation, wantedRotation, Time.fixedDeltaTime * lookDamping);
            
            yield return new WaitForFixedUpdate();
        }
    }
}
