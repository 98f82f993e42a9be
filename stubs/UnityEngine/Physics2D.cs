// Stand-in for the engine's 2D physics: box colliders and bodies. Not the engine; see README.
namespace UnityEngine
{
    public static class LayerMask
    {
        /// <summary>The layers by number; the host adds the game's own after the engine's.</summary>
        public static readonly System.Collections.Generic.List<string> Layers = new System.Collections.Generic.List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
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
        public float mass = 1f;
        public Vector2 velocity;
        public float angularVelocity;
        public void AddForce(Vector2 force) { velocity += force * (Time.fixedDeltaTime / mass); }
        public void AddTorque(float torque) { angularVelocity += torque * Time.fixedDeltaTime / mass; }
    }

    public class Collision2D
    {
        public Collider2D collider { get; internal set; }
        public GameObject gameObject { get { return collider.gameObject; } }
    }
}
