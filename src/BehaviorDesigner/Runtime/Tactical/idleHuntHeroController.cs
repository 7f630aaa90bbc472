/*
 * Drives a hero that attacks the target chosen by its behavior tree, serving as the tactical
 * tasks' attack agent. Attack only sets the throw animation flag and stamps the cooldown. The
 * projectile is created later in startShotSpear, which reads the target from the AttackPro task on
 * this GameObject, spawns a pooled spear or arrow and sends it at a random tagged body part of
 * that target. Each projectile joins the manager's shared spearList, which the monster empties
 * when it is removed.
 */
using UnityEngine;
using DarkTonic.CoreGameKit;
using MoreMountains.NiceVibrations;
using static idleHeroGameManager;
namespace BehaviorDesigner.Runtime.Tactical
{
    public class idleHuntHeroController : MonoBehaviour, IAttackAgent
    {
        public idleHeroGameManager.heroAttrib attrib;
        public GameObject bullet;
        public float attackDistance;//攻击距离
        public float repeatAttackDelay;
        public float attackAngle;
        private float lastAttackTime;
        public Vector3 hitPointPos;
        public GameObject spearPrefab;
        public GameObject arrowPrefab;
        public GameObject rabbitSpearPrefab;
        public Transform currSpear;
        public Animator heroAnimatior;
        public Transform shotPos;
        public GameObject handSpear;
        public float currShotSpeed;
        private void Awake()
        {
            // Starting one delay in the past lets CanAttack succeed once Time.time is above zero:
            // with repeatAttackDelay 2, lastAttackTime is -2 and -2 + 2 = 0 < Time.time.
            lastAttackTime = -repeatAttackDelay;
        }
        // Start is called before the first frame update
        void Start()
        {
            heroAnimatior = GetComponent<Animator>();
        }
        /// <summary>
        /// How far away this Agent is capable of attacking.
        /// </summary>
        /// <returns>Attack distance</returns>
        public float AttackDistance()
        {
            return attackDistance;
        }
        /// <summary>
        /// Can the agent attack?
        /// </summary>
        /// <returns>True if the agent can attack.</returns>
        public bool CanAttack()
        {
            // The comparison is strict: after an attack at t = 5 with a delay of 2, this stays
            // false through t = 7 and turns true only once Time.time exceeds 7.
            return lastAttackTime + repeatAttackDelay < Time.time;
        }
        // Update is called once per frame
        void Update()
        {

        }
        /// <summary>
        /// What is the angle of the attack?
        /// </summary>
        /// <returns>The attack angle.</returns>
        public float AttackAngle()
        {
            return attackAngle;
        }
        /// <summary>
        /// Perform the attack.
        /// </summary>
        public void Attack(Vector3 targetPosition)
        {
            // No projectile exists until startShotSpear runs, so the cooldown starts before
            // anything is fired.
            shotSpear();
            // Set the last attack time
            lastAttackTime = Time.time;
        }

        public void victoryStart() //胜利
        {
            heroAnimatior.SetBool("attackThrow", false);
            heroAnimatior.SetBool("attackThrow", false);
            heroAnimatior.SetBool("forwardRun", false);
            heroAnimatior.SetBool("victory", true);
        }
        public void runStart()
        {
            heroAnimatior.SetBool("victory", false);
            heroAnimatior.SetBool("attackThrow", false);
            heroAnimatior.SetBool("attackThrow", false);
            heroAnimatior.SetBool("forwardRun", true);
        }
        public void runStop()
        {
            heroAnimatior.SetBool("attackThrow", false);
            heroAnimatior.SetBool("attackThrow", false);
            heroAnimatior.SetBool("forwardRun", false);
        }
        /// <summary>
        /// attackThrow stays true until finishShot, victoryStart, runStart or runStop clears it.
        /// </summary>
        public void shotSpear()
        {
            heroAnimatior.SetBool("attackThrow", false);
            heroAnimatior.SetBool("forwardRun", false);
            heroAnimatior.SetBool("attackThrow", true);
        }

        public void startShotSpear()
        {
            // The AttackPro task is looked up on this object's behavior tree on each use; with no
            // current target nothing is spawned and the hand spear stays visible.
            if (gameObject.GetComponent<BehaviorTree>().FindTask<BehaviorDesigner.Runtime.Tactical.Tasks.AttackPro>().currTarget.Value != null)
            {
                if (attrib.type == HERO_TYPE.SPEAR)
                {
                    currSpear = PoolBoss.Spawn(spearPrefab.transform, shotPos.position, spearPrefab.transform.rotation);
                }
                else if (attrib.type == HERO_TYPE.BOW || attrib.type == HERO_TYPE.CROSSBOW)
                {
                    currSpear = PoolBoss.Spawn(arrowPrefab.transform, shotPos.position, arrowPrefab.transform.rotation);
                }

                // Both branches give the same speed, baseMaxPower; the fury branch also raises a
                // negative currentFuryValue back to zero.
                if (!idleHeroGameManager.Instance.isFuryStart)
                {
                    currShotSpeed = idleHeroGameManager.Instance.baseMaxPower;
                }
                else
                {
                    currShotSpeed = idleHeroGameManager.Instance.baseMaxPower;
                    if (idleHeroGameManager.Instance.currentFuryValue < 0)
                    {
                        idleHeroGameManager.Instance.currentFuryValue = 0;
                    }
                }

                currSpear.position = shotPos.position;
                currSpear.rotation = shotPos.rotation;
                currSpear.gameObject.GetComponent<Bullets>().speed = currShotSpeed;//去除原先按照角度转动的速度 还是使用恒定速度飞行
                // When the target's bodyHitPosList is empty, hitPointPos keeps its previous value,
                // from an earlier shot or the inspector.
                if (gameObject.GetComponent<BehaviorTree>().FindTask<BehaviorDesigner.Runtime.Tactical.Tasks.AttackPro>().currTarget.Value.gameObject.GetComponent<idleHuntMonsterController>().bodyHitPosList.Count > 0)
                {
                    // Random.Range with int arguments excludes the upper bound, so with three hit
                    // points the index is 0, 1 or 2.
                    int randIndex = Random.Range(0, gameObject.GetComponent<BehaviorTree>().FindTask<BehaviorDesigner.Runtime.Tactical.Tasks.AttackPro>().currTarget.Value.gameObject.GetComponent<idleHuntMonsterController>().bodyHitPosList.Count);
                    hitPointPos = gameObject.GetComponent<BehaviorTree>().FindTask<BehaviorDesigner.Runtime.Tactical.Tasks.AttackPro>().currTarget.Value.gameObject.GetComponent<idleHuntMonsterController>().bodyHitPosList[randIndex].position;
                }

                currSpear.gameObject.GetComponent<Bullets>().startSpearFly(hitPointPos);
                // The spear in hand stays hidden while the thrown one flies; showSpear or
                // finishShot makes it visible again.
                handSpear.SetActive(false);

                // Registering the projectile lets idleHuntMonsterController.deadOut return it to
                // the pool.
                idleHeroGameManager.Instance.spearList.Add(currSpear);
            }
        }

        public void showSpear()
        {
            if (handSpear.activeSelf == false)
            {
                handSpear.SetActive(true);
            }
        }

        public void finishShot()
        {
            heroAnimatior.SetBool("attackThrow", false);
            handSpear.SetActive(true);
        }
    }

}
