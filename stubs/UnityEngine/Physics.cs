// Stand-in for Unity's 3D physics, plain: bodies move by velocity and gravity, colliders are
// axis-aligned boxes, and a pair that starts to overlap sends OnTriggerEnter or OnCollisionEnter
// once to the scripts of both objects. There is no collision response.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Rigidbody : Component
    {
        [NonSerialized] Vector3 m_Force;
        public Vector3 velocity { get; set; }
        public bool useGravity { get; set; } = true;

        // ForceMode.Force: applied over the next physics step.
        public void AddForce(Vector3 force) { m_Force += force; }

        internal Vector3 Move(float dt)
        {
            var v = velocity + m_Force * dt;
            if (useGravity) v.y += PhysicsWorld.Gravity * dt;
            m_Force = Vector3.zero;
            velocity = v;
            transform.position += v * dt;
            return v * dt;
        }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public Rigidbody attachedRigidbody { get { return gameObject.GetComponentInParent<Rigidbody>(); } }

        internal virtual Vector3 LocalCenter { get { return Vector3.zero; } }
        internal virtual Vector3 LocalSize { get { return Vector3.zero; } }

        internal void WorldBox(out Vector3 min, out Vector3 max)
        {
            var c = transform.TransformPoint(LocalCenter);
            // The half size is scaled but not rotated, so a rotated box keeps axis-aligned
            // extents; Unity's BoxCollider turns with its transform.
            var s = Vector3.Scale(LocalSize, transform.lossyScale) * 0.5f;
            var half = new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z));
            min = c - half;
            max = c + half;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        internal override Vector3 LocalCenter { get { return center; } }
        internal override Vector3 LocalSize { get { return size; } }
    }

    public class Collision
    {
        public Collider collider { get; internal set; }
    }

    internal static class PhysicsWorld
    {
        internal const float Gravity = -9.81f;
        static HashSet<(int, int)> s_Touching = new HashSet<(int, int)>();

        class Shape { public Collider collider; public Rigidbody body; public Vector3 min, max; }

        static bool Live(Collider c) { return c.enabled && !c.m_Destroyed && c.gameObject.activeInHierarchy; }

        internal static void Step(float dt)
        {
            var moved = new Dictionary<Rigidbody, Vector3>();
            var colliders = new List<Collider>();
            foreach (var go in GameObject.All)
            {
                if (!go.activeInHierarchy) continue;
                foreach (var c in go.m_Components.ToArray())
                {
                    if (c.m_Destroyed) continue;
                    if (c is Rigidbody rb && dt > 0f) moved[rb] = rb.Move(dt);
                    else if (c is Collider col && col.enabled) colliders.Add(col);
                }
            }

            var shapes = new List<Shape>();
            foreach (var c in colliders)
            {
                if (!Live(c)) continue;
                var s = new Shape { collider = c, body = c.attachedRigidbody };
                c.WorldBox(out s.min, out s.max);
                // A moving body's box covers its whole path this step, so a fast fall cannot skip a collider.
                if (s.body != null && moved.TryGetValue(s.body, out var d))
                {
                    s.min = Min(s.min, s.min - d);
                    s.max = Max(s.max, s.max - d);
                }
                shapes.Add(s);
            }

            var touching = new HashSet<(int, int)>();
            var entered = new List<(Collider, Collider)>();
            for (int i = 0; i < shapes.Count; i++)
                for (int j = i + 1; j < shapes.Count; j++)
                {
                    Shape a = shapes[i], b = shapes[j];
                    if ((a.body == null && b.body == null) || a.body == b.body) continue;
                    if (a.min.x > b.max.x || b.min.x > a.max.x || a.min.y > b.max.y || b.min.y > a.max.y || a.min.z > b.max.z || b.min.z > a.max.z) continue;
                    int ia = a.collider.GetInstanceID(), ib = b.collider.GetInstanceID();
                    var key = ia < ib ? (ia, ib) : (ib, ia);
                    touching.Add(key);
                    // A pair that stops overlapping just drops out of the set; no OnTriggerExit,
                    // OnCollisionExit or Stay message is ever sent, while Unity sends all of
                    // these.
                    if (!s_Touching.Contains(key)) entered.Add((a.collider, b.collider));
                }
            s_Touching = touching;

            foreach (var (a, b) in entered)
            {
                if (!Live(a) || !Live(b)) continue;
                if (a.isTrigger || b.isTrigger)
                {
                    a.gameObject.SendToScripts("OnTriggerEnter", b);
                    b.gameObject.SendToScripts("OnTriggerEnter", a);
                }
                else
                {
                    a.gameObject.SendToScripts("OnCollisionEnter", new Collision { collider = b });
                    b.gameObject.SendToScripts("OnCollisionEnter", new Collision { collider = a });
                }
            }
        }

        static Vector3 Min(Vector3 a, Vector3 b) { return new Vector3(Math.Min(a.x, b.x), Math.Min(a.y, b.y), Math.Min(a.z, b.z)); }
        static Vector3 Max(Vector3 a, Vector3 b) { return new Vector3(Math.Max(a.x, b.x), Math.Max(a.y, b.y), Math.Max(a.z, b.z)); }
    }
}
