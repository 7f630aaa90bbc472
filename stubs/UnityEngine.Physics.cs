// Stands in for Unity's physics (UnityEngine): axis-aligned box colliders with trigger and collision
// messages, a kinematic-or-falling Rigidbody, and Physics.Raycast.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        internal (Vector3 min, Vector3 max) Bounds()
        {
            Vector3 s = transform.lossyScale, c = transform.position + Vector3.Scale(center, s);
            Vector3 h = new Vector3(MathF.Abs(size.x * s.x), MathF.Abs(size.y * s.y), MathF.Abs(size.z * s.z)) / 2;
            return (c - h, c + h);
        }
    }

    /// <summary>Kinematic, or falling under gravity down to the ground plane (y = 0).</summary>
    public class Rigidbody : Component
    {
        public bool isKinematic;
        [NonSerialized] float fallSpeed;

        void Update()
        {
            // Unlike in Unity, no collider stops this fall; only y = 0 does, and only the height
            // changes.
            if (isKinematic || transform.position.y <= 0) { fallSpeed = 0; return; }
            fallSpeed += 9.81f * Time.deltaTime;
            Vector3 p = transform.position;
            transform.position = new Vector3(p.x, MathF.Max(0, p.y - fallSpeed * Time.deltaTime), p.z);
        }
    }

    public class Collision
    {
        public GameObject gameObject { get; internal set; }
    }

    public static class Physics
    {
        internal static HashSet<(BoxCollider, BoxCollider)> contacts = new HashSet<(BoxCollider, BoxCollider)>();

        static List<BoxCollider> Active() => Engine.objects.Where(g => g.activeInHierarchy)
            .SelectMany(g => g.components.OfType<BoxCollider>()).Where(c => c.enabled && !c.destroyed).ToList();

        static bool Overlap(BoxCollider a, BoxCollider b)
        {
            var (amin, amax) = a.Bounds();
            var (bmin, bmax) = b.Bounds();
            return amin.x < bmax.x && bmin.x < amax.x && amin.y < bmax.y && bmin.y < amax.y && amin.z < bmax.z && bmin.z < amax.z;
        }

        static void Send(BoxCollider a, BoxCollider b, string message)
        {
            if (message == "OnCollisionEnter")
            {
                a.gameObject.SendMessage(message, new Collision { gameObject = b.gameObject });
                b.gameObject.SendMessage(message, new Collision { gameObject = a.gameObject });
            }
            else
            {
                a.gameObject.SendMessage(message, b);
                b.gameObject.SendMessage(message, a);
            }
        }

        /// <summary>Enter and exit messages for the pairs of boxes that began or stopped overlapping.</summary>
        internal static void Step()
        {
            var boxes = Active();
            var now = new HashSet<(BoxCollider, BoxCollider)>();
            for (int i = 0; i < boxes.Count; i++)
                for (int j = i + 1; j < boxes.Count; j++)
                    if (boxes[i].gameObject != boxes[j].gameObject && Overlap(boxes[i], boxes[j])) now.Add((boxes[i], boxes[j]));
            foreach (var (a, b) in now.Where(p => !contacts.Contains(p)).ToList())
            {
                // Any Rigidbody on either box, even a kinematic one, gives OnCollisionEnter here;
                // Unity sends none between two kinematic bodies.
                if (a.isTrigger || b.isTrigger) Send(a, b, "OnTriggerEnter");
                else if (a.GetComponent<Rigidbody>() != null || b.GetComponent<Rigidbody>() != null) Send(a, b, "OnCollisionEnter");
            }
            // Only trigger pairs get an exit message here; Unity also sends OnCollisionExit and
            // the stay messages, which this stub never sends.
            foreach (var (a, b) in contacts.Where(p => !now.Contains(p)).ToList())
                if ((a.isTrigger || b.isTrigger) && boxes.Contains(a) && boxes.Contains(b)) Send(a, b, "OnTriggerExit");
            contacts = now;
        }

        /// <summary>The nearest non-trigger box the ray enters.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hit)
        {
            hit = default;
            float best = float.MaxValue;
            // Triggers are skipped, whereas Unity's Raycast hits them by default; only box
            // colliders can be hit at all.
            foreach (var box in Active().Where(b => !b.isTrigger))
            {
                var (min, max) = box.Bounds();
                float tmin = 0, tmax = float.MaxValue;
                bool miss = false;
                for (int k = 0; k < 3 && !miss; k++)
                {
                    float o = k == 0 ? ray.origin.x : k == 1 ? ray.origin.y : ray.origin.z;
                    float d = k == 0 ? ray.direction.x : k == 1 ? ray.direction.y : ray.direction.z;
                    float lo = k == 0 ? min.x : k == 1 ? min.y : min.z, hi = k == 0 ? max.x : k == 1 ? max.y : max.z;
                    if (MathF.Abs(d) < 1e-8f) { miss = o < lo || o > hi; continue; }
                    float t1 = (lo - o) / d, t2 = (hi - o) / d;
                    tmin = MathF.Max(tmin, MathF.Min(t1, t2));
                    tmax = MathF.Min(tmax, MathF.Max(t1, t2));
                    miss = tmin > tmax;
                }
                if (!miss && tmin > 0 && tmin < best)
                {
                    best = tmin;
                    hit = new RaycastHit { point = ray.origin + ray.direction * tmin, collider = box };
                }
            }
            return best < float.MaxValue;
        }
    }
}
