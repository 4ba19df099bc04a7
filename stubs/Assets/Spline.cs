// Small working replacement of the spline package's Spline component: a path of straight pieces
// through its node transforms, in order, measured by length.
using UnityEngine;

public class Spline : MonoBehaviour
{
    public Transform[] nodes;

    public float Length
    {
        get
        {
            float length = 0f;
            for (int i = 1; i < nodes.Length; i++)
                length += Vector3.Distance(nodes[i - 1].position, nodes[i].position);
            return length;
        }
    }

    /// <summary>The piece that the point t of the way along the path lies on, and how far along it.</summary>
    int Locate(float t, out float along)
    {
        float remaining = Mathf.Clamp01(t) * Length;
        for (int i = 1; i < nodes.Length; i++)
        {
            float piece = Vector3.Distance(nodes[i - 1].position, nodes[i].position);
            if (remaining <= piece || i == nodes.Length - 1)
            {
                along = piece > 0f ? Mathf.Clamp01(remaining / piece) : 0f;
                return i;
            }
            remaining -= piece;
        }
        along = 0f;
        return 1;
    }

    public Vector3 GetPositionOnSpline(float param)
    {
        float along;
        int i = Locate(param, out along);
        return Vector3.Lerp(nodes[i - 1].position, nodes[i].position, along);
    }

    public Quaternion GetOrientationOnSpline(float param)
    {
        float along;
        int i = Locate(param, out along);
        return Quaternion.LookRotation(nodes[i].position - nodes[i - 1].position);
    }
}
