// The host's part of Unity's scene loading: the two scenes built in code, as their scene files would hold
// them (objects, components, inspector values, prefabs, animation states and events). Art is left blank.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;
using TextFx;
using DG.Tweening;
using PolyPerfect;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tactical;
using BehaviorDesigner.Runtime.Tactical.Tasks;
using BehaviorDesigner.Runtime.Tasks.Movement;

/// <summary>
/// Builds each scene in code: Begin clears the last build, the builders make inactive roots and
/// wire their references, and Activate wakes the roots with the manager first.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Scene roots in creation order, waiting for Activate; prefab roots never go in here, so they
    /// stay inactive.
    /// </summary>
    static readonly List<GameObject> roots = new List<GameObject>();
    /// <summary>The hunted animals of the spear hunt, for the host's status line.</summary>
    public static readonly List<idleHuntMonsterController> huntAnimals = new List<idleHuntMonsterController>();

    /// <summary>
    /// The init callback runs right after AddComponent, while the object is still inactive, so
    /// inspector values are in place before the component wakes.
    /// </summary>
    static T Add<T>(this GameObject go, Action<T> init = null) where T : Component
    {
        T c = go.AddComponent<T>();
        init?.Invoke(c);
        return c;
    }

    /// <summary>
    /// Sets the local position and returns the same object, so the builders can chain it with
    /// Hidden, Tagged and Add.
    /// </summary>
    static GameObject At(this GameObject go, float x, float y, float z)
    {
        go.transform.localPosition = new Vector3(x, y, z);
        return go;
    }

    /// <summary>
    /// Only roots are activated later, so a child hidden here stays hidden until game code shows
    /// it.
    /// </summary>
    static GameObject Hidden(this GameObject go)
    {
        go.SetActive(false);
        return go;
    }

    static GameObject Tagged(this GameObject go, string tag)
    {
        go.tag = tag;
        return go;
    }

    /// <summary>A scene root, built inactive and activated once the scene is complete; a prefab stays inactive.</summary>
    static GameObject Root(string name, bool prefab = false, bool ui = false)
    {
        // A UI root gets a RectTransform, so every child Obj makes under it gets one too; a prefab
        // root stays inactive and serves as a template the game spawns from.
        var go = ui ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
        go.SetActive(false);
        if (!prefab) roots.Add(go);
        return go;
    }

    /// <summary>The object at path under parent, made with the missing objects on the way.</summary>
    static GameObject Obj(Transform parent, string path)
    {
        // Each path segment is looked up with Find, which only checks direct children, and made
        // when missing. Calling Obj twice with the same path returns the same object, so later
        // calls can add components to it or hide it.
        Transform t = parent;
        foreach (var part in path.Split('/'))
        {
            Transform next = t.Find(part);
            if (next == null)
            {
                // A child of a RectTransform is made with one too, which keeps the whole canvas
                // subtree UI; new objects start at the parent's origin with no rotation and unit
                // scale.
                next = (t is RectTransform ? new GameObject(part, typeof(RectTransform)) : new GameObject(part)).transform;
                next.SetParent(t);
                next.localPosition = Vector3.zero;
                next.localRotation = Quaternion.identity;
                next.localScale = Vector3.one;
            }
            t = next;
        }
        return t.gameObject;
    }

    /// <summary>A button or prompt: its label is its name (art is blank).</summary>
    static GameObject Label(Transform parent, string path)
    {
        // The text is the object's own name, the last path segment, which Texts then prints alone
        // without a path.
        GameObject go = Obj(parent, path);
        go.Add<Text>(x => x.text = go.name);
        return go;
    }

    /// <summary>
    /// An empty TextMeshProUGUI that the game fills in; Texts skips it while it is empty.
    /// </summary>
    static TextMeshProUGUI Tmp(Transform parent, string path) => Obj(parent, path).Add<TextMeshProUGUI>();

    /// <summary>
    /// An animator state driven by boolName, with named animation events at set times; the hero's
    /// attack state, 0.6 seconds long, fires startShotSpear at 0.25, showSpear at 0.4 and
    /// finishShot at 0.55.
    /// </summary>
    static AnimatorState State(string name, string boolName, float length, bool loop, params (float time, string function)[] events) =>
        new AnimatorState
        {
            name = name, boolName = boolName, length = length, loop = loop,
            events = events.Select(e => new AnimationEvent { time = e.time, functionName = e.function }).ToList(),
        };

    static BoxCollider Box(GameObject go, Vector3 center, Vector3 size, bool trigger = false) =>
        go.Add<BoxCollider>(b => { b.center = center; b.size = size; b.isTrigger = trigger; });

    /// <summary>
    /// Seeding the random generator with 1 makes each build of a scene roll the same rival spots,
    /// skins and names; clearing both lists drops the last build's roots and animals.
    /// </summary>
    static void Begin()
    {
        Engine.Reset();
        UnityEngine.Random.InitState(1);
        roots.Clear();
        huntAnimals.Clear();
    }

    /// <summary>
    /// OrderBy sorts false before true, so the root holding the manager comes first, and, being a
    /// stable sort, it keeps the other roots in creation order.
    /// </summary>
    static void Activate()
    {
        // The manager first: every script reads idleHeroGameManager.Instance, which its Awake sets.
        foreach (var go in roots.OrderBy(g => g.GetComponent<idleHeroGameManager>() == null)) go.SetActive(true);
    }

    // ---- shared: the UI and the manager ----

    static UIController BuildUI(bool rabbit)
    {
        // Builds the canvas UI shared by both scenes; the rabbit flag decides which groups start
        // hidden. Game code looks several children up by path, so these paths and names have to
        // stay as they are.
        Root("EventSystem").Add<EventSystem>();
        GameObject canvas = Root("Canvas", ui: true);
        canvas.Add<Canvas>();
        Transform t = canvas.transform;
        UIController ui = canvas.Add<UIController>();

        ui.fightStateGrp = Obj(t, "fightStateGrp");
        foreach (var b in new[] { "throwButton", "runBackButton", "runBackButton2", "runForwardButton", "runForwardButton2" }) Label(ui.fightStateGrp.transform, b);
        // The power meter starts empty; Status reads its fillAmount and colour.
        ui.powerIcon = Obj(ui.fightStateGrp.transform, "powerIcon");
        ui.powerIcon.Add<Image>(x => x.fillAmount = 0);
        ui.furyBtn = Label(ui.fightStateGrp.transform, "furyBtn");
        Obj(ui.furyBtn.transform, "furyBar").Add<Image>(x => x.fillAmount = 0).gameObject.Add<DOTweenAnimation>();
        Label(ui.furyBtn.transform, "furyEffect").Hidden();
        Label(ui.furyBtn.transform, "hand").Hidden();
        if (rabbit) ui.fightStateGrp.Hidden();
        // The crosshair starts at the centre of the screen, in the screen coordinates the aim
        // command uses.
        ui.aimIcon = Obj(t, "aimIcon").At(Screen.width / 2f, Screen.height / 2f, 0);
        ui.aimIcon.Add<Image>();
        ui.aimIcon.Add<aimPointController>();
        if (rabbit) ui.aimIcon.Hidden();
        ui.joystick = Obj(t, "joystick");
        // The joystick's Image is enabled only in the rabbit scene; the tap command checks it
        // before calling showAimIcon.
        ui.joystick.Add<Image>(x => x.enabled = rabbit);
        ui.joystick.Add<ETCJoystick>();
        ui.lowBloodEffect = Label(t, "lowBloodEffect").Hidden();
        ui.scratchEffect = Label(t, "scratchEffect").Hidden();

        // The state bar starts hidden; gameAddMoney finds coinTxtGrp/moneyNum and
        // diamondTxtGrp/diamondNum under it by these paths.
        ui.gamestateGrp = Obj(t, "gamestateGrp").Hidden();
        Transform g = ui.gamestateGrp.transform;
        Obj(g, "clockTxtGrp/showClock").Add<DOTweenAnimation>();
        Obj(g, "clockTxtGrp/showClock/clock").Add<Image>();
        Tmp(g, "clockTxtGrp/showClock/clockTime");
        Tmp(g, "coinTxtGrp/moneyNum").gameObject.Add<DOTweenAnimation>(x => x.loops = 1);
        Tmp(g, "diamondTxtGrp/diamondNum").gameObject.Add<DOTweenAnimation>(x => x.loops = 1);
        // Four score slots, one for each hero and name slot.
        for (int i = 0; i < 4; i++) Tmp(g, "scoreGrp/scoreTxtGrp" + i + "/scoreNum");
        for (int i = 0; i < 2; i++) Tmp(g, "teamScoreGrp/scoreTxtGrp" + i + "/scoreNum");
        // Obj finds the teamScoreGrp made by the loop above, so this hides that group rather than
        // making a new one.
        Obj(g, "teamScoreGrp").Hidden();

        ui.mainMunGrp = Obj(t, "mainMunGrp");
        Transform mm = ui.mainMunGrp.transform;
        Obj(mm, "progressBarMain/progress").Add<Image>();
        Tmp(mm, "progressBarMain/progressNum");
        Tmp(mm, "progressBarMain/levelBg/levelNum");
        // The name field is built with its Text child and then hidden; the type command refuses
        // until something shows it.
        Obj(mm, "NameInputField").Add<InputField>();
        Obj(mm, "NameInputField/Text").Add<Text>();
        Obj(mm, "NameInputField").Hidden();
        Obj(mm, "playerName/playerNameTxt").Add<Text>();
        Label(mm, "changeNameButton");
        Label(mm, "playButton");
        Label(mm, "leftArrow").Hidden();
        Label(mm, "rightArrow").Hidden();
        // The picker's ScrollRectCenter is given the content RectTransform that the swipe command
        // moves; only the first character button is active.
        var content = (RectTransform)Obj(mm, "characterMenu/Viewport/Content").transform;
        Obj(mm, "characterMenu").Add<ScrollRectCenter>(x => x.content = content);
        for (int i = 0; i < 4; i++) Label(content, "characterButton" + i).SetActive(i == 0);

        // The result menu starts hidden, and its lose and win groups are hidden inside it as well.
        ui.resultMenu = Obj(t, "resultMenu").Hidden();
        Transform r = ui.resultMenu.transform;
        Obj(r, "levelGrp/bg/LevelNum").Add<Text>();
        Obj(r, "progressBar/progress").Add<Image>();
        Tmp(r, "progressBar/progressNum");
        Label(r, "continueButton");
        Label(r, "openButton");
        Label(r, "gitFullEffect");
        Tmp(r, "winEffect/winGrp/moneyNum");
        Label(r, "winEffect/winGrp/adsBonusButton");
        Tmp(r, "winEffect/winGrp/adsBonusButton/moneyNum");
        Tmp(r, "looseGrp/moneyNum");
        foreach (var b in new[] { "nextButton", "savemeButton", "noAdsBonusButton" }) Label(r, "looseGrp/" + b);
        Obj(r, "looseGrp").Hidden();
        Obj(r, "winEffect").Hidden();

        ui.inforTxtGrp = Obj(t, "inforTxtGrp");
        // Every prompt starts hidden and carries a TextFxUGUI, so game code can show it when
        // needed.
        foreach (var p in new[] { "handTutorial", "ready", "findRabbit", "go", "goodjob", "joinTheHunt", "tapToChase", "tapToSteal", "teamBattleInfor", "teamTutorialTxt", "timeUp", "watchOutGhost", "youWin" })
            Label(ui.inforTxtGrp.transform, p).Hidden().Add<TextFxUGUI>();

        ui.nameGrp = Obj(t, "nameGrp");
        // Four name slots indexed by heroID: creatHero writes slot heroID, and creatRivalHeros
        // fills ids 1 to 3 because there are four slots.
        ui.heroNames = new GameObject[4];
        for (int i = 0; i < 4; i++)
        {
            ui.heroNames[i] = Obj(ui.nameGrp.transform, "heroName" + i);
            ui.heroNames[i].Add<Text>();
            Label(ui.heroNames[i].transform, "crown").Hidden();
        }
        ui.newCharacterMenuGrp = Obj(t, "newCharacterMenuGrp").Hidden();
        for (int i = 0; i < 4; i++) Label(ui.newCharacterMenuGrp.transform, "characterShow/characterButton" + i);

        ui.shopMenuGrp = Label(t, "shopMenuGrp").Hidden();
        // The settings menu starts hidden, so the toggle command refuses until something opens it;
        // each option gets a Toggle that the command flips.
        ui.settingMenuObj = Obj(t, "settingMenuObj").Hidden();
        ui.musicOptionBtn = Obj(ui.settingMenuObj.transform, "musicOptionBtn");
        ui.soundOptionBtn = Obj(ui.settingMenuObj.transform, "soundOptionBtn");
        ui.vibrateOptionBtn = Obj(ui.settingMenuObj.transform, "vibrateOptionBtn");
        foreach (var o in new[] { ui.musicOptionBtn, ui.soundOptionBtn, ui.vibrateOptionBtn }) o.Add<Toggle>();
        Label(ui.soundOptionBtn.transform, "Background_on");
        // The spear hunt shares the UI but not the rabbit hunt's board, progress, characters and round buttons.
        if (!rabbit)
            foreach (var p in new[] { "gamestateGrp/scoreGrp", "mainMunGrp/progressBarMain", "mainMunGrp/characterMenu", "mainMunGrp/playButton", "resultMenu/progressBar", "resultMenu/continueButton", "resultMenu/openButton", "resultMenu/gitFullEffect" })
                Obj(t, p).Hidden();
        return ui;
    }

    /// <summary>
    /// Builds the manager's root and wires the save data, music source, UI, canvas and joystick
    /// into it before activation, because the manager's Awake reads gameStutasData straight away.
    /// </summary>
    static idleHeroGameManager Manager(UIController ui)
    {
        GameObject go = Root("GameManager");
        var m = go.Add<idleHeroGameManager>();
        m.gameStutasData = go.Add<gameSaveData>();
        m.bgmController = go.Add<AudioSource>();
        m.uiController = ui;
        m.uiCanvas = ui.GetComponent<Canvas>();
        m.joystick = ui.joystick;
        return m;
    }

    /// <summary>
    /// A prefab effect: a text effect is a TextMeshPro scaled to 0.02 with a hit-effect script, and
    /// any other effect is a particle system with a despawn handle and a one-second timer.
    /// </summary>
    static GameObject Effect(string name, bool isText)
    {
        GameObject go = Root(name, prefab: true);
        if (isText)
        {
            go.transform.localScale = new Vector3(0.02f, 0.02f, 0.02f);
            go.Add<TextMeshPro>();
            go.Add<stgNormaHitEffect>();
        }
        else
        {
            go.Add<ParticleSystem>();
            go.Add<stgParticleSpecialDespawnHandle>();
            go.Add<stgEffectCommonTimer>(x => x.moveTime = 1f);
        }
        return go;
    }

    /// <summary>
    /// A camera under a parent moves with it, as behind the hunt's hero; without a parent it is a
    /// fixed scene root. The MainCamera tag is how Unity's Camera.main finds it.
    /// </summary>
    static GameObject MainCamera(Transform parent, Vector3 pos, Vector3 euler)
    {
        GameObject cam = parent == null ? Root("Main Camera") : Obj(parent, "Main Camera");
        cam.Tagged("MainCamera").Add<Camera>();
        cam.transform.localPosition = pos;
        cam.transform.localRotation = Quaternion.Euler(euler);
        return cam;
    }

    // ---- the spear hunt ----

    static GameObject Spear(string name)
    {
        // A prefab spear: Bullets with base attack 1.2, a box 0.8 long along local z, a kinematic
        // Rigidbody and a trail child; both the spear and the candy cane are built this way.
        GameObject go = Root(name, prefab: true);
        go.Add<Bullets>(x => x.attrib = new idleHeroGameManager.spearAttrib { baseAttack = 1.2f });
        Box(go, Vector3.zero, new Vector3(0.2f, 0.2f, 0.8f));
        go.Add<Rigidbody>(x => x.isKinematic = true);
        Obj(go.transform, "trail").Add<TrailRenderer>();
        return go;
    }

    /// <summary>
    /// The hand holds both spear models as children; shotPos sits slightly higher and further
    /// forward than the hand. The furyEffect child is what showHuntsFuryEffect looks up by name on
    /// each thrower.
    /// </summary>
    static GameObject HandSpear(Transform hero)
    {
        GameObject hand = Obj(hero, "handSpear").At(0.3f, 1.5f, 0.2f);
        Obj(hand.transform, "Spear");
        Obj(hand.transform, "CandyCane");
        Obj(hero, "shotPos").At(0.3f, 1.6f, 0.5f);
        Label(hero, "furyEffect").Hidden();
        return hand;
    }

    /// <summary>A body and a head, the parts spears hit and crosshairs read; rigid parts for hunted animals.</summary>
    static void Parts(Transform animal, bool rigid)
    {
        // The body is tagged animalsBody and the head animalsHead; the head sits 1.2 ahead along
        // local z and higher. Hunted animals get kinematic Rigidbodies on both parts, the creature
        // gets none.
        GameObject body = Obj(animal, "body").At(0, 0.8f, 0).Tagged("animalsBody");
        GameObject head = Obj(animal, "head").At(0, 1.3f, 1.2f).Tagged("animalsHead");
        Box(body, Vector3.zero, new Vector3(1, 1, 2));
        Box(head, Vector3.zero, new Vector3(0.6f, 0.6f, 0.6f));
        if (rigid) foreach (var p in new[] { body, head }) p.Add<Rigidbody>(x => x.isKinematic = true);
    }

    /// <summary>
    /// Builds the spear hunt in order: Begin, UI, manager, prefabs, ground and end triggers, the
    /// player hero, the creature, the hunter group, then Activate. passive only changes the
    /// creature's monster type.
    /// </summary>
    public static idleHeroGameManager Hunt(bool passive = false)
    {
        Begin();
        UIController ui = BuildUI(false);
        idleHeroGameManager m = Manager(ui);
        GameObject spear = Spear("spear"), candyCane = Spear("candyCane");
        m.rabbitConinBlastPrefab = Effect("coinBlast", false);
        m.diamondBlastPrefab = Enumerable.Range(0, 4).Select(i => Effect("diamondBlast" + i, false)).ToArray();
        m.monsterDmgNormalTxtEffect = Effect("dmgTxt", true).transform;
        m.monsterDmgCriticalTxtEffect = Effect("critTxt", true).transform;

        // The ground box is 1 high with its centre at y -0.5, so its top lies at y 0; frontEnd at
        // z -25 and backEnd at z 40 are trigger walls across the field.
        Box(Root("ground").Tagged("ground"), new Vector3(0, -0.5f, 0), new Vector3(100, 1, 200));
        Box(Root("frontEnd").Tagged("frontEnd").At(0, 0, -25), Vector3.zero, new Vector3(100, 10, 1), true);
        Box(Root("backEnd").Tagged("backEnd").At(0, 0, 40), Vector3.zero, new Vector3(100, 10, 1), true);

        GameObject hero = Root("hero");
        // Turned 180 degrees about y the hero faces -z, toward the creature at z -12.
        hero.transform.rotation = Quaternion.Euler(0, 180, 0);
        hero.Add<Animator>(x => x.states = new List<AnimatorState>
        {
            State("idle", null, 1f, true),
            State("attack", "attackThrow", 0.6f, false, (0.25f, "startShotSpear"), (0.4f, "showSpear"), (0.55f, "finishShot")),
            State("forwardRun", "forwardRun", 0.8f, true),
            State("backRun", "backRun", 0.8f, true),
            State("revive", "revive", 1f, false),
            State("die1", null, 1.5f, false), State("die2", null, 1.5f, false), State("die3", null, 1.5f, false),
        });
        Box(hero, new Vector3(0, 1, 0), new Vector3(1, 2, 1), true);
        Label(hero.transform, "reviveEffect").Hidden();
        // The camera rides behind and above the hero, at local (0, 2.5, -5), pitched down 5
        // degrees.
        MainCamera(hero.transform, new Vector3(0, 2.5f, -5), new Vector3(5, 0, 0));
        // Setting currHero here is what lets the hold, release and hero-method press commands work
        // in this scene.
        m.currHero = hero.Add<heroController>(x =>
        {
            x.spearPrefab = spear;
            x.rabbitSpearPrefab = candyCane;
            x.handSpear = HandSpear(hero.transform);
            x.shotPos = hero.transform.Find("shotPos");
            x.attrib = new idleHeroGameManager.heroAttrib { type = idleHeroGameManager.HERO_TYPE.SPEAR };
        });

        // Side-on to the hero until it turns to close in: the head to one side, the shield to the other.
        GameObject creature = Root("creature").At(-3.68f, 0, -12);
        // Turned 90 degrees, local +z becomes world +x, so the head ends up near x -2.48 and the
        // shield near x -5.28, on either side of the body at x -3.68.
        creature.transform.rotation = Quaternion.Euler(0, 90, 0);
        creature.Add<Animator>(x => x.states = new List<AnimatorState>
        {
            State("idle", null, 1f, true),
            State("walk", "isWalking", 1f, true),
            State("run", "isRunning", 0.6f, true),
            State("attack", "isAttacking", 1f, true, (0.5f, "attackHero")),
            State("dead", "isDead", 1.5f, false),
        });
        creature.Add<AudioSource>();
        creature.Add<PlaySound>();
        Box(creature, new Vector3(0, 1, 0), new Vector3(1.2f, 2, 2.4f), true);
        Parts(creature.transform, false);
        Box(Obj(creature.transform, "shield").At(0, 0.8f, -1.6f).Tagged("animalShield"), Vector3.zero, new Vector3(0.2f, 1, 1.5f));
        // The creature's numbers: life 60, attack 10, run speed 1.2, walk speed 0.6, with
        // minAtkDistance 2 and minWalkDistance 6; it goes into currMonsterList, which Status and
        // judgeAllMonsterDeath read.
        m.currMonsterList.Add(creature.Add<monsterController>(x =>
        {
            x.spawnTxtPos = Obj(creature.transform, "spawnTxtPos").At(0, 2, 0).transform;
            x.attrib = new idleHeroGameManager.monsterAttrib
            {
                monsterType = passive ? ANIMALL_TYPE.PASSIVE : ANIMALL_TYPE.ACTIVE, MaxLife = 60, atk = 10, MaxRunSpeed = 1.2f, MaxWalkSpeed = 0.6f,
                minAtkDistance = 2, minWalkDistance = 6, isCanTurn = true, runingBoolPar = "isRunning", closingAnimBoolPar = "isWalking",
            };
        }));

        // The hunter group: a leader, the group that follows it, and two hunters throwing at the animals.
        GameObject leader = Root("huntLeader").At(9, 0, 16);
        leader.transform.rotation = Quaternion.Euler(0, 180, 0);
        leader.Add<NavMeshAgent>(x => x.speed = 2);
        m.heroGrp = Root("heroGrp").At(9, 0, 18);
        m.heroGrp.Add<NavMeshAgent>(x => x.speed = 2);
        m.heroGrp.Add<BehaviorTree>(x => x.tasks.Add(new LeaderFollow { leader = leader }));
        var animals = new List<GameObject>();
        foreach (var (name, x, z) in new[] { ("deer1", 8f, -5f), ("deer2", 12f, -8f) })
        {
            GameObject animal = Root(name).At(x, 0, z);
            animal.transform.rotation = Quaternion.Euler(0, 90, 0);
            animal.Add<Animator>(a => a.states = new List<AnimatorState>
            {
                State("idle", null, 1f, true),
                State("walk", "isWalking", 1f, true),
                State("attack", "isAttacking", 1f, true, (0.5f, "attackHero")),
                State("dead", "isDead", 1.5f, false),
            });
            // The deer's BehaviorTree gets no tasks here, and its NavMeshObstacle starts disabled.
            animal.Add<BehaviorTree>();
            animal.Add<NavMeshAgent>();
            animal.Add<NavMeshObstacle>(o => o.enabled = false);
            animal.Add<AudioSource>();
            animal.Add<PlaySound>();
            Parts(animal.transform, true);
            // Each deer starts with health 30 and goes into huntAnimals for Status and into
            // animals as a target for the hunters.
            huntAnimals.Add(animal.Add<idleHuntMonsterController>(a => a.startHealth = 30));
            animals.Add(animal);
        }
        foreach (var (name, x) in new[] { ("hunter1", 7f), ("hunter2", 11f) })
        {
            GameObject hunter = Root(name).At(x, 0, 14);
            hunter.Add<Animator>(a => a.states = new List<AnimatorState>
            {
                State("idle", null, 1f, true),
                State("run", "forwardRun", 0.8f, true),
                State("attack", "attackThrow", 0.6f, false, (0.25f, "startShotSpear"), (0.4f, "showSpear"), (0.55f, "finishShot")),
                State("victory", "victory", 1f, false),
            });
            hunter.Add<NavMeshAgent>(a => a.speed = 3);
            // Both hunters get an AttackPro task aimed at the same list of deer and share the
            // player's spear prefab.
            hunter.Add<BehaviorTree>(b => b.tasks.Add(new AttackPro { targets = animals }));
            hunter.Add<idleHuntHeroController>(h =>
            {
                // A hunter attacks within 10 units and waits 2 between attacks.
                h.attackDistance = 10;
                h.repeatAttackDelay = 2;
                h.spearPrefab = spear;
                h.handSpear = HandSpear(hunter.transform);
                h.shotPos = hunter.transform.Find("shotPos");
                h.attrib = new idleHeroGameManager.heroAttrib { type = idleHeroGameManager.HERO_TYPE.SPEAR };
            });
        }
        Activate();
        return m;
    }

    // ---- the rabbit hunt ----

    static GameObject RabbitHero(int index)
    {
        // One of four prefab heroes, named hero0 to hero3; the index is the skin index creatHero
        // spawns from. Status reads the body/radar child, which starts hidden.
        GameObject go = Root("hero" + index, prefab: true);
        go.Add<Animator>(x => x.states = new List<AnimatorState>
        {
            State("idle", null, 1f, true),
            State("forwardRun", "forwardRun", 0.8f, true),
            State("walk", "walk", 1f, true),
            new AnimatorState { name = "knee_find", boolName = "knee_find", length = 1.5f, hasExitTime = true, events = { new AnimationEvent { time = 1.5f, functionName = "kneeFindStop" } } },
            State("victory", "victory", 1f, false),
            State("attack", "attackThrow", 0.6f, false),
        });
        go.Add<NavMeshAgent>();
        Box(go, new Vector3(0, 1, 0), new Vector3(1, 2, 1), true);
        Obj(go.transform, "body").Add<Renderer>();
        Obj(go.transform, "body/radar").Hidden().Add<SpriteRenderer>();
        Label(go.transform, "EmojiCool").Hidden();
        Label(go.transform, "EmojiSad").Hidden();
        Label(go.transform, "furyEffect").Hidden();
        go.Add<idleRabbitHuntHeroController>(x =>
        {
            x.attrib = new idleHeroGameManager.heroAttrib { type = idleHeroGameManager.HERO_TYPE.SPEAR };
            x.handSpear = Obj(go.transform, "handSpear");
            x.shotPos = Obj(go.transform, "shotPos").transform;
        });
        return go;
    }

    /// <summary>
    /// Builds the rabbit hunt: a 50 by 50 NavMesh area centred on the origin, the UI and manager, a
    /// fixed camera, and the hero, rabbit, hole and effect prefabs, then the four hole triggers.
    /// </summary>
    public static idleHeroGameManager Rabbit()
    {
        Begin();
        NavMesh.areaMin = new Vector3(-25, 0, -25);
        NavMesh.areaMax = new Vector3(25, 0, 25);
        UIController ui = BuildUI(true);
        idleHeroGameManager m = Manager(ui);
        // The camera sits at height 22, 14 behind the origin, pitched down 60 degrees.
        MainCamera(null, new Vector3(0, 22, -14), new Vector3(60, 0, 0));
        // Range(0, 4).Select(RabbitHero) passes 0 to 3 as the index, so heroPrefab[i] is skin i.
        m.heroPrefab = Enumerable.Range(0, 4).Select(RabbitHero).ToArray();

        m.rabbitPrefab = Root("rabbit", prefab: true).Tagged("Rabbit");
        m.rabbitPrefab.Add<Animator>(x => x.states = new List<AnimatorState>
        {
            State("idle", null, 1f, true), State("run", "isRunning", 0.5f, true), State("jump", "isJumping", 0.5f, true),
        });
        m.rabbitPrefab.Add<NavMeshAgent>(x => x.height = 1);
        // The rabbit's box collider starts disabled.
        Box(m.rabbitPrefab, new Vector3(0, 0.3f, 0), new Vector3(0.6f, 0.6f, 0.8f)).enabled = false;
        GameObject flash = Obj(m.rabbitPrefab.transform, "flash");
        flash.Add<DOTweenAnimation>();
        flash.Add<SkinnedMeshRenderer>();
        m.rabbitPrefab.Add<idleHuntRabbitController>(x => x.flashPart = flash);

        m.rabbitHolePrefab = Root("rabbitHole", prefab: true);
        m.rabbitHolePrefab.Add<stgEffectCommon>();
        m.getScoreEffectPrefab = Effect("scoreEffect", false);
        m.getScoreTxtPrefab = Effect("scoreTxt", true);
        // Each score text prefab reads "+1".
        m.getScoreTxtPrefab.GetComponent<TextMeshPro>().text = "+1";
        // Three radar sprites named radar1 to radar3 for the player's radar to show.
        m.RadarSprites = Enumerable.Range(1, 3).Select(i => new Sprite { name = "radar" + i }).ToArray();
        m.tutorialTeamLight = Root("tutorialTeamLight").Hidden();
        foreach (var (x, z) in new[] { (8f, 7f), (-9f, 6f), (6f, -10f), (-5f, -12f) })
        {
            // Four fixed trigger boxes tagged rabbitHole; rabbitHoleList holds them all, and
            // resetGameData puts each of them back in play.
            GameObject hole = Root("holeTrigger").Tagged("rabbitHole").At(x, 0, z);
            Box(hole, new Vector3(0, 0.5f, 0), new Vector3(1.5f, 1, 1.5f), true);
            m.rabbitHoleList.Add(hole.transform);
        }
        Activate();
        return m;
    }
}
