// Stand-in for the Unity engine's physics and camera: sphere and box colliders, raycasts with
// layer masks, trigger enter messages, and an orthographic camera's screen/world mapping.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct LayerMask
    {
        public int value;
        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
    }

    public struct RaycastHit
    {
        public Vector3 point, normal;
        public float distance;
        public Collider collider;
        public Rigidbody rigidbody => collider == null ? null : collider.GetComponent<Rigidbody>();
    }

    /// <summary>
    /// Nothing is simulated: unlike Unity's Rigidbody, this one never moves its object or applies
    /// gravity, and only serves as the condition for trigger messages.
    /// </summary>
    public class Rigidbody : Component { }

    public abstract class Collider : Component
    {
        public bool isTrigger;
        public abstract Bounds bounds { get; }
        internal abstract bool Raycast(Ray ray, out RaycastHit hit);
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;

        internal Vector3 worldCenter => transform.TransformPoint(center);
        internal float worldRadius
        {
            get { Vector3 s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z))); }
        }

        public override Bounds bounds => new Bounds(worldCenter, Vector3.one * (2 * worldRadius));

        // Like Unity, a ray that starts inside the sphere does not hit it.
        internal override bool Raycast(Ray ray, out RaycastHit hit)
        {
            hit = new RaycastHit();
            Vector3 oc = ray.origin - worldCenter;
            float b = Vector3.Dot(oc, ray.direction), c = Vector3.Dot(oc, oc) - worldRadius * worldRadius;
            float disc = b * b - c;
            if (disc < 0 || c < 0) return false;
            float t = -b - (float)Math.Sqrt(disc);
            if (t < 0) return false;
            hit.point = ray.GetPoint(t);
            hit.normal = (hit.point - worldCenter).normalized;
            hit.distance = t;
            return true;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        IEnumerable<Vector3> Corners()
        {
            for (int i = 0; i < 8; i++)
                yield return transform.TransformPoint(center + Vector3.Scale(size / 2,
                    new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1)));
        }

        public override Bounds bounds
        {
            get
            {
                var b = new Bounds(transform.TransformPoint(center), Vector3.zero);
                foreach (var p in Corners()) b.Encapsulate(p);
                return b;
            }
        }

        // Slab test in the box's own space.
        internal override bool Raycast(Ray ray, out RaycastHit hit)
        {
            hit = new RaycastHit();
            Vector3 o = transform.InverseTransformPoint(ray.origin) - center;
            Vector3 d = transform.InverseTransformPoint(ray.origin + ray.direction) - center - o;
            float[] oa = { o.x, o.y, o.z }, da = { d.x, d.y, d.z }, ha = { size.x / 2, size.y / 2, size.z / 2 };
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            int axis = 0;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(da[i]) < 1e-9f)
                {
                    if (Math.Abs(oa[i]) > ha[i]) return false;
                    continue;
                }
                float t1 = (-ha[i] - oa[i]) / da[i], t2 = (ha[i] - oa[i]) / da[i];
                if (t1 > t2) (t1, t2) = (t2, t1);
                if (t1 > near) { near = t1; axis = i; }
                far = Math.Min(far, t2);
            }
            if (near > far || near < 0) return false;
            float[] n = new float[3];
            n[axis] = da[axis] > 0 ? -1 : 1;
            hit.point = ray.GetPoint(near);
            hit.normal = (transform.rotation * new Vector3(n[0], n[1], n[2])).normalized;
            hit.distance = near;
            return true;
        }
    }

    public static class Physics
    {
        static readonly HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        static Collider[] Colliders() => Host.objects.Where(o => o.activeInHierarchy)
            .SelectMany(o => o.components.OfType<Collider>()).ToArray();

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            bool found = false;
            foreach (var c in Colliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0 || !c.Raycast(ray, out RaycastHit hit)) continue;
                if (hit.distance > maxDistance || found && hit.distance >= hitInfo.distance) continue;
                hit.collider = c;
                hitInfo = hit;
                found = true;
            }
            return found;
        }

        static bool Overlap(Collider a, Collider b)
        {
            if (a is SphereCollider s && b is SphereCollider t)
                return Vector3.Distance(s.worldCenter, t.worldCenter) <= s.worldRadius + t.worldRadius;
            // Any pair that is not two spheres is compared by axis-aligned bounds, so a rotated
            // box, or a box beside a sphere, can count as touching where Unity's exact shapes
            // would not.
            return a.bounds.Intersects(b.bounds);
        }

        // A trigger that starts overlapping a collider with a Rigidbody on either side sends
        // OnTriggerEnter to both objects, once until they part.
        internal static void Step()
        {
            // Only OnTriggerEnter is ever sent, whereas Unity also sends OnTriggerStay,
            // OnTriggerExit and collision messages for non-trigger pairs.
            var all = Colliders();
            touching.RemoveWhere(p => !all.Contains(p.Item1) || !all.Contains(p.Item2));
            for (int i = 0; i < all.Length; i++)
                for (int j = 0; j < all.Length; j++)
                {
                    Collider a = all[i], b = all[j];
                    if (!a.isTrigger || a.gameObject == b.gameObject || b.isTrigger && j < i) continue;
                    if (a.GetComponent<Rigidbody>() == null && b.GetComponent<Rigidbody>() == null) continue;
                    if (!Overlap(a, b)) { touching.Remove((a, b)); continue; }
                    if (!touching.Add((a, b))) continue;
                    Host.SendTrigger(a.gameObject, b);
                    Host.SendTrigger(b.gameObject, a);
                }
        }
    }

    // An orthographic camera looking along its forward; orthographicSize is half the view height.
    public class Camera : Component
    {
        public float orthographicSize = 5;
        float halfWidth => orthographicSize * Screen.width / Screen.height;

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            return new Vector3((l.x / halfWidth + 1) / 2 * Screen.width, (l.y / orthographicSize + 1) / 2 * Screen.height, l.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 s)
        {
            var l = new Vector3((s.x / Screen.width * 2 - 1) * halfWidth, (s.y / Screen.height * 2 - 1) * orthographicSize, s.z);
            return transform.position + transform.rotation * l;
        }

        public Ray ScreenPointToRay(Vector3 s) => new Ray(ScreenToWorldPoint(new Vector3(s.x, s.y, 0)), transform.forward);
    }
}
