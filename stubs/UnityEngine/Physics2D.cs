// Stand-in for the engine's 2D physics, as much as the board and the fight need: box colliders,
// bodies that fall and stop on solid colliders along the axis they move, and the trigger and
// collision messages. Not the engine; see README.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class LayerMask
    {
        /// <summary>The layers by number; the host adds the game's own after the engine's.</summary>
        public static readonly List<string> Layers = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
        public static int NameToLayer(string layerName) { return Layers.IndexOf(layerName); }
    }

    public enum RigidbodyType2D { Dynamic = 0, Kinematic = 1, Static = 2 }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
    }

    public class Rigidbody2D : Component
    {
        public RigidbodyType2D bodyType;
        public float gravityScale = 1f;
        public Vector2 velocity;
        public float angularVelocity;
        /// <summary>
        /// Changes velocity at once and as if the mass were 1, whereas Unity's default
        /// ForceMode2D.Force divides by the body's mass and applies the force during the next
        /// physics step. AddTorque below likewise ignores the body's inertia.
        /// </summary>
        public void AddForce(Vector2 force) { if (bodyType == RigidbodyType2D.Dynamic) velocity += force * Time.fixedDeltaTime; }
        public void AddTorque(float torque) { if (bodyType == RigidbodyType2D.Dynamic) angularVelocity += torque * Time.fixedDeltaTime; }
    }

    public class Collision2D
    {
        public Collider2D collider { get; internal set; }
        public GameObject gameObject { get { return collider.gameObject; } }
    }

    public static class Physics2D
    {
        public static Vector2 gravity = new Vector2(0, -9.81f);
        const float Epsilon = 1e-3f;
        static HashSet<(BoxCollider2D, BoxCollider2D)> triggers = new HashSet<(BoxCollider2D, BoxCollider2D)>();
        static HashSet<(BoxCollider2D, BoxCollider2D)> contacts = new HashSet<(BoxCollider2D, BoxCollider2D)>();

        internal static void Reset() { triggers.Clear(); contacts.Clear(); }

        struct Box { public float xMin, xMax, yMin, yMax; }

        static Box Bounds(BoxCollider2D c)
        {
            Vector3 scale = c.transform.lossyScale, p = c.transform.position;
            float w = Math.Abs(c.size.x * scale.x) / 2, h = Math.Abs(c.size.y * scale.y) / 2;
            float x = p.x + c.offset.x * scale.x, y = p.y + c.offset.y * scale.y;
            return new Box { xMin = x - w, xMax = x + w, yMin = y - h, yMax = y + h };
        }

        static bool Overlap(Box a, Box b)
        {
            return a.xMin < b.xMax - Epsilon && b.xMin < a.xMax - Epsilon && a.yMin < b.yMax - Epsilon && b.yMin < a.yMax - Epsilon;
        }

        static (BoxCollider2D, BoxCollider2D) Pair(BoxCollider2D a, BoxCollider2D b)
        {
            return a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a);
        }

        /// <summary>One fixed step: bodies move, then trigger and collision messages go out.</summary>
        internal static void Simulate()
        {
            List<BoxCollider2D> colliders = Player.objects.Where(g => !g.destroyed && g.activeInHierarchy)
                .SelectMany(g => g.components.OfType<BoxCollider2D>()).Where(c => c.enabled).ToList();
            List<BoxCollider2D> solids = colliders.Where(c => !c.isTrigger).ToList();
            HashSet<(BoxCollider2D, BoxCollider2D)> touched = new HashSet<(BoxCollider2D, BoxCollider2D)>();
            float dt = Time.deltaTime;

            List<Rigidbody2D> bodies = Player.objects.Where(g => !g.destroyed && g.activeInHierarchy)
                .Select(g => g.GetComponent<Rigidbody2D>()).Where(b => b != null && b.bodyType != RigidbodyType2D.Static)
                .OrderBy(b => b.transform.position.y).ToList();
            foreach (Rigidbody2D body in bodies)
            {
                if (body.bodyType == RigidbodyType2D.Dynamic) body.velocity += gravity * (body.gravityScale * dt);
                BoxCollider2D own = body.GetComponent<BoxCollider2D>();
                bool solid = body.bodyType == RigidbodyType2D.Dynamic && own != null && own.enabled && !own.isTrigger;
                Move(body, own, solid ? solids : null, 1, body.velocity.y * dt, touched);
                Move(body, own, solid ? solids : null, 0, body.velocity.x * dt, touched);
                body.transform.localRotation = Quaternion.Euler(0, 0, body.transform.localRotation.z + body.angularVelocity * dt);
            }
            // Only OnCollisionEnter2D is sent, and it carries just the other collider. Unity also
            // sends OnCollisionStay2D and OnCollisionExit2D, and its Collision2D also gives
            // contacts and relative velocity.
            foreach ((BoxCollider2D a, BoxCollider2D b) in touched.Where(p => !contacts.Contains(p)).ToList())
            {
                Tell(a, "OnCollisionEnter2D", new Collision2D { collider = b });
                Tell(b, "OnCollisionEnter2D", new Collision2D { collider = a });
            }
            contacts = touched;

            HashSet<(BoxCollider2D, BoxCollider2D)> now = new HashSet<(BoxCollider2D, BoxCollider2D)>();
            // A collider takes part in triggers here only when its own object has a Rigidbody2D.
            // Unity also attaches a collider to a Rigidbody2D on a parent object.
            foreach (BoxCollider2D a in colliders.Where(c => c.GetComponent<Rigidbody2D>() != null))
            {
                Box box = Bounds(a);
                foreach (BoxCollider2D b in colliders)
                    if (b.gameObject != a.gameObject && (a.isTrigger || b.isTrigger) && Overlap(box, Bounds(b))) now.Add(Pair(a, b));
            }
            foreach ((BoxCollider2D a, BoxCollider2D b) in triggers.Where(p => !now.Contains(p)).ToList())
            {
                Tell(a, "OnTriggerExit2D", b);
                Tell(b, "OnTriggerExit2D", a);
            }
            foreach ((BoxCollider2D a, BoxCollider2D b) in now.ToList())
            {
                string message = triggers.Contains((a, b)) ? "OnTriggerStay2D" : "OnTriggerEnter2D";
                Tell(a, message, b);
                Tell(b, message, a);
            }
            triggers = now;
        }

        /// <summary>Moves along one axis; a solid body stops at the first solid collider it enters.</summary>
        static void Move(Rigidbody2D body, BoxCollider2D own, List<BoxCollider2D> solids, int axis, float distance, HashSet<(BoxCollider2D, BoxCollider2D)> touched)
        {
            if (distance == 0) return;
            Vector3 p = body.transform.position;
            if (axis == 0) p.x += distance; else p.y += distance;
            body.transform.position = p;
            if (solids == null) return;
            Box box = Bounds(own);
            foreach (BoxCollider2D other in solids)
            {
                if (other.gameObject == body.gameObject) continue;
                Box o = Bounds(other);
                if (!Overlap(box, o)) continue;
                float push = axis == 0 ? (distance > 0 ? o.xMin - box.xMax : o.xMax - box.xMin) : (distance > 0 ? o.yMin - box.yMax : o.yMax - box.yMin);
                p = body.transform.position;
                if (axis == 0) { p.x += push; body.velocity.x = 0; } else { p.y += push; body.velocity.y = 0; }
                body.transform.position = p;
                box = Bounds(own);
                touched.Add(Pair(own, other));
            }
        }

        /// <summary>An object (or one collider) that leaves the scene ends its trigger contacts at once.</summary>
        internal static void Leave(GameObject go, Component only)
        {
            foreach ((BoxCollider2D a, BoxCollider2D b) in triggers.Where(p => only == null ? p.Item1.gameObject == go || p.Item2.gameObject == go : p.Item1 == only || p.Item2 == only).ToList())
            {
                triggers.Remove((a, b));
                Tell(a, "OnTriggerExit2D", b);
                Tell(b, "OnTriggerExit2D", a);
            }
            contacts.RemoveWhere(p => only == null ? p.Item1.gameObject == go || p.Item2.gameObject == go : p.Item1 == only || p.Item2 == only);
        }

        /// <summary>Sends a physics message to every script on a collider's object that is still there.</summary>
        static void Tell(BoxCollider2D c, string message, object argument)
        {
            if (c.destroyed || c.gameObject.destroyed) return;
            foreach (MonoBehaviour b in c.gameObject.components.OfType<MonoBehaviour>().ToList())
                if (!b.destroyed) Player.Send(b, message, argument);
        }
    }
}
