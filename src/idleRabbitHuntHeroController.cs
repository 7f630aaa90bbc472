/*
 * Runs one rabbit hunter on a NavMesh. heroID 0 is the player, driven by a joystick whose speed
 * this code sets; any other ID is a robot that wanders by setting its NavMeshAgent's destinations.
 * heroGameStart starts a search every 0.1 s. It ranks the rabbit holes by distance and picks one
 * of three proximity bands, which set radar, speed and vibration for the player or a biased wander
 * for robots. The same search adopts any nearby rabbit as a chase target. Entering a hole trigger
 * spawns a rabbit and kneels the hero. Update then follows the chased rabbit each frame until a
 * trigger catches it or it escapes. The hole and rabbit lists live on the idleHeroGameManager
 * singleton, and the flags isFinding, isFoundRabbitHole and isChasingRabbit decide which steps
 * run.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using MoreMountains.NiceVibrations;
using DG.Tweening;
using TMPro;
using DarkTonic.CoreGameKit;

public class idleRabbitHuntHeroController : MonoBehaviour
{
    /// <summary>
    /// Only its type is read here: startShotSpear uses it to choose between the spear and arrow
    /// prefabs.
    /// </summary>
    public idleHeroGameManager.heroAttrib attrib;

    public GameObject bullet;
    public float attackDistance;
    public float repeatAttackDelay;
    public float attackAngle;
    /// <summary>
    /// Awake seeds this with minus repeatAttackDelay so CanAttack passes almost at once; with a
    /// delay of 1.5, the test is 0 &lt; Time.time.
    /// </summary>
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
    /// <summary>
    /// Zero marks the player hero and any other value a robot; it also indexes
    /// uiController.heroNames in Update.
    /// </summary>
    public int heroID;
    public bool isChasingRabbit;
    public bool isFoundRabbitHole;
    /// <summary>
    /// True while the hero is inside a search band, which makes runStart pick the walk animation
    /// instead of the run.
    /// </summary>
    public bool isFinding;
    public float rabbitDist;
    /// <summary>
    /// Counts search ticks spent inside a band and is reset outside all bands. At 0.1 s per tick,
    /// the moduli 2, 8 and 15 give a vibration every 0.2 s, 0.8 s and 1.5 s.
    /// </summary>
    private int serchCounter;
    public GameObject currChaseRabbit;
    public int catchRabbitNum;
    /// <summary>
    /// The distance lists keep each distance once, sorted ascending so index 0 is the nearest. The
    /// paired dictionaries map that distance back to the hole or rabbit transform; both are rebuilt
    /// on every search tick.
    /// </summary>
    public List<float> rabbitDistList;
    public Dictionary<float, Transform> rabbitDistDic;
    public List<float> rabbitRunDistList;
    public Dictionary<float, Transform> rabbitRunDistDic;
    private Renderer _renderer;
    private MaterialPropertyBlock _propBlock;
    /// <summary>
    /// Snapshot of the body's original properties, taken in Start and written back in OnDisable to
    /// undo the repeat tint that Update applies.
    /// </summary>
    private MaterialPropertyBlock _Ori_propBlock;
    /// <summary>
    /// When set on a robot, Update paints the body with repeatColor every frame.
    /// </summary>
    public bool isRepeat;
    public Color repeatColor;
    public int currSkinID;
    public int teamID;

    void Awake()
    {
        // The negative start time makes the first attack available without waiting a full delay.
        lastAttackTime = -repeatAttackDelay;
        _propBlock = new MaterialPropertyBlock();
        _Ori_propBlock = new MaterialPropertyBlock(); 
        // Requires a child named "body" carrying a Renderer; the tint and the property-block
        // restore both act on it.
        _renderer = transform.Find("body").gameObject.GetComponent<Renderer>();
        rabbitDistDic = new Dictionary<float, Transform>();
        rabbitDistList = new List<float>();
        rabbitRunDistDic = new Dictionary<float, Transform>();
        rabbitRunDistList = new List<float>();
    }

    void Start()
    {
        heroAnimatior = GetComponent<Animator>();
        // Captured in Start, before any Update can apply the tint, so the stored block holds the
        // untinted values.
        _renderer.GetPropertyBlock(_Ori_propBlock);
        gameStart();
    }

   /// <summary>
   /// Runs on every activation, whereas Start runs once. It refetches the Animator and clears the
   /// emojis and the chase target so a reactivated hero starts without a rabbit.
   /// </summary>
   private void OnEnable()
   {
       heroAnimatior = GetComponent<Animator>();
       transform.Find("EmojiCool").gameObject.SetActive(false);
       transform.Find("EmojiSad").gameObject.SetActive(false);
       currChaseRabbit = null;
       isChasingRabbit = false;
   }

   private void OnDisable()
   {
       // Stops the repeating search, any pending wander tick and the robot speed ramp, all of
       // which run through Invoke or InvokeRepeating.
       CancelInvoke();
       rabbitDistDic.Clear();
       rabbitDistList.Clear();
       isRepeat = false;
       teamID = 0;
       catchRabbitNum = 0;
       transform.Find("furyEffect").gameObject.SetActive(false);
       transform.Find("body/radar").gameObject.SetActive(false);
       _renderer.SetPropertyBlock (_Ori_propBlock);
       // Undoes the player acceleration that heroGameStart sets, so the next activation begins
       // from the AI value.
       GetComponent<UnityEngine.AI.NavMeshAgent>().acceleration = idleHeroGameManager.Instance.baseAIAccelation;
       // The path is cleared only when one exists; otherwise the agent is left as it is.
       if (GetComponent<UnityEngine.AI.NavMeshAgent>().hasPath)
       {
           GetComponent<UnityEngine.AI.NavMeshAgent>().ResetPath();
           GetComponent<UnityEngine.AI.NavMeshAgent>().isStopped = true;
       }
   }

    public void gameStart()
    {
       
    }

   /// <summary>
   /// Must be called to begin hunting, since Start does not start the search. The search then runs
   /// ten times a second; robots also begin wandering at once, while the player only gets its own
   /// acceleration.
   /// </summary>
   public void heroGameStart()
    {
        InvokeRepeating("serarchRabbit",0.1f,0.1f);
        if (heroID != 0)
        {
            robotRandomRun();
        }
        else
        {
            GetComponent<UnityEngine.AI.NavMeshAgent>().acceleration = idleHeroGameManager.Instance.baseHeroAccelation;
        }
    }
    /// <summary>
    /// Target of the delayed wander calls. It does nothing while chasing, so a pending tick cannot
    /// pull a robot off its rabbit; chaseStop schedules it again 0.1 s after a chase.
    /// </summary>
    public void robotRandomRun()
    {
        if (!isChasingRabbit)
        {
            rrobotRandomRun(0,Vector3.zero);
        }
    }

    /// <summary>
    /// Type 0 is plain wandering, and Types 1 to 3 match the search bands with their larger radii.
    /// Each call cancels the pending tick and schedules a new one, so at most one is queued.
    /// Because the search calls it every 0.1 s while a robot is in a band, the robot is re-aimed
    /// often. Example: Type 2 with baseFindDis2 = 6 picks a radius between 0.6 and 6 and waits 0.1
    /// to 0.5 s.
    /// </summary>
    public void rrobotRandomRun(int Type,Vector3 holePos)
    {
        if (idleHeroGameManager.Instance.isGameStarted)
        {
            CancelInvoke("robotRandomRun");
            runStart();
            // The agent is stopped first; SetDestination below clears isStopped again when it
            // assigns the new point.
            GetComponent<UnityEngine.AI.NavMeshAgent>().isStopped = true;
            float waitTime = 0;
            float range = 0;
            if (Type == 0)
            {
                waitTime = UnityEngine.Random.Range(1f, 3f);
                range = UnityEngine.Random.Range(2f, 10f);
            }
            else if (Type == 1)
            {
                waitTime = UnityEngine.Random.Range(0.1f, 0.5f);
                range = UnityEngine.Random.Range(0.1f * idleHeroGameManager.Instance.baseFindDis1, idleHeroGameManager.Instance.baseFindDis1);
            }
            else if (Type == 2)
            {
                waitTime = UnityEngine.Random.Range(0.1f, 0.5f);
                range = UnityEngine.Random.Range(0.1f * idleHeroGameManager.Instance.baseFindDis2, idleHeroGameManager.Instance.baseFindDis2);
            }
            else if (Type == 3)
            {
                waitTime = UnityEngine.Random.Range(0.1f, 0.5f);
                range = UnityEngine.Random.Range(0.1f * idleHeroGameManager.Instance.baseFindDis3, idleHeroGameManager.Instance.baseFindDis3);
            }
            Invoke("robotRandomRun",waitTime);
            Vector3 point = RandomNavCircle(transform.position, range,-1);
            // In a band, Random.value (0 to 1) below robotCorrectRate sends the robot straight to
            // the hole. With a rate of 0.3, about three ticks in ten head to the hole and the rest
            // wander near it.
            if (Type != 0)
            {
                if (UnityEngine.Random.value < idleHeroGameManager.Instance.robotCorrectRate)
                {
                    point = holePos;
                }
            }
            SetDestination(point);
        }
    }

    /// <summary>
    /// Picks a random offset inside a circle of radius dist on the XZ plane and snaps it to the
    /// nearest NavMesh point within dist. A layermask of -1 accepts every NavMesh area.
    /// </summary>
    public Vector3 RandomNavCircle(Vector3 origin, float dist, int layermask)
    {
        Vector2 vec2 = UnityEngine.Random.insideUnitCircle * dist;
        UnityEngine.AI.NavMeshHit navMeshHit;
        UnityEngine.AI.NavMesh.SamplePosition(new Vector3(vec2.x,0,vec2.y) + origin, out navMeshHit, dist, layermask);
        return navMeshHit.position;
    }

    public float AttackDistance()
    {
        return attackDistance;
    }

    /// <summary>
    /// The comparison is strict: with lastAttackTime 10 and a delay of 2, an attack is allowed only
    /// once Time.time passes 12.
    /// </summary>
    public bool CanAttack()
    {
        return lastAttackTime + repeatAttackDelay < Time.time;
    }

    void Update()
    {
        // The block is read back before setting the colour so the renderer's other per-instance
        // properties are kept.
        if (isRepeat && heroID != 0)
        {
            _renderer.GetPropertyBlock (_propBlock);
            _propBlock.SetColor ("_Color", repeatColor);
            _renderer.SetPropertyBlock (_propBlock);
        }
        // The name label sits 200 canvas units above the hero's screen point; scaleFactor converts
        // these to pixels, so with a factor of 1.5 it is 300 pixels up.
        if (idleHeroGameManager.Instance.uiController.heroNames[heroID] != null)
        {
            Vector3 vec = Camera.main.WorldToScreenPoint(transform.position);
            idleHeroGameManager.Instance.uiController.heroNames[heroID].transform.position = new Vector3(vec.x, vec.y + 200 * idleHeroGameManager.Instance.uiCanvas.scaleFactor, vec.z);
        }
        if (idleHeroGameManager.Instance.isGameStarted)
        {
            // Distance is measured on the XZ plane only. While the rabbit stays within
            // baseRabbitFleeOutDis, the destination is refreshed every frame.
            if (isChasingRabbit)
            {
                if (currChaseRabbit != null)
                {
                    if(currChaseRabbit.activeSelf)
                    {
                        rabbitDist = Vector2.Distance(new Vector2(currChaseRabbit.transform.position.x,
                                                      currChaseRabbit.transform.position.z),new Vector2(transform.position.x, transform.position.z));
                        
                        if (rabbitDist <= idleHeroGameManager.Instance.baseRabbitFleeOutDis)
                        {
                            SetDestination(currChaseRabbit.transform.position);
                        }
                        else
                        {
                            // The rabbit escaped beyond the flee distance: the chase ends with no
                            // emoji, and the target is dropped so the search can adopt a new
                            // rabbit.
                            chaseStop();
                            currChaseRabbit = null;
                        }
                    }
                    else
                    {
                        // The rabbit was deactivated before this hero touched it, so the chase
                        // ends with the sad emoji.
                        chaseStop();
                        transform.Find("EmojiCool").gameObject.SetActive(false);
                        transform.Find("EmojiSad").gameObject.SetActive(true);
                        currChaseRabbit = null;
                    }
                }
            }

            // Each tap adds a fifth of the gap between base and max chase speed. With base 4 and
            // max 9, a tap adds 1. From 8.5 a tap gives 9.5, which is clamped to 9 and hides both
            // tap prompts; landing exactly on 9 leaves the prompts until the next tap.
            if (heroID == 0)
            {
                if (Input.GetMouseButtonDown(0))
                {
                    float nextSpeed = GetComponent<UnityEngine.AI.NavMeshAgent>().speed + (idleHeroGameManager.Instance.maxChaseRabbitHeroSpeed - idleHeroGameManager.Instance.baseHeroSpeed) / 5;
                    if (nextSpeed > idleHeroGameManager.Instance.maxChaseRabbitHeroSpeed)
                    {
                        nextSpeed = idleHeroGameManager.Instance.maxChaseRabbitHeroSpeed;
                        idleHeroGameManager.Instance.uiController.inforTxtGrp.transform.Find("tapToChase").gameObject.SetActive(false);
                        idleHeroGameManager.Instance.uiController.inforTxtGrp.transform.Find("tapToSteal").gameObject.SetActive(false);
                    }
                    GetComponent<UnityEngine.AI.NavMeshAgent>().speed = nextSpeed;
                }
            }
            
        }
    }

    /// <summary>
    /// Does two passes each tick. The first runs only when the hero is neither chasing nor kneeling
    /// at a hole: it ranks the remaining holes by 3D distance, then tests the nearest one's XZ
    /// distance against the bands. The bands are checked from baseFindDis3 outward and the first
    /// match wins. Example: with Dis1 15, Dis2 10, Dis3 5 and the nearest hole at 7, band 2 applies
    /// (RadarSprites[1], baseFindDisSpeed2, vibration every eighth tick).
    /// </summary>
    public void serarchRabbit()
    {
        if (idleHeroGameManager.Instance.isGameStarted)
        {
            if (!isChasingRabbit && !isFoundRabbitHole)
            {
                rabbitDistDic.Clear();
                rabbitDistList.Clear();
                float dis = 0;
                for (int i = 0; i < idleHeroGameManager.Instance.currRabbitHoleList.Count; i++)
                {
                    dis = Vector3.Distance(idleHeroGameManager.Instance.currRabbitHoleList[i].position, transform.position);
                    rabbitDistDic.Add(dis,idleHeroGameManager.Instance.currRabbitHoleList[i]);
                    if (!rabbitDistList.Contains(dis))
                    {
                        rabbitDistList.Add(dis);
                    }
                }
                rabbitDistList.Sort();
                Transform rabbitHole = null;
                // The list holds distances ascending, so index 0 is the nearest hole; with every
                // hole found the list is empty and the hero is out of every band.
                if (rabbitDistList.Count > 0)
                {
                    rabbitDistDic.TryGetValue(rabbitDistList[0], out rabbitHole);
                }
                dis = rabbitHole == null ? float.MaxValue : Vector2.Distance(new Vector2(rabbitHole.position.x, rabbitHole.position.z), new Vector2(transform.position.x, transform.position.z));
                // Increments only in the first pass, so the vibration cadence counts ticks spent
                // hunting for holes.
                serchCounter++;
                if (dis <= idleHeroGameManager.Instance.baseFindDis3)
                {
                    // findStart switches to the walk animation only on entering a band, not on
                    // every tick inside it.
                    findStart();
                    if (heroID == 0)
                    {
                        transform.Find("body/radar").gameObject.SetActive(true);
                        transform.Find("body/radar").gameObject.GetComponent <SpriteRenderer>().sprite = idleHeroGameManager.Instance.RadarSprites[2];
                        idleHeroGameManager.Instance.joystick.GetComponent<ETCJoystick>().tmSpeed = idleHeroGameManager.Instance.baseFindDisSpeed3;
                        if (idleHeroGameManager.Instance.isPhoneVibrate && serchCounter % 2 == 0)
                        {
                            MMVibrationManager.Haptic(HapticTypes.SoftImpact, false, false, null);
                        }
                    }
                    else
                    {
                        GetComponent<UnityEngine.AI.NavMeshAgent>().speed = idleHeroGameManager.Instance.baseFindDisSpeed3;
                        // rabbitHole is non-null here, because a missing hole gives
                        // float.MaxValue, which lies beyond any band.
                        rrobotRandomRun(3,rabbitHole.position);
                    }
                }
                else if (dis <= idleHeroGameManager.Instance.baseFindDis2)
                {
                    findStart();
                    if (heroID == 0)
                    {
                        transform.Find("body/radar").gameObject.SetActive(true);
                        transform.Find("body/radar").gameObject.GetComponent<SpriteRenderer>().sprite = idleHeroGameManager.Instance.RadarSprites[1];
                        idleHeroGameManager.Instance.joystick.GetComponent<ETCJoystick>().tmSpeed = idleHeroGameManager.Instance.baseFindDisSpeed2;
                        if (idleHeroGameManager.Instance.isPhoneVibrate && serchCounter % 8 == 0)
                        {
                            MMVibrationManager.Haptic(HapticTypes.SoftImpact, false, false, null);
                        }
                    }
                    else
                    {
                        GetComponent<UnityEngine.AI.NavMeshAgent>().speed = idleHeroGameManager.Instance.baseFindDisSpeed2;
                        rrobotRandomRun(2,rabbitHole.position);
                    }
                }
                else if (dis <= idleHeroGameManager.Instance.baseFindDis1)
                {
                    findStart();
                    if (heroID == 0)
                    {
                        transform.Find("body/radar").gameObject.SetActive(true);
                        transform.Find("body/radar").gameObject.GetComponent <SpriteRenderer>().sprite = idleHeroGameManager.Instance.RadarSprites[0];
                        idleHeroGameManager.Instance.joystick.GetComponent<ETCJoystick>().tmSpeed = idleHeroGameManager.Instance.baseFindDisSpeed1;
                        if (idleHeroGameManager.Instance.isPhoneVibrate && serchCounter % 15 == 0)
                        {
                            MMVibrationManager.Haptic(HapticTypes.SoftImpact, false, false, null);
                        }
                    }
                    else
                    {
                        GetComponent<UnityEngine.AI.NavMeshAgent>().speed = idleHeroGameManager.Instance.baseFindDisSpeed1;
                        rrobotRandomRun(1,rabbitHole.position);
                    }
                }
                else
                {
                    // Outside every band, the radar is hidden and the running animation comes back
                    // once. Speed returns to base and the vibration counter restarts.
                    transform.Find("body/radar").gameObject.SetActive(false);
                    if (isFinding)
                    {
                        isFinding = false;
                        runStart();
                    }
                    if (heroID == 0)
                    {
                        idleHeroGameManager.Instance.joystick.GetComponent<ETCJoystick>().tmSpeed = idleHeroGameManager.Instance.baseHeroSpeed;
                    }
                    else
                    {
                        GetComponent<UnityEngine.AI.NavMeshAgent>().speed = idleHeroGameManager.Instance.baseHeroSpeed;
                    }
                    serchCounter = 0;
                }
            }
            // Runs on every tick, even while chasing or kneeling, over every rabbit in the shared
            // list, including rabbits spawned at other heroes' holes. Example: with a chase
            // distance of 3 and a warning distance of 8, a rabbit at 2 is adopted, one at 5 shows
            // the warning, and one at 10 is ignored.
            if (idleHeroGameManager.Instance.currRabbitList.Count > 0)
            {
                rabbitRunDistDic.Clear();
                rabbitRunDistList.Clear();
                float rddis = 0;
                for (int i = 0; i < idleHeroGameManager.Instance.currRabbitList.Count; i++)
                {
                    rddis = Vector3.Distance(idleHeroGameManager.Instance.currRabbitList[i].position, transform.position);
                    rabbitRunDistDic.Add(rddis, idleHeroGameManager.Instance.currRabbitList[i]);
                    if (!rabbitRunDistList.Contains(rddis))
                    {
                        rabbitRunDistList.Add(rddis);
                    }
                }
                rabbitRunDistList.Sort();
                Transform runRabbit;
                rabbitRunDistDic.TryGetValue(rabbitRunDistList[0], out runRabbit);
                rddis = Vector2.Distance(new Vector2(runRabbit.position.x, runRabbit.position.z), new Vector2(transform.position.x, transform.position.z));
                if (rddis <= idleHeroGameManager.Instance.otherHeroChaseRabbitDis)
                {
                    // A rabbit is adopted only when the hero has none. kneeFindStop then
                    // re-enables the collider and starts the chase toward it.
                    if (!isChasingRabbit && currChaseRabbit == null)
                    {
                        currChaseRabbit = runRabbit.gameObject;
                        if (heroID == 0)
                        {
                            idleHeroGameManager.Instance.uiController.inforTxtGrp.transform.Find("watchOutGhost").gameObject.SetActive(false);
                            idleHeroGameManager.Instance.uiController.inforTxtGrp.transform.Find("tapToChase").gameObject.SetActive(false);
                            idleHeroGameManager.Instance.uiController.inforTxtGrp.transform.Find("tapToSteal").gameObject.SetActive(true);
                            idleHeroGameManager.Instance.uiController.inforTxtGrp.transform.Find("tapToSteal").gameObject.GetComponent<TextFx.TextFxUGUI>().AnimationManager.PlayAnimation();
                        }
                        kneeFindStop();
                        return;
                    }
                }
                else if (rddis > idleHeroGameManager.Instance.otherHeroChaseRabbitDis && rddis <= idleHeroGameManager.Instance.watchOutGhostMaxDis)
                {
                    if (heroID == 0)
                    {
                        // The warning is shown only to an idle player, so it does not cover the
                        // chase prompts.
                        if (!isChasingRabbit && currChaseRabbit == null)
                        {
                            idleHeroGameManager.Instance.uiController.inforTxtGrp.transform.Find("watchOutGhost").gameObject.SetActive(true);
                            idleHeroGameManager.Instance.uiController.inforTxtGrp.transform.Find("tapToChase").gameObject.SetActive(false);
                            idleHeroGameManager.Instance.uiController.inforTxtGrp.transform.Find("tapToSteal").gameObject.SetActive(false);
                        }
                    }
                }

            }
        }
    }

    /// <summary>
    /// The three tag checks are independent ifs. Because kneeFindStart disables this hero's own
    /// collider, no further triggers arrive until kneeFindStop enables it again.
    /// </summary>
    void OnTriggerEnter(Collider c)
    {
        if (c.tag == "rabbitHole" && !isChasingRabbit)
        {
            // The visible hole is placed at the trigger's XZ position but at the hero's height,
            // and turned to a random yaw between 0 and 359.
            Transform spawnRabbitHole = PoolBoss.Spawn(idleHeroGameManager.Instance.rabbitHolePrefab.transform, new Vector3(c.transform.position.x, transform.position.y, c.transform.position.z), c.transform.rotation, null);
            int holeRandomRotation = UnityEngine.Random.Range(0, 360);
            spawnRabbitHole.eulerAngles = new Vector3(c.transform.eulerAngles.x, holeRandomRotation, c.transform.eulerAngles.z);
            kneeFindStart();
            transform.LookAt(c.transform);
            // Disabling the hole's collider and removing it from the shared list stops every hero
            // from entering or ranking this hole again.
            c.gameObject.GetComponent<Collider>().enabled = false;
            if (idleHeroGameManager.Instance.currRabbitHoleList.Contains(c.transform))
            {
                idleHeroGameManager.Instance.currRabbitHoleList.Remove(c.transform);
            }
            currChaseRabbit = PoolBoss.Spawn(idleHeroGameManager.Instance.rabbitPrefab.transform, spawnRabbitHole.position, spawnRabbitHole.rotation, null).gameObject;
            
            // During the tutorial, before the AI chase part is finished, a rabbit from a robot's
            // hole gets a tutorial target instead of a flee target. Outside the tutorial, every
            // new rabbit flees from the hero that uncovered it.
            if (!idleHeroGameManager.Instance.gameStutasData.gameData.isTutorialFinished && !idleHeroGameManager.Instance.isAIChaseTutorialFinished)
            {
                if (heroID == 0)
                {
                    currChaseRabbit.GetComponent<idleHuntRabbitController>().heroFleeTarget = gameObject;
                }
                else
                {
                    currChaseRabbit.GetComponent<idleHuntRabbitController>().heroFleeTarget = null;
                    currChaseRabbit.GetComponent<idleHuntRabbitController>().tutorialHeroTarget = gameObject;
                }
            }
            else
            {
                currChaseRabbit.GetComponent<idleHuntRabbitController>().heroFleeTarget = gameObject;
            }
            // Listing the rabbit lets the second search pass of every hero see it, so others can
            // try to take it.
            if (!idleHeroGameManager.Instance.currRabbitList.Contains(currChaseRabbit.transform))
            {
                idleHeroGameManager.Instance.currRabbitList.Add(currChaseRabbit.transform);
            }
        }

        if(c.tag == "Rabbit")
        {
            // Catching this hero's own rabbit ends its chase through chaseStop, which also asks
            // the manager for a new rabbit.
            if (currChaseRabbit == c.gameObject)
            {
                PoolBoss.Despawn(currChaseRabbit.transform);
                if (idleHeroGameManager.Instance.currRabbitList.Contains(currChaseRabbit.transform))
                {
                    idleHeroGameManager.Instance.currRabbitList.Remove(currChaseRabbit.transform);
                }
                currChaseRabbit = null;
                chaseStop();
                transform.Find("EmojiCool").gameObject.SetActive(true);
                transform.Find("EmojiSad").gameObject.SetActive(false);
            }
            else
            {
                // A rabbit belonging to someone else is taken without touching this hero's chase.
                // creatRabbitInPlay is called directly, so both paths request a replacement.
                PoolBoss.Despawn(c.transform);
                if (idleHeroGameManager.Instance.currRabbitList.Contains(c.transform))
                {
                    idleHeroGameManager.Instance.currRabbitList.Remove(c.transform);
                }
                idleHeroGameManager.Instance.creatRabbitInPlay();
            }
            if (heroID == 0)
            {
                PoolBoss.Spawn(idleHeroGameManager.Instance.getScoreEffectPrefab.transform, transform.position, idleHeroGameManager.Instance.getScoreEffectPrefab.transform.rotation, null);
                victoryStart();
                idleHeroGameManager.Instance.uiController.showGoodJobChar();
                // After the tutorial, a catch adds a point except on team battle levels, where
                // only the floating score text appears.
                if (idleHeroGameManager.Instance.gameStutasData.gameData.isTutorialFinished)
                {
                    if (!idleHeroGameManager.Instance.isTeamBattlevel())
                    {
                        idleHeroGameManager.Instance.gameStutasData.gameData.currGameScore++;
                    }
                    PoolBoss.Spawn(idleHeroGameManager.Instance.getScoreTxtPrefab.transform,
                    new Vector3(transform.position.x,transform.position.y + 1.5f,transform.position.z),
                    idleHeroGameManager.Instance.getScoreTxtPrefab.transform.rotation, null);  
                }
                else
                {
                    // The flag is set at once, so a second catch within the 2 s wait does not
                    // schedule the tutorial chase twice.
                    if (!idleHeroGameManager.Instance.isAIChaseStart)
                    {
                        Invoke("heroAIChaseTutorialStart", 2f);
                        idleHeroGameManager.Instance.isAIChaseStart = true;
                    }
                    
                }

                
            }
            // Counted for every hero, player or robot, before the status UI is refreshed.
            catchRabbitNum++;
            idleHeroGameManager.Instance.uiController.refreshGameStatusUI();
        }

        // chaseStart turns obstacle avoidance off. Inside a border trigger, a chasing hero gets
        // high-quality avoidance back until OnTriggerExit removes it.
        if (c.tag == "boarder")
        {
            if (isChasingRabbit)
            {
                GetComponent<UnityEngine.AI.NavMeshAgent>().obstacleAvoidanceType = UnityEngine.AI.ObstacleAvoidanceType.HighQualityObstacleAvoidance;
            }
        }
    }

    /// <summary>
    /// Reached 2 s after the player's first tutorial catch. It swaps the tutorial hints for the
    /// join prompt, then starts the AI chase round with its status bar and counter.
    /// </summary>
    public void heroAIChaseTutorialStart()
    {
        idleHeroGameManager.Instance.uiController.resetUIMenu();
        idleHeroGameManager.Instance.uiController.inforTxtGrp.transform.Find("handTutorial").gameObject.SetActive(false);
        idleHeroGameManager.Instance.uiController.inforTxtGrp.transform.Find("ready").gameObject.SetActive(false);
        idleHeroGameManager.Instance.uiController.inforTxtGrp.transform.Find("joinTheHunt").gameObject.SetActive(true);
        idleHeroGameManager.Instance.startTutorialAIChaseGame();
        idleHeroGameManager.Instance.uiController.gamestateGrp.SetActive(true);
        idleHeroGameManager.Instance.uiController.refreshGameStatusUI();
        idleHeroGameManager.Instance.uiController.startCounter();
    }

    /// <summary>
    /// Stops the round, marks both tutorial flags as done and hides the HUD groups. It then pauses
    /// the music, opens the main menu and despawns every pooled object.
    /// </summary>
    public void heroTutorialFinished()
    {
        idleHeroGameManager.Instance.isGameStarted = false;
        idleHeroGameManager.Instance.gameStutasData.gameData.isTutorialFinished = true;
        idleHeroGameManager.Instance.isAIChaseTutorialFinished = true;
        idleHeroGameManager.Instance.uiController.gamestateGrp.SetActive(false);
        idleHeroGameManager.Instance.uiController.nameGrp.SetActive(false);
        idleHeroGameManager.Instance.uiController.inforTxtGrp.SetActive(false);
        idleHeroGameManager.Instance.bgmController.Pause();
        idleHeroGameManager.Instance.uiController.showMainMenu();
        PoolBoss.DespawnAllPrefabs();
    }

    void OnTriggerExit(Collider c)
    {
        if (c.tag == "boarder")
        {
            if (isChasingRabbit)
            {
                GetComponent<UnityEngine.AI.NavMeshAgent>().obstacleAvoidanceType = UnityEngine.AI.ObstacleAvoidanceType.NoObstacleAvoidance;
            }
        }
    }

    public float AttackAngle()
    {
        return attackAngle;
    }

    /// <summary>
    /// The time is recorded after the throw animation is triggered, so CanAttack blocks further
    /// attacks for repeatAttackDelay seconds.
    /// </summary>
    public void Attack(Vector3 targetPosition)
    {
        shotSpear();
        lastAttackTime = Time.time;
    }

    /// <summary>
    /// isFinding is cleared so a later runStart picks running, and isFoundRabbitHole is set so the
    /// first search pass is skipped while kneeling. The player's joystick speed is zeroed and a
    /// robot's agent is stopped.
    /// </summary>
    public void kneeFindStart()
    {
        isFinding = false;
        heroAnimatior.SetBool("attackThrow", false);
        heroAnimatior.SetBool("attackThrow", false);
        heroAnimatior.SetBool("forwardRun", false);
        heroAnimatior.SetBool("walk", false);
        heroAnimatior.SetBool("knee_find", true);
        heroAnimatior.Play("knee_find");
        transform.Find("body/radar").gameObject.SetActive(false);
        isFoundRabbitHole = true;
        if (heroID == 0)
        {
            idleHeroGameManager.Instance.joystick.GetComponent<ETCJoystick>().tmSpeed = 0;
        }
        else
        {
            GetComponent<UnityEngine.AI.NavMeshAgent>().isStopped = true;
        }
        GetComponent<Collider>().enabled = false;
        if (!idleHeroGameManager.Instance.gameStutasData.gameData.isTutorialFinished)
        {
            idleHeroGameManager.Instance.uiController.closeTutorialMenu();
        }
    }

    /// <summary>
    /// Restores base speed and re-enables the hero's collider before chaseStart, so the catch
    /// trigger can fire. tapToChase is shown only when tapToSteal is not already up. For the
    /// player, chaseStart then overrides the base speed with the auto-chase speed.
    /// </summary>
    public void kneeFindStop()
    {
        heroAnimatior.SetBool("attackThrow", false);
        heroAnimatior.SetBool("attackThrow", false);
        heroAnimatior.SetBool("forwardRun", false);
        heroAnimatior.SetBool("walk", false);
        heroAnimatior.SetBool("knee_find", false);
        if (heroID == 0)
        {
            idleHeroGameManager.Instance.joystick.GetComponent<ETCJoystick>().tmSpeed = idleHeroGameManager.Instance.baseHeroSpeed;
            if(!idleHeroGameManager.Instance.uiController.inforTxtGrp.transform.Find("tapToSteal").gameObject.activeSelf)
            {
                idleHeroGameManager.Instance.uiController.inforTxtGrp.transform.Find("tapToChase").gameObject.SetActive(true);
                idleHeroGameManager.Instance.uiController.inforTxtGrp.transform.Find("tapToChase").gameObject.GetComponent<TextFx.TextFxUGUI>().AnimationManager.PlayAnimation();
            }
        }
        GetComponent<UnityEngine.AI.NavMeshAgent>().speed = idleHeroGameManager.Instance.baseHeroSpeed;
        isFoundRabbitHole = false;
        GetComponent<Collider>().enabled = true;
        chaseStart();
    }

    /// <summary>
    /// Clears isStopped so a prior stop does not hold the agent in place, then returns the agent's
    /// own result for the request.
    /// </summary>
    protected bool SetDestination(Vector3 destination)
    {
        GetComponent<UnityEngine.AI.NavMeshAgent>().isStopped = false;
        return GetComponent<UnityEngine.AI.NavMeshAgent>().SetDestination(destination);
    }

    /// <summary>
    /// Repeats every 0.6 s after 0.5 s while a robot chases, each time adding a fifth of the gap to
    /// the cap. With base 4 and cap 7, each step adds 0.6, and the fifth step, at about 2.9 s,
    /// reaches 7.
    /// </summary>
    public void robotAutoAddSpeed()
    {
        float nextSpeed = GetComponent<UnityEngine.AI.NavMeshAgent>().speed + (idleHeroGameManager.Instance.robotHeroMaxMChaseRabbitSpeed - idleHeroGameManager.Instance.baseHeroSpeed) / 5;
        if (nextSpeed > idleHeroGameManager.Instance.robotHeroMaxMChaseRabbitSpeed)
        {
            nextSpeed = idleHeroGameManager.Instance.robotHeroMaxMChaseRabbitSpeed;
        }
        GetComponent<UnityEngine.AI.NavMeshAgent>().speed = nextSpeed;
    }

    /// <summary>
    /// Turns obstacle avoidance off for the chase. The player's joystick is zeroed so the agent
    /// steers toward the rabbit, while robots start the speed ramp. Animation playback runs at
    /// double speed until chaseStop.
    /// </summary>
    public void chaseStart()
    {
        isChasingRabbit = true;
        GetComponent<UnityEngine.AI.NavMeshAgent>().obstacleAvoidanceType = UnityEngine.AI.ObstacleAvoidanceType.NoObstacleAvoidance;
        transform.Find("furyEffect").gameObject.SetActive(true);
        if (heroID == 0)
        {
            idleHeroGameManager.Instance.joystick.GetComponent<ETCJoystick>().tmSpeed = 0;
            GetComponent<UnityEngine.AI.NavMeshAgent>().speed = idleHeroGameManager.Instance.baseHeroAutoChaseRabbitSpeed;
        }
        else
        {
            InvokeRepeating("robotAutoAddSpeed",0.5f,0.6f);
        }
        if (currChaseRabbit != null)
        {
            SetDestination(currChaseRabbit.transform.position);
        }
        
        runStart();
        heroAnimatior.speed = 2;
    }

    /// <summary>
    /// Reverses chaseStart. A robot cancels the ramp and resumes wandering after 0.1 s. runStop
    /// clears any remaining path, and the manager is asked to create a new rabbit.
    /// </summary>
    public void chaseStop()
    {
        isChasingRabbit = false;
        GetComponent<UnityEngine.AI.NavMeshAgent>().obstacleAvoidanceType = UnityEngine.AI.ObstacleAvoidanceType.HighQualityObstacleAvoidance;
        transform.Find("furyEffect").gameObject.SetActive(false);
        if (heroID == 0)
        {
            idleHeroGameManager.Instance.joystick.GetComponent<ETCJoystick>().tmSpeed = idleHeroGameManager.Instance.baseHeroSpeed;
            idleHeroGameManager.Instance.uiController.inforTxtGrp.transform.Find("tapToChase").gameObject.SetActive(false);
            idleHeroGameManager.Instance.uiController.inforTxtGrp.transform.Find("tapToSteal").gameObject.SetActive(false);
        }
        else
        {
            CancelInvoke("robotAutoAddSpeed");
            Invoke("robotRandomRun",0.1f);
        }
        GetComponent<UnityEngine.AI.NavMeshAgent>().isStopped = true;
        runStop();
        heroAnimatior.speed = 1f;
        idleHeroGameManager.Instance.creatRabbitInPlay();
    }

    /// <summary>
    /// Guards against repeated calls so runStart runs once per entry into a band.
    /// </summary>
    public void findStart()
    {
        if (!isFinding)
        {
            isFinding = true;
            runStart();
        }
        
    }

    public void victoryStart()
    {
        heroAnimatior.SetBool("attackThrow", false);
        heroAnimatior.SetBool("attackThrow", false);
        heroAnimatior.SetBool("forwardRun", false);
        heroAnimatior.SetBool("victory", true);
        heroAnimatior.SetBool("knee_find", false);
        heroAnimatior.SetBool("walk", false);
    }

    public void victoryStop()
    {
        heroAnimatior.SetBool("attackThrow", false);
        heroAnimatior.SetBool("attackThrow", false);
        heroAnimatior.SetBool("forwardRun", false);
        heroAnimatior.SetBool("victory", false);
        heroAnimatior.SetBool("knee_find", false);
        heroAnimatior.SetBool("walk", false);
    }

    /// <summary>
    /// Sets the running state, then switches to walking if the hero is inside a search band.
    /// </summary>
    public void runStart()
    {
        heroAnimatior.SetBool("victory", false);
        heroAnimatior.SetBool("attackThrow", false);
        heroAnimatior.SetBool("attackThrow", false);
        heroAnimatior.SetBool("forwardRun", true);
        heroAnimatior.SetBool("knee_find", false);
        heroAnimatior.SetBool("walk", false);
        if(isFinding)
        {
            heroAnimatior.SetBool("forwardRun", false);
            heroAnimatior.SetBool("walk", true);
        }
    }

    /// <summary>
    /// The path is cleared only when one exists. All movement-related animator bools are then reset
    /// to idle.
    /// </summary>
    public void runStop()
    {
        if (GetComponent<UnityEngine.AI.NavMeshAgent>().hasPath)
        {
            GetComponent<UnityEngine.AI.NavMeshAgent>().ResetPath();
            GetComponent<UnityEngine.AI.NavMeshAgent>().isStopped = true;
        }
        heroAnimatior.SetBool("victory", false);
        heroAnimatior.SetBool("attackThrow", false);
        heroAnimatior.SetBool("attackThrow", false);
        heroAnimatior.SetBool("forwardRun", false);
        heroAnimatior.SetBool("walk", false);
        heroAnimatior.SetBool("knee_find", false);
    }

    /// <summary>
    /// The bool is cleared before being set again, so the throw state is requested afresh.
    /// </summary>
    public void shotSpear()
    {
        heroAnimatior.SetBool("attackThrow", false);
        heroAnimatior.SetBool("forwardRun", false);
        heroAnimatior.SetBool("attackThrow", true);
    }

    /// <summary>
    /// Picks the spear prefab for GUN heroes and the arrow prefab for BOW or CROSSBOW heroes. The
    /// projectile is placed at shotPos, given its speed and launched toward hitPointPos. The hand
    /// spear is hidden, and the projectile is registered in the manager's spearList.
    /// </summary>
    public void startShotSpear()
    {
        if (attrib.type == idleHeroGameManager.HERO_TYPE.GUN)
        {
            currSpear = PoolBoss.Spawn(spearPrefab.transform, shotPos.position, spearPrefab.transform.rotation, null);
        }
        else if(attrib.type == idleHeroGameManager.HERO_TYPE.BOW|| attrib.type == idleHeroGameManager.HERO_TYPE.CROSSBOW)
        {
            currSpear = PoolBoss.Spawn(arrowPrefab.transform, shotPos.position, arrowPrefab.transform.rotation, null);
        }
       
        if (!idleHeroGameManager.Instance.isFuryStart)
        {
            currShotSpeed = idleHeroGameManager.Instance.baseMaxPower;
        }
        else
        {
            currShotSpeed = idleHeroGameManager.Instance.baseMaxPower;
            // While fury is active, a negative fury value is clamped to zero.
            if (idleHeroGameManager.Instance.currentFuryValue < 0)
            {
                idleHeroGameManager.Instance.currentFuryValue = 0;
            }
        }
        currSpear.position = shotPos.position;
        currSpear.rotation = shotPos.rotation;
        currSpear.gameObject.GetComponent<Bullets>().speed = currShotSpeed;
        currSpear.gameObject.GetComponent<Bullets>().startSpearFly(hitPointPos);
        handSpear.SetActive(false);
        idleHeroGameManager.Instance.spearList.Add(currSpear);
    }

    public void showSpear()
    {
    }

    /// <summary>
    /// Ends the throw animation and shows the hand spear again, the reverse of the hiding in
    /// startShotSpear.
    /// </summary>
    public void finishShot()
    {
        heroAnimatior.SetBool("attackThrow", false);
        handSpear.SetActive(true);
    }
}
