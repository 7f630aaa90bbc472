// Stands in for Unity's navigation (UnityEngine.AI): the walkable area is one rectangle the scene sets;
// an agent walks straight to its destination on it at its speed, facing its way.
using System;

namespace UnityEngine.AI
{
    public enum ObstacleAvoidanceType { NoObstacleAvoidance, HighQualityObstacleAvoidance }

    public struct NavMeshHit
    {
        public Vector3 position { get; set; }
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;
        /// <summary>The walkable rectangle's corners on the ground (x and z).</summary>
        public static Vector3 areaMin = new Vector3(-50, 0, -50), areaMax = new Vector3(50, 0, 50);

        internal static Vector3 Nearest(Vector3 p) =>
            new Vector3(Mathf.Clamp(p.x, areaMin.x, areaMax.x), 0, Mathf.Clamp(p.z, areaMin.z, areaMax.z));

        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            Vector3 n = Nearest(sourcePosition);
            hit = new NavMeshHit { position = n };
            if (Vector3.Distance(n, sourcePosition) <= maxDistance) return true;
            hit = default;
            return false;
        }
    }

    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        public float acceleration = 8f;
        public float height = 2f;
        public ObstacleAvoidanceType obstacleAvoidanceType = ObstacleAvoidanceType.HighQualityObstacleAvoidance;
        public bool isStopped { get; set; }
        public bool hasPath { get; private set; }
        /// <summary>
        /// Always false here, since SetDestination sets the path at once; Unity computes paths over
        /// frames and reports true meanwhile.
        /// </summary>
        public bool pathPending => false;
        public Vector3 destination { get; private set; }
        public float remainingDistance => hasPath ? Vector3.Distance(Flat(transform.position), Flat(destination)) : 0;

        static Vector3 Flat(Vector3 v) => new Vector3(v.x, 0, v.z);

        public bool SetDestination(Vector3 target)
        {
            destination = NavMesh.Nearest(target);
            hasPath = true;
            return true;
        }

        public void ResetPath() => hasPath = false;

        void Update()
        {
            if (!hasPath || isStopped) return;
            Vector3 p = transform.position, to = Flat(destination) - Flat(p);
            float d = to.magnitude, step = speed * Time.deltaTime;
            if (d < 1e-4f) return;
            transform.rotation = Quaternion.LookRotation(to);
            // Moves in a straight line at full speed with no acceleration or obstacle avoidance,
            // unlike Unity's agent.
            transform.position = d <= step ? new Vector3(destination.x, p.y, destination.z) : p + to / d * step;
        }
    }

    public class NavMeshObstacle : Behaviour { }
}
