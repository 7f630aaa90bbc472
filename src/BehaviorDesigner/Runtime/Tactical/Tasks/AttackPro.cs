using UnityEngine;

namespace BehaviorDesigner.Runtime.Tactical.Tasks
{
    [TaskCategory("Tactical")]
    [TaskDescription("Moves to the closest target and starts attacking as soon as the agent is within distance")]
    [HelpURL("http://www.opsive.com/assets/BehaviorDesigner/Tactical/documentation.php?id=1")]
    [TaskIcon("Assets/Behavior Designer Tactical/Editor/Icons/{SkinColor}AttackIcon.png")]
    public class AttackPro : NavMeshTacticalGroup
    {
        /// <summary>
        /// Read by idleHuntHeroController.startShotSpear to pick the body point to throw at.
        /// </summary>
        public SharedTransform currTarget;
        public SharedBool isPursuing;
        /// <summary>
        /// Update is called once every frame after Awake and Start.
        /// If an agent can attack and it isn't attacking, start attacking. If it is in the process of attacking and it has 
        /// reached the destination then it attacks.
        /// </summary>
        /// <returns>Task status of the MoveToTarget.</returns>
        public override TaskStatus OnUpdate()
        {
            var status = base.OnUpdate();

            if (status != TaskStatus.Running || !started)
            {
                return status;
            }
            // When the agent loses its target, the last one is kept, so the hero can still aim at
            // it.
            if (tacticalAgent.TargetTransform != null)
            {
                currTarget.Value = tacticalAgent.TargetTransform;
            }
            // If the object can attack then attack!
            if (MoveToAttackPosition())
            {
                tacticalAgent.TryAttack();
                // Pursuit is reported only while the agent is still moving into attack position.
                isPursuing.Value = false;
            }
            else
            {
                isPursuing.Value = true;
            }
            return TaskStatus.Running;
        }
    }
}
