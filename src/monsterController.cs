/*
 * Drives one enemy creature. A repeating one-second check reads the hero's position and decides
 * whether the creature flees, chases, walks or attacks, then sets Animator flags and starts
 * DOTween moves to match. Damage comes in through reduceMonsterLife, which feeds the shared fury
 * value, marks the creature as fleeing and calls dead at zero life. Tween completion callbacks
 * clear the turn and jump flags, while end-trigger contacts and a three-second wait decide when a
 * flee ends. Most shared state lives in the game manager singleton and in attrib.
 */
using System;
using UnityEngine;
using System.Security.Cryptography;
using System.Runtime;
using System.Runtime.CompilerServices;
using DG.Tweening;
using TMPro;
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;
using PolyPerfect;
using DarkTonic.CoreGameKit;


public class monsterController : MonoBehaviour
{
    /// <summary>
    /// Holds current and maximum values; resetMonsterStatus copies each maximum into its current
    /// value.
    /// </summary>
    public idleHeroGameManager.monsterAttrib attrib;
    public Transform spawnTxtPos;
    /// <summary>
    /// Hero position snapshot taken at each check and reused by the moves, attackHero and
    /// finishExtraAction, so between checks they work from a position up to one second old.
    /// </summary>
    public Vector3 preHeroPos;


    /// <summary>
    /// Set when a flee ends, which makes even a passive creature chase; only resetMonsterStatus
    /// clears it.
    /// </summary>
    public bool isReChashed = false;
    /// <summary>
    /// True for three seconds after a flee ends; during that time judgeHeroPos issues no moves.
    /// </summary>
    public bool isFleedWait = false;
    /// <summary>
    /// Set by every hit and cleared when a flee reaches an end trigger or the creature dies.
    /// </summary>
    public bool isFleeing = false;
    /// <summary>
    /// Set by either end trigger but only consumed while fleeing, so a contact made while not
    /// fleeing stays recorded and a later flee ends at the next check.
    /// </summary>
    public bool isReachEnd = false;
    // Start is called before the first frame update
    void Start()
    {
        resetMonsterStatus();

        // First check runs one second after Start and then every second until dead cancels it.
        InvokeRepeating("judgeHeroPos", 1.0f, 1.0f);
    }

