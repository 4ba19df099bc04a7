/*
 * Places this object at a chosen corner or the centre of a camera's view, moved by a world-space
 * offset. ForceStart does the work once; Start calls it, and other code can call it earlier so the
 * placement is ready before it shows.
 */
using System;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class PositionGUIByWorldPoint : MonoBehaviour
{
    public OffsetAnchor m_offsetAnchor; // = OffsetAnchor.TopRight
    public Vector2 m_offset; // = new Vector2( 0f, 0f )
    public Camera m_camera;
    private bool m_started; // = false
    
    public PositionGUIByWorldPoint()
    {
        m_offsetAnchor = OffsetAnchor.TopRight;
        m_offset = new Vector2(0, 0);
    }
    
    public virtual void Awake()
    {
        m_started = false;
    }
    
    public virtual void ForceStart()
    {
        // m_started makes every call after the first do nothing, so later camera or screen changes
        // are not picked up.
        if (m_started)
        {
            return;
        }
        // Set before the switch, so an unhandled anchor logs an error once and is never retried.
        m_started = true;
        // Holding a Vector2 drops the world z, so the object keeps its own depth.
        var position = Vector2.zero;
        switch (m_offsetAnchor) {
        case OffsetAnchor.TopLeft:
            position = m_camera.ViewportToWorldPoint(new Vector3(0, 1, 0));
            break;
        case OffsetAnchor.TopRight:
            position = m_camera.ViewportToWorldPoint(new Vector3(1, 1, 0));
            break;
        case OffsetAnchor.Center:
            position = m_camera.ViewportToWorldPoint(new Vector3(0.5f, 0.5f, 0));
            break;
        case OffsetAnchor.BottomLeft:
            position = m_camera.ViewportToWorldPoint(new Vector3(0, 0, 0));
            break;
        case OffsetAnchor.BottomRight:
            position = m_camera.ViewportToWorldPoint(new Vector3(1, 0, 0));
            break;
        default:
            Debug.LogError("Unhandled offset entry!");
            return;
        }
        var transformPosition = this.transform.position;
        // Example: TopRight maps to world (5, 3); an offset of (-1, -0.5) places the object at (4,
        // 2.5).
        transformPosition.x = position.x + m_offset.x;
        this.transform.position = transformPosition;
        transformPosition = this.transform.position;
        transformPosition.y = position.y + m_offset.y;
        this.transform.position = transformPosition;
    }
    
    public virtual void Start()
    {
        ForceStart();
    }
    
    public virtual void Main()
    {
    }
}
