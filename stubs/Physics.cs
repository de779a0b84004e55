// Plain stand-in of Unity's 2D physics, written from the calls in src/ and example/.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine;

public class Rigidbody2D : Component
{
    public Vector2 velocity;
    public bool isKinematic;
    public float drag, mass = 1;

    public float rotation
    {
        get => transform.rotation.eulerAngles.z;
        set => transform.rotation = Quaternion.Euler(new Vector3(0, 0, value));
    }

    /// <summary>
    /// Velocity changes by force times the frame's Time.deltaTime over mass, where Unity applies a
    /// Force-mode push over its fixed physics step.
    /// </summary>
    public void AddForce(Vector2 force) => velocity += force * (Time.deltaTime / mass);
}

public class Collider2D : Behaviour
{
    public bool isTrigger;
    public Vector2 offset;
    internal virtual Vector2 Size => Vector2.zero;

    internal Vector2[] Corners()
    {
        float x = Size.x / 2, y = Size.y / 2;
        return new[] { new Vector2(-x, -y), new Vector2(x, -y), new Vector2(x, y), new Vector2(-x, y) }
            .Select(corner => (Vector2)transform.TransformPoint(corner + offset)).ToArray();
    }
}

// Scaled by its object's localScale and turned with it.
public class BoxCollider2D : Collider2D
{
    public Vector2 size = new Vector2(1, 1);
    internal override Vector2 Size => size;
}

public class Collision2D
{
    public GameObject gameObject;
}

public struct RaycastHit2D
{
    public Collider2D collider;
    public float distance;
}

public struct LayerMask
{
    static readonly List<string> names = new List<string> { "Default" };

    public static int NameToLayer(string layerName)
    {
        // An unknown name is added as a new layer here, unlike Unity, which returns -1 for a layer
        // that is not defined.
        if (!names.Contains(layerName)) names.Add(layerName);
        return names.IndexOf(layerName);
    }

    public static int GetMask(params string[] layerNames) => layerNames.Sum(n => 1 << NameToLayer(n));
}

public static class Physics2D
{
    static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

    // The first collider on a layer in the mask that the ray meets within distance, marched in steps of 0.01, or none.
    public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
    {
        var colliders = Object.FindObjectsOfType<Collider2D>().Where(c => c.enabled && (layerMask & 1 << c.gameObject.layer) != 0).ToArray();
        direction = direction * (1 / MathF.Sqrt(direction.x * direction.x + direction.y * direction.y));
        for (int step = 0; step * 0.01f <= distance; step++)
            foreach (var c in colliders)
            {
                Vector2 local = (Vector2)c.transform.InverseTransformPoint(origin + direction * (step * 0.01f)) - c.offset;
                if (MathF.Abs(local.x) <= c.Size.x / 2 && MathF.Abs(local.y) <= c.Size.y / 2)
                    return new RaycastHit2D { collider = c, distance = step * 0.01f };
            }
        return new RaycastHit2D();
    }

    internal static void Step()
    {
        foreach (var body in Object.FindObjectsOfType<Rigidbody2D>().Where(b => !b.isKinematic))
        {
            body.velocity = body.velocity * (1 / (1 + Time.deltaTime * body.drag));
            body.transform.position = body.transform.position + (Vector3)(body.velocity * Time.deltaTime);
        }
        var colliders = Object.FindObjectsOfType<Collider2D>().Where(c => c.enabled).ToArray();
        var corners = colliders.Select(c => c.Corners()).ToArray();
        var now = new HashSet<(Collider2D, Collider2D)>();
        for (int i = 0; i < colliders.Length; i++)
            for (int j = i + 1; j < colliders.Length; j++)
            {
                Collider2D a = colliders[i], b = colliders[j];
                if (a.gameObject == b.gameObject || !Overlap(corners[i], corners[j])) continue;
                now.Add((a, b));
                bool first = !touching.Contains((a, b));
                if (!a.isTrigger && !b.isTrigger)
                {
                    // Solid colliders are never pushed apart here, and only OnCollisionEnter2D is
                    // sent, unlike Unity, which separates them and also sends OnCollisionStay2D
                    // and OnCollisionExit2D.
                    if (!first) continue;
                    Engine.Send(a.gameObject, "OnCollisionEnter2D", new Collision2D { gameObject = b.gameObject });
                    Engine.Send(b.gameObject, "OnCollisionEnter2D", new Collision2D { gameObject = a.gameObject });
                    continue;
                }
                foreach (var message in first ? new[] { "OnTriggerEnter2D", "OnTriggerStay2D" } : new[] { "OnTriggerStay2D" })
                {
                    Engine.Send(a.gameObject, message, b);
                    Engine.Send(b.gameObject, message, a);
                }
            }
        touching = now;
    }

    // Two turned boxes overlap unless one of their four edge directions separates them.
    static bool Overlap(Vector2[] a, Vector2[] b)
    {
        foreach (var box in new[] { a, b })
            for (int i = 0; i < 2; i++)
            {
                Vector2 edge = box[i + 1] - box[i];
                Func<Vector2, float> project = p => p.y * edge.x - p.x * edge.y;
                if (a.Max(project) < b.Min(project) || b.Max(project) < a.Min(project)) return false;
            }
        return true;
    }
}
