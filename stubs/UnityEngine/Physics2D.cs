// Stand-in for the Unity engine's 2D physics: bodies integrate gravity, forces, impulses, torque and
// velocity; there is no collision response. After each step, enabled box colliders of active objects
// that overlap begin or stop touching and get the trigger or collision messages.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode2D { Force, Impulse }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float angularVelocity;
        public float gravityScale = 1f;
        public float mass = 1f;
        public float drag;
        public float angularDrag = 0.05f;
        public bool isKinematic;
        [NonSerialized] Vector2 force;
        [NonSerialized] float torque;

        public void AddForce(Vector2 f, ForceMode2D mode = ForceMode2D.Force)
        {
            if (mode == ForceMode2D.Impulse) velocity += f / mass; else force += f;
        }

        public void AddTorque(float t, ForceMode2D mode = ForceMode2D.Force)
        {
            // Torque is divided by mass, both here and in Integrate, while Unity divides it by the
            // body's rotational inertia, which also depends on the collider shape.
            if (mode == ForceMode2D.Impulse) angularVelocity += t * Mathf.Rad2Deg / mass; else torque += t;
        }

        internal void Integrate(float dt)
        {
            if (!isKinematic)
            {
                velocity += (Physics2D.gravity * gravityScale + force / mass) * dt;
                angularVelocity += torque * Mathf.Rad2Deg / mass * dt;
                velocity *= 1f / (1f + drag * dt);
                angularVelocity *= 1f / (1f + angularDrag * dt);
            }
            force = Vector2.zero; torque = 0;
            transform.position += (Vector3)(velocity * dt);
            if (angularVelocity != 0) transform.rotation = Quaternion.AngleAxis(angularVelocity * dt, Vector3.forward) * transform.rotation;
        }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;
        public Rigidbody2D attachedRigidbody
        {
            get
            {
                for (var t = transform; t != null; t = t.parent) { var rb = t.GetComponent<Rigidbody2D>(); if (rb != null) return rb; }
                return null;
            }
        }
        internal virtual Vector2 Size => Vector2.one;
        public Bounds bounds
        {
            get
            {
                var s = transform.lossyScale;
                // The offset is added unscaled and rotation is ignored, whereas in Unity the
                // offset is local, so it scales and turns with the object, and so does the box.
                return new Bounds(transform.position + (Vector3)offset, new Vector3(Math.Abs(Size.x * s.x), Math.Abs(Size.y * s.y), 0));
            }
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        internal override Vector2 Size => size;
    }

    public class Collision2D
    {
        public Collider2D collider;
        public Collider2D otherCollider;
        public GameObject gameObject => collider.gameObject;
    }

    public static class Physics2D
    {
        public static Vector2 gravity = new Vector2(0, -9.81f);
        static HashSet<Tuple<Collider2D, Collider2D>> touching = new HashSet<Tuple<Collider2D, Collider2D>>();

        internal static void Step(float dt)
        {
            var objects = World.AllActive().ToList();
            foreach (var rb in objects.SelectMany(g => g.components).OfType<Rigidbody2D>().ToList())
                if (!rb.destroyed) rb.Integrate(dt);
            var colliders = objects.SelectMany(g => g.components).OfType<Collider2D>().Where(c => c.enabled).ToList();
            var bodies = colliders.Select(c => c.attachedRigidbody).ToList();
            var now = new HashSet<Tuple<Collider2D, Collider2D>>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    // Kinematic bodies count too, whereas Unity by default reports no collision
                    // between a kinematic body and a static or kinematic collider unless one of
                    // them is a trigger.
                    if ((bodies[i] == null && bodies[j] == null) || (bodies[i] != null && bodies[i] == bodies[j])) continue;
                    if (colliders[i].bounds.Intersects(colliders[j].bounds)) now.Add(Tuple.Create(colliders[i], colliders[j]));
                }
            foreach (var pair in now.Where(p => !touching.Contains(p)).ToList()) Contact(pair, true);
            foreach (var pair in touching.Where(p => !now.Contains(p)).ToList()) Contact(pair, false);
            touching = now;
        }

        static void Contact(Tuple<Collider2D, Collider2D> pair, bool enter)
        {
            var a = pair.Item1; var b = pair.Item2;
            if (a.destroyed || b.destroyed || !a.gameObject.activeInHierarchy || !b.gameObject.activeInHierarchy) return;
            bool trigger = a.isTrigger || b.isTrigger;
            Send(a, b, trigger, enter);
            Send(b, a, trigger, enter);
        }

        static void Send(Collider2D self, Collider2D other, bool trigger, bool enter)
        {
            var targets = new List<GameObject> { self.gameObject };
            var rb = self.attachedRigidbody;
            if (rb != null && rb.gameObject != self.gameObject) targets.Add(rb.gameObject);
            foreach (var g in targets)
            {
                if (trigger) World.SendMessage(g, enter ? "OnTriggerEnter2D" : "OnTriggerExit2D", other);
                else World.SendMessage(g, enter ? "OnCollisionEnter2D" : "OnCollisionExit2D", new Collision2D { collider = other, otherCollider = self });
            }
        }
    }
}
