// Stand-in for the Unity engine's physics and camera (UnityEngine): rigid bodies that only hold
// their state (nothing integrates), axis-aligned box colliders, raycasts against them, and an
// orthographic camera looking along +z.
using System;
using System.Linq;

namespace UnityEngine
{
    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0,
        FreezePositionZ = 1,
        FreezeRotationX = 2,
        FreezeRotationY = 4,
        FreezeRotation = 8
    }

    public enum ForceMode
    {
        VelocityChange
    }

    public class Rigidbody : Component
    {
        public Vector3 linearVelocity;
        public Vector3 angularVelocity;
        public bool useGravity = true;
        public bool isKinematic;
        public RigidbodyConstraints constraints;

        public Quaternion rotation => transform.rotation;

        public void MovePosition(Vector3 position) => transform.position = position;

        public void MoveRotation(Quaternion rot) => transform.rotation = rot;

        public void AddForce(Vector3 force, ForceMode mode) => linearVelocity += force;
    }

    public class Collider : Component
    {
        public bool isTrigger;
    }

    /// <summary>An axis-aligned box of this size, centred on the transform.</summary>
    public class BoxCollider : Collider
    {
        public Vector3 size = new Vector3(1, 1, 1);

        private Vector3 Min => transform.position - size / 2;
        private Vector3 Max => transform.position + size / 2;

        internal bool Overlaps(BoxCollider other)
        {
            Vector3 min = Min, max = Max, otherMin = other.Min, otherMax = other.Max;
            return Enumerable.Range(0, 3).All(i => min[i] < otherMax[i] && otherMin[i] < max[i]);
        }

        /// <summary>Where the ray enters the box; a box that holds the origin is not hit.</summary>
        internal bool Entry(Vector3 origin, Vector3 direction, out float distance)
        {
            Vector3 min = Min, max = Max;
            float near = 0, far = float.PositiveInfinity;
            bool inside = true;
            for (int i = 0; i < 3; i++)
            {
                inside &= min[i] < origin[i] && origin[i] < max[i];
                if (direction[i] == 0)
                {
                    if (origin[i] < min[i] || origin[i] > max[i]) far = -1;
                    continue;
                }
                float t1 = (min[i] - origin[i]) / direction[i], t2 = (max[i] - origin[i]) / direction[i];
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            distance = near;
            return !inside && near <= far;
        }
    }

    public class Collision
    {
        public Collision(GameObject other) => gameObject = other;

        /// <summary>The object that was hit.</summary>
        public GameObject gameObject { get; }
    }

    public struct Ray
    {
        public Vector3 origin, direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction;
        }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Transform transform;
    }

    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask) =>
            Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);

        /// <summary>The nearest box on the mask's layers within the distance; the direction is a unit vector.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            float nearest = maxDistance;
            bool hit = false;
            foreach (BoxCollider box in EngineHost.Live<BoxCollider>())
            {
                if ((layerMask & (1 << box.gameObject.layer)) == 0 || !box.Entry(origin, direction, out float distance) || distance > nearest) continue;
                nearest = distance;
                hit = true;
                hitInfo = new RaycastHit { point = origin + direction * distance, transform = box.transform };
            }
            return hit;
        }
    }

    /// <summary>Orthographic, looking along +z, on a screen of 800 by 600 pixels.</summary>
    public class Camera : Component
    {
        public float orthographicSize = 5;

        public int pixelWidth => 800;
        public int pixelHeight => 600;

        public static Camera main => EngineHost.Live<Camera>().FirstOrDefault(c => c.CompareTag("MainCamera"));

        private float UnitsPerPixel => 2 * orthographicSize / pixelHeight;

        /// <summary>z is the distance ahead of the camera.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position) =>
            transform.position + new Vector3((position.x - pixelWidth / 2f) * UnitsPerPixel, (position.y - pixelHeight / 2f) * UnitsPerPixel, position.z);

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 offset = position - transform.position;
            return new Vector3(offset.x / UnitsPerPixel + pixelWidth / 2f, offset.y / UnitsPerPixel + pixelHeight / 2f, offset.z);
        }

        public Ray ScreenPointToRay(Vector3 position) => new Ray(ScreenToWorldPoint(new Vector3(position.x, position.y, 0)), Vector3.forward);
    }
}
