// Stand-in for Unity's cameras, renderers, particles and physics (UnityEngine). Nothing is drawn:
// the example's `look` prints what a camera would show, and ray casts test axis-aligned boxes.
using System;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public bool orthographic;
        public float orthographicSize = 5f;
        public float fieldOfView = 60f;
        public Rect rect = new Rect(0, 0, 1, 1);
        public float depth;
        public int cullingMask = -1;

        public static Camera main
        {
            get
            {
                GameObject go = Engine.LiveObjects().FirstOrDefault(o => o.m_active && o.tag == "MainCamera" && o.GetComponent<Camera>() != null && o.GetComponent<Camera>().enabled);
                return go == null ? null : go.GetComponent<Camera>();
            }
        }

        public Rect pixelRect { get { return new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height); } }
        public float aspect { get { return pixelRect.width / pixelRect.height; } }
        float HalfHeightAt(float distance) { return orthographic ? orthographicSize : (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * distance; }

        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            float halfHeight = HalfHeightAt(v.z);
            Vector3 local = new Vector3((v.x * 2f - 1f) * halfHeight * aspect, (v.y * 2f - 1f) * halfHeight, v.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Rect r = pixelRect;
            return ViewportToWorldPoint(new Vector3((p.x - r.x) / r.width, (p.y - r.y) / r.height, p.z));
        }

        public Vector3 WorldToScreenPoint(Vector3 w)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (w - transform.position);
            float halfHeight = HalfHeightAt(local.z);
            Rect r = pixelRect;
            float vx = local.x / (halfHeight * aspect) * 0.5f + 0.5f;
            float vy = local.y / halfHeight * 0.5f + 0.5f;
            return new Vector3(r.x + vx * r.width, r.y + vy * r.height, local.z);
        }

        public Ray ScreenPointToRay(Vector3 p)
        {
            if (orthographic)
                return new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, 0f)), transform.forward);
            return new Ray(transform.position, ScreenToWorldPoint(new Vector3(p.x, p.y, 1f)) - transform.position);
        }
    }

    public class Material
    {
        public Color color = Color.white;
        public Vector2 mainTextureOffset;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material material = new Material();
        internal override void OnCloned()
        {
            material = new Material { color = material.color, mainTextureOffset = material.mainTextureOffset };
        }
    }

    public class MeshRenderer : Renderer { }

    public class ParticleEmitter : Component
    {
        public float minSize, maxSize;
        public Vector3 rndVelocity;

        /// <summary>Shows the burst where the emitter stands.</summary>
        public void Emit()
        {
            // Only a line of text is printed and no particles exist, and rndVelocity takes no
            // part, unlike Unity, where Emit spawns particles that then live and move.
            Engine.Print(string.Format("Burst: {0} at {1}, size {2:0.##} to {3:0.##}", name, transform.position, minSize, maxSize));
        }
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public Vector3 center;
        public Vector3 size = Vector3.one;
        /// <summary>
        /// The box ignores the object's rotation and scale and the collider's shape, unlike Unity,
        /// whose bounds enclose the collider as turned and scaled in the world.
        /// </summary>
        public Bounds bounds { get { return new Bounds(transform.position + center, size); } }
    }

    public class BoxCollider : Collider { }

    public class CharacterController : Collider
    {
        /// <summary>Moves the object by the vector; nothing blocks it here.</summary>
        public void Move(Vector3 motion) { transform.position = transform.position + motion; }
    }

    public static class Physics
    {
        /// <summary>The nearest hit among the enabled colliders of active objects in the layer mask.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
        {
            hitInfo = new RaycastHit();
            float best = float.PositiveInfinity;
            foreach (GameObject go in Engine.LiveObjects())
            {
                if (!go.m_active || (layerMask & (1 << go.layer)) == 0)
                    continue;
                foreach (Collider c in go.m_components.OfType<Collider>())
                {
                    float t;
                    if (c.enabled && Hit(ray, c.bounds, out t) && t <= distance && t < best)
                    {
                        best = t;
                        hitInfo = new RaycastHit { collider = c, distance = t, point = ray.GetPoint(t) };
                    }
                }
            }
            return hitInfo.collider != null;
        }

        static bool Hit(Ray ray, Bounds b, out float t)
        {
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            float[] o = { ray.origin.x, ray.origin.y, ray.origin.z };
            float[] d = { ray.direction.x, ray.direction.y, ray.direction.z };
            float[] min = { b.min.x, b.min.y, b.min.z };
            float[] max = { b.max.x, b.max.y, b.max.z };
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-8f)
                {
                    if (o[i] < min[i] || o[i] > max[i]) { t = 0; return false; }
                    continue;
                }
                float t1 = (min[i] - o[i]) / d[i], t2 = (max[i] - o[i]) / d[i];
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            // A ray that starts inside a box hits it at distance 0 here, unlike Unity, whose
            // Raycast does not detect colliders that contain the ray's origin.
            t = Math.Max(near, 0f);
            return near <= far && far >= 0f;
        }
    }
}
