// Stand-in for UnityEngine.Rigidbody2D, RigidbodyType2D and ForceMode2D (Unity engine): a body whose
// velocity and gravity Physics2D integrates each fixed step; there is no collision response.
namespace UnityEngine
{
    public enum RigidbodyType2D
    {
        Dynamic = 0,
        Kinematic = 1,
        Static = 2,
    }

    public enum ForceMode2D
    {
        Force = 0,
        Impulse = 1,
    }

    public sealed class Rigidbody2D : Component
    {
        public RigidbodyType2D bodyType { get; set; } = RigidbodyType2D.Dynamic;
        public Vector2 velocity { get; set; }
        public float gravityScale { get; set; } = 1f;
        public float mass { get; set; } = 1f;

        /// <summary>A body that is not simulated takes no part in physics, nor do its colliders.</summary>
        public bool simulated { get; set; } = true;

        /// <summary>Changes the velocity by force / mass, times the fixed step for ForceMode2D.Force.
        /// Only dynamic bodies respond.</summary>
        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            if (bodyType == RigidbodyType2D.Dynamic)
            {
                velocity += force / mass * (mode == ForceMode2D.Force ? Time.fixedDeltaTime : 1f);
            }
        }

        /// <summary>As AddForce: bodies do not rotate here, so the position makes no difference.</summary>
        public void AddForceAtPosition(Vector2 force, Vector2 position, ForceMode2D mode = ForceMode2D.Force)
        {
            AddForce(force, mode);
        }
    }
}
