// Stand-in for UnityEngine's Transform, Camera, Physics raycasts against box colliders, layers,
// pointer input and the screen. Written from the game's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using N = System.Numerics;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        internal N.Quaternion localRotation = N.Quaternion.Identity;
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;

        /// <summary>Setting it keeps the local position, rotation and scale.</summary>
        public Transform parent
        {
            get { return parentTransform; }
            set
            {
                // Unity's parent setter keeps the world position, rotation and scale by changing
                // the local values. This stub leaves the local values as they were, so the child
                // jumps along with its new parent.
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
            }
        }

        internal void CopyLocal(Transform source)
        {
            localPosition = source.localPosition;
            localRotation = source.localRotation;
            localScale = source.localScale;
        }

        internal N.Quaternion rotation { get { return parent == null ? localRotation : parent.rotation * localRotation; } }

        internal N.Matrix4x4 World
        {
            get
            {
                var local = N.Matrix4x4.CreateScale(localScale.N) * N.Matrix4x4.CreateFromQuaternion(localRotation) * N.Matrix4x4.CreateTranslation(localPosition.N);
                return parent == null ? local : local * parent.World;
            }
        }

        public Vector3 position
        {
            get { return Vector3.From(World.Translation); }
            set
            {
                N.Matrix4x4 inverse;
                localPosition = parent == null || !N.Matrix4x4.Invert(parent.World, out inverse) ? value : Vector3.From(N.Vector3.Transform(value.N, inverse));
            }
        }

        /// <summary>Degrees applied z, then x, then y; read back in [0, 360).</summary>
        public Vector3 eulerAngles
        {
            get
            {
                var q = rotation;
                var ex = N.Vector3.Transform(N.Vector3.UnitX, q);
                var ey = N.Vector3.Transform(N.Vector3.UnitY, q);
                var ez = N.Vector3.Transform(N.Vector3.UnitZ, q);
                float x = (float)Math.Asin(Math.Clamp(-ez.Y, -1f, 1f));
                bool gimbal = Math.Abs(ez.Y) > 0.9999f;
                float y = gimbal ? Mathf.Atan2(-ex.Z, ex.X) : Mathf.Atan2(ez.X, ez.Z);
                float z = gimbal ? 0 : Mathf.Atan2(ex.Y, ey.Y);
                return new Vector3(Degrees(x), Degrees(y), Degrees(z));
            }
            set
            {
                var q = N.Quaternion.CreateFromYawPitchRoll(value.y * Mathf.Deg2Rad, value.x * Mathf.Deg2Rad, value.z * Mathf.Deg2Rad);
                localRotation = parent == null ? q : N.Quaternion.Inverse(parent.rotation) * q;
            }
        }

        static float Degrees(float radians)
        {
            float d = radians * Mathf.Rad2Deg % 360;
            if (d < 0) d += 360;
            return d > 359.9999f ? 0 : d;
        }

        /// <summary>Setting it turns the transform to look along the value, with no roll.</summary>
        public Vector3 forward
        {
            get { return TransformDirection(Vector3.forward); }
            set
            {
                var d = value.normalized;
                eulerAngles = new Vector3(-(float)Math.Asin(d.y) * Mathf.Rad2Deg, Mathf.Atan2(d.x, d.z) * Mathf.Rad2Deg, 0);
            }
        }

        internal Vector3 TransformDirection(Vector3 v) { return Vector3.From(N.Vector3.Transform(v.N, rotation)); }

        public int childCount { get { return children.Count; } }

        public Transform GetChild(int index) { return children[index]; }

        public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }

        /// <summary>Moves along the transform's own axes.</summary>
        public void Translate(Vector3 translation) { position += TransformDirection(translation); }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60, nearClipPlane = 0.3f, orthographicSize = 5;
        public bool orthographic;

        public float aspect { get { return (float)Screen.width / Screen.height; } }

        public static Camera main
        {
            get { return Engine.objects.Where(g => g.activeInHierarchy && g.tag == "MainCamera").Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null); }
        }

        /// <summary>Half the view's width and height at one unit's depth (perspective) or in units (orthographic).</summary>
        Vector2 Half
        {
            get
            {
                float h = orthographic ? orthographicSize : Mathf.Tan(fieldOfView * Mathf.Deg2Rad / 2);
                return new Vector2(h * aspect, h);
            }
        }

        public Ray ScreenPointToRay(Vector3 point)
        {
            var half = Half;
            float nx = (point.x / Screen.width * 2 - 1) * half.x, ny = (point.y / Screen.height * 2 - 1) * half.y;
            if (orthographic)
                return new Ray(transform.position + transform.TransformDirection(new Vector3(nx, ny, nearClipPlane)), transform.forward);
            var direction = transform.TransformDirection(new Vector3(nx, ny, 1));
            return new Ray(transform.position + direction * nearClipPlane, direction);
        }

        public Vector3 WorldToScreenPoint(Vector3 point)
        {
            var local = Vector3.From(N.Vector3.Transform((point - transform.position).N, N.Quaternion.Inverse(transform.rotation)));
            var half = Half;
            float depth = orthographic ? 1 : local.z;
            return new Vector3((local.x / depth / half.x + 1) / 2 * Screen.width, (local.y / depth / half.y + 1) / 2 * Screen.height, local.z);
        }
    }

    public class Collider : Component { }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        internal bool Hit(Ray ray, out float distance)
        {
            distance = 0;
            N.Matrix4x4 inverse;
            if (!N.Matrix4x4.Invert(transform.World, out inverse)) return false;
            var o = N.Vector3.Transform(ray.origin.N, inverse);
            var d = N.Vector3.TransformNormal(ray.direction.N, inverse);
            float[] origin = { o.X, o.Y, o.Z }, dir = { d.X, d.Y, d.Z };
            float[] low = { center.x - size.x / 2, center.y - size.y / 2, center.z - size.z / 2 };
            float[] high = { center.x + size.x / 2, center.y + size.y / 2, center.z + size.z / 2 };
            float near = 0, far = float.MaxValue;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(dir[i]) < 1e-9f)
                {
                    if (origin[i] < low[i] || origin[i] > high[i]) return false;
                    continue;
                }
                float t1 = (low[i] - origin[i]) / dir[i], t2 = (high[i] - origin[i]) / dir[i];
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
                if (near > far) return false;
            }
            distance = near;
            return true;
        }
    }

    public struct RaycastHit
    {
        public Collider collider;
        public float distance;
    }

    public static class Physics
    {
        /// <summary>The nearest active box collider on a layer in the mask.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default(RaycastHit);
            // Only BoxCollider components are cast against, whereas Unity tests every collider
            // type. Because Hit starts near at 0, a ray whose origin lies inside a box hits it at
            // distance 0. Unity does not detect a collider that contains the ray's origin.
            foreach (var box in Engine.Active<BoxCollider>().Where(b => (layerMask & 1 << b.gameObject.layer) != 0))
            {
                float distance;
                if (box.Hit(ray, out distance) && distance <= maxDistance && (hitInfo.collider == null || distance < hitInfo.distance))
                    hitInfo = new RaycastHit { collider = box, distance = distance };
            }
            return hitInfo.collider != null;
        }
    }

    public struct LayerMask
    {
        static readonly List<string> names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null };
        int mask;

        public static implicit operator int(LayerMask m) { return m.mask; }
        public static implicit operator LayerMask(int value) { return new LayerMask { mask = value }; }

        /// <summary>Built-in names, and each new name the next free layer, as the project's tag manager would.</summary>
        public static int NameToLayer(string layerName)
        {
            // Unity returns -1 for a name that no layer has, but here an unknown name never fails.
            if (!names.Contains(layerName)) names.Add(layerName);
            return names.IndexOf(layerName);
        }
    }

    public static class Input
    {
        internal static bool down, up;

        public static Vector3 mousePosition { get; internal set; }

        /// <summary>
        /// Only button 0 can report true here, while Unity also reports the right (1) and middle
        /// (2) buttons.
        /// </summary>
        public static bool GetMouseButtonDown(int button) { return button == 0 && down; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && up; }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1080 by 1920 in this stub, where Unity reports the current screen or window
        /// size in pixels.
        /// </summary>
        public static int width { get { return 1080; } }
        public static int height { get { return 1920; } }
        public static int sleepTimeout { get; set; }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }
}
