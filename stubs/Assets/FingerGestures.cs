// Small working replacement of the FingerGestures asset: turns finger 0 (the pointer) into its
// finger-down, drag-move and finger-up events, with the move's delta and the time held.
using UnityEngine;

public class FingerGestures : MonoBehaviour
{
    public delegate void FingerDownEventHandler(int fingerIndex, Vector2 fingerPos);
    public delegate void FingerUpEventHandler(int fingerIndex, Vector2 fingerPos, float timeHeldDown);
    public delegate void DragMoveEventHandler(Vector2 fingerPos, Vector2 delta);

    public static event FingerDownEventHandler OnFingerDown;
    public static event FingerUpEventHandler OnFingerUp;
    public static event DragMoveEventHandler OnDragMove;

    bool m_down;
    Vector2 m_lastPosition;
    float m_downTime;

    void Update()
    {
        bool down = Input.GetMouseButton(0);
        Vector2 position = Input.mousePosition;
        if (down && !m_down)
        {
            m_down = true;
            m_downTime = Time.time;
            m_lastPosition = position;
            if (OnFingerDown != null)
                OnFingerDown(0, position);
        }
        else if (down && position != m_lastPosition)
        {
            Vector2 delta = position - m_lastPosition;
            m_lastPosition = position;
            if (OnDragMove != null)
                OnDragMove(position, delta);
        }
        else if (!down && m_down)
        {
            m_down = false;
            if (OnFingerUp != null)
                OnFingerUp(0, m_lastPosition, Time.time - m_downTime);
        }
    }
}
