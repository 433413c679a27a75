// Stand-in for UnityEngine.RaycastHit2D, ContactFilter2D and Collision2D (Unity engine): the values
// that 2D physics queries and collision messages hand to the scripts.
namespace UnityEngine
{
    public struct RaycastHit2D
    {
        private Collider2D _collider;

        internal RaycastHit2D(Collider2D collider, Vector2 point, Vector2 normal, float distance, float fraction)
        {
            _collider = collider;
            this.point = point;
            this.normal = normal;
            this.distance = distance;
            this.fraction = fraction;
        }

        public Collider2D collider { get { return _collider; } }
        public Vector2 point { get; set; }
        public Vector2 normal { get; set; }
        public float distance { get; set; }

        /// <summary>The distance as a fraction of the ray's length.</summary>
        public float fraction { get; set; }

        public Transform transform { get { return _collider != null ? _collider.transform : null; } }
        public Rigidbody2D rigidbody { get { return _collider != null ? _collider.attachedRigidbody : null; } }

        public static implicit operator bool(RaycastHit2D hit)
        {
            return hit._collider != null;
        }
    }

    public struct ContactFilter2D
    {
        public bool useTriggers;
        public bool useLayerMask;
        public bool useDepth;
        public LayerMask layerMask;

        public void SetLayerMask(LayerMask layerMask)
        {
            this.layerMask = layerMask;
            useLayerMask = true;
        }
    }

    /// <summary>What OnCollision*2D receives: the other collider, seen from this one.</summary>
    public class Collision2D
    {
        /// <summary>
        /// Unity's Collision2D also carries the contact points and the relative velocity; this stub
        /// holds only the two colliders and the body.
        /// </summary>
        internal Collision2D(Collider2D collider, Collider2D otherCollider)
        {
            this.collider = collider;
            this.otherCollider = otherCollider;
            rigidbody = collider.attachedRigidbody;
        }

        public Collider2D collider { get; private set; }
        public Collider2D otherCollider { get; private set; }
        public Rigidbody2D rigidbody { get; private set; }
        public GameObject gameObject { get { return rigidbody != null ? rigidbody.gameObject : collider.gameObject; } }
        public Transform transform { get { return gameObject.transform; } }
    }
}
