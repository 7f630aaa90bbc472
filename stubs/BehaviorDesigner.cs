// Stands in for Behavior Designer and its Tactical Pack (BehaviorDesigner.Runtime...): a BehaviorTree
// component ticking the tasks the scene gives it, shared variables, the tactical group task that takes the
// nearest live target, closes in and attacks through the IAttackAgent, and LeaderFollow.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;

namespace BehaviorDesigner.Runtime
{
    /// <summary>
    /// Only Success and Running exist here; Behavior Designer's TaskStatus also has Inactive and
    /// Failure.
    /// </summary>
    public enum TaskStatus { Success, Running }

    [AttributeUsage(AttributeTargets.Class)] public class TaskCategoryAttribute : Attribute { public TaskCategoryAttribute(string category) { } }
    [AttributeUsage(AttributeTargets.Class)] public class TaskDescriptionAttribute : Attribute { public TaskDescriptionAttribute(string description) { } }
    [AttributeUsage(AttributeTargets.Class)] public class TaskIconAttribute : Attribute { public TaskIconAttribute(string iconPath) { } }

    public abstract class SharedVariable { }

    public class SharedVariable<T> : SharedVariable
    {
        public T Value { get; set; }
    }

    public class SharedTransform : SharedVariable<Transform> { }

    public class SharedBool : SharedVariable<bool> { }

    public class SharedGameObject : SharedVariable<GameObject>
    {
        public static implicit operator SharedGameObject(GameObject value) => new SharedGameObject { Value = value };
    }

    /// <summary>Starts its tasks once, then ticks each every frame while enabled and not disabled.</summary>
    public class BehaviorTree : Behaviour
    {
        [NonSerialized] public List<Tasks.Task> tasks = new List<Tasks.Task>();
        [NonSerialized] bool running;

        void Start()
        {
            foreach (var task in tasks)
            {
                task.gameObject = gameObject;
                task.transform = transform;
                // As when the designer loads a tree, no shared variable is left null.
                foreach (var f in task.GetType().GetFields().Where(f => typeof(SharedVariable).IsAssignableFrom(f.FieldType) && f.GetValue(task) == null))
                    f.SetValue(task, Activator.CreateInstance(f.FieldType));
                task.OnStart();
            }
            running = true;
        }

        void Update()
        {
            // Every task is ticked every frame and the status it returns is ignored, unlike
            // Behavior Designer, where a task's returned status decides whether the tree moves on
            // to the next task or ends.
            if (running) foreach (var task in tasks) task.OnUpdate();
        }

        public void DisableBehavior() => running = false;
        public T FindTask<T>() where T : Tasks.Task => tasks.OfType<T>().FirstOrDefault();
    }
}

namespace BehaviorDesigner.Runtime.Tasks
{
    public abstract class Task
    {
        public GameObject gameObject;
        public Transform transform;
        public virtual void OnStart() { }
        public virtual TaskStatus OnUpdate() => TaskStatus.Success;
    }
}

namespace BehaviorDesigner.Runtime.Tasks.Movement
{
    /// <summary>The agent keeps within followDistance of the leader.</summary>
    public class LeaderFollow : Task
    {
        public SharedGameObject leader;
        public float followDistance = 2f;

        public override TaskStatus OnUpdate()
        {
            var agent = gameObject.GetComponent<NavMeshAgent>();
            if (Vector3.Distance(transform.position, leader.Value.transform.position) > followDistance) agent.SetDestination(leader.Value.transform.position);
            else agent.ResetPath();
            return TaskStatus.Running;
        }
    }
}

namespace BehaviorDesigner.Runtime.Tactical
{
    public interface IAttackAgent
    {
        float AttackDistance();
        bool CanAttack();
        void Attack(Vector3 targetPosition);
    }

    public interface IDamageable
    {
        bool IsAlive();
    }

    public class TacticalAgent
    {
        internal IAttackAgent attackAgent;
        public Transform TargetTransform { get; internal set; }

        public void TryAttack()
        {
            if (attackAgent.CanAttack()) attackAgent.Attack(TargetTransform.position);
        }
    }
}

namespace BehaviorDesigner.Runtime.Tactical.Tasks
{
    /// <summary>Takes the nearest live target: Running with started true while there is one, else Success.</summary>
    public class NavMeshTacticalGroup : global::BehaviorDesigner.Runtime.Tasks.Task
    {
        public List<GameObject> targets = new List<GameObject>();
        protected bool started;
        protected TacticalAgent tacticalAgent;

        public override void OnStart() => tacticalAgent = new TacticalAgent { attackAgent = gameObject.GetComponent<IAttackAgent>() };

        public override TaskStatus OnUpdate()
        {
            tacticalAgent.TargetTransform = targets
                .Where(t => t.activeInHierarchy && t.GetComponent<IDamageable>() != null && t.GetComponent<IDamageable>().IsAlive())
                .OrderBy(t => Vector3.Distance(t.transform.position, transform.position))
                .Select(t => t.transform).FirstOrDefault();
            started = tacticalAgent.TargetTransform != null;
            return started ? TaskStatus.Running : TaskStatus.Success;
        }

        /// <summary>Walks to the target; true, facing it, once within the agent's attack distance.</summary>
        protected bool MoveToAttackPosition()
        {
            var agent = gameObject.GetComponent<NavMeshAgent>();
            Vector3 target = tacticalAgent.TargetTransform.position;
            if (Vector3.Distance(transform.position, target) > tacticalAgent.attackAgent.AttackDistance())
            {
                agent.isStopped = false;
                agent.SetDestination(target);
                return false;
            }
            agent.isStopped = true;
            transform.LookAt(new Vector3(target.x, transform.position.y, target.z));
            return true;
        }
    }
}
