// Stand-in for the Unity engine: 2D bodies, box colliders, trigger messages and circle queries. No solid collisions, no gravity.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum RigidbodyInterpolation2D
    {
        None,
        Interpolate,
        Extrapolate
    }

    public enum CollisionDetectionMode2D
    {
        Discrete,
        Continuous
    }

    public enum ForceMode2D
    {
        Force,
        Impulse
    }

    public struct LayerMask
    {
        public int value;

        public static implicit operator int(LayerMask mask) => mask.value;

        public static implicit operator LayerMask(int value) => new LayerMask { value = value };

        public override string ToString() => value.ToString();
    }

    public class Rigidbody2D : Component
    {
        public Vector2 linearVelocity;
        public float gravityScale = 1f;
        public bool freezeRotation;
        public RigidbodyInterpolation2D interpolation;
        public CollisionDetectionMode2D collisionDetectionMode;

        public Vector2 position
        {
            get => transform.position;
            set => transform.position = value;
        }

        /// <summary>
        /// Sets the position at once; Unity instead moves the body to the target during the next
        /// physics step.
        /// </summary>
        public void MovePosition(Vector2 target)
        {
            position = target;
        }

        // Mass 1.
        public void AddForce(Vector2 force, ForceMode2D mode)
        {
            linearVelocity += mode == ForceMode2D.Impulse ? force : force * Time.fixedDeltaTime;
        }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1f, 1f);
        public Vector2 offset;

        internal Vector2 Min => (Vector2)transform.position + offset - size / 2f;

        internal Vector2 Max => (Vector2)transform.position + offset + size / 2f;
    }

    public static class Physics2D
    {
        private static HashSet<(BoxCollider2D, BoxCollider2D)> touching = new HashSet<(BoxCollider2D, BoxCollider2D)>();

        private static List<BoxCollider2D> Colliders() =>
            Engine.Active().SelectMany(g => g.components.OfType<BoxCollider2D>()).Where(c => c.enabled).ToList();

        /// <summary>
        /// Only enabled box colliders are tested, so other collider shapes never appear in the
        /// result as they would in Unity.
        /// </summary>
        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask)
        {
            return Colliders().Where(c => (layerMask & (1 << c.gameObject.layer)) != 0 &&
                Vector2.Distance(point, new Vector2(System.Math.Clamp(point.x, c.Min.x, c.Max.x),
                    System.Math.Clamp(point.y, c.Min.y, c.Max.y))) <= radius).ToArray<Collider2D>();
        }

        internal static void Clear()
        {
            touching.Clear();
        }

        // Moves the bodies, then sends trigger enter and exit messages for the pairs that began or stopped overlapping.
        internal static void Step()
        {
            foreach (Rigidbody2D body in Engine.Active().SelectMany(g => g.components.OfType<Rigidbody2D>()).ToList())
            {
                body.position += body.linearVelocity * Time.fixedDeltaTime;
            }
            List<BoxCollider2D> colliders = Colliders();
            var overlapping = new HashSet<(BoxCollider2D, BoxCollider2D)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    BoxCollider2D a = colliders[i];
                    BoxCollider2D b = colliders[j];
                    if (a.gameObject != b.gameObject && (a.isTrigger || b.isTrigger) &&
                        (a.GetComponent<Rigidbody2D>() != null || b.GetComponent<Rigidbody2D>() != null) &&
                        a.Min.x < b.Max.x && b.Min.x < a.Max.x && a.Min.y < b.Max.y && b.Min.y < a.Max.y)
                    {
                        overlapping.Add((a, b));
                    }
                }
            }
            // Only enter and exit messages are sent here; Unity also sends OnTriggerStay2D every
            // step while a pair keeps overlapping.
            foreach ((BoxCollider2D a, BoxCollider2D b) in overlapping.Except(touching).ToList())
            {
                Tell(a, b, "OnTriggerEnter2D");
                Tell(b, a, "OnTriggerEnter2D");
            }
            foreach ((BoxCollider2D a, BoxCollider2D b) in touching.Except(overlapping).ToList())
            {
                Tell(a, b, "OnTriggerExit2D");
                Tell(b, a, "OnTriggerExit2D");
            }
            touching = overlapping;
        }

        private static void Tell(BoxCollider2D receiver, BoxCollider2D other, string message)
        {
            if (receiver != null && receiver.gameObject.activeInHierarchy)
            {
                foreach (MonoBehaviour behaviour in receiver.gameObject.components.OfType<MonoBehaviour>().ToList())
                {
                    Engine.Send(behaviour, message, other);
                }
            }
        }
    }
}
