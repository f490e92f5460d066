// stand-in for the Unity engine: rigid bodies, sphere and axis-aligned box colliders, and the sphere cast
using System;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode
    {
        Impulse
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public bool isKinematic;
        public float drag;
        public float mass = 1f;

        public void AddForce(Vector3 force, ForceMode mode)
        {
            // The velocity changes even on a kinematic body, unlike Unity, where forces do not
            // move kinematic bodies.
            velocity += force / mass;
        }
    }

    public abstract class Collider : Component
    {
        public bool isTrigger;

        // stands for the bounciness of the collider's physic material
        public float bounciness;

        public abstract Bounds bounds { get; }

        // the point of the collider nearest to the given point, the point itself when inside
        internal abstract Vector3 ClosestPoint(Vector3 point);

        internal bool Overlaps(Vector3 center, float radius) => Vector3.Distance(center, ClosestPoint(center)) < radius;
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;

        public override Bounds bounds => new Bounds(transform.position, Vector3.one * (2f * radius));

        internal override Vector3 ClosestPoint(Vector3 point)
        {
            Vector3 offset = point - transform.position;
            return offset.magnitude <= radius ? point : transform.position + offset.normalized * radius;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;

        public override Bounds bounds => new Bounds(transform.position, size);

        internal override Vector3 ClosestPoint(Vector3 point)
        {
            Bounds box = bounds;
            for (int i = 0; i < 3; i++)
            {
                point[i] = Math.Clamp(point[i], box.center[i] - box.extents[i], box.center[i] + box.extents[i]);
            }
            return point;
        }
    }

    public class Collision
    {
        public Transform transform { get; }

        internal Collision(Transform other)
        {
            transform = other;
        }
    }

    public static class Physics
    {
        // the nearest collider that a sphere swept along the ray meets, skipping triggers and what it overlaps at its start
        public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit { distance = float.MaxValue };
            // Triggers are always skipped here, unlike Unity, where a sphere cast hits triggers by
            // default.
            foreach (Collider collider in Engine.Colliders().Where(c => !c.isTrigger && !c.Overlaps(ray.origin, radius)))
            {
                float distance;
                Vector3 normal;
                if (collider is SphereCollider sphere)
                {
                    // the centre of the swept sphere touches the sphere grown by its radius
                    Vector3 offset = ray.origin - sphere.transform.position;
                    float b = Vector3.Dot(offset, ray.direction);
                    float c = Vector3.Dot(offset, offset) - (sphere.radius + radius) * (sphere.radius + radius);
                    float discriminant = b * b - c;
                    if (discriminant < 0)
                    {
                        continue;
                    }
                    distance = -b - (float)Math.Sqrt(discriminant);
                    normal = (ray.GetPoint(distance) - sphere.transform.position).normalized;
                }
                else
                {
                    // the box grown by the radius, entered through one of its faces
                    Bounds box = collider.bounds;
                    distance = float.MinValue;
                    float exit = float.MaxValue;
                    normal = Vector3.zero;
                    for (int i = 0; i < 3; i++)
                    {
                        float min = box.center[i] - box.extents[i] - radius, max = box.center[i] + box.extents[i] + radius;
                        if (Math.Abs(ray.direction[i]) < 1e-6f)
                        {
                            if (ray.origin[i] < min || ray.origin[i] > max) exit = float.MinValue;
                            continue;
                        }
                        float t1 = (min - ray.origin[i]) / ray.direction[i], t2 = (max - ray.origin[i]) / ray.direction[i];
                        exit = Math.Min(exit, Math.Max(t1, t2));
                        if (Math.Min(t1, t2) > distance)
                        {
                            distance = Math.Min(t1, t2);
                            normal = Vector3.zero;
                            normal[i] = -Math.Sign(ray.direction[i]);
                        }
                    }
                    if (distance > exit)
                    {
                        continue;
                    }
                }
                if (distance >= 0 && distance <= maxDistance && distance < hitInfo.distance)
                {
                    hitInfo = new RaycastHit { distance = distance, normal = normal, point = ray.GetPoint(distance) - normal * radius, transform = collider.transform };
                }
            }
            return hitInfo.transform != null;
        }
    }
}
