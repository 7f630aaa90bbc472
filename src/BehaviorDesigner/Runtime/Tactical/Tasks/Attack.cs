using UnityEngine;

namespace BehaviorDesigner.Runtime.Tactical.Tasks
{
    [TaskCategory("Tactical")]
    [TaskDescription("Moves to the closest target and starts attacking as soon as the agent is within distance")]
    [HelpURL("http://www.opsive.com/assets/BehaviorDesigner/Tactical/documentation.php?id=1")]
    [TaskIcon("Assets/Behavior Designer Tactical/Editor/Icons/{SkinColor}AttackIcon.png")]
    public class Attack : NavMeshTacticalGroup
    {

        /// <summary>
        /// Update is called once every frame after Awake and Start.
        /// If an agent can attack and it isn't attacking, start attacking. If it is in the process of attacking and it has 
        /// reached the destination then it attacks.
        /// </summary>
        /// <returns>Task status of the MoveToTarget.</returns>
        public override TaskStatus OnUpdate()
        {
            var status = base.OnUpdate();

            // Defer to the base status until the group is running and has started.
            if (status != TaskStatus.Running || !started) {
                return status;
            }

            // Attack only once the attack position is reached. The task keeps running afterwards
            // and never ends from this path.
            if (MoveToAttackPosition()) {
                tacticalAgent.TryAttack();
            }

            return TaskStatus.Running;
        }
    }


}
