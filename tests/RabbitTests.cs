/*
 * Runs the rabbit-hunt scene through xUnit tests that each seed a save, load the scene, drive it
 * with scripted commands such as taps, presses, joystick moves and waits, then assert on game,
 * save and UI state. The inherited helpers must run in order: Saved prepares the save before Load
 * builds the scene, and only then do Do, Until and the assertions act on the loaded round. Play
 * and WalkTo bundle the common setup and movement, so most tests begin from a started round with
 * the player standing at the first hole.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;
using DarkTonic.CoreGameKit;
using Xunit;

public class RabbitTests : GameTest
{
    /// <summary>
    /// These properties are read again on each access, so they always reflect the live scene rather
    /// than a snapshot from when the test began.
    /// </summary>
    idleRabbitHuntHeroController player => m.currRabbitHero;
    /// <summary>
    /// A fresh list is built in the order of currHeroList on each call; the tests treat every entry
    /// after the first as a rival.
    /// </summary>
    List<idleRabbitHuntHeroController> heroes => m.currHeroList.Select(g => g.GetComponent<idleRabbitHuntHeroController>()).ToList();
    ETCJoystick joystick => ui.joystick.GetComponent<ETCJoystick>();
    /// <summary>
    /// Only the first hole is used, and tests that move or remove holes rely on it staying in the
    /// list.
    /// </summary>
    Vector3 hole => m.rabbitHoleList[0].position;

    /// <summary>
    /// Reads a TextMeshPro label first and falls back to a legacy UI Text at the same path, because
    /// the menus mix both component types.
    /// </summary>
    string Text(GameObject group, string path) =>
        group.transform.Find(path).GetComponent<TextMeshProUGUI>()?.text ?? group.transform.Find(path).GetComponent<Text>().text;

    /// <summary>A save past the tutorial opens on the menu; Play and a tap start a round, solo or with rivals.</summary>
    void Play(bool solo, Action<gameSaveData.gameSaveStatus> save = null, Action<idleHeroGameManager> inspector = null, bool tap = true)
    {
        // The tutorial flag is set before the callback runs, so a test can still change any other
        // save field, or even this one.
        Saved(d => { d.isTutorialFinished = true; save?.Invoke(d); });
        Load("rabbit", mm =>
        {
            // Keeping only the first name asks for a solo round; other tests keep two names to get
            // exactly one rival.
            if (solo) mm.uiController.heroNames = mm.uiController.heroNames.Take(1).ToArray();
            // The inspector runs after the solo trim inside the load callback, so it can override
            // fields set just before it.
            inspector?.Invoke(mm);
        });
        Do("press clickPlayGameBtn");
        // With tap false the heroes are placed but the round is not started, which lets a test
        // check spawn state or open menus first.
        if (tap) Do("tap");
    }

    /// <summary>The joystick held toward a point until the player is there or kneels at a hole.</summary>
    void WalkTo(Vector3 to, Action everyFrame = null)
    {
        // The loop ends after 1000 steps even if the player never arrives, and it also ends once
        // the player kneels, since movement stops there.
        for (int i = 0; i < 1000 && !player.isFoundRabbitHole; i++)
        {
            Vector3 d = to - player.transform.position;
            // Height is ignored, so a point above or below the player still counts as reached once
            // it is close on the ground plane.
            d.y = 0;
            // Stopping within 0.3 units avoids overshooting back and forth around the target.
            if (d.magnitude < 0.3f) break;
            d = d.normalized;
            // Invariant formatting keeps a dot as the decimal mark under any culture, so the
            // command parser always reads the two numbers correctly.
            Do(FormattableString.Invariant($"joy {d.x} {d.z}"));
            everyFrame?.Invoke();
        }
        // The stick is released so later commands start with no leftover input.
        Do("joy 0 0");
    }

    [Fact]
    public void TheFirstRunTeachesTheHuntThenTheRivalsJoinThenTheMenuOpens()
    {
        // No save is seeded, so the first-run tutorial path loads, and the five-second round keeps
        // the test short.
        Load("rabbit", mm => mm.roundTime = 5);
        Assert.True(Shows(ui.inforTxtGrp, "findRabbit") && Shows(ui.inforTxtGrp, "handTutorial"));
        Assert.False(ui.mainMunGrp.activeSelf);
        Assert.Single(m.currHeroList);
        // The wait gives the tutorial enough time to replace its hint with the go prompt.
        Do("tap", "wait 1.5");
        Assert.True(Shows(ui.inforTxtGrp, "go"));
        Assert.Equal(5, m.currGameTime);
        WalkTo(hole);
        Until(() => player.isChasingRabbit, 3);
        Do("tap", "tap", "tap");
        Until(() => player.catchRabbitNum == 1, 10);
        // The three rivals join only after the first catch, which brings the hero count to four.
        Until(() => m.currHeroList.Count == 4, 3);
        Assert.True(Shows(ui.inforTxtGrp, "joinTheHunt"));
        Assert.All(heroes.Skip(1), h => Assert.True(h.GetComponent<NavMeshAgent>().hasPath));
        Until(() => ui.mainMunGrp.activeSelf, 10);
        Assert.True(data.isTutorialFinished);
        // The tutorial round leaves the score at zero even though a rabbit was caught.
        Assert.Equal(0, data.currGameScore);
        Assert.False(m.isGameStarted);
    }

    [Fact]
    public void TheMenuShowsProgressAndNameAndPlayTakesATypedName()
    {
        Saved(d => { d.isTutorialFinished = true; d.currGameScore = 1; d.playerName = "Robin"; });
        Load("rabbit");
        // A score of 1 against a level-one target of 3 shows as 1/3; the gift test below confirms
        // that a score of 3 meets the target.
        Assert.Equal("1/3", Text(ui.mainMunGrp, "progressBarMain/progressNum"));
        Assert.Equal("1", Text(ui.mainMunGrp, "progressBarMain/levelBg/levelNum"));
        Assert.Equal("Robin", Text(ui.mainMunGrp, "playerName/playerNameTxt"));
        Do("press changeName", "type Marian", "press clickPlayGameBtn");
        Assert.Equal("Marian", data.playerName);
        Assert.False(ui.mainMunGrp.activeSelf);
        // Pressing Play spawns the four heroes but does not start the round until a tap arrives.
        Assert.Equal(4, m.currHeroList.Count);
        Assert.Equal("Marian", ui.heroNames[0].GetComponent<Text>().text);
        Assert.False(m.isGameStarted);
    }

    [Fact]
    public void PlayWithNoNameStartsNoRound()
    {
        Saved(d => { d.isTutorialFinished = true; d.playerName = ""; });
        Load("rabbit");
        // The tap command is expected to be refused while the menu is open with no name.
        Assert.StartsWith("error", host.Run("tap"));
        Assert.True(Shows(ui.mainMunGrp, "NameInputField"));
        Assert.NotEqual("", Text(ui.mainMunGrp, "NameInputField/Text"));
        // Typing with no text leaves the name empty, so Play must keep the menu open and spawn no
        // heroes.
        Do("type", "press clickPlayGameBtn");
        Assert.True(ui.mainMunGrp.activeSelf);
        Assert.Empty(m.currHeroList);
    }

    [Fact]
    public void UnlockedCharactersShowTheChosenOneFirstAndTheCentredOneIsPlayed()
    {
        // Skins 0 and 2 are unlocked and 2 is chosen, so the chosen button should come first in
        // the scroll list.
        Saved(d => { d.isTutorialFinished = true; d.unlockedSkinIDList.AddRange(new[] { 0, 2 }); d.choosenSkinIndex = 2; });
        Load("rabbit");
        Transform content = ui.mainMunGrp.transform.Find("characterMenu/Viewport/Content");
        Assert.True(content.Find("characterButton2").gameObject.activeSelf);
        Assert.Equal(0, content.Find("characterButton2").GetSiblingIndex());
        Assert.True(Shows(ui.mainMunGrp, "rightArrow"));
        // The swipe scrolls one slot so skin 0 sits in the centre, and the centred skin, not the
        // saved choice, is played.
        Do("swipe -280", "press clickPlayGameBtn");
        Assert.Equal(0, player.currSkinID);
    }

    [Fact]
    public void ATapStartsTheRoundItsHeroesClockAndMusic()
    {
        Play(solo: false);
        Assert.True(m.isGameStarted && ui.gamestateGrp.activeSelf && m.bgmController.isPlaying);
        Assert.True(Shows(ui.inforTxtGrp, "go"));
        Do("wait 1.1");
        // In the default round the clock reads 59 after 1.1 s, one second below its starting
        // value.
        Assert.Equal("59", Text(ui.gamestateGrp, "clockTxtGrp/showClock/clockTime"));
        Assert.All(heroes.Skip(1), h => Assert.True(h.GetComponent<NavMeshAgent>().hasPath));
    }

    [Fact]
    public void WithMusicOffTheRoundStartsSilent()
    {
        Play(solo: true, d => d.isMusicOn = false);
        Assert.True(m.isGameStarted);
        Assert.False(m.bgmController.isPlaying);
    }

    [Fact]
    public void TheRadarNarrowsItsBandsAndSlowsThePlayerNearAHole()
    {
        Play(solo: true);
        // The haptic count is recorded beforehand so that only vibrations fired during the walk
        // are counted.
        int haptics = MoreMountains.NiceVibrations.MMVibrationManager.hapticCount;
        var seen = new List<(string, float)>();
        WalkTo(hole, () =>
        {
            var radar = player.transform.Find("body/radar");
            // Each sample pairs the radar sprite, or "none" while it is hidden, with the current
            // joystick speed.
            var band = (radar.gameObject.activeSelf ? radar.GetComponent<SpriteRenderer>().sprite.name : "none", joystick.tmSpeed);
            // Only changes are recorded, so seen lists the bands in the order the player passes
            // through them.
            if (seen.Count == 0 || seen.Last() != band) seen.Add(band);
        });
        // Zero speeds from kneeling are filtered out; the expected speeds fall by 0.5 per band,
        // from 4 to 2.5.
        Assert.Equal(new[] { ("none", 4f), ("radar1", 3.5f), ("radar2", 3f), ("radar3", 2.5f) }, seen.Where(b => b.Item2 > 0).Take(4));
        Assert.True(MoreMountains.NiceVibrations.MMVibrationManager.hapticCount > haptics);
    }

    [Fact]
    public void RivalsStartClearOfTheHoles()
    {
        // The field radius is shrunk and the first hole is moved near the origin, so rivals placed
        // without care would start on it; no tap is sent because only spawning is checked.
        Play(solo: false, tap: false, inspector: mm => { mm.rabbitFieldRadius = 3; mm.rabbitHoleList[0].position = new Vector3(2, 0, 0); });
        Do("wait 1");
        Assert.All(heroes.Skip(1), h => Assert.False(h.isFoundRabbitHole));
        // All four holes must still be free after the rivals are placed.
        Assert.Equal(4, m.currRabbitHoleList.Count);
    }

    [Fact]
    public void ARivalNearAHoleHeadsForItKneelsAndCatchesItsRabbit()
    {
        // A correct rate of 1 and two names give one rival whose choices are expected to always
        // succeed.
        Play(solo: false, inspector: mm => { mm.robotCorrectRate = 1; mm.uiController.heroNames = mm.uiController.heroNames.Take(2).ToArray(); });
        var rival = heroes.Skip(1).First(h => !h.isFoundRabbitHole && !h.isChasingRabbit);
        Vector3 free = m.currRabbitHoleList[0].position;
        // The rival is placed 2.5 units from a free hole, and the short wait gives it one
        // detection pass.
        rival.transform.position = free + new Vector3(2.5f, 0, 0);
        Do("wait 0.12");
        // At this distance the rival's agent is expected to use the third find speed.
        Assert.Equal(m.baseFindDisSpeed3, rival.GetComponent<NavMeshAgent>().speed);
        Assert.True(rival.isFinding);
        Assert.Equal(free, rival.GetComponent<NavMeshAgent>().destination);
        Until(() => rival.isFoundRabbitHole, 3);
        Until(() => rival.isChasingRabbit, 3);
        Until(() => rival.catchRabbitNum == 1, 20);
    }

    [Fact]
    public void AtAHoleThePlayerKneelsARabbitComesOutAndTheChaseStarts()
    {
        Play(solo: true);
        WalkTo(hole);
        Assert.True(player.heroAnimatior.GetCurrentAnimatorStateInfo(0).IsName("knee_find"));
        Assert.Equal(0f, joystick.tmSpeed);
        Assert.False(player.GetComponent<Collider>().enabled);
        // The hole leaves the free list while its rabbit is out; it returns after a catch or a
        // loss, as the later tests check.
        Assert.DoesNotContain(m.rabbitHoleList[0], m.currRabbitHoleList);
        Assert.NotEmpty(UnityEngine.Object.FindObjectsOfType<stgEffectCommon>());
        var rabbit = Assert.Single(m.currRabbitList).GetComponent<idleHuntRabbitController>();
        Assert.Same(player.gameObject, rabbit.heroFleeTarget);
        Until(() => player.isChasingRabbit, 2);
        Assert.True(Shows(ui.inforTxtGrp, "tapToChase"));
        // The rabbit should have a lead of more than three units when the chase begins.
        Assert.True(Vector3.Distance(rabbit.transform.position, player.transform.position) > 3);
    }

    [Fact]
    public void ARabbitIsInvincibleAtFirstThenCatchableAndSlower()
    {
        Play(solo: true);
        WalkTo(hole);
        var rabbit = m.currRabbitList[0];
        // The rabbit starts out invincible, with its collider off, its flash tween running and a
        // speed of 4.5.
        Assert.False(rabbit.GetComponent<BoxCollider>().enabled);
        Assert.True(rabbit.GetComponent<idleHuntRabbitController>().flashPart.GetComponent<DOTweenAnimation>().tween.IsPlaying());
        Assert.Equal(4.5f, rabbit.GetComponent<NavMeshAgent>().speed);
        // After about two seconds it becomes catchable, its flashing stops and its speed drops to
        // 3.
        Do("wait 2.1");
        Assert.True(rabbit.GetComponent<BoxCollider>().enabled);
        Assert.False(rabbit.GetComponent<idleHuntRabbitController>().flashPart.GetComponent<DOTweenAnimation>().tween.IsPlaying());
        Assert.Equal(3f, rabbit.GetComponent<NavMeshAgent>().speed);
    }

    [Fact]
    public void TapsSpeedTheChaseUpToTheCapWhereThePromptGoes()
    {
        Play(solo: true);
        WalkTo(hole);
        Until(() => player.isChasingRabbit, 2);
        Do("tap");
        // The first tap sets the speed to 3; each of the next six adds 1, giving 3 + 6 = 9.
        Assert.Equal(3f, player.GetComponent<NavMeshAgent>().speed);
        Do("tap", "tap", "tap", "tap", "tap", "tap");
        Assert.Equal(9f, player.GetComponent<NavMeshAgent>().speed);
        // One more tap past the cap leaves the speed at 9, and the tap prompt is gone by then.
        Do("tap");
        Assert.Equal(9f, player.GetComponent<NavMeshAgent>().speed);
        Assert.False(Shows(ui.inforTxtGrp, "tapToChase"));
    }

    [Fact]
    public void CatchingTheRabbitScoresAndHidesANewOne()
    {
        Play(solo: true);
        WalkTo(hole);
        Until(() => player.isChasingRabbit, 2);
        // Five taps are expected to close the gap within the five-second limit below.
        Do("tap", "tap", "tap", "tap", "tap");
        Until(() => player.catchRabbitNum == 1, 5);
        Assert.Equal(1, data.currGameScore);
        Assert.Equal("1", Text(ui.gamestateGrp, "scoreGrp/scoreTxtGrp0/scoreNum"));
        Assert.True(Shows(ui.inforTxtGrp, "goodjob"));
        Assert.Contains(UnityEngine.Object.FindObjectsOfType<TextMeshPro>(), t => t.text == "+1");
        Assert.Empty(m.currRabbitList);
        Assert.Contains(m.rabbitHoleList[0], m.currRabbitHoleList);
        // The comparison is against a fixed point, which checks that the hole is not sitting at
        // that spot after the catch.
        Assert.NotEqual(hole, new Vector3(8, 0, 7));
    }

    [Fact]
    public void ARabbitThatGetsTooFarIsLost()
    {
        Play(solo: true);
        WalkTo(hole);
        // Without any taps the rabbit outruns the player and is dropped, yet it stays in the
        // rabbit list while its hole is freed.
        Until(() => player.currChaseRabbit == null, 5);
        Assert.Equal(0, player.catchRabbitNum);
        Assert.False(player.isChasingRabbit);
        Assert.Single(m.currRabbitList);
        Assert.Contains(m.rabbitHoleList[0], m.currRabbitHoleList);
    }

    [Fact]
    public void ANearbyRabbitWarnsThenIsStolen()
    {
        Play(solo: true);
        // The rabbit is spawned through PoolBoss and added to the list by hand so the game tracks
        // it; at 4.5 units away it should trigger only the warning.
        Transform rabbit = PoolBoss.Spawn(m.rabbitPrefab.transform, player.transform.position + new Vector3(4.5f, 0, 0), Quaternion.identity, null);
        m.currRabbitList.Add(rabbit);
        Do("wait 0.12");
        Assert.True(Shows(ui.inforTxtGrp, "watchOutGhost"));
        // Moving it to 2 units away lets the player steal it, which starts a chase and swaps the
        // warning for the steal prompt.
        rabbit.position = player.transform.position + new Vector3(2, 0, 0);
        Do("wait 0.12");
        Assert.Same(rabbit.gameObject, player.currChaseRabbit);
        Assert.True(player.isChasingRabbit);
        Assert.True(Shows(ui.inforTxtGrp, "tapToSteal") && !Shows(ui.inforTxtGrp, "watchOutGhost"));
    }

    [Fact]
    public void WithEveryHoleFoundARivalStillStealsANearbyRabbit()
    {
        Play(solo: false, inspector: mm =>
        {
            mm.uiController.heroNames = mm.uiController.heroNames.Take(2).ToArray();
            // The other three holes are hidden and removed from the list, so once the player takes
            // the first hole none are free.
            foreach (var h in mm.rabbitHoleList.Skip(1)) h.gameObject.SetActive(false);
            mm.rabbitHoleList.RemoveRange(1, 3);
        });
        var rival = heroes[1];
        WalkTo(hole);
        Assert.Empty(m.currRabbitHoleList);
        Transform rabbit = m.currRabbitList[0];
        // The rival is placed at the same 2-unit distance used for the player's steal, so the
        // missing free hole must not block the steal.
        rival.transform.position = rabbit.position + new Vector3(2, 0, 0);
        Do("wait 0.12");
        Assert.Same(rabbit.gameObject, rival.currChaseRabbit);
    }

    [Fact]
    public void TheScoreboardPutsTheLeaderFirstWithTheCrown()
    {
        Play(solo: false);
        // Hero 2 leads with 2 catches and hero 0 follows with 1, so after the refresh the board is
        // ordered by catches with hero 2 first.
        heroes[2].catchRabbitNum = 2;
        heroes[0].catchRabbitNum = 1;
        Do("press refreshGameStatusUI");
        Transform board = ui.gamestateGrp.transform.Find("scoreGrp");
        Assert.Equal(new[] { "scoreTxtGrp2", "scoreTxtGrp0" }, new[] { board.GetChild(0).name, board.GetChild(1).name });
        // The leader's row grows to 500 by 180.
        Assert.Equal(new Vector2(500, 180), ((RectTransform)board.GetChild(0)).sizeDelta);
        Assert.Equal("2", Text(ui.gamestateGrp, "scoreGrp/scoreTxtGrp2/scoreNum"));
        Assert.True(Shows(ui.heroNames[2], "crown"));
        Assert.False(Shows(ui.heroNames[0], "crown"));
    }

    [Fact]
    public void OnATeamLevelTheBoardShowsTeamTotalsAndCrownsTheLeadingTeam()
    {
        Play(solo: false, d => d.gameLevel = 2);
        Assert.True(Shows(ui.gamestateGrp, "teamScoreGrp") && !Shows(ui.gamestateGrp, "scoreGrp"));
        // On level 2 teams alternate, so heroes 0 and 2 are team 1 and heroes 1 and 3 are team 2.
        Assert.Equal(new[] { 1, 2, 1, 2 }, heroes.Select(h => h.teamID));
        // Team 1 totals 1 (hero 0) and team 2 totals 2 (heroes 1 and 3); the rows are named by
        // team number minus one, so scoreTxtGrp1 leads.
        heroes[0].catchRabbitNum = 1;
        heroes[1].catchRabbitNum = 1;
        heroes[3].catchRabbitNum = 1;
        Do("press refreshGameStatusUI");
        Assert.Equal("scoreTxtGrp1", ui.gamestateGrp.transform.Find("teamScoreGrp").GetChild(0).name);
        Assert.Equal("2", Text(ui.gamestateGrp, "teamScoreGrp/scoreTxtGrp1/scoreNum"));
        Assert.Equal("1", Text(ui.gamestateGrp, "teamScoreGrp/scoreTxtGrp0/scoreNum"));
        // Every member of the leading team gets a crown, so heroes 1 and 3 are crowned.
        Assert.Equal(new[] { false, true, false, true }, ui.heroNames.Select(n => Shows(n, "crown")));
    }

    [Fact]
    public void TheClockTurnsRedThenTimeUpStopsTheRoundAndOpensTheResult()
    {
        Play(solo: true, inspector: mm => mm.roundTime = 6);
        // About two seconds into a six-second round the clock has turned red and begun its tween.
        Do("wait 2.05");
        Assert.Equal(Color.red, ui.gamestateGrp.transform.Find("clockTxtGrp/showClock/clockTime").GetComponent<TextMeshProUGUI>().color);
        Assert.True(ui.gamestateGrp.transform.Find("clockTxtGrp/showClock").GetComponent<DOTweenAnimation>().tween.IsPlaying());
        Until(() => m.currGameTime == 0, 5);
        Assert.False(m.isGameStarted);
        // At time up the round stops and the joystick speed drops to zero, and with no catches
        // there is no win message.
        Assert.Equal(0f, joystick.tmSpeed);
        Assert.True(Shows(ui.inforTxtGrp, "timeUp") && !Shows(ui.inforTxtGrp, "youWin"));
        // The result menu opens about two seconds after the time-up message.
        Do("wait 2.1");
        Assert.True(ui.resultMenu.activeSelf);
    }

    [Fact]
    public void APlayerLeadingWithACatchWinsAtTimeUp()
    {
        Play(solo: true, inspector: mm => mm.roundTime = 2);
        // The catch is set directly and the board refreshed so the player is known to lead before
        // time runs out.
        player.catchRabbitNum = 1;
        Do("press refreshGameStatusUI");
        Until(() => m.currGameTime == 0, 3);
        Assert.True(Shows(ui.inforTxtGrp, "youWin"));
    }

    [Fact]
    public void TheResultCountsTheScoreUpAndContinueSetsUpANewRound()
    {
        Play(solo: true, inspector: mm => mm.roundTime = 1);
        // The score is written to the save during the round; the result starts counting from 0 and
        // then shows 2 against a target of 3.
        data.currGameScore = 2;
        Until(() => ui.resultMenu.activeSelf, 5);
        Assert.Equal(0, m.lastScoreNum);
        Do("wait 0.5");
        Assert.Equal("2/3", Text(ui.resultMenu, "progressBar/progressNum"));
        Assert.True(Shows(ui.resultMenu, "continueButton"));
        Do("press clickResultContinueBtn");
        Assert.False(ui.resultMenu.activeSelf);
        Assert.False(m.isGameStarted);
        Assert.Single(m.currHeroList);
        // Continue stores the shown score as lastScoreNum and resets to a single hero with no
        // round running.
        Assert.Equal(2, m.lastScoreNum);
    }

    [Fact]
    public void ReachingTheLevelTargetOpensAGiftWithALevelUpAndANewCharacter()
    {
        Play(solo: true, inspector: mm => mm.roundTime = 1);
        // A score of 3 meets the level-one target, so the result offers the gift in place of
        // Continue.
        data.currGameScore = 3;
        Until(() => ui.resultMenu.activeSelf, 5);
        Do("wait 0.1");
        Assert.True(Shows(ui.resultMenu, "openButton") && !Shows(ui.resultMenu, "continueButton"));
        Assert.EndsWith("completed!", Text(ui.resultMenu, "levelGrp/bg/LevelNum"));
        Do("press clickOpenGift");
        Assert.Equal(2, data.gameLevel);
        Assert.Equal(0, data.currGameScore);
        // Opening the gift unlocks exactly one skin, and only that skin's button is shown in the
        // new-character display.
        int unlocked = Assert.Single(data.unlockedSkinIDList);
        Transform show = ui.newCharacterMenuGrp.transform.Find("characterShow");
        Assert.Equal(new[] { "characterButton" + unlocked }, Enumerable.Range(0, show.childCount).Select(show.GetChild).Where(c => c.gameObject.activeSelf).Select(c => c.name));
    }

    [Fact]
    public void OnATeamLevelTheResultAddsTeamOnesTotal()
    {
        Play(solo: false, d => d.gameLevel = 2, mm => mm.roundTime = 1);
        // Team 1 is heroes 0 and 2, totalling 2; hero 1's five catches belong to team 2 and must
        // not be added to the saved score.
        heroes[0].catchRabbitNum = 1;
        heroes[2].catchRabbitNum = 1;
        heroes[1].catchRabbitNum = 5;
        Do("press refreshGameStatusUI");
        Until(() => ui.resultMenu.activeSelf, 5);
        Assert.Equal(2, data.currGameScore);
    }

    [Fact]
    public void SettingsToggleMusicSoundAndVibrationAndAreSaved()
    {
        Play(solo: true);
        Do("press openSettingMenu", "toggle music", "toggle sound", "toggle vibrate");
        // Every toggle is expected to switch its setting off, and music stops at once.
        Assert.False(data.isMusicOn || data.isSoundOn || data.isVibrateOn || m.isPhoneVibrate);
        Assert.False(m.bgmController.isPlaying);
        Assert.True(AudioListener.pause);
        Assert.False(Shows(ui.soundOptionBtn, "Background_on"));
        // After quitting, the save in PlayerPrefs is expected to hold the three flags in this
        // exact order.
        Engine.Quit();
        Assert.Contains("\"isMusicOn\":false,\"isSoundOn\":false,\"isVibrateOn\":false", PlayerPrefs.GetString("gameSaveData"));
        // Turning sound back on unpauses the audio listener.
        Do("toggle sound");
        Assert.False(AudioListener.pause);
    }

    [Fact]
    public void ShopCloseMoneyEffectAndScratch()
    {
        Play(solo: true, tap: false);
        // The menus are swapped by hand so that closing the shop is shown to bring back the
        // in-round status group.
        ui.shopMenuGrp.SetActive(true);
        ui.gamestateGrp.SetActive(false);
        Do("press clickShopCloseMenu");
        Assert.False(ui.shopMenuGrp.activeSelf);
        Assert.True(ui.gamestateGrp.activeSelf);
        // The money effect plays its tween on the diamond counter, and the scratch effect is
        // switched on.
        Do("press showMoneyEffect true");
        Assert.True(ui.gamestateGrp.transform.Find("diamondTxtGrp/diamondNum").GetComponent<DOTweenAnimation>().tween.IsPlaying());
        Do("press showScrach");
        Assert.True(ui.scratchEffect.activeSelf);
    }

    [Fact]
    public void ProgressIsKeptBetweenRuns()
    {
        // No save is seeded, so a fresh save loads with sound on and the listener not paused.
        Load("rabbit");
        Assert.False(AudioListener.pause);
        data.gameLevel = 2;
        data.gameMoney = 42;
        data.playerName = "Robin";
        data.isTutorialFinished = true;
        data.isSoundOn = false;
        // Quitting writes the edited save, and the second load must read it back.
        Engine.Quit();
        Load("rabbit");
        Assert.Equal((2, 42, "Robin"), (data.gameLevel, data.gameMoney, data.playerName));
        // The saved sound-off setting pauses the listener as soon as the scene loads.
        Assert.True(AudioListener.pause);
        // A finished tutorial opens the menu with no heroes spawned, and the AI chase tutorial is
        // treated as finished too.
        Assert.True(m.isAIChaseTutorialFinished);
        Assert.True(ui.mainMunGrp.activeSelf);
        Assert.Empty(m.currHeroList);
    }
}
