// Stand-in for Unity's physics, in a plain form: box colliders with bounds, Physics.Raycast and
// CheckSphere against them, and Rigidbody velocity integrated each fixed step over a floor at y = 0.
using System;
using System.Linq;

namespace UnityEngine;

public enum ForceMode
{
    Force,
    Impulse,
}

public enum QueryTriggerInteraction
{
    UseGlobal,
    Ignore,
    Collide,
}

public static class LayerMask
{
    private static readonly string[] s_Layers = { "Default", "TransparentFX", "Ignore Raycast", "Triggers" };

    /// <summary>
    /// A name missing from the four layers above sets bit 0, the Default layer, in this stub,
    /// unlike Unity, which leaves an unknown layer name out of the mask.
    /// </summary>
    public static int GetMask(params string[] layerNames) => layerNames.Aggregate(0, (mask, name) => mask | (1 << Math.Max(0, Array.IndexOf(s_Layers, name))));
}

public class Collider : Component
{
    public Vector3 size = new Vector3(1f, 1f, 1f);
    public bool isTrigger;
    public int layer;

    internal bool Contains(Vector3 point, float margin)
    {
        Vector3 center = transform.position;
        return Math.Abs(point.x - center.x) <= size.x / 2f + margin
            && Math.Abs(point.y - center.y) <= size.y / 2f + margin
            && Math.Abs(point.z - center.z) <= size.z / 2f + margin;
    }
}

public struct RaycastHit
{
    public Collider collider { get; internal set; }
}

public static class Physics
{
    private static System.Collections.Generic.IEnumerable<Collider> Colliders(int layerMask, QueryTriggerInteraction query)
    {
        return GameObject.All.Where(gameObject => gameObject.activeInHierarchy)
            .SelectMany(gameObject => gameObject.GetComponents<Collider>())
            .Where(collider => (layerMask & (1 << collider.layer)) != 0 && (!collider.isTrigger || query == QueryTriggerInteraction.Collide));
    }

    public static bool CheckSphere(Vector3 position, float radius, int layerMask, QueryTriggerInteraction query)
    {
        return Colliders(layerMask, query).Any(collider => collider.Contains(position, radius));
    }

    public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask, QueryTriggerInteraction query)
    {
        return Raycast(origin, direction, out _, maxDistance, layerMask, query);
    }

    /// <summary>
    /// Steps along the ray in 5 cm steps and reports the first collider it enters.
    /// </summary>
    public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance, int layerMask, QueryTriggerInteraction query)
    {
        var colliders = Colliders(layerMask, query).ToList();
        Vector3 step = direction * (1f / Math.Max(direction.magnitude, 1e-6f));
        for (float distance = 0f; distance <= maxDistance; distance += 0.05f)
        {
            // A collider that already holds the origin is reported at distance 0 in this stub,
            // unlike Unity, whose raycasts do not detect colliders the ray starts inside.
            Collider found = colliders.FirstOrDefault(collider => collider.Contains(origin + step * distance, 0f));
            if (found != null)
            {
                hit = new RaycastHit { collider = found };
                return true;
            }
        }

        hit = default;
        return false;
    }
}

public class Rigidbody : Component
{
    public Vector3 velocity;
    public Vector3 angularVelocity;
    public float mass = 1f;
    public bool isKinematic;
    public bool useGravity = true;

    public void AddForce(Vector3 force, ForceMode mode)
    {
        velocity += force * ((mode == ForceMode.Force ? Time.fixedDeltaTime : 1f) / mass);
    }

    public void AddTorque(Vector3 torque, ForceMode mode)
    {
        // Torque is divided by mass in this stub, not by the inertia tensor as Unity does.
        angularVelocity += torque * ((mode == ForceMode.Force ? Time.fixedDeltaTime : 1f) / mass);
    }

    internal void Integrate(float dt)
    {
        if (isKinematic)
        {
            return;
        }

        if (useGravity)
        {
            velocity += Vector3.down * (9.81f * dt);
        }

        Vector3 position = transform.position + velocity * dt;
        if (position.y < 0f)
        {
            position.y = 0f;
            velocity.y = Math.Max(0f, velocity.y);
        }

        transform.position = position;
    }
}
