/*
 * Models a hunted animal that takes damage, turns on the hero group and is removed after death.
 * Start collects child rigidbodies tagged as body or head into bodyHitPosList, which heroes aim
 * at. The first hit swaps behavior-tree navigation for a stationary NavMeshObstacle, and hits also
 * fill the manager's fury meter while fury is off. At zero health it plays the death animation,
 * calls the manager's leaderRun and allHuntsVictory, and eight seconds later despawns all thrown
 * projectiles and deactivates itself.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using DarkTonic.CoreGameKit;
namespace BehaviorDesigner.Runtime.Tactical
{
    public class idleHuntMonsterController : MonoBehaviour, IDamageable
    {
        public float startHealth = 1000000;
        public Animator animator;
        float currentHealth;

        public Rigidbody[] bodyParts;
        public List<Transform> bodyHitPosList;
        // Use this for initialization
        void Awake()
        {
            currentHealth = startHealth;
        }
        void Start()
        {
            bodyParts = GetComponentsInChildren<Rigidbody>();
            // The list is rebuilt here, replacing any entries assigned earlier;
            // GetComponentsInChildren also includes a Rigidbody on this object itself.
            bodyHitPosList = new List<Transform>();
            for (int i = 0; i < bodyParts.Length; i++)
            {
                if (bodyParts[i].gameObject.tag == "animalsBody" || bodyParts[i].gameObject.tag == "animalsHead")
                {
                    bodyHitPosList.Add(bodyParts[i].gameObject.transform);
                }
            }
            animator = GetComponent<Animator>();
            walkStart();
        }
        public void walkStart()
        {
            animator.SetBool("isWalking", true);
        }
        public void attackStart()
        {
            animator.SetBool("isWalking", false);
            animator.SetBool("isAttacking", true);
            // Only the first hit passes this check, since the tree is disabled inside it; later
            // calls go straight to DOKill and a new 0.5 s turn toward the leader.
            if (gameObject.GetComponent<BehaviorTree>().isActiveAndEnabled)
            {
                gameObject.GetComponent<BehaviorTree>().DisableBehavior();
                gameObject.GetComponent<BehaviorTree>().enabled = false;
                gameObject.GetComponent<UnityEngine.AI.NavMeshAgent>().enabled = false;
                gameObject.GetComponent<UnityEngine.AI.NavMeshObstacle>().enabled = true;
            }
            // DOKill must be called as soon as you want to stop a tween
            transform.DOKill();
            // Set a Tween to rotate on Y axis
            transform.DOLookAt(idleHeroGameManager.Instance.heroGrp.GetComponent<BehaviorTree>().FindTask<BehaviorDesigner.Runtime.Tasks.Movement.LeaderFollow>().leader.Value.transform.position, 0.5f);
        }

        /// <summary>
        /// Returning early at zero health keeps dead from running twice; Mathf.Max clamps at zero,
        /// so the exact equality checks hold.
        /// </summary>
        public void Damage(float amount)
        {
            if (currentHealth == 0f)
            {
                // The object is already dead.
                return;
            }

            // Remove some health. Doesn't allow the health to go into the negatives.
            currentHealth = Mathf.Max(currentHealth - amount, 0.0f);
            // Every hit, the killing one included, makes the animal face the hero group's leader.
            attackStart();
            // Fury grows one point per damage point, capped: at 90 of a 100 maximum, a 25-point
            // hit gives 115, stored as 100.
            if (!idleHeroGameManager.Instance.isFuryStart)
            {
                idleHeroGameManager.Instance.currentFuryValue += amount;
                if (idleHeroGameManager.Instance.currentFuryValue > idleHeroGameManager.Instance.baseFuryMaxValue)
                {
                    idleHeroGameManager.Instance.currentFuryValue = idleHeroGameManager.Instance.baseFuryMaxValue;
                }
            }

            // Check to see if the health is 0.
            if (currentHealth == 0)
            {
                dead();
            }
            idleHeroGameManager.Instance.uiController.refreshGameStatusUI();

        }
        public bool IsAlive()
        {
            return currentHealth > 0.0f;
        }
        /// <summary>
        /// The behavior tree, NavMeshAgent and obstacle states set by attackStart are left as they
        /// are.
        /// </summary>
        public void ResetHealth()
        {
            // Simply reset the health and enable the GameObject.
            currentHealth = startHealth;
            gameObject.SetActive(true);
        }

        public void dead()
        {
            GetComponent<Animator>().SetBool("isAttacking", false);
            GetComponent<Animator>().SetBool("isDead", true);
            // deadOut is invoked by name, so renaming that method means changing this string.
            Invoke("deadOut", 8);
            idleHeroGameManager.Instance.leaderRun();
            idleHeroGameManager.Instance.allHuntsVictory();

        }

        public void deadOut()
        {
            // Every projectile in the shared list is unparented and returned to the pool before
            // the list is emptied.
            for (int i = 0; i < idleHeroGameManager.Instance.spearList.Count; i++)
            {
                if (idleHeroGameManager.Instance.spearList.Contains(idleHeroGameManager.Instance.spearList[i]))
                {
                    idleHeroGameManager.Instance.spearList[i].SetParent(null);
                    PoolBoss.Despawn(idleHeroGameManager.Instance.spearList[i], false);
                }
            }
            idleHeroGameManager.Instance.spearList.Clear();
            this.gameObject.SetActive(false);
        }
        public void attackHero()
        {
            // Sound and optional vibration are skipped while the result menu is showing.
            if (!idleHeroGameManager.Instance.uiController.resultMenu.activeSelf)
            {
                GetComponent<PolyPerfect.PlaySound>().Attacking();
                if (idleHeroGameManager.Instance.isPhoneVibrate)
                {
                    Handheld.Vibrate();
                }
            }
        }
    }
}
