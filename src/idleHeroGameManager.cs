/*
 * Runs one scene's game state for both the spear hunt and the rabbit hunt, telling them apart by
 * whether rabbitPrefab is set. Awake publishes the component as Instance and loads the save data
 * from PlayerPrefs as JSON or starts fresh data; Start shows the saved totals and opens the
 * tutorial or the main menu; Update starts a rabbit round's heroes and clock each time
 * isGameStarted turns true. resetGameData, creatHero and creatRivalHeros spawn the round's heroes
 * through PoolBoss into currHeroList in heroID order, player first. The save data in
 * gameStutasData.gameData is the state they all share, written back on quit.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;
using TMPro;
using DarkTonic.CoreGameKit;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tactical;

/// <summary>
/// The spear hunt's creature is PASSIVE in the hunt-passive scene and ACTIVE otherwise.
/// </summary>
public enum ANIMALL_TYPE
{
    PASSIVE,  //被动
    ACTIVE    //主动
}

/// <summary>
/// isTeamBattlevel reads a level's type from levelConfigs.
/// </summary>
public enum LEVEL_TYPE
{
    NORMAL,
    TREASURE,  //宝箱
    TEAM       //组队
}

/// <summary>
/// One per scene: holds the scene's references, the tuning values and the round's state, keeps the save
/// data, and starts each part of a round.
/// </summary>
public class idleHeroGameManager : MonoBehaviour
{
    /// <summary>
    /// Set by Awake; other scripts reach the manager through it.
    /// </summary>
    public static idleHeroGameManager Instance;

    public enum HERO_TYPE
    {
        SPEAR,
        GUN,
        BOW,
        CROSSBOW
    }

    /// <summary>
    /// Lives and spear counts here are what the status line reports for the player hero.
    /// </summary>
    [Serializable]
    public class heroAttrib
    {
        public HERO_TYPE type;
        public float MaxLife;
        public float currLife;
        public int MaxSpearNum;
        public int currSpearNum;
        public float runSpeed;
    }

    [Serializable]
    public class spearAttrib
    {
        public float baseAttack;
        public float currAttack;
    }

    [Serializable]
    public class monsterAttrib
    {
        public ANIMALL_TYPE monsterType;
        public float MaxLife;
        public float currLife;
        public float atk;
        public float MaxRunSpeed;
        public float currRunSpeed;
        public float MaxWalkSpeed;
        public float currWalkSpeed;
        public float minAtkDistance;
        public float minWalkDistance;
        public bool isCanTurn;
        public bool isJumping;
        public bool isMoving;
        public bool isTurning;
        public string runingBoolPar;
        public string closingAnimBoolPar;
    }

    [Serializable]
    public class teamModeConfig
    {
        public int teamID;
        public int score;
    }

    [Serializable]
    public class levelConfig
    {
        public LEVEL_TYPE levelType;
    }

    /// <summary>
    /// PlayerPrefs key under which the save data is stored as JSON.
    /// </summary>
    private const string saveKey = "gameSaveData";

    // Scene references
    public UIController uiController;
    /// <summary>
    /// The scene builder sets these references before activation; Awake and Start use them straight
    /// away.
    /// </summary>
    public Canvas uiCanvas;
    public gameSaveData gameStutasData;
    public AudioSource bgmController;
    public GameObject joystick;
    /// <summary>
    /// Null in the rabbit hunt, where the player hero is currRabbitHero instead.
    /// </summary>
    public heroController currHero;
    public List<monsterController> currMonsterList = new List<monsterController>();
    public GameObject heroGrp;
    public GameObject tutorialTeamLight;
    public Sprite[] RadarSprites;
    public GameObject[] heroPrefab;
    public GameObject rabbitPrefab;
    public GameObject rabbitHolePrefab;
    public List<Transform> rabbitHoleList = new List<Transform>();
    public GameObject getScoreEffectPrefab;
    public GameObject getScoreTxtPrefab;
    public GameObject rabbitConinBlastPrefab;
    public GameObject[] diamondBlastPrefab;
    public Transform monsterDmgNormalTxtEffect;
    public Transform monsterDmgCriticalTxtEffect;

    // Spear hunt tuning
    public float basePower = 4.0f;
    public float baseMaxPower = 10.0f;
    public float currMaxPower = 10.0f;
    public float basePowerUpdatePercent = 0.1f;
    public float currFullPowrTime = 0.6f;
    public float baseMinPitchPower = 5.0f;
    public float heroBaseBlood = 100.0f;
    public float heroBaseBloodUpdateAdd = 20.0f;
    public int heroBaseSpearNum = 10;
    public int heroBaseSpearNumUpdateAdd = 2;
    public float heroBaseRunSpeed = 5.0f;
    public float heroBaseRunSpeedUpdatePercent = 0.1f;
    public float baseFuryMaxValue = 100.0f;
    public int furySpearBonusMaxNum = 10;
    public int levelConstantBonus = 100;
    public int levelAdsBonus = 3;
    /// <summary>
    /// currLevelUpMoney multiplies this by the level.
    /// </summary>
    public int levelUpBaseMoney = 50;
    /// <summary>
    /// Distance leaderRun sends the hunt leader ahead along its facing.
    /// </summary>
    public float leaderRunDis = 10.0f;

    // Rabbit hunt tuning
    public float baseHeroSpeed = 4.0f;
    public float maxChaseRabbitHeroSpeed = 9.0f;
    public float robotHeroMaxMChaseRabbitSpeed = 7.0f;
    public float baseHeroAutoChaseRabbitSpeed = 2.0f;
    public float baseHeroAccelation = 20.0f;
    public float baseAIAccelation = 8.0f;
    public float baseFindDis1 = 10.0f;
    public float baseFindDis2 = 6.0f;
    public float baseFindDis3 = 3.0f;
    public float baseFindDisSpeed1 = 3.5f;
    public float baseFindDisSpeed2 = 3.0f;
    public float baseFindDisSpeed3 = 2.5f;
    public float baseRabbitFleeSpeed = 3.0f;
    public float baseRabbitInvincibleTime = 2.0f;
    public float baseRabbitFleeOutDis = 8.0f;
    public float otherHeroChaseRabbitDis = 3.0f;
    public float watchOutGhostMaxDis = 6.0f;
    public float robotCorrectRate = 0.3f;
    /// <summary>
    /// Radius around the origin inside which rivals start and moved hole triggers land.
    /// </summary>
    public float rabbitFieldRadius = 14.0f;
    /// <summary>
    /// resetGameData and startTutorialAIChaseGame set the round clock to this value.
    /// </summary>
    public int roundTime = 60;
    public int firstTeamModeGameTimes = 3;
    /// <summary>
    /// Ten entries, one for each level.
    /// </summary>
    public int[] rabbitLevelScore = { 3, 5, 8, 10, 12, 15, 18, 20, 25, 30 };
    /// <summary>
    /// Indexed by gameLevel - 1, so levels run from 1 to 10: level 1 is NORMAL, level 2 TEAM, level
    /// 3 TREASURE, repeating in that order.
    /// </summary>
    public levelConfig[] levelConfigs =
    {
        new levelConfig { levelType = LEVEL_TYPE.NORMAL },
        new levelConfig { levelType = LEVEL_TYPE.TEAM },
        new levelConfig { levelType = LEVEL_TYPE.TREASURE },
        new levelConfig { levelType = LEVEL_TYPE.NORMAL },
        new levelConfig { levelType = LEVEL_TYPE.TEAM },
        new levelConfig { levelType = LEVEL_TYPE.TREASURE },
        new levelConfig { levelType = LEVEL_TYPE.NORMAL },
        new levelConfig { levelType = LEVEL_TYPE.TEAM },
        new levelConfig { levelType = LEVEL_TYPE.TREASURE },
        new levelConfig { levelType = LEVEL_TYPE.NORMAL },
    };

    // Round state
    public bool isGameStarted;
    /// <summary>
    /// Status prints currentFuryValue rounded to a whole number.
    /// </summary>
    public bool isFuryStart;
    public float currentFuryValue;
    public bool isPhoneVibrate;
    public bool isRevived;
    public int levelCurrReward;
    public float levelTreasureReward;
    /// <summary>
    /// Status reports the last entry here whose object is still active.
    /// </summary>
    public List<Transform> spearList = new List<Transform>();
    /// <summary>
    /// The player in the rabbit hunt, made by resetGameData with heroID 0.
    /// </summary>
    public idleRabbitHuntHeroController currRabbitHero;
    /// <summary>
    /// Spawned heroes in heroID order, player at index 0; startTutorialAIChaseGame relies on that
    /// when it starts from index 1.
    /// </summary>
    public List<GameObject> currHeroList = new List<GameObject>();
    public List<idleRabbitHuntHeroController> currHeroScoreList = new List<idleRabbitHuntHeroController>();
    public List<teamModeConfig> currTeamScoreList = new List<teamModeConfig>();
    public teamModeConfig teamModeScore1 = new teamModeConfig();
    public teamModeConfig teamModeScore2 = new teamModeConfig();
    /// <summary>
    /// Hole triggers in play, a subset of rabbitHoleList; creatRabbitInPlay brings back one that is
    /// missing from it.
    /// </summary>
    public List<Transform> currRabbitHoleList = new List<Transform>();
    public List<Transform> currRabbitList = new List<Transform>();
    public int currGameTime;
    public int lastScoreNum;
    public int currPlayTimes;
    public bool isAIChaseStart;
    public bool isAIChaseTutorialFinished;
    public bool isTeamModeTutorialFinished;

    /// <summary>
    /// The last value of isGameStarted that Update acted on, so a change is handled only once.
    /// </summary>
    private bool isRoundStarted;
    /// <summary>
    /// Rivals' names are one of these plus a two-digit number.
    /// </summary>
    private string[] surnames = { "Hunter", "Arrow", "Swift", "Fox", "Hawk", "Wolf", "Stone", "River" };

    /// <summary>
    /// Instance is set first, and gameStutasData must already be wired by the scene builder because
    /// it is read here.
    /// </summary>
    void Awake()
    {
        Instance = this;
        if (PlayerPrefs.HasKey(saveKey))
        {
            // A saved game replaces gameData whole with the stored JSON.
            gameStutasData.gameData = JsonUtility.FromJson<gameSaveData.gameSaveStatus>(PlayerPrefs.GetString(saveKey));
        }
        else
        {
            // With no save yet, the save data starts from its defaults.
            gameStutasData.initGameSaveData();
        }
        // The vibrate flag and Unity's global audio pause follow the saved settings, so a player
        // who turned sound off starts muted.
        isPhoneVibrate = gameStutasData.gameData.isVibrateOn;
        AudioListener.pause = !gameStutasData.gameData.isSoundOn;
        // The chase tutorial is part of the first run, so a finished tutorial means both stages are done.
        isAIChaseTutorialFinished = gameStutasData.gameData.isTutorialFinished;
    }

    void Start()
    {
        // The saved totals show from the start.
        gameAddMoney(0, false);
        // A first run of the rabbit hunt opens on the tutorial with the player alone; otherwise on the menu.
        if (rabbitPrefab != null && !gameStutasData.gameData.isTutorialFinished)
        {
            uiController.mainMunGrp.SetActive(false);
            uiController.resetUIMenu();
            // The tutorial is not finished on this path, so the round gets the player alone, with
            // no rivals.
            resetGameData();
            uiController.showTutorialMenu();
        }
        else
        {
            uiController.showMainMenu();
        }
    }

    void Update()
    {
        // A tap (UIController.showAimIcon) sets isGameStarted; the rabbit round then starts its heroes, the
        // clock (none in the tutorial's first stage) and the "go" text, once.
        if (isGameStarted != isRoundStarted)
        {
            // The stored value follows every change, so when showLevelResult clears isGameStarted
            // nothing else runs, and the next true starts a new round.
            isRoundStarted = isGameStarted;
            // rabbitPrefab is null in the spear hunt, so there a change of the flag starts
            // nothing.
            if (isGameStarted && rabbitPrefab != null)
            {
                for (int i = 0; i < currHeroList.Count; i++)
                {
                    currHeroList[i].GetComponent<idleRabbitHuntHeroController>().heroGameStart();
                }
                if (gameStutasData.gameData.isTutorialFinished)
                {
                    uiController.startCounter();
                }
                uiController.showHuntChar();
            }
        }
    }

    /// <summary>
    /// Writes the whole gameData as JSON under saveKey, and PlayerPrefs.Save flushes it to the
    /// store.
    /// </summary>
    void OnApplicationQuit()
    {
        PlayerPrefs.SetString(saveKey, JsonUtility.ToJson(gameStutasData.gameData));
        PlayerPrefs.Save();
    }

    /// <summary>
    /// A new rabbit round: the clock, the player (the chosen skin, heroID 0, moved by the joystick), the
    /// rivals once the tutorial is done, every hole hidden again and no rabbit out.
    /// </summary>
    public void resetGameData()
    {
        isGameStarted = false;
        currGameTime = roundTime;
        // The score at the start of the round, kept in lastScoreNum.
        lastScoreNum = gameStutasData.gameData.currGameScore;
        for (int i = 0; i < currHeroList.Count; i++)
        {
            // Last round's heroes and rabbits go back to the pool before the lists are cleared, so
            // none stay in the scene.
            PoolBoss.Despawn(currHeroList[i].transform);
        }
        currHeroList.Clear();
        for (int i = 0; i < currRabbitList.Count; i++)
        {
            PoolBoss.Despawn(currRabbitList[i]);
        }
        currRabbitList.Clear();
        currRabbitHoleList.Clear();
        // Every hole trigger is enabled and put back in play where it stands; positions that
        // creatRabbitInPlay moved are kept.
        for (int i = 0; i < rabbitHoleList.Count; i++)
        {
            rabbitHoleList[i].GetComponent<Collider>().enabled = true;
            currRabbitHoleList.Add(rabbitHoleList[i]);
        }
        // The player takes the chosen skin and heroID 0 at the origin, and the joystick is pointed
        // at it.
        currRabbitHero = creatHero(gameStutasData.gameData.choosenSkinIndex, 0, Vector3.zero);
        joystick.GetComponent<ETCJoystick>().target = currRabbitHero.transform;
        if (gameStutasData.gameData.isTutorialFinished)
        {
            creatRivalHeros();
        }
    }

    /// <summary>
    /// The tutorial's second stage: the rivals join the running round, with a full clock.
    /// </summary>
    public void startTutorialAIChaseGame()
    {
        currGameTime = roundTime;
        creatRivalHeros();
        // Starts at 1 because the player, at index 0, is already running.
        for (int i = 1; i < currHeroList.Count; i++)
        {
            currHeroList[i].GetComponent<idleRabbitHuntHeroController>().heroGameStart();
        }
    }

    /// <summary>
    /// Each rival starts at a random point of the field clear of the hole triggers in play.
    /// </summary>
    private void creatRivalHeros()
    {
        // With four name slots this makes rivals 1, 2 and 3.
        for (int i = 1; i < uiController.heroNames.Length; i++)
        {
            Vector3 pos;
            do
            {
                // Draws spots from the player's RandomNavCircle until one lies at least 2 units
                // from every hole in play, so a rival never starts on a hole trigger.
                pos = currRabbitHero.RandomNavCircle(Vector3.zero, rabbitFieldRadius, NavMesh.AllAreas);
            }
            while (currRabbitHoleList.Exists(hole => Vector3.Distance(hole.position, pos) < 2.0f));
            // Rivals take a random skin, which may repeat the player's or another rival's.
            creatHero(UnityEngine.Random.Range(0, heroPrefab.Length), i, pos);
        }
    }

    private idleRabbitHuntHeroController creatHero(int skinIndex, int heroID, Vector3 pos)
    {
        // Spawned from the pool at pos with no rotation and no parent.
        idleRabbitHuntHeroController hero = PoolBoss.Spawn(heroPrefab[skinIndex].transform, pos, Quaternion.identity, null).GetComponent<idleRabbitHuntHeroController>();
        hero.heroID = heroID;
        hero.currSkinID = skinIndex;
        hero.GetComponent<NavMeshAgent>().speed = baseHeroSpeed;
        // On team levels the player's team is 1 and the rivals alternate between the teams.
        if (isTeamBattlevel())
        {
            // Rivals 1, 2 and 3 land on teams 2, 1 and 2.
            hero.teamID = heroID % 2 == 0 ? 1 : 2;
        }
        // The player's slot shows the saved player name; each rival's gets a new random name.
        uiController.heroNames[heroID].GetComponent<Text>().text = heroID == 0 ? gameStutasData.gameData.playerName : GenerateSurname();
        currHeroList.Add(hero.gameObject);
        return hero;
    }

    /// <summary>
    /// Hides a new rabbit: a hole trigger that is no longer in play goes to a random point of the field.
    /// </summary>
    public void creatRabbitInPlay()
    {
        // Takes the first hole trigger that is out of play, moves it to a random point within
        // rabbitFieldRadius, enables it and returns; with all four in play nothing changes.
        for (int i = 0; i < rabbitHoleList.Count; i++)
        {
            if (!currRabbitHoleList.Contains(rabbitHoleList[i]))
            {
                rabbitHoleList[i].position = currRabbitHero.RandomNavCircle(Vector3.zero, rabbitFieldRadius, NavMesh.AllAreas);
                rabbitHoleList[i].GetComponent<Collider>().enabled = true;
                currRabbitHoleList.Add(rabbitHoleList[i]);
                return;
            }
        }
    }

    /// <summary>
    /// A random character that is still locked (the first is everyone's from the start) is unlocked and
    /// returned; with none left, the chosen one is returned.
    /// </summary>
    public int unlockRandomChar()
    {
        List<int> lockedList = new List<int>();
        // Starts at 1 so skin 0 is never picked: with four prefabs and skins {0, 2} unlocked, 1 or
        // 3 is drawn and added to the unlocked list.
        for (int i = 1; i < heroPrefab.Length; i++)
        {
            if (!gameStutasData.gameData.unlockedSkinIDList.Contains(i))
            {
                lockedList.Add(i);
            }
        }
        // Nothing is unlocked here; the chosen skin is returned as it is.
        if (lockedList.Count == 0)
        {
            return gameStutasData.gameData.choosenSkinIndex;
        }
        int index = lockedList[UnityEngine.Random.Range(0, lockedList.Count)];
        gameStutasData.gameData.unlockedSkinIDList.Add(index);
        return index;
    }

    public bool isTeamBattlevel()
    {
        // gameLevel must lie between 1 and 10: level 2 reads index 1, TEAM.
        return levelConfigs[gameStutasData.gameData.gameLevel - 1].levelType == LEVEL_TYPE.TEAM;
    }

    /// <summary>
    /// Price of the upgrade from this level to the next: 50 at level 1, 100 at level 2.
    /// </summary>
    public int currLevelUpMoney(int level)
    {
        return levelUpBaseMoney * level;
    }

    /// <summary>
    /// Does nothing in the rabbit hunt, which has no currHero.
    /// </summary>
    public void updateHerosStatus()
    {
        if (currHero != null)
        {
            currHero.updateHeroStatus();
        }
    }

    public void gameAddMoney(int num, bool isDiamond)
    {
        if (isDiamond)
        {
            gameStutasData.gameData.gameDiamond += num;
        }
        else
        {
            gameStutasData.gameData.gameMoney += num;
        }
        // Both texts are refreshed whichever total changed, found by the paths BuildUI gives them.
        uiController.gamestateGrp.transform.Find("coinTxtGrp/moneyNum").gameObject.GetComponent<TextMeshProUGUI>().text = gameStutasData.gameData.gameMoney.ToString();
        uiController.gamestateGrp.transform.Find("diamondTxtGrp/diamondNum").gameObject.GetComponent<TextMeshProUGUI>().text = gameStutasData.gameData.gameDiamond.ToString();
    }

    public void addTreasureLevelReward(float amount)
    {
        levelTreasureReward += amount;
    }

    /// <summary>
    /// True when every monster's life is at or below zero, and also for an empty list.
    /// </summary>
    public bool judgeAllMonsterDeath()
    {
        for (int i = 0; i < currMonsterList.Count; i++)
        {
            if (currMonsterList[i].attrib.currLife > 0.0f)
            {
                return false;
            }
        }
        return true;
    }

    public void showLevelResult(bool isSucceed)
    {
        // Clearing isGameStarted before the result menu shows ends the round for Update.
        isGameStarted = false;
        uiController.showBattleResultMenu(isSucceed);
    }

    /// <summary>
    /// The hunter group's leader runs on ahead; the group follows it.
    /// </summary>
    public void leaderRun()
    {
        // The leader is read from the LeaderFollow task on heroGrp's behaviour tree, so it is
        // whatever object that task follows.
        GameObject leader = heroGrp.GetComponent<BehaviorTree>().FindTask<BehaviorDesigner.Runtime.Tasks.Movement.LeaderFollow>().leader.Value;
        leader.GetComponent<NavMeshAgent>().SetDestination(leader.transform.position + leader.transform.forward * leaderRunDis);
    }

    /// <summary>
    /// Once no animal is left alive, every hunter celebrates.
    /// </summary>
    public void allHuntsVictory()
    {
        // FindObjectsOfType returns only active objects, so an animal whose object is inactive
        // does not hold back the victory.
        idleHuntMonsterController[] animals = FindObjectsOfType<idleHuntMonsterController>();
        for (int i = 0; i < animals.Length; i++)
        {
            if (animals[i].IsAlive())
            {
                return;
            }
        }
        idleHuntHeroController[] hunters = FindObjectsOfType<idleHuntHeroController>();
        for (int i = 0; i < hunters.Length; i++)
        {
            hunters[i].victoryStart();
        }
    }

    public void allHuntsFuryStart()
    {
        showHuntsFuryEffect(true);
    }

    public void allHuntsFuryStop()
    {
        showHuntsFuryEffect(false);
    }

    /// <summary>
    /// Each hunter and the player hero need a child named furyEffect; HandSpear makes one on every
    /// thrower.
    /// </summary>
    private void showHuntsFuryEffect(bool isShow)
    {
        idleHuntHeroController[] hunters = FindObjectsOfType<idleHuntHeroController>();
        for (int i = 0; i < hunters.Length; i++)
        {
            hunters[i].transform.Find("furyEffect").gameObject.SetActive(isShow);
        }
        if (currHero != null)
        {
            currHero.transform.Find("furyEffect").gameObject.SetActive(isShow);
        }
    }

    public string GenerateSurname()
    {
        // Random.Range with ints excludes the top, so the number runs from 10 to 99, as in Hawk42.
        return surnames[UnityEngine.Random.Range(0, surnames.Length)] + UnityEngine.Random.Range(10, 100).ToString();
    }
}
