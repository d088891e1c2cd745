// Stand-in for the Unity engine: an orthographic Camera looking along +z, Ray, RaycastHit and Physics.Raycast against BoxColliders.
using System;
using System.Linq;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        public bool orthographic;
        public float orthographicSize = 5f;
        public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
        public float depth;
        public float nearClipPlane = 0.3f;
        public RenderTexture targetTexture;

        public static Camera main
        {
            get
            {
                return Engine.objects
                    .Where(go => !go.destroyed && go.activeInHierarchy && go.tag == "MainCamera")
                    .Select(go => go.GetComponent<Camera>())
                    .FirstOrDefault(c => c != null && c.enabled);
            }
        }

        public int pixelWidth
        {
            get { return targetTexture != null ? targetTexture.width : Screen.width; }
        }

        public int pixelHeight
        {
            get { return targetTexture != null ? targetTexture.height : Screen.height; }
        }

        public float aspect
        {
            get { return (float)pixelWidth / pixelHeight; }
        }

        public void CopyFrom(Camera other)
        {
            orthographic = other.orthographic;
            orthographicSize = other.orthographicSize;
            backgroundColor = other.backgroundColor;
            depth = other.depth;
            nearClipPlane = other.nearClipPlane;
            targetTexture = other.targetTexture;
            transform.position = other.transform.position;
            transform.rotation = other.transform.rotation;
            gameObject.layer = other.gameObject.layer;
        }

        /// <summary>
        /// Always orthographic and ignoring rotation, so screen.z is measured along world z; Unity
        /// uses a perspective projection when orthographic is off. The centre of a 1080x1920
        /// screen, (540, 960), maps to the camera's own x and y.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 screen)
        {
            var p = transform.position;
            return new Vector3(
                p.x + (screen.x / pixelWidth - 0.5f) * 2 * orthographicSize * aspect,
                p.y + (screen.y / pixelHeight - 0.5f) * 2 * orthographicSize,
                p.z + screen.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 world)
        {
            var p = transform.position;
            return new Vector3(
                ((world.x - p.x) / (2 * orthographicSize * aspect) + 0.5f) * pixelWidth,
                ((world.y - p.y) / (2 * orthographicSize) + 0.5f) * pixelHeight,
                world.z - p.z);
        }

        public Ray ScreenPointToRay(Vector3 screen)
        {
            // The ray always runs along world +z; for a perspective camera Unity casts it from the
            // camera through the point.
            return new Ray(ScreenToWorldPoint(new Vector3(screen.x, screen.y, nearClipPlane)), Vector3.forward);
        }

        // A plain renderer: the target is filled with the background colour.
        public void Render()
        {
            if (targetTexture != null)
            {
                Array.Fill(targetTexture.pixels, (Color32)backgroundColor);
            }
        }
    }

    public struct Ray
    {
        public Vector3 origin;
        public Vector3 direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction.normalized;
        }

        public Vector3 GetPoint(float distance)
        {
            return origin + direction * distance;
        }
    }

    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 point;
        public float distance;

        public Transform transform
        {
            get { return collider != null ? collider.transform : null; }
        }
    }

    public class Collider : Component
    {
    }

    public sealed class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
    }

    public static class Physics
    {
        // Nearest BoxCollider of an active object that the ray enters within maxDistance; colliders
        // holding the origin are not hit.
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity)
        {
            hitInfo = new RaycastHit();
            bool found = false;
            foreach (var go in Engine.objects.ToArray())
            {
                if (go.destroyed || !go.activeInHierarchy)
                {
                    continue;
                }
                foreach (var box in go.GetComponents<BoxCollider>())
                {
                    // Boxes are taken axis-aligned here, so rotation is ignored, and no layer is
                    // skipped; Unity tests the rotated box and by default skips the Ignore Raycast
                    // layer.
                    var scale = box.transform.lossyScale;
                    var center = box.transform.position + Vector3.Scale(scale, box.center);
                    var half = Vector3.Scale(scale, box.size) / 2;
                    float distance;
                    if (Enter(ray, center - Abs(half), center + Abs(half), out distance) && distance <= maxDistance && (!found || distance < hitInfo.distance))
                    {
                        found = true;
                        hitInfo.collider = box;
                        hitInfo.distance = distance;
                        hitInfo.point = ray.GetPoint(distance);
                    }
                }
            }
            return found;
        }

        private static Vector3 Abs(Vector3 v)
        {
            return new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z));
        }

        private static bool Enter(Ray ray, Vector3 min, Vector3 max, out float distance)
        {
            float near = float.NegativeInfinity;
            float far = float.PositiveInfinity;
            float[] o = { ray.origin.x, ray.origin.y, ray.origin.z };
            float[] d = { ray.direction.x, ray.direction.y, ray.direction.z };
            float[] lo = { min.x, min.y, min.z };
            float[] hi = { max.x, max.y, max.z };
            for (int i = 0; i < 3; i++)
            {
                if (d[i] == 0)
                {
                    if (o[i] < lo[i] || o[i] > hi[i])
                    {
                        distance = 0;
                        return false;
                    }
                    continue;
                }
                float t1 = (lo[i] - o[i]) / d[i];
                float t2 = (hi[i] - o[i]) / d[i];
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            distance = near;
            return near <= far && near >= 0;
        }
    }
}