    public void resetMonsterStatus() {
        attrib.currLife = attrib.MaxLife;
        attrib.currRunSpeed = attrib.MaxRunSpeed;
        attrib.currWalkSpeed = attrib.MaxWalkSpeed;
        isReChashed = false;
        attrib.isJumping = false;
        attrib.isMoving = false;
        attrib.isTurning = false;
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void reduceMonsterLife(float damage)
    {
        // Life can go below zero here; clamping it to zero first lets an exact equality test
        // detect death. For example, 10 life and 15 damage gives -5, which is clamped to 0, so
        // dead runs.
        attrib.currLife -= damage;

        // Fury grows only while fury mode is off and is capped: fury 95, maximum 100 and damage 10
        // give 100.
        if (!idleHeroGameManager.Instance.isFuryStart)
        {
            idleHeroGameManager.Instance.currentFuryValue += damage;
            if (idleHeroGameManager.Instance.currentFuryValue > idleHeroGameManager.Instance.baseFuryMaxValue)
            {
                idleHeroGameManager.Instance.currentFuryValue = idleHeroGameManager.Instance.baseFuryMaxValue;
            }
        }

        // Even the killing hit sets this; dead clears it again.
        isFleeing = true;

        if (attrib.currLife < 0.0f)
        {
            attrib.currLife = 0.0f;
        }
        if (attrib.currLife == 0.0f)
        {
            dead();
        }
        else
        {
            // A surviving creature while the hero has no spears left means the level is lost.
            if (idleHeroGameManager.Instance.currHero.attrib.currSpearNum <= 0)
            {
                idleHeroGameManager.Instance.showLevelResult(false);
            }
        }

        idleHeroGameManager.Instance.uiController.refreshGameStatusUI();
    }

    public void spawnTxtEffect(float num,float hurtRate)
    {
        float offset = 0.1f;

        Vector3 s = new Vector3(spawnTxtPos.position.x, spawnTxtPos.position.y + offset, spawnTxtPos.position.z);
        Transform t = null;
        // A rate above 1 uses the critical text prefab; exactly 1 or less uses the normal one.
        if (hurtRate > 1)
        {
            t = PoolBoss.Spawn(idleHeroGameManager.Instance.monsterDmgCriticalTxtEffect, s, idleHeroGameManager.Instance.monsterDmgCriticalTxtEffect.rotation, null);
        }
        else
        {
            t = PoolBoss.Spawn(idleHeroGameManager.Instance.monsterDmgNormalTxtEffect, s, idleHeroGameManager.Instance.monsterDmgNormalTxtEffect.rotation, null);
        }

        t.position = s;
        // Shows two decimals with group separators in the current culture's format.
        t.gameObject.GetComponent<TextMeshPro>().text = String.Format("{0:N2}", num);
    }

    public void dead()
    {
        isFleeing = false;
        // Stops the repeating check and any running tween so the dead creature is no longer moved.
        CancelInvoke("judgeHeroPos");

        transform.DOKill();
        this.GetComponent<Animator>().SetBool(attrib.runingBoolPar, false);
        this.GetComponent<Animator>().SetBool("isAttacking", false);
        this.GetComponent<Animator>().SetBool(attrib.closingAnimBoolPar, false);
        this.GetComponent<Animator>().SetBool("isDead", true);

        if (idleHeroGameManager.Instance.judgeAllMonsterDeath())
        {
            idleHeroGameManager.Instance.showLevelResult(true);
        }
    }

    public void judgeHeroPos()
    {
        // Taken before the early return, so the snapshot is updated even when the check does
        // nothing else.
        preHeroPos = idleHeroGameManager.Instance.currHero.transform.position;
        if (!idleHeroGameManager.Instance.isGameStarted || attrib.currLife <= 0.0f)
        {
            return;
        }
        // A fleeing creature stops at an end trigger and waits; then it chases the hero again, a passive one too.
        if (isFleeing && isReachEnd)
        {
            // Ends the flee: stops the flee tween, clears isTurning so a new detour can be
            // planned, and waits three seconds through resetFleedWait.
            transform.DOKill();
            isFleeing = false;
            isReachEnd = false;
            attrib.isTurning = false;
            isFleedWait = true;
            isReChashed = true;
            this.GetComponent<Animator>().SetBool(attrib.runingBoolPar, false);
            Invoke("resetFleedWait", 3.0f);
        }
        if (isFleedWait)
        {
            return;
        }
        // A hit creature flees. One that is not passive closes in, running from beyond minWalkDistance
        // and walking within it, and attacks within minAtkDistance; its attack clip calls attackHero.
        float heroDistance = Vector3.Distance(transform.position, preHeroPos);
        bool isChasing = attrib.monsterType != ANIMALL_TYPE.PASSIVE || isReChashed;
        // Example: with minAtkDistance 2, a non-passive, non-fleeing creature 1.5 away attacks and
        // gets no new move this tick.
        bool isAttacking = !isFleeing && isChasing && heroDistance <= attrib.minAtkDistance;
        this.GetComponent<Animator>().SetBool("isAttacking", isAttacking);
        if (isFleeing)
        {
            this.GetComponent<Animator>().SetBool(attrib.closingAnimBoolPar, false);
            this.GetComponent<Animator>().SetBool(attrib.runingBoolPar, true);
            startFleeHero(attrib.currRunSpeed);
        }
        else if (isChasing && !isAttacking)
        {
            // Example: with minWalkDistance 4, a creature 6 away runs at run speed; one 3 away
            // plays the closing animation and walks.
            this.GetComponent<Animator>().SetBool(attrib.runingBoolPar, heroDistance > attrib.minWalkDistance);
            this.GetComponent<Animator>().SetBool(attrib.closingAnimBoolPar, heroDistance <= attrib.minWalkDistance);
            startMoveToHero(heroDistance > attrib.minWalkDistance ? attrib.currRunSpeed : attrib.currWalkSpeed);
        }
    }

    /// <summary>
    /// Runs when a flee or detour tween completes. Clearing isTurning lets the next check start
    /// another detour; a passive creature that is not fleeing and is out of attack range has its
    /// movement flags turned off.
    /// </summary>
    public void finishExtraAction()
    {
        if(attrib.isJumping)
        {
            attrib.isJumping = false;
            transform.DOBlendableLocalRotateBy(new Vector3(0,0, 0), 0.6f, RotateMode.Fast).SetEase(Ease.Linear);
        }

        if(attrib.isTurning)
        {
            attrib.isTurning = false;
        }

        if(attrib.monsterType == ANIMALL_TYPE.PASSIVE && !isFleeing)
        {
            if(Vector3.Distance(transform.position, preHeroPos) > attrib.minAtkDistance)
            {
                this.GetComponent<Animator>().SetBool(attrib.closingAnimBoolPar, false);
                this.GetComponent<Animator>().SetBool(attrib.runingBoolPar, false);
            }
        }
    }

    public void resetFleedWait()
    {
        isFleedWait = false;
    }

    /// <summary>
    /// A turning creature gets one speed-based tween toward lower z, and isTurning blocks new flee
    /// moves until it completes. Example: speed 4 and random factor 0.5 put the target 6 units
    /// back, within 0.7 of the hero's x.
    /// </summary>
    public void startFleeHero(float speed)
    {
        if (attrib.isCanTurn)
        {
            if (!attrib.isTurning)
            {
                float randomSpeedSpan = UnityEngine.Random.Range(0.5f, 1.0f);
                float  randomSpanX = UnityEngine.Random.Range(-0.7f, 0.7f);
                Vector3 flendTargetPos = new Vector3(preHeroPos.x + randomSpanX, preHeroPos.y, transform.position.z - 3.0f * speed * randomSpeedSpan);
                transform.DOMove(flendTargetPos, speed).SetSpeedBased().OnComplete(finishExtraAction);
                transform.DOLookAt(flendTargetPos, 0.3f, AxisConstraint.Y);

                attrib.isTurning = true;
            }
        }
        else
        {
            float randomSpeedSpan = UnityEngine.Random.Range(0.5f, 2.0f);
            Vector3 flendTargetPos = new Vector3(preHeroPos.x, preHeroPos.y, transform.position.z - 1.0f * speed * randomSpeedSpan);
            transform.DOMove(flendTargetPos, speed).SetSpeedBased().OnComplete(finishExtraAction);
            transform.DOLookAt(flendTargetPos, 0.5f, AxisConstraint.Y);
        }

    }

    /// <summary>
    /// A detour toward higher z is used only beyond 1.5 times minWalkDistance: with minWalkDistance
    /// 4, a distance of 7 exceeds 6. Closer creatures move straight to the snapshot.
    /// </summary>
    public void startMoveToHero(float speed)
    {
        if (attrib.isCanTurn && !attrib.isTurning && Vector3.Distance(transform.position, preHeroPos) > 1.5f * attrib.minWalkDistance)
        {
            float randomSpeedSpan = UnityEngine.Random.Range(0.5f, 1.0f);
            float  randomSpanX = UnityEngine.Random.Range(-0.7f, 0.7f);
            Vector3 fendTargetPos = new Vector3(preHeroPos.x + randomSpanX, preHeroPos.y, transform.position.z + 3.0f * speed * randomSpeedSpan);
            transform.DOMove(fendTargetPos, speed).SetSpeedBased().OnComplete(finishExtraAction);
            transform.DOLookAt(fendTargetPos, 0.3f, AxisConstraint.Y);

            attrib.isTurning = true;
        }
        else
        {
            transform.DOMove(preHeroPos, speed).SetSpeedBased();
            transform.DOLookAt(preHeroPos, 0.5f, AxisConstraint.Y);
        }
    }

    /// <summary>
    /// Rechecks range against the snapshot, and deals no damage once the hero is dead or the result
    /// menu is showing.
    /// </summary>
    public void attackHero()
    {
        if (Vector3.Distance(transform.position, preHeroPos) <= attrib.minAtkDistance)
        {
            if (idleHeroGameManager.Instance.currHero.attrib.currLife > 0.0f && !idleHeroGameManager.Instance.uiController.resultMenu.activeSelf)
            {
                this.GetComponent<PlaySound>().Attacking();
                idleHeroGameManager.Instance.currHero.reduceHeroLife(attrib.atk);
                idleHeroGameManager.Instance.uiController.showScrach();
            }
        }
    }

    private void OnTriggerEnter(Collider c)
    {
        if (c.gameObject.tag == "frontEnd")
        {
            isReachEnd = true;
        }

        if (c.gameObject.tag == "backEnd")
        {
            isReachEnd = true;
        }
    }
}
