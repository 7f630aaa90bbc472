/*
 * Drives the game's UI screens (main menu, in-game HUD, result menu, new-character and setting
 * menus) and reads and writes the shared state held in idleHeroGameManager.Instance. Input polled
 * in showAimIcon starts a round by hiding the main menu and calling showFightStartMenu and
 * refreshGameStatusUI. startCounter then ticks refreshTimer once a second until time runs out,
 * which schedules showResultMenu or showTutorialFinished. showResultMenu repeats
 * refreshGameStatusUI every 0.1 s to animate the result bar, and resetUIMenu, showNewCharacterMenu
 * or refreshGameStatusUI itself cancel that repetition. Shot power charges through a repeating
 * increaseShotPower between startRaisePower and stopRaisePower.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;
using TextFx;
using DG.Tweening;
using DarkTonic.CoreGameKit;

/// <summary>
/// Child objects are looked up with Transform.Find paths relative to the assigned groups, so
/// renaming or moving a child in the scene makes the lookup return null and the chained .gameObject
/// access throw.
/// </summary>
public class UIController : MonoBehaviour
{
    /// <summary>
    /// Seconds between increaseShotPower ticks; startRaisePower also divides the full-power time by
    /// it to get the tick count.
    /// </summary>
    [SerializeField]
    private float powerInterval = 0.03f;
    public GameObject powerIcon;
    public GameObject heroLifeTxt;
    public GameObject spearNumTxt;
    public GameObject levleNumTxt;
    public GameObject monsterBloodBar;
    public GameObject lowBloodEffect;
    public GameObject scratchEffect;
    public GameObject resultMenu;
    public GameObject furyBtn;
    public GameObject gamestateGrp;
    public GameObject fightStateGrp;
    public GameObject mainMunGrp;
    public GameObject shopMenuGrp;
    public GameObject settingMenuObj;
    public GameObject aimIcon;
    public GameObject joystick;
    public GameObject musicOptionBtn;
    public GameObject soundOptionBtn;
    public GameObject vibrateOptionBtn;

    /// <summary>
    /// True from startRaisePower until stopRaisePower; while true, a mouse click in showAimIcon
    /// does not start a round.
    /// </summary>
    public bool isRaisingPower;


    /// <summary>
    /// Per-tick shot speed increment set by startRaisePower, e.g. max 30, base 10, full-power time
    /// 0.6 s and interval 0.03 s give 20 ticks and 1 per tick.
    /// </summary>
    private float powerAdd;

    public Color normalUpdateColor;
    public Color disableUpdateColor;

    /// <summary>
    /// Indexed by list position in team mode and by heroID in solo mode; each entry must have a
    /// child named "crown".
    /// </summary>
    public GameObject[] heroNames;
    public Color[] heroNameColors;
    public GameObject scoreMenu;
    public GameObject gameCounterUI;
    public GameObject inforTxtGrp;
    public GameObject nameGrp;
    public GameObject newCharacterMenuGrp;
    public GameObject tutorialMenuGrp;

    // Start is called before the first frame update
    void Start()
    {

        isRaisingPower = false;

      
        // The toggles call the option handlers on every value change, including changes made from
        // code by refreshSettingUI.
        musicOptionBtn.GetComponent<Toggle>().onValueChanged.AddListener(musicOptionClick);
        soundOptionBtn.GetComponent<Toggle>().onValueChanged.AddListener(soundEffectOptionClick);
        vibrateOptionBtn.GetComponent<Toggle>().onValueChanged.AddListener(vibrateOptionClick);

        // Music stays paused on the main menu; showFightStartMenu starts it when the saved music
        // setting allows.
        idleHeroGameManager.Instance.bgmController.Pause();
    }

    // Update is called once per frame
    void Update()
    {

  

    }

    /// <summary>
    /// Shows the HUD, hides the hand hint and brings background music in line with the saved music
    /// flag.
    /// </summary>
    public void showFightStartMenu()
    {
        gamestateGrp.SetActive(true);
        inforTxtGrp.transform.Find("handTutorial").gameObject.SetActive(false);
        if (idleHeroGameManager.Instance.gameStutasData.gameData.isMusicOn)
        {
            // The isPlaying check keeps an already playing track from being started again.
            if(!idleHeroGameManager.Instance.bgmController.isPlaying)
            {
                idleHeroGameManager.Instance.bgmController.Play();
            }
        }
        else
        {
            idleHeroGameManager.Instance.bgmController.Pause();
        }

        CallAndroidUtil.GetInstance.CallAndroid("chaping");
    }

    /// <summary>
    /// Polls input, so a press or release is only seen if this runs during that frame. A round
    /// starts on a left click when the joystick image is enabled, power is not charging and no
    /// round is running. It also starts on a touch that ends away from UI with nothing selected.
    /// </summary>
    public void showAimIcon()
    {
        if (Input.GetMouseButtonDown(0) && joystick.GetComponent<Image>().enabled && !isRaisingPower && !idleHeroGameManager.Instance.isGameStarted)
        {
            // The flag is set before the touch branch below is checked, so one call cannot start
            // the round twice.
            idleHeroGameManager.Instance.isGameStarted = true;
            mainMunGrp.SetActive(false);
            showFightStartMenu();
            refreshGameStatusUI();

        }

        if (Input.touchCount > 0)
        {
            Touch myTouch = Input.touches[0];
            if (myTouch.phase == TouchPhase.Ended && !EventSystem.current.currentSelectedGameObject && !EventSystem.current.IsPointerOverGameObject() && !idleHeroGameManager.Instance.isGameStarted)
            {

                idleHeroGameManager.Instance.isGameStarted = true;
                mainMunGrp.SetActive(false);
                showFightStartMenu();
                refreshGameStatusUI();
            }
        }


    }

    /// <summary>
    /// Returns true when any touch began this frame over a UI element; passing fingerId checks that
    /// touch's own pointer and not the mouse.
    /// </summary>
    public bool getMobileTouched()
    {
        for (int i = 0; i < Input.touchCount; ++i)
        {
            Touch myTouch = Input.GetTouch(i);
            if (myTouch.phase == TouchPhase.Began && EventSystem.current.IsPointerOverGameObject(myTouch.fingerId))
                return true;
        }

        return false;
    }

    /// <summary>
    /// Only starts when the bar is empty, which stopRaisePower guarantees by zeroing it. Repeated
    /// presses while charging therefore never stack a second repeating invoke.
    /// </summary>
    public void startRaisePower()
    {
        if(powerIcon.GetComponent<Image>().fillAmount == 0)
        {
            isRaisingPower = true;
            // The first tick comes one interval later, so powerAdd and the base speed set on the
            // next lines are ready before it runs.
            InvokeRepeating("increaseShotPower", powerInterval, powerInterval);
            // Spreads the gap between base and max power evenly over currFullPowrTime /
            // powerInterval ticks, so a full charge takes about currFullPowrTime seconds.
            powerAdd = (idleHeroGameManager.Instance.currMaxPower - idleHeroGameManager.Instance.basePower) / (idleHeroGameManager.Instance.currFullPowrTime / powerInterval);
            idleHeroGameManager.Instance.currHero.currShotSpeed = idleHeroGameManager.Instance.basePower;

        }
      
    }

    /// <summary>
    /// Adds powerAdd to the hero's shot speed, clamps at max and stops ticking there, then mirrors
    /// the speed on the bar. With max 30: up to 10 is red, up to 20 yellow, above that green.
    /// </summary>
    public void increaseShotPower()
    {
        idleHeroGameManager.Instance.currHero.currShotSpeed += powerAdd;
        if (idleHeroGameManager.Instance.currHero.currShotSpeed> idleHeroGameManager.Instance.currMaxPower)
        {
            idleHeroGameManager.Instance.currHero.currShotSpeed = idleHeroGameManager.Instance.currMaxPower;
            CancelInvoke("increaseShotPower");

        }
        // After the clamp the fill reaches exactly 1 and stays non-zero until stopRaisePower,
        // which keeps startRaisePower from restarting mid-charge.
        powerIcon.GetComponent<Image>().fillAmount = idleHeroGameManager.Instance.currHero.currShotSpeed / idleHeroGameManager.Instance.currMaxPower;

        if (idleHeroGameManager.Instance.currHero.currShotSpeed <= idleHeroGameManager.Instance.currMaxPower / 3)
        {
            powerIcon.GetComponent<Image>().color = Color.red;
        }
        else if (idleHeroGameManager.Instance.currHero.currShotSpeed <= idleHeroGameManager.Instance.currMaxPower * 2 / 3 && idleHeroGameManager.Instance.currHero.currShotSpeed > idleHeroGameManager.Instance.currMaxPower / 3)
        {
            powerIcon.GetComponent<Image>().color = Color.yellow;
        }
        else if (idleHeroGameManager.Instance.currHero.currShotSpeed > idleHeroGameManager.Instance.currMaxPower * 2 / 3&& idleHeroGameManager.Instance.currHero.currShotSpeed <= idleHeroGameManager.Instance.currMaxPower)
        {
            powerIcon.GetComponent<Image>().color = Color.green;
        }
    }

    /// <summary>
    /// Stops ticking and empties the bar so the next startRaisePower is accepted; currShotSpeed
    /// keeps the charged value.
    /// </summary>
    public void stopRaisePower()
    {
        CancelInvoke("increaseShotPower");
        powerIcon.GetComponent<Image>().fillAmount = 0;
        isRaisingPower = false;
    }

    /// <summary>
    /// Shows the info group with the hand hint and findRabbit text and hides the ready text.
    /// </summary>
    public void showTutorialMenu()
    {
        inforTxtGrp.SetActive(true);
        inforTxtGrp.transform.Find("handTutorial").gameObject.SetActive(true);
        inforTxtGrp.transform.Find("ready").gameObject.SetActive(false);
        inforTxtGrp.transform.Find("findRabbit").gameObject.SetActive(true);
        CallAndroidUtil.GetInstance.CallAndroid("chaping");

    }

    public void closeTutorialMenu()
    {
        inforTxtGrp.transform.Find("handTutorial").gameObject.SetActive(false);
        inforTxtGrp.transform.Find("findRabbit").gameObject.SetActive(false);
        CallAndroidUtil.GetInstance.CallAndroid("chaping");
    }

    /// <summary>
    /// The main menu is activated before refreshGameStatusUI, because that method picks its
    /// sections by which groups are active.
    /// </summary>
    public void showMainMenu()
    {
        mainMunGrp.SetActive(true);
        gamestateGrp.SetActive(false);
        idleHeroGameManager.Instance.bgmController.Pause();
        refreshGameStatusUI();
        CallAndroidUtil.GetInstance.CallAndroid("chaping");
    }

    /// <summary>
    /// Fill is current over max fury, e.g. 50 of 100 gives 0.5. While fury runs, reaching zero ends
    /// it and stops all hunters' fury. Otherwise a full bar with no active effect plays the bar
    /// tween and shows the hand hint.
    /// </summary>
    public void refreshFuryUI()
    {
        furyBtn.transform.Find("furyBar").gameObject.GetComponent<Image>().fillAmount = idleHeroGameManager.Instance.currentFuryValue / idleHeroGameManager.Instance.baseFuryMaxValue;
        if (idleHeroGameManager.Instance.isFuryStart)
        {
            if(idleHeroGameManager.Instance.currentFuryValue <= 0)
            {
                idleHeroGameManager.Instance.isFuryStart = false;
                furyBtn.transform.Find("furyEffect").gameObject.SetActive(false);
                idleHeroGameManager.Instance.allHuntsFuryStop();
            }
        }
        else
        {
            if (idleHeroGameManager.Instance.currentFuryValue >= idleHeroGameManager.Instance.baseFuryMaxValue && !furyBtn.transform.Find("furyEffect").gameObject.activeSelf )
            {
                furyBtn.transform.Find("furyBar").gameObject.GetComponent<DOTweenAnimation>().DOPlay();
                furyBtn.transform.Find("hand").gameObject.SetActive(true);
            }

        }
        // Coin and diamond counts turn red while fury is active and return to white otherwise.
        if (idleHeroGameManager.Instance.isFuryStart)
        {
            gamestateGrp.transform.Find("coinTxtGrp/moneyNum").gameObject.GetComponent<TextMeshProUGUI>().color = Color.red;
            gamestateGrp.transform.Find("diamondTxtGrp/diamondNum").gameObject.GetComponent<TextMeshProUGUI>().color = Color.red;
        }
        else
        {
            gamestateGrp.transform.Find("coinTxtGrp/moneyNum").gameObject.GetComponent<TextMeshProUGUI>().color = Color.white;
            gamestateGrp.transform.Find("diamondTxtGrp/diamondNum").gameObject.GetComponent<TextMeshProUGUI>().color = Color.white;
        }

        CallAndroidUtil.GetInstance.CallAndroid("chaping");

    }

    /// <summary>
    /// Fury starts only when the bar is full and fury is not already running. Starting it hides the
    /// hint, pauses the bar tween begun in refreshFuryUI and turns on the effect.
    /// </summary>
    public void clickFuryBtn()
    {
        if (idleHeroGameManager.Instance.currentFuryValue>= idleHeroGameManager.Instance.baseFuryMaxValue && !idleHeroGameManager.Instance.isFuryStart)
        {
            furyBtn.transform.Find("hand").gameObject.SetActive(false);
            idleHeroGameManager.Instance.isFuryStart = true;
            idleHeroGameManager.Instance.allHuntsFuryStart();
            furyBtn.transform.Find("furyEffect").gameObject.SetActive(true);
            furyBtn.transform.Find("furyBar").gameObject.GetComponent<DOTweenAnimation>().DOPause();
        }
        CallAndroidUtil.GetInstance.CallAndroid("chaping");
    }

    /// <summary>
    /// DORestart replays the tween from its start, so each gain restarts the pulse even if the
    /// previous one is still running.
    /// </summary>
    public void showMoneyEffect(bool isDiamond)
    {
        if (isDiamond)
        {
            gamestateGrp.transform.Find("diamondTxtGrp/diamondNum").gameObject.GetComponent<DOTweenAnimation>().DORestart();
        }
        else
        {
            gamestateGrp.transform.Find("coinTxtGrp/moneyNum").gameObject.GetComponent<DOTweenAnimation>().DORestart();
        }

        CallAndroidUtil.GetInstance.CallAndroid("chaping");

    }

    /// <summary>
    /// Updates every UI section whose group is active, so more than one section can run in a call.
    /// rabbitLevelScore is indexed by gameLevel - 1, so gameLevel counts from 1 and must stay
    /// within the array.
    /// </summary>
    public void refreshGameStatusUI()
    {
        if (mainMunGrp.activeSelf)
        {
            // Score is clamped to the level target before display, e.g. target 20 and score 25
            // become 20, a full bar and "20/20".
            if(idleHeroGameManager.Instance.gameStutasData.gameData.currGameScore >= idleHeroGameManager.Instance.rabbitLevelScore[idleHeroGameManager.Instance.gameStutasData.gameData.gameLevel - 1])
            {
                idleHeroGameManager.Instance.gameStutasData.gameData.currGameScore = idleHeroGameManager.Instance.rabbitLevelScore[idleHeroGameManager.Instance.gameStutasData.gameData.gameLevel - 1];
 
            }
            // The cast to float makes the fill a fraction, e.g. 5 of 20 gives 0.25.
            mainMunGrp.transform.Find("progressBarMain/progress").gameObject.GetComponent<Image>().fillAmount = (float)idleHeroGameManager.Instance.gameStutasData.gameData.currGameScore/idleHeroGameManager.Instance.rabbitLevelScore[idleHeroGameManager.Instance.gameStutasData.gameData.gameLevel - 1];
            mainMunGrp.transform.Find("progressBarMain/progressNum").gameObject.GetComponent<TextMeshProUGUI>().text = idleHeroGameManager.Instance.gameStutasData.gameData.currGameScore.ToString()+"/"+ idleHeroGameManager.Instance.rabbitLevelScore[idleHeroGameManager.Instance.gameStutasData.gameData.gameLevel - 1].ToString();
            mainMunGrp.transform.Find("progressBarMain/levelBg/levelNum").gameObject.GetComponent<TextMeshProUGUI>().text = idleHeroGameManager.Instance.gameStutasData.gameData.gameLevel.ToString();


            // With no saved name, the input field is shown and prefilled from GenerateSurname only
            // when it first appears, so later refreshes do not overwrite what the player types.
            if (idleHeroGameManager.Instance.gameStutasData.gameData.playerName == "")
            {
                if(!mainMunGrp.transform.Find("NameInputField").gameObject.activeSelf)
                {
                    mainMunGrp.transform.Find("NameInputField").gameObject.SetActive(true);
                    mainMunGrp.transform.Find("NameInputField").gameObject.GetComponent<InputField>().text = idleHeroGameManager.Instance.GenerateSurname();
                }
                mainMunGrp.transform.Find("playerName").gameObject.SetActive(false);
            }
            else
            {
                mainMunGrp.transform.Find("NameInputField").gameObject.SetActive(false);
                mainMunGrp.transform.Find("playerName").gameObject.SetActive(true);
            }
            mainMunGrp.transform.Find("playerName/playerNameTxt").gameObject.GetComponent<Text>().text = idleHeroGameManager.Instance.gameStutasData.gameData.playerName;
            // Pre-increment places unlocked buttons at sibling indices 1..n in list order; the
            // chosen skin is then moved to index 0 below.
            int index = 0;
            for (int i = 0; i < idleHeroGameManager.Instance.gameStutasData.gameData.unlockedSkinIDList.Count; i++)
            {
                mainMunGrp.transform.Find("characterMenu/Viewport/Content/" + "characterButton" + idleHeroGameManager.Instance.gameStutasData.gameData.unlockedSkinIDList[i].ToString()).gameObject.SetActive(true);
                mainMunGrp.transform.Find("characterMenu/Viewport/Content/" + "characterButton" + idleHeroGameManager.Instance.gameStutasData.gameData.unlockedSkinIDList[i].ToString()).gameObject.GetComponent<RectTransform>().SetSiblingIndex(++index);
            }
            
            // choosenSkinIndex is used as a button ID in the name "characterButton" + ID.
            mainMunGrp.transform.Find("characterMenu/Viewport/Content/" + "characterButton" + idleHeroGameManager.Instance.gameStutasData.gameData.choosenSkinIndex.ToString()).gameObject.GetComponent<RectTransform>().SetAsFirstSibling();
            // Resets the carousel content to a fixed x while keeping its y, so the scroll starts
            // at the first child, the chosen skin.
            mainMunGrp.transform.Find("characterMenu/Viewport/Content").gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(141.58f, mainMunGrp.transform.Find("characterMenu/Viewport/Content").gameObject.GetComponent<RectTransform>().anchoredPosition.y);
            // The left arrow is hidden in both branches; the right arrow shows only when some skin
            // is unlocked.
            if(idleHeroGameManager.Instance.gameStutasData.gameData.unlockedSkinIDList.Count>0)
            {
                mainMunGrp.transform.Find("leftArrow").gameObject.SetActive(false);
                mainMunGrp.transform.Find("rightArrow").gameObject.SetActive(true);
            }
            else
            {
                mainMunGrp.transform.Find("leftArrow").gameObject.SetActive(false);
                mainMunGrp.transform.Find("rightArrow").gameObject.SetActive(false);
            }
        }


        if (gamestateGrp.activeSelf)
        {
            // Fury UI refreshes first, ahead of the early return in the solo branch.
            refreshFuryUI();


            // Team totals are rebuilt from scratch on each call: both scores are zeroed, then each
            // hero's catchRabbitNum is added to team 1 or 2 by teamID. Heroes with another teamID
            // are not counted.
            if (idleHeroGameManager.Instance.isTeamBattlevel())
            {
                idleHeroGameManager.Instance.currTeamScoreList.Clear();
                idleHeroGameManager.Instance.teamModeScore1.teamID = 1;
                idleHeroGameManager.Instance.teamModeScore2.teamID = 2;
                idleHeroGameManager.Instance.teamModeScore1.score = 0;
                idleHeroGameManager.Instance.teamModeScore2.score = 0;
                for (int i = 0; i < idleHeroGameManager.Instance.currHeroList.Count; i++)
                {
                    if (idleHeroGameManager.Instance.currHeroList[i].GetComponent<idleRabbitHuntHeroController>().teamID == 1)
                    {
                        idleHeroGameManager.Instance.teamModeScore1.score += idleHeroGameManager.Instance.currHeroList[i].GetComponent<idleRabbitHuntHeroController>().catchRabbitNum;
                    }
                    else if (idleHeroGameManager.Instance.currHeroList[i].GetComponent<idleRabbitHuntHeroController>().teamID == 2)
                    {
                        idleHeroGameManager.Instance.teamModeScore2.score += idleHeroGameManager.Instance.currHeroList[i].GetComponent<idleRabbitHuntHeroController>().catchRabbitNum;
                    }
                }
                idleHeroGameManager.Instance.currTeamScoreList.Add(idleHeroGameManager.Instance.teamModeScore1);
                idleHeroGameManager.Instance.currTeamScoreList.Add(idleHeroGameManager.Instance.teamModeScore2);

                // The negated comparison sorts highest score first; List.Sort is not stable, so
                // two equal scores may swap places between calls.
                idleHeroGameManager.Instance.currTeamScoreList.Sort(delegate (idleHeroGameManager.teamModeConfig x, idleHeroGameManager.teamModeConfig y)
                {
                    return -x.score.CompareTo(y.score);
                });

                for (int i = 0; i < idleHeroGameManager.Instance.currTeamScoreList.Count; i++)
                {
                    // Team groups are named by teamID - 1 (team 1 uses scoreTxtGrp0). The sibling
                    // index follows rank, and the leader is drawn larger at 500x180 against
                    // 440x140.
                    gamestateGrp.transform.Find("teamScoreGrp/scoreTxtGrp" + (idleHeroGameManager.Instance.currTeamScoreList[i].teamID - 1).ToString()).gameObject.GetComponent<RectTransform>().SetSiblingIndex(i);
                    if (i == 0)
                    {
                        gamestateGrp.transform.Find("teamScoreGrp/scoreTxtGrp" + (idleHeroGameManager.Instance.currTeamScoreList[i].teamID - 1).ToString()).gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(500, 180);
                        // Crowns change only when the leading team has scored. They go to heroes
                        // on that team, with heroNames[j] assumed to match currHeroList[j]; when
                        // the leader has 0, crowns are left as they were.
                        if (idleHeroGameManager.Instance.currTeamScoreList[i].score > 0)
                        {
                            for (int j = 0; j < idleHeroGameManager.Instance.currHeroList.Count; j++)
                            {
                                if (idleHeroGameManager.Instance.currHeroList[j].GetComponent<idleRabbitHuntHeroController>().teamID == idleHeroGameManager.Instance.currTeamScoreList[i].teamID)
                                {
                                    heroNames[j].transform.Find("crown").gameObject.SetActive(true);
                                }
                                else
                                {
                                    heroNames[j].transform.Find("crown").gameObject.SetActive(false);
                                }
                            }
                        }
                    }
                    else
                    {
                        gamestateGrp.transform.Find("teamScoreGrp/scoreTxtGrp" + (idleHeroGameManager.Instance.currTeamScoreList[i].teamID - 1).ToString()).gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(440, 140);
                    }
                    gamestateGrp.transform.Find("teamScoreGrp/scoreTxtGrp" + (idleHeroGameManager.Instance.currTeamScoreList[i].teamID - 1).ToString() + "/scoreNum").gameObject.GetComponent<TextMeshProUGUI>().text = idleHeroGameManager.Instance.currTeamScoreList[i].score.ToString();
                }




            }
            else
            {
                // Returning here exits the whole method, so the result-menu section below does not
                // run in a call where the solo score group is hidden.
                if (!gamestateGrp.transform.Find("scoreGrp").gameObject.activeSelf)
                {
                    return;
                }
                for (int i = 0; i < idleHeroGameManager.Instance.currHeroList.Count; i++)
                {
                    // Score text is written by list position i into scoreTxtGrp{i}; the ordering
                    // below looks groups up by heroID instead.
                    gamestateGrp.transform.Find("scoreGrp/scoreTxtGrp" + i.ToString() + "/scoreNum").gameObject.GetComponent<TextMeshProUGUI>().text = idleHeroGameManager.Instance.currHeroList[i].GetComponent<idleRabbitHuntHeroController>().catchRabbitNum.ToString();
                }


                // Builds a list of hero controllers and sorts it by catches, highest first, to
                // rank the solo score groups.
                idleHeroGameManager.Instance.currHeroScoreList.Clear();
                for (int i = 0; i < idleHeroGameManager.Instance.currHeroList.Count; i++)
                {
                    idleHeroGameManager.Instance.currHeroScoreList.Add(idleHeroGameManager.Instance.currHeroList[i].GetComponent<idleRabbitHuntHeroController>());
                }
                idleHeroGameManager.Instance.currHeroScoreList.Sort(delegate (idleRabbitHuntHeroController x, idleRabbitHuntHeroController y)
                {
                    return -x.catchRabbitNum.CompareTo(y.catchRabbitNum);
                });

                for (int i = 0; i < idleHeroGameManager.Instance.currHeroScoreList.Count; i++)
                {
                    // The leader's group is enlarged and gets a crown only if its count is above
                    // 0; every other hero's crown is removed.
                    gamestateGrp.transform.Find("scoreGrp/scoreTxtGrp" + idleHeroGameManager.Instance.currHeroScoreList[i].heroID.ToString()).gameObject.GetComponent<RectTransform>().SetSiblingIndex(i);
                    if (i == 0)
                    {
                        gamestateGrp.transform.Find("scoreGrp/scoreTxtGrp" + idleHeroGameManager.Instance.currHeroScoreList[i].heroID.ToString()).gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(500, 180);
                        if (idleHeroGameManager.Instance.currHeroScoreList[i].catchRabbitNum > 0)
                        {
                            heroNames[idleHeroGameManager.Instance.currHeroScoreList[i].heroID].transform.Find("crown").gameObject.SetActive(true);
                        }

                    }
                    else
                    {
                        gamestateGrp.transform.Find("scoreGrp/scoreTxtGrp" + idleHeroGameManager.Instance.currHeroScoreList[i].heroID.ToString()).gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(440, 140);
                        heroNames[idleHeroGameManager.Instance.currHeroScoreList[i].heroID].transform.Find("crown").gameObject.SetActive(false);
                    }
                }
            }

        }

        // The result label shows the level number. Reaching the target clamps the score, marks the
        // level completed and swaps the progress bar and continue button for the open button and
        // gift effect.
        if (resultMenu.activeSelf)
        {
            resultMenu.transform.Find("levelGrp/bg/LevelNum").gameObject.GetComponent<Text>().text = "关卡 " + idleHeroGameManager.Instance.gameStutasData.gameData.gameLevel.ToString();
            if (idleHeroGameManager.Instance.gameStutasData.gameData.currGameScore >= idleHeroGameManager.Instance.rabbitLevelScore[idleHeroGameManager.Instance.gameStutasData.gameData.gameLevel - 1])
            {
                idleHeroGameManager.Instance.gameStutasData.gameData.currGameScore = idleHeroGameManager.Instance.rabbitLevelScore[idleHeroGameManager.Instance.gameStutasData.gameData.gameLevel - 1];
                resultMenu.transform.Find("levelGrp/bg/LevelNum").gameObject.GetComponent<Text>().text = "关卡 " + idleHeroGameManager.Instance.gameStutasData.gameData.gameLevel.ToString()+" completed!";
                resultMenu.transform.Find("progressBar").gameObject.SetActive(false);
                resultMenu.transform.Find("continueButton").gameObject.SetActive(false);
                resultMenu.transform.Find("openButton").gameObject.SetActive(true);
                resultMenu.transform.Find("gitFullEffect").gameObject.SetActive(true);
            }
            else
            { 
                resultMenu.transform.Find("progressBar").gameObject.SetActive(true);
                resultMenu.transform.Find("continueButton").gameObject.SetActive(true);
                resultMenu.transform.Find("openButton").gameObject.SetActive(false);
                resultMenu.transform.Find("gitFullEffect").gameObject.SetActive(false);
                // Bar and text show lastScoreNum, which then climbs by one per call (every 0.1 s
                // from showResultMenu). From 3 with a score of 7 they show 3 to 7, and the
                // repetition is cancelled on the call that shows 7.
                resultMenu.transform.Find("progressBar/progress").gameObject.GetComponent<Image>().fillAmount = (float)idleHeroGameManager.Instance.lastScoreNum / idleHeroGameManager.Instance.rabbitLevelScore[idleHeroGameManager.Instance.gameStutasData.gameData.gameLevel - 1];
                resultMenu.transform.Find("progressBar/progressNum").gameObject.GetComponent<TextMeshProUGUI>().text = idleHeroGameManager.Instance.lastScoreNum.ToString() + "/" + idleHeroGameManager.Instance.rabbitLevelScore[idleHeroGameManager.Instance.gameStutasData.gameData.gameLevel - 1].ToString();
                if (idleHeroGameManager.Instance.lastScoreNum < idleHeroGameManager.Instance.gameStutasData.gameData.currGameScore)
                {
                    idleHeroGameManager.Instance.lastScoreNum++;
                }
                else
                {
                    // Only this branch cancels the repetition; in the completed branch it keeps
                    // running until showNewCharacterMenu or resetUIMenu cancels it.
                    CancelInvoke("refreshGameStatusUI");
                }
            }
        }
    }

    public void changeName()
    {
        mainMunGrp.transform.Find("NameInputField").gameObject.SetActive(true);
    }

    /// <summary>
    /// Clears the score and advances the level before showing the unlock, so later refreshes index
    /// rabbitLevelScore with the new level.
    /// </summary>
    public void clickOpenGift()
    {
        idleHeroGameManager.Instance.gameStutasData.gameData.currGameScore = 0;
        idleHeroGameManager.Instance.gameStutasData.gameData.gameLevel++;
        showNewCharacterMenu();
        CallAndroidUtil.GetInstance.CallAndroid("chaping");
    }

    /// <summary>
    /// Cancels the result-bar repetition, unlocks a random character and shows only its button.
    /// Buttons characterButton0 up to the prefab count minus one must exist under characterShow.
    /// </summary>
    public void showNewCharacterMenu()
    {
        CancelInvoke("refreshGameStatusUI");
        newCharacterMenuGrp.SetActive(true);
        int index = idleHeroGameManager.Instance.unlockRandomChar();
        for (int i = 0; i < idleHeroGameManager.Instance.heroPrefab.Length; i++)
        {
            newCharacterMenuGrp.transform.Find("characterShow/characterButton" + i).gameObject.SetActive(false);
        }
        newCharacterMenuGrp.transform.Find("characterShow/characterButton" + index).gameObject.SetActive(true);

    }

    /// <summary>
    /// resetUIMenu reactivates the HUD before refreshGameStatusUI, so the refresh updates the HUD
    /// sections.
    /// </summary>
    public void clickResultContinueBtn()
    {
        resetUIMenu();
        idleHeroGameManager.Instance.resetGameData();
        refreshGameStatusUI();
        CallAndroidUtil.GetInstance.CallAndroid("chaping");
    }

    /// <summary>
    /// Takes a name from the input field's Text child only while the field is shown and not empty.
    /// Without a saved name nothing else happens apart from the final call.
    /// </summary>
    public void clickPlayGameBtn()
    {
        if(mainMunGrp.transform.Find("NameInputField").gameObject.activeSelf && mainMunGrp.transform.Find("NameInputField/Text").gameObject.GetComponent<Text>().text != "")
        {
            idleHeroGameManager.Instance.gameStutasData.gameData.playerName = mainMunGrp.transform.Find("NameInputField/Text").gameObject.GetComponent<Text>().text;
        }

        if (idleHeroGameManager.Instance.gameStutasData.gameData.playerName != "")
        {
            // The skin ID is read from the last character of the centred button's name, e.g.
            // "characterButton7" gives 7.
            if (mainMunGrp.transform.Find("characterMenu").gameObject.GetComponent<ScrollRectCenter>().CurCenterChildItem != null)
                idleHeroGameManager.Instance.gameStutasData.gameData.choosenSkinIndex = int.Parse(mainMunGrp.transform.Find("characterMenu").gameObject.GetComponent<ScrollRectCenter>().CurCenterChildItem.name.Substring(mainMunGrp.transform.Find("characterMenu").gameObject.GetComponent<ScrollRectCenter>().CurCenterChildItem.name.Length - 1));
            resetUIMenu();
            idleHeroGameManager.Instance.resetGameData();
            mainMunGrp.SetActive(false);
            refreshGameStatusUI();
        }
        CallAndroidUtil.GetInstance.CallAndroid("chaping");
    }

    /// <summary>
    /// Shows the current time at once; the first tick comes one second later and repeats every
    /// second.
    /// </summary>
    public void startCounter()
    {
        InvokeRepeating("refreshTimer", 1f, 1f);
        gamestateGrp.transform.Find("clockTxtGrp/showClock/clockTime").gameObject.GetComponent<TextMeshProUGUI>().text = idleHeroGameManager.Instance.currGameTime.ToString();
    }

    /// <summary>
    /// Removes one second per call. Below 5 (so first at 4) the clock tween starts and turns red
    /// once, guarded by IsPlaying. At 0 the round ends, the timer stops and the win or time-up text
    /// plays.
    /// </summary>
    public void refreshTimer()
    {
        idleHeroGameManager.Instance.currGameTime -= 1;
        if(idleHeroGameManager.Instance.currGameTime < 5)
        {
           if(!gamestateGrp.transform.Find("clockTxtGrp/showClock").gameObject.GetComponent<DOTweenAnimation>().tween.IsPlaying())
            {
                gamestateGrp.transform.Find("clockTxtGrp/showClock").gameObject.GetComponent<DOTweenAnimation>().DOPlay();
                gamestateGrp.transform.Find("clockTxtGrp/showClock/clockTime").gameObject.GetComponent<TextMeshProUGUI>().color = Color.red;
                gamestateGrp.transform.Find("clockTxtGrp/showClock/clock").gameObject.GetComponent<Image>().color = Color.red;
            } 

        }
        if (idleHeroGameManager.Instance.currGameTime <= 0)
        {
            idleHeroGameManager.Instance.isGameStarted = false;
            // Clamped so the display never shows a negative time.
            idleHeroGameManager.Instance.currGameTime = 0;
            for (int i = 0; i < idleHeroGameManager.Instance.currHeroList.Count; i++)
            {
                idleHeroGameManager.Instance.currHeroList[i].GetComponent<idleRabbitHuntHeroController>().runStop();
                // Sets the joystick speed to zero; it sits inside the loop, so it repeats once per
                // hero.
                idleHeroGameManager.Instance.joystick.GetComponent<ETCJoystick>().tmSpeed = 0.0f;

            }
            CancelInvoke("refreshTimer");
            // Restarting and then pausing the tween returns the clock to its starting pose.
            gamestateGrp.transform.Find("clockTxtGrp/showClock").gameObject.GetComponent<DOTweenAnimation>().DORestart();
            gamestateGrp.transform.Find("clockTxtGrp/showClock").gameObject.GetComponent<DOTweenAnimation>().DOPause();

            // scoreTxtGrp0 is first only if refreshGameStatusUI ranked it top; a win also requires
            // the rabbit hero to have caught at least one.
            if (gamestateGrp.transform.Find("scoreGrp/scoreTxtGrp0").GetSiblingIndex() == 0 && idleHeroGameManager.Instance.currRabbitHero.catchRabbitNum>0 )
            {
                
                inforTxtGrp.transform.Find("youWin").gameObject.SetActive(true);
                inforTxtGrp.transform.Find("youWin").gameObject.GetComponent<TextFxUGUI>().AnimationManager.PlayAnimation(0, 0);
            }
            else
            {
                inforTxtGrp.transform.Find("timeUp").gameObject.SetActive(true);
                inforTxtGrp.transform.Find("timeUp").gameObject.GetComponent<TextFxUGUI>().AnimationManager.PlayAnimation(0, 0);
            }
            PoolBoss.Spawn(idleHeroGameManager.Instance.getScoreEffectPrefab.transform, idleHeroGameManager.Instance.currRabbitHero.transform.position, idleHeroGameManager.Instance.getScoreEffectPrefab.transform.rotation, null);



            // The result menu follows after 2 s only once both tutorials are finished; otherwise
            // the rabbit hero's tutorial-finished step runs instead.
            if (idleHeroGameManager.Instance.gameStutasData.gameData.isTutorialFinished && idleHeroGameManager.Instance.isAIChaseTutorialFinished)
            {
              
                Invoke("showResultMenu", 2f);
            }
            else
            {          
                Invoke("showTutorialFinished", 2f);
            }

        }

        // The clock text updates only while the HUD is active, on every tick including the last.
        if (gamestateGrp.activeSelf)
            gamestateGrp.transform.Find("clockTxtGrp/showClock/clockTime").gameObject.GetComponent<TextMeshProUGUI>().text = idleHeroGameManager.Instance.currGameTime.ToString();
    }

    public void showTutorialFinished()
    {
        idleHeroGameManager.Instance.currRabbitHero.heroTutorialFinished();
    }

    /// <summary>
    /// Clears pooled objects, switches from HUD to result menu and starts refreshGameStatusUI at
    /// 0.1 s intervals to animate the bar. In team mode, team 1's score is added to the saved level
    /// score here.
    /// </summary>
    public void showResultMenu()
    {
        PoolBoss.DespawnAllPrefabs();

        resultMenu.SetActive(true);
        gamestateGrp.SetActive(false);
        nameGrp.SetActive(false);
        inforTxtGrp.SetActive(false);
        idleHeroGameManager.Instance.bgmController.Pause();
        InvokeRepeating("refreshGameStatusUI", 0f, 0.1f);
        if (idleHeroGameManager.Instance.isTeamBattlevel())
        {
            for (int i = 0; i < idleHeroGameManager.Instance.currTeamScoreList.Count; i++)
            {
                if (idleHeroGameManager.Instance.currTeamScoreList[i].teamID == 1)
                {
                    idleHeroGameManager.Instance.gameStutasData.gameData.currGameScore += idleHeroGameManager.Instance.currTeamScoreList[i].score;
                    break;
                }
            }
        }


    }

    /// <summary>
    /// Counts a play only after the AI chase tutorial, cancels the result-bar repetition and
    /// switches back to the HUD. It then picks solo or team score groups and info texts and clears
    /// hints, clock colours and all crowns.
    /// </summary>
    public void resetUIMenu()
    {
        if (idleHeroGameManager.Instance.isAIChaseTutorialFinished)
        {
            idleHeroGameManager.Instance.currPlayTimes += 1;
        }
        CancelInvoke("refreshGameStatusUI");
        resultMenu.SetActive(false);
        gamestateGrp.SetActive(true);
        nameGrp.SetActive(true);
        inforTxtGrp.SetActive(true);
        inforTxtGrp.transform.Find("handTutorial").gameObject.SetActive(true);
        if (!idleHeroGameManager.Instance.isTeamBattlevel())
        {
            inforTxtGrp.transform.Find("ready").gameObject.SetActive(true);
            gamestateGrp.transform.Find("scoreGrp").gameObject.SetActive(true);
            gamestateGrp.transform.Find("teamScoreGrp").gameObject.SetActive(false);
            inforTxtGrp.transform.Find("teamBattleInfor").gameObject.SetActive(false);
        }
        else
        {
            // The team tutorial shows when the play count equals firstTeamModeGameTimes or it has
            // not been seen. Setting the flag limits later showings to that play count.
            if(idleHeroGameManager.Instance.currPlayTimes == idleHeroGameManager.Instance.firstTeamModeGameTimes || !idleHeroGameManager.Instance.isTeamModeTutorialFinished)
            {
                inforTxtGrp.transform.Find("teamTutorialTxt").gameObject.SetActive(true);
                idleHeroGameManager.Instance.tutorialTeamLight.SetActive(true);
                idleHeroGameManager.Instance.isTeamModeTutorialFinished = true;
            }    
            inforTxtGrp.transform.Find("ready").gameObject.SetActive(false);
            inforTxtGrp.transform.Find("teamBattleInfor").gameObject.SetActive(true);
            gamestateGrp.transform.Find("scoreGrp").gameObject.SetActive(false);
            gamestateGrp.transform.Find("teamScoreGrp").gameObject.SetActive(true);
        }


        idleHeroGameManager.Instance.uiController.inforTxtGrp.transform.Find("tapToChase").gameObject.SetActive(false);
        idleHeroGameManager.Instance.uiController.inforTxtGrp.transform.Find("tapToSteal").gameObject.SetActive(false);
        idleHeroGameManager.Instance.uiController.inforTxtGrp.transform.Find("watchOutGhost").gameObject.SetActive(false);
        inforTxtGrp.transform.Find("goodjob").gameObject.SetActive(false);
        // Replays the ready text animation; in team mode this text is inactive.
        inforTxtGrp.transform.Find("ready").gameObject.GetComponent<TextFxUGUI>().AnimationManager.PlayAnimation(0, 0);
        gamestateGrp.transform.Find("clockTxtGrp/showClock/clock").gameObject.GetComponent<Image>().color = Color.white;
        gamestateGrp.transform.Find("clockTxtGrp/showClock/clockTime").gameObject.GetComponent<TextMeshProUGUI>().color = Color.white;
        for (int i = 0; i < heroNames.Length; i++)
        {
            heroNames[i].transform.Find("crown").gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Shows the go text and plays its TextFx animation with both arguments 0.
    /// </summary>
    public void showHuntChar()
    {
        inforTxtGrp.transform.Find("go").gameObject.SetActive(true);
        inforTxtGrp.transform.Find("go").gameObject.GetComponent<TextFxUGUI>().AnimationManager.PlayAnimation(0, 0);

    }  
    /// <summary>
    /// Shows the good-job text the same way; resetUIMenu hides it again.
    /// </summary>
    public void showGoodJobChar()
    {
        inforTxtGrp.transform.Find("goodjob").gameObject.SetActive(true);
        inforTxtGrp.transform.Find("goodjob").gameObject.GetComponent<TextFxUGUI>().AnimationManager.PlayAnimation(0, 0);

    }

    public void refreshResultMenu()
    {

   
    }

    public void clickAdsBonusBtn()
    {
      
    }

    /// <summary>
    /// Index 0 to 3 picks spear power, blood, spear number or run speed. The cost comes from
    /// currLevelUpMoney at the current level, and money and level change only if it is affordable:
    /// 100 with a cost of 80 leaves 20 and adds a level, while a cost of 120 changes nothing.
    /// </summary>
    public void clickUpdateBtn(int index)
    {
        int moneySpent = 0;
        if (index == 0)
        {
            moneySpent = idleHeroGameManager.Instance.currLevelUpMoney(idleHeroGameManager.Instance.gameStutasData.gameData.spearPowerLevel); 
            if(idleHeroGameManager.Instance.gameStutasData.gameData.gameMoney >= moneySpent)
            {
                idleHeroGameManager.Instance.gameStutasData.gameData.gameMoney -= moneySpent;
                idleHeroGameManager.Instance.gameStutasData.gameData.spearPowerLevel += 1;
            }

        }
        else if (index == 1)
        {
            moneySpent = idleHeroGameManager.Instance.currLevelUpMoney(idleHeroGameManager.Instance.gameStutasData.gameData.bloodLevel);
            if (idleHeroGameManager.Instance.gameStutasData.gameData.gameMoney >= moneySpent)
            {
                idleHeroGameManager.Instance.gameStutasData.gameData.gameMoney -= moneySpent;
                idleHeroGameManager.Instance.gameStutasData.gameData.bloodLevel += 1;
            }
        }
        else if (index == 2)
        {
            moneySpent = idleHeroGameManager.Instance.currLevelUpMoney(idleHeroGameManager.Instance.gameStutasData.gameData.spearNumLevel);
            if (idleHeroGameManager.Instance.gameStutasData.gameData.gameMoney >= moneySpent)
            {
                idleHeroGameManager.Instance.gameStutasData.gameData.gameMoney -= moneySpent;
                idleHeroGameManager.Instance.gameStutasData.gameData.spearNumLevel += 1;
            }
        }
        else if (index == 3)
        {
            moneySpent = idleHeroGameManager.Instance.currLevelUpMoney(idleHeroGameManager.Instance.gameStutasData.gameData.runSpeedLevel);
            if (idleHeroGameManager.Instance.gameStutasData.gameData.gameMoney >= moneySpent)
            {
                idleHeroGameManager.Instance.gameStutasData.gameData.gameMoney -= moneySpent;
                idleHeroGameManager.Instance.gameStutasData.gameData.runSpeedLevel += 1;
            }
        }

        // Runs for any index, including an unaffordable or unknown one, so hero stats and UI are
        // always re-read.
        idleHeroGameManager.Instance.updateHerosStatus();
        refreshGameStatusUI();
        CallAndroidUtil.GetInstance.CallAndroid("chaping");
    }

    /// <summary>
    /// Shows the scratch effect at a random z rotation between 0 and 360 degrees.
    /// </summary>
    public void showScrach()
    {
        float scratchAngleRand = UnityEngine.Random.Range(0f, 360f);
        scratchEffect.SetActive(true);
        scratchEffect.transform.localEulerAngles = new Vector3(0, 0, scratchAngleRand);
    }


    /// <summary>
    /// Brings the HUD back only when the fight group is not active, then closes the shop.
    /// </summary>
    public void clickShopCloseMenu()
    {
        if (!fightStateGrp.activeSelf)
        {
            gamestateGrp.SetActive(true);
        }
        shopMenuGrp.SetActive(false);
        CallAndroidUtil.GetInstance.CallAndroid("chaping");
    }

    /// <summary>
    /// On a win the reward is levelConstantBonus, or levelTreasureReward on TREASURE levels, and
    /// the ad button shows levelAdsBonus times that (100 and 3 give "+100" and "+300"). On a loss
    /// the reward scales with damage dealt.
    /// </summary>
    public void showBattleResultMenu(bool isSucceed)
    {
        resultMenu.SetActive(true);
        gamestateGrp.SetActive(true);
        resultMenu.transform.Find("looseGrp").gameObject.SetActive(false);
        resultMenu.transform.Find("winEffect").gameObject.SetActive(false);
        idleHeroGameManager.Instance.bgmController.Pause();

        if (isSucceed)
        {       
            int levelCoinReward = idleHeroGameManager.Instance.levelConstantBonus;
            if (idleHeroGameManager.Instance.levelConfigs[idleHeroGameManager.Instance.gameStutasData.gameData.gameLevel - 1].levelType == LEVEL_TYPE.TREASURE)//宝箱类型关卡有额外奖励
            {
                levelCoinReward = (int)idleHeroGameManager.Instance.levelTreasureReward;
            }
            idleHeroGameManager.Instance.levelCurrReward = levelCoinReward;
            resultMenu.transform.Find("winEffect").gameObject.SetActive(true);
            resultMenu.transform.Find("winEffect/winGrp/moneyNum").gameObject.GetComponent<TextMeshProUGUI>().text = "+" + levelCoinReward.ToString();
            resultMenu.transform.Find("winEffect/winGrp/adsBonusButton/moneyNum").gameObject.GetComponent<TextMeshProUGUI>().text = "+" + (idleHeroGameManager.Instance.levelAdsBonus * levelCoinReward).ToString();
        }
        else
        {
            lowBloodEffect.SetActive(false);
            resultMenu.transform.Find("looseGrp").gameObject.SetActive(true);
            // After a revive only the next button shows; otherwise the save-me and no-ads buttons
            // show instead.
            if (idleHeroGameManager.Instance.isRevived)
            {
                resultMenu.transform.Find("looseGrp/nextButton").gameObject.SetActive(true);
                resultMenu.transform.Find("looseGrp/savemeButton").gameObject.SetActive(false);
                resultMenu.transform.Find("looseGrp/noAdsBonusButton").gameObject.SetActive(false);
            }
            else
            {
                resultMenu.transform.Find("looseGrp/nextButton").gameObject.SetActive(false);

                resultMenu.transform.Find("looseGrp/savemeButton").gameObject.SetActive(true);
                resultMenu.transform.Find("looseGrp/noAdsBonusButton").gameObject.SetActive(true);
            }
            float currLifeSum = 0;
            float maxLifeSum = 0;
            for (int i = 0; i < idleHeroGameManager.Instance.currMonsterList.Count; i++)
            {
                currLifeSum += idleHeroGameManager.Instance.currMonsterList[i].attrib.currLife;
                maxLifeSum += idleHeroGameManager.Instance.currMonsterList[i].attrib.MaxLife;
            }

            // Loss reward is the bonus times the fraction of total monster life removed, e.g.
            // bonus 100, max 200, current 50 gives 100 * 150 / 200 = 75.
            int coinReward = (int)(idleHeroGameManager.Instance.levelConstantBonus* (maxLifeSum- currLifeSum) / maxLifeSum);
            resultMenu.transform.Find("looseGrp/moneyNum").gameObject.GetComponent<TextMeshProUGUI>().text = "+" + (coinReward).ToString();
            idleHeroGameManager.Instance.levelCurrReward = coinReward;
        }
    }


    /// <summary>
    /// The menu is activated before refreshSettingUI, which only writes while it is active.
    /// </summary>
    public void openSettingMenu()
    {
        settingMenuObj.SetActive(true);
        refreshSettingUI();
        CallAndroidUtil.GetInstance.CallAndroid("chaping");
    }

    /// <summary>
    /// Toggles are inverted against the saved flags: a toggle that is on means the option is off.
    /// Setting isOn fires onValueChanged when the value changes, so the handlers run and save the
    /// same values again.
    /// </summary>
    public void refreshSettingUI()
    {
        if (settingMenuObj.activeSelf)
        {
            musicOptionBtn.GetComponent<Toggle>().isOn = !idleHeroGameManager.Instance.gameStutasData.gameData.isMusicOn;
            soundOptionBtn.GetComponent<Toggle>().isOn = !idleHeroGameManager.Instance.gameStutasData.gameData.isSoundOn;
            vibrateOptionBtn.GetComponent<Toggle>().isOn = !idleHeroGameManager.Instance.gameStutasData.gameData.isVibrateOn;
        }
    }

    /// <summary>
    /// isOn false means music is wanted. Playback starts only if it is not already playing and the
    /// fight group is active; otherwise only the flag is saved.
    /// </summary>
    public void musicOptionClick(bool isOn)
    {

        if (isOn == false)
        {
            if (!idleHeroGameManager.Instance.bgmController.isPlaying && fightStateGrp.activeSelf)
            {
                idleHeroGameManager.Instance.bgmController.Play();
            }
            idleHeroGameManager.Instance.gameStutasData.gameData.isMusicOn = true;
        }

        else
        {
            idleHeroGameManager.Instance.bgmController.Pause();
            idleHeroGameManager.Instance.gameStutasData.gameData.isMusicOn = false;

        }
        CallAndroidUtil.GetInstance.CallAndroid("chaping");
    }

    /// <summary>
    /// isOn false enables sound. AudioListener.pause pauses or resumes the global audio system, and
    /// the Background_on child mirrors the state.
    /// </summary>
    public void soundEffectOptionClick(bool isOn)
    {
        if (isOn == false)
        {
            AudioListener.pause = false;
            soundOptionBtn.transform.Find("Background_on").gameObject.SetActive(true);
            idleHeroGameManager.Instance.gameStutasData.gameData.isSoundOn = true;
        }

        else
        {
            AudioListener.pause = true;
            soundOptionBtn.transform.Find("Background_on").gameObject.SetActive(false);
            idleHeroGameManager.Instance.gameStutasData.gameData.isSoundOn = false;
        }

        CallAndroidUtil.GetInstance.CallAndroid("chaping");
    }

    /// <summary>
    /// Keeps the runtime vibrate flag and the saved flag equal; isOn false means vibration on.
    /// </summary>
    public void vibrateOptionClick(bool isOn)
    {

        if (isOn == false)
        {
            idleHeroGameManager.Instance.isPhoneVibrate = true;
            idleHeroGameManager.Instance.gameStutasData.gameData.isVibrateOn = true;
        }

        else
        {
            idleHeroGameManager.Instance.isPhoneVibrate = false;
            idleHeroGameManager.Instance.gameStutasData.gameData.isVibrateOn = false;
        }
        CallAndroidUtil.GetInstance.CallAndroid("chaping");
    }

}
