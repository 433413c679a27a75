// Stand-in for UnityEngine.Collider2D, BoxCollider2D and CapsuleCollider2D (Unity engine): axis-aligned
// boxes placed by the transform's position and scale; contacts come from Physics2D's fixed steps.
using System;

namespace UnityEngine
{
    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }

        /// <summary>The shape's width and height before scaling.</summary>
        internal abstract Vector2 LocalSize { get; }

        /// <summary>The world box: offset and size scaled by the transform's lossy scale, no rotation.</summary>
        public Bounds bounds
        {
            get
            {
                Vector3 position = transform.position;
                Vector3 scale = transform.lossyScale;
                Vector2 size = LocalSize;
                var center = new Vector3(position.x + offset.x * scale.x, position.y + offset.y * scale.y, position.z);
                return new Bounds(center, new Vector3(Math.Abs(size.x * scale.x), Math.Abs(size.y * scale.y), 0));
            }
        }

        /// <summary>The Rigidbody2D on this object or the nearest parent.</summary>
        public Rigidbody2D attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody2D body = t.gameObject.GetComponent<Rigidbody2D>();
                    if (body != null)
                    {
                        return body;
                    }
                }
                return null;
            }
        }

        /// <summary>The colliders touching this one at the last fixed step, triggers included.</summary>
        public int GetContacts(Collider2D[] colliders)
        {
            return Physics2D.GetContacts(this, colliders);
        }

        /// <summary>The colliders whose boxes overlap this one now and pass the filter.</summary>
        public int OverlapCollider(ContactFilter2D contactFilter, Collider2D[] results)
        {
            int count = 0;
            Bounds mine = bounds;
            foreach (Collider2D other in Physics2D.Colliders(contactFilter.useLayerMask ? contactFilter.layerMask.value : ~0))
            {
                if (count < results.Length && !ReferenceEquals(other, this) && (contactFilter.useTriggers || !other.isTrigger)
                    && other.bounds.Intersects(mine))
                {
                    results[count++] = other;
                }
            }
            return count;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;

        internal override Vector2 LocalSize { get { return size; } }
    }

    /// <summary>Counts as its bounding box.</summary>
    public sealed class CapsuleCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = new Vector2(0.5f, 1f);

        internal override Vector2 LocalSize { get { return size; } }
    }
}
