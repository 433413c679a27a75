// Stand-in for UnityEngine.Physics2D (Unity engine): raycasts and overlaps against the colliders' boxes,
// and each fixed step moves the bodies and sends the trigger and collision messages of touching pairs.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static partial class Physics2D
    {
        /// <summary>Solid colliders this close count as touching, as a contact offset does in Unity.</summary>
        private const float ContactOffset = 0.05f;
        /// <summary>Every layer but "Ignore Raycast".</summary>
        private const int DefaultRaycastLayers = ~(1 << 2);
        private static readonly Vector2 DefaultGravity = new Vector2(0f, -9.81f);
        private static List<Contact> _contacts = new List<Contact>();

        public static Vector2 gravity { get; set; } = DefaultGravity;

        /// <summary>The nearest hit; a ray that starts inside a collider hits it at distance 0.</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            RaycastHit2D[] hits = RaycastAll(origin, direction, distance, layerMask);
            return hits.Length > 0 ? hits[0] : new RaycastHit2D();
        }

        /// <summary>Every hit, nearest first.</summary>
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            Vector2 dir = direction.normalized;
            var hits = new List<RaycastHit2D>();
            foreach (Collider2D c in Colliders(layerMask))
            {
                float hitDistance;
                Vector2 normal;
                if (Cast(c.bounds, origin, dir, Math.Max(0f, distance), out hitDistance, out normal))
                {
                    float fraction = distance > 0f ? hitDistance / distance : 0f;
                    hits.Add(new RaycastHit2D(c, origin + dir * hitDistance, normal, hitDistance, fraction));
                }
            }
            return hits.OrderBy(h => h.distance).ToArray();
        }

        /// <summary>The colliders overlapping the box; the angle is ignored (boxes stay axis-aligned).</summary>
        public static Collider2D[] OverlapBoxAll(Vector2 point, Vector2 size, float angle)
        {
            var box = new Bounds(point, new Vector3(Math.Abs(size.x), Math.Abs(size.y), 0));
            return Colliders(DefaultRaycastLayers).Where(c => c.bounds.Intersects(box)).ToArray();
        }

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask)
        {
            return Colliders(layerMask).Where(c => DistanceToBox(c.bounds, point) <= radius).ToArray();
        }

        /// <summary>The colliders physics sees: active and enabled, on layers in the mask, and not
        /// on a body that is switched out of the simulation.</summary>
        internal static IEnumerable<Collider2D> Colliders(int layerMask)
        {
            foreach (Collider2D c in Engine.FindObjects(typeof(Collider2D)).Cast<Collider2D>())
            {
                if (c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0)
                {
                    Rigidbody2D body = c.attachedRigidbody;
                    if (body == null || body.simulated)
                    {
                        yield return c;
                    }
                }
            }
        }

        internal static int GetContacts(Collider2D collider, Collider2D[] results)
        {
            int count = 0;
            foreach (Contact contact in _contacts)
            {
                Collider2D other = contact.Other(collider);
                if (other != null && count < results.Length)
                {
                    results[count++] = other;
                }
            }
            return count;
        }

        /// <summary>The ray's entry into the box within the length; from inside, distance 0 facing
        /// back along the ray.</summary>
        private static bool Cast(Bounds box, Vector2 origin, Vector2 dir, float length, out float distance, out Vector2 normal)
        {
            distance = 0f;
            normal = -dir;
            if (box.Contains(origin))
            {
                return true;
            }
            float exit = length;
            for (int axis = 0; axis < 2; axis++)
            {
                float o = axis == 0 ? origin.x : origin.y;
                float d = axis == 0 ? dir.x : dir.y;
                float min = axis == 0 ? box.min.x : box.min.y;
                float max = axis == 0 ? box.max.x : box.max.y;
                if (Math.Abs(d) < 1e-8f)
                {
                    if (o < min || o > max)
                    {
                        return false;
                    }
                    continue;
                }
                float near = Math.Min((min - o) / d, (max - o) / d);
                float far = Math.Max((min - o) / d, (max - o) / d);
                if (near > distance)
                {
                    distance = near;
                    normal = axis == 0 ? new Vector2(-Math.Sign(d), 0) : new Vector2(0, -Math.Sign(d));
                }
                exit = Math.Min(exit, far);
            }
            return distance <= exit;
        }

        private static float DistanceToBox(Bounds box, Vector2 point)
        {
            float dx = Math.Max(0f, Math.Max(box.min.x - point.x, point.x - box.max.x));
            float dy = Math.Max(0f, Math.Max(box.min.y - point.y, point.y - box.max.y));
            return (float)Math.Sqrt(dx * dx + dy * dy);
        }

        /// <summary>How far apart two boxes are along the axis that separates them most; negative
        /// when they overlap.</summary>
        private static float Gap(Bounds a, Bounds b)
        {
            float dx = Math.Max(a.min.x - b.max.x, b.min.x - a.max.x);
            float dy = Math.Max(a.min.y - b.max.y, b.min.y - a.max.y);
            return Math.Max(dx, dy);
        }

        static partial void Simulate(float step)
        {
            foreach (Rigidbody2D body in Engine.FindObjects(typeof(Rigidbody2D)).Cast<Rigidbody2D>())
            {
                if (!body.simulated || body.bodyType == RigidbodyType2D.Static)
                {
                    continue;
                }
                if (body.bodyType == RigidbodyType2D.Dynamic)
                {
                    body.velocity += gravity * body.gravityScale * step;
                }
                body.transform.position += (Vector3)(body.velocity * step);
            }
            UpdateContacts();
        }

        static partial void Clear()
        {
            _contacts = new List<Contact>();
            gravity = DefaultGravity;
        }

        /// <summary>Finds the touching pairs (at least one collider on a body, not both on the same
        /// one), then sends Exit for pairs gone since the last step, Enter for new ones, Stay for the rest.</summary>
        private static void UpdateContacts()
        {
            List<Collider2D> colliders = Colliders(~0).ToList();
            List<Rigidbody2D> bodies = colliders.Select(c => c.attachedRigidbody).ToList();
            List<Bounds> boxes = colliders.Select(c => c.bounds).ToList();
            var touching = new List<Contact>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Rigidbody2D a = bodies[i];
                    Rigidbody2D b = bodies[j];
                    if ((a == null && b == null) || ReferenceEquals(a, b))
                    {
                        continue;
                    }
                    bool trigger = colliders[i].isTrigger || colliders[j].isTrigger;
                    if (Gap(boxes[i], boxes[j]) > (trigger ? 0f : ContactOffset))
                    {
                        continue;
                    }
                    ContactKind kind = trigger ? ContactKind.Trigger
                        : IsDynamic(a) || IsDynamic(b) ? ContactKind.Collision : ContactKind.Touch;
                    touching.Add(new Contact(colliders[i], colliders[j], kind));
                }
            }
            List<Contact> previous = _contacts;
            _contacts = touching;
            foreach (Contact gone in previous.Where(p => !touching.Any(p.Same)))
            {
                Send(gone, "Exit");
            }
            foreach (Contact contact in touching)
            {
                Send(contact, previous.Any(contact.Same) ? "Stay" : "Enter");
            }
        }

        private static bool IsDynamic(Rigidbody2D body)
        {
            return body != null && body.bodyType == RigidbodyType2D.Dynamic;
        }

        private static void Send(Contact contact, string phase)
        {
            if (contact.kind == ContactKind.Touch)
            {
                return;
            }
            string message = (contact.kind == ContactKind.Trigger ? "OnTrigger" : "OnCollision") + phase + "2D";
            SendTo(contact.a, contact.b, message, contact.kind == ContactKind.Trigger);
            SendTo(contact.b, contact.a, message, contact.kind == ContactKind.Trigger);
        }

        /// <summary>To the collider's object, and to its body's object when that is another one.</summary>
        private static void SendTo(Collider2D self, Collider2D other, string message, bool trigger)
        {
            object arg = trigger ? (object)other : new Collision2D(other, self);
            Engine.SendToObject(self.gameObject, message, arg);
            Rigidbody2D body = self.attachedRigidbody;
            if (body != null && body.gameObject != self.gameObject)
            {
                Engine.SendToObject(body.gameObject, message, arg);
            }
        }

        private enum ContactKind
        {
            /// <summary>Solid colliders without a dynamic body: touching, but no messages.</summary>
            Touch,
            Trigger,
            Collision,
        }

        private sealed class Contact
        {
            internal readonly Collider2D a;
            internal readonly Collider2D b;
            internal readonly ContactKind kind;

            internal Contact(Collider2D a, Collider2D b, ContactKind kind)
            {
                this.a = a;
                this.b = b;
                this.kind = kind;
            }

            internal bool Same(Contact other)
            {
                return kind == other.kind && ((ReferenceEquals(a, other.a) && ReferenceEquals(b, other.b))
                    || (ReferenceEquals(a, other.b) && ReferenceEquals(b, other.a)));
            }

            /// <summary>The other collider of the pair, when it includes this one and both still exist.</summary>
            internal Collider2D Other(Collider2D collider)
            {
                Collider2D other = ReferenceEquals(a, collider) ? b : ReferenceEquals(b, collider) ? a : null;
                return other != null && collider != null ? other : null;
            }
        }
    }
}
