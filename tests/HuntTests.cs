/*
 * Exercises the spear hunt end to end. Each test loads a hunt scene, drives it with host commands
 * through GameTest's Do, Until and Aim, and then checks the manager, the hero, the creature and
 * the UI. Throw bundles aim, hold, charge and release into one shot and returns the newest spear
 * in spearList, so most damage, reward and fury tests share one path. LoadHunt and NoHunters are
 * handed to the host as scene inspectors; they switch off the hunters and park the creature so
 * that hits land where aimed. Figures recur across tests: a body hit takes 12 life, a head hit
 * takes 36, and a won level pays 100.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;
using TMPro;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tactical;
using Xunit;

public class HuntTests : GameTest
{
    /// <summary>
    /// This is always the first creature in the manager's list; Part looks up a named child of it,
    /// such as body, head or shield, for Aim to target.
    /// </summary>
    monsterController creature => m.currMonsterList[0];
    Transform Part(string name) => creature.transform.Find(name);
    /// <summary>
    /// Read afresh on every use, so after an inspector sets MaxLife to 20 or 1000, full and the
    /// damage checks follow that value.
    /// </summary>
    float full => creature.attrib.MaxLife;
    Image Meter => ui.powerIcon.GetComponent<Image>();

    /// <summary>
    /// Deactivates every hunter in the scene so only the hero and the creature act; the tests that
    /// study hunters load without it.
    /// </summary>
    static void NoHunters(idleHeroGameManager mm)
    {
        foreach (var h in UnityEngine.Object.FindObjectsOfType<idleHuntHeroController>()) h.gameObject.SetActive(false);
    }

    /// <summary>The spear hunt with the creature standing still and side-on, as after a flee, and the hunters away.</summary>
    void LoadHunt(Action<idleHeroGameManager> more = null) => Load("hunt", mm =>
    {
        mm.currMonsterList[0].isFleedWait = true;
        NoHunters(mm);
        // Runs after the defaults, so a test's own change, such as a new MaxLife, is applied on
        // top of them.
        more?.Invoke(mm);
    });

    Transform Throw(string aim, string charge = "wait 0.7")
    {
        // The list length before the shot; waiting up to one second for it to grow ties the
        // returned spear to this throw rather than to an older spear.
        int thrown = m.spearList.Count;
        // The charge step runs between hold and release: the default holds for 0.7 s, while
        // passing "release" lets go with no hold time, which gives a weak throw.
        Do(aim, "hold", charge, "release");
        Until(() => m.spearList.Count > thrown, 1);
        return m.spearList.Last();
    }

    [Fact]
    public void TheFirstReleaseStartsTheRound()
    {
        // The saved 250 must appear in the coin text once the round starts.
        Saved(d => d.gameMoney = 250);
        LoadHunt();
        Do("release");
        Assert.Equal("250", ui.gamestateGrp.transform.Find("coinTxtGrp/moneyNum").GetComponent<TextMeshProUGUI>().text);
        Assert.True(m.isGameStarted);
        Assert.False(ui.mainMunGrp.activeSelf);
        Assert.True(ui.gamestateGrp.activeSelf);
        // In this scene only the run-back button is offered; the passive scene below offers the
        // opposite.
        Assert.True(Shows(ui.fightStateGrp, "runBackButton") && !Shows(ui.fightStateGrp, "runForwardButton"));
        Assert.Equal(10, m.currHero.attrib.currSpearNum);
    }

    [Fact]
    public void APassiveCreatureSetsTheHeroForwardStandsUntilHitAndClosesInAfterItsFlee()
    {
        Load("hunt-passive", NoHunters);
        // Two-digit precision means the hero must start between 33.795 and 33.805 on z.
        Assert.Equal(33.8f, m.currHero.transform.position.z, 2);
        Do("release");
        Assert.True(Shows(ui.fightStateGrp, "runForwardButton") && !Shows(ui.fightStateGrp, "runBackButton"));
        // Three seconds of running forward and five of waiting must leave the creature at its
        // placed point, so it holds still until it is hit.
        Do("press forwardStart", "wait 3", "press forwardStop", "wait 5");
        Assert.Equal(new Vector3(-3.68f, 0, -12), creature.transform.position);
        Throw(Aim(Part("body").position));
        Until(() => creature.attrib.currLife < full, 3);
        // Allows up to a minute for the hit creature to flee, return and come within its attack
        // distance.
        Until(() => Vector3.Distance(creature.transform.position, m.currHero.transform.position) <= creature.attrib.minAtkDistance, 60);
    }

    [Fact]
    public void ChargingFillsThePowerMeterAndStopsFull()
    {
        LoadHunt();
        Do("release", "hold", "wait 0.1");
        Assert.InRange(Meter.fillAmount, 0.41f, 0.99f);
        Assert.Equal(Color.yellow, Meter.color);
        Do("wait 1");
        Assert.Equal(1f, Meter.fillAmount);
        // The switch from yellow to green marks a full charge, at which the shot speed equals
        // currMaxPower.
        Assert.Equal(Color.green, Meter.color);
        Assert.Equal(m.currMaxPower, m.currHero.currShotSpeed);
        Do("release");
        Assert.Equal(0f, Meter.fillAmount);
    }

    [Fact]
    public void AThrowSendsAPooledSpearOnAnArcAndTheHandSpearComesBack()
    {
        LoadHunt();
        Do("release");
        // A 0.7 s charge gives a speed of 10 and costs one of the 10 spears.
        Transform spear = Throw(Aim(Part("body").position));
        Assert.Equal(10f, spear.GetComponent<Bullets>().speed);
        Assert.Equal(9, m.currHero.attrib.currSpearNum);
        Assert.False(m.currHero.handSpear.activeSelf);
        float launch = spear.position.y;
        Do("wait 0.5");
        // Half a second later the spear must be more than one unit above its launch height, so it
        // climbs on an arc; by then the hand spear is shown again.
        Assert.True(spear.position.y > launch + 1);
        Assert.True(m.currHero.handSpear.activeSelf);
    }

    [Fact]
    public void ABodyHitDamagesOnceRewardsAndSticks()
    {
        LoadHunt();
        Do("release");
        Transform spear = Throw(Aim(Part("body").position));
        Until(() => creature.attrib.currLife < full, 3);
        // With three-digit precision, life must end within 0.0005 of full − 12.
        Assert.Equal(full - 12, creature.attrib.currLife, 3);
        // The hit pays one unit in total, as either money or diamond.
        Assert.Equal(1, data.gameMoney + data.gameDiamond);
        // Sticking means being parented to the body part, with isPitched set.
        Assert.Same(Part("body"), spear.parent);
        Assert.True(spear.GetComponent<Bullets>().isPitched);
    }

    [Fact]
    public void AHeadHitDoesThreeTimesTheDamageWithTheCriticalText()
    {
        LoadHunt();
        Do("release");
        Throw(Aim(Part("head").position));
        Until(() => creature.attrib.currLife < full, 3);
        // 36 is three times the 12 of a body hit; the critical text prints it with two decimals as
        // 36.00.
        Assert.Equal(full - 36, creature.attrib.currLife, 3);
        Assert.Contains(UnityEngine.Object.FindObjectsOfType<TextMeshPro>(), t => t.name == "critTxt(Clone)" && t.text == "36.00");
    }

    [Fact]
    public void AWeakThrowDropsAndVanishes()
    {
        LoadHunt();
        Do("release");
        Transform spear = Throw(Aim(Part("body").position), "release");
        Until(() => spear.GetComponent<Bullets>().isHitGround, 3);
        // The weak spear lies loose, neither kinematic nor parented; waiting 5.1 s gives a frame
        // of slack past its five seconds on the ground.
        Assert.False(spear.GetComponent<Rigidbody>().isKinematic);
        Assert.Null(spear.parent);
        Do("wait 5.1");
        Assert.False(spear.gameObject.activeSelf);
        Assert.Equal(full, creature.attrib.currLife);
    }

    [Fact]
    public void AGroundHitSticksThenVanishes()
    {
        LoadHunt();
        Do("release");
        // A point eight units toward −z from the hero lies on the ground, so the spear strikes the
        // object named ground and is parented to it.
        Transform spear = Throw(Aim(m.currHero.transform.position + new Vector3(0, 0, -8)));
        Until(() => spear.GetComponent<Bullets>().isHitGround, 3);
        Assert.Equal("ground", spear.parent.name);
        Do("wait 5.1");
        Assert.False(spear.gameObject.activeSelf);
    }

    [Fact]
    public void AShieldHitBouncesOffWithoutDamage()
    {
        LoadHunt();
        Do("release");
        Transform spear = Throw(Aim(Part("shield").position));
        // isHited marks the bounce; afterwards the spear is no longer kinematic and the creature
        // keeps its full life.
        Until(() => spear.GetComponent<Bullets>().isHited, 3);
        Assert.False(spear.GetComponent<Rigidbody>().isKinematic);
        Assert.Equal(full, creature.attrib.currLife);
        // It falls to the ground, which lays it down for another five seconds.
        Do("wait 6");
        Assert.False(spear.gameObject.activeSelf);
    }

    [Fact]
    public void ASpearThatReachesItsAimPointInTheAirVanishesAfterTenSeconds()
    {
        LoadHunt();
        Do("release", "aim 540 1900");
        // The aim point is set by hand one unit toward −z from the launch point, so the spear
        // flies at a point in open air.
        m.currHero.hitPointPos = m.currHero.shotPos.position + new Vector3(0, 0, -1);
        Transform spear = Throw("aim 540 1900");
        Do("wait 8");
        Assert.True(spear.gameObject.activeSelf);
        Assert.True(Vector3.Distance(spear.position, spear.GetComponent<Bullets>().target) < 0.1f);
        Do("wait 2");
        // Still in flight after 8 s and within 0.1 of its target, it must be gone by 10 s and be
        // removed from spearList as well as hidden.
        Assert.False(spear.gameObject.activeSelf);
        Assert.Empty(m.spearList);
    }

    [Fact]
    public void OnATreasureLevelAHitAnimalGivesTreasureInsteadOfDamage()
    {
        Saved(d => d.gameLevel = 3);
        // Moves the first hunt animal to (−2, 0, −6) within reach of the aim; on level 3 the hand
        // holds a candy cane.
        LoadHunt(mm => Scenes.huntAnimals[0].transform.position = new Vector3(-2, 0, -6));
        Assert.True(Shows(m.currHero.handSpear, "CandyCane"));
        Do("release");
        Transform spear = Throw(Aim(Scenes.huntAnimals[0].transform.Find("body").position));
        Until(() => m.levelTreasureReward > 0, 3);
        // The 12 of treasure matches a body hit's damage, and the animal's behavior tree stays on,
        // so it keeps acting.
        Assert.Equal(12f, m.levelTreasureReward, 3);
        Assert.StartsWith("candyCane", spear.name);
        Assert.True(Scenes.huntAnimals[0].GetComponent<BehaviorTree>().enabled);
    }

    [Fact]
    public void TheCrosshairTintsByPartSetsTheAimPointAndStaysOnScreen()
    {
        LoadHunt();
        Image crosshair = ui.aimIcon.GetComponent<Image>();
        Do(Aim(Part("body").position));
        Assert.Equal(Color.green, crosshair.color);
        // Aiming at the body moves hitPointPos to within 1.2 units of the body's position.
        Assert.True(Vector3.Distance(m.currHero.hitPointPos, Part("body").position) < 1.2f);
        Do(Aim(Part("head").position));
        Assert.Equal(Color.red, crosshair.color);
        // A screen point far to the right and below the bottom holds the crosshair at the
        // lower-right corner, (Screen.width, 0).
        Do("aim 5000 -10");
        Assert.Equal(new Vector3(Screen.width, 0, 0), ui.aimIcon.transform.position);
    }

    [Fact]
    public void FuryThrowsFreeSpearsAtAnAimedAnimalUntilTheBarDrains()
    {
        // A creature with 1000 life outlives the whole fury, so the fury ends because the bar
        // drains, not because of a kill.
        LoadHunt(mm => mm.currMonsterList[0].attrib.MaxLife = 1000);
        Do("release");
        m.currentFuryValue = m.baseFuryMaxValue;
        Do(Aim(Part("body").position), "press clickFuryBtn");
        Assert.True(m.isFuryStart);
        Assert.True(Shows(ui.furyBtn, "furyEffect") && Shows(m.currHero.gameObject, "furyEffect"));
        Until(() => !m.isFuryStart, 15);
        // Ten spears are thrown while the spear count stays at 10, so fury spears cost nothing.
        Assert.Equal(10, m.spearList.Count);
        Assert.Equal(10, m.currHero.attrib.currSpearNum);
        Assert.False(Shows(ui.furyBtn, "furyEffect") || Shows(m.currHero.gameObject, "furyEffect"));
    }

    [Fact]
    public void TheFuryButtonDoesNothingBeforeTheBarIsFull()
    {
        LoadHunt();
        Do("release");
        // 50 is short of a full bar, so the press is ignored.
        m.currentFuryValue = 50;
        Do("press clickFuryBtn");
        Assert.False(m.isFuryStart);
    }

    [Fact]
    public void DamageFillsTheFuryBarAndAFullBarShowsTheHand()
    {
        LoadHunt();
        Do("release");
        m.currentFuryValue = 90;
        Throw(Aim(Part("body").position));
        Until(() => creature.attrib.currLife < full, 3);
        // From 90, a single body hit must bring the value to exactly 100.
        Assert.Equal(100f, m.currentFuryValue);
        Assert.Equal(1f, ui.furyBtn.transform.Find("furyBar").GetComponent<Image>().fillAmount);
        Assert.True(Shows(ui.furyBtn, "hand"));
    }

    [Fact]
    public void TheCreatureClosesInAndAttacks()
    {
        Load("hunt", NoHunters);
        // Handheld.vibrateCount is a static counter kept across tests, so only growth from this
        // snapshot counts.
        int vibrations = Handheld.vibrateCount;
        Do("release");
        Until(() => m.currHero.attrib.currLife < 100, 15);
        Assert.True(Vector3.Distance(creature.transform.position, m.currHero.transform.position) <= creature.attrib.minAtkDistance);
        // One attack takes 10 from the hero's 100 life.
        Assert.Equal(90f, m.currHero.attrib.currLife);
        Assert.True(ui.scratchEffect.activeSelf);
        Assert.True(creature.GetComponent<AudioSource>().isPlaying);
        Assert.True(Handheld.vibrateCount > vibrations);
    }

    [Fact]
    public void LowLifeWarnsAndDeathEndsTheRoundLost()
    {
        Load("hunt", NoHunters);
        Do("release");
        // Lowered by hand so that the next attack drops life below 25 and shows the warning.
        m.currHero.attrib.currLife = 25;
        Until(() => m.currHero.attrib.currLife < 25, 15);
        Assert.True(ui.lowBloodEffect.activeSelf);
        // The wait ends only at exactly 0, so the fatal blow must not push life below zero.
        Until(() => m.currHero.attrib.currLife == 0, 5);
        Assert.False(m.isGameStarted);
        Assert.True(Shows(ui.resultMenu, "looseGrp"));
        Assert.False(ui.lowBloodEffect.activeSelf);
        // First throws if none of the three death states is active, so this line fails unless the
        // hero plays one of them.
        Assert.StartsWith("die", new[] { "die1", "die2", "die3" }.First(s => m.currHero.heroAnimatior.GetCurrentAnimatorStateInfo(0).IsName(s)));
    }

    [Fact]
    public void AHitCreatureFleesToTheEndTriggerWaitsAndComesBack()
    {
        Load("hunt", NoHunters);
        Do("release");
        Throw(Aim(Part("body").position));
        Until(() => creature.attrib.currLife < full, 3);
        Do("wait 2");
        // Two seconds after the hit the creature must be in its run state.
        Assert.True(creature.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("run"));
        Until(() => creature.isFleedWait, 40);
        // The flee must end within 1.7 of z = −25.
        Assert.InRange(creature.transform.position.z, -26.7f, -23.3f);
        Until(() => !creature.isFleedWait, 4);
        Do("wait 2");
        // A positive facing, not yet an exact one, shows the creature has begun turning back
        // toward the hero.
        Assert.True(Facing() > 0);
        Until(() => Vector3.Distance(creature.transform.position, m.currHero.transform.position) <= creature.attrib.minAtkDistance, 40);
        // 0.9998 allows about 1.15 degrees between the creature's forward and the hero, since the
        // arccosine of 0.9998 is about 0.02 radians.
        Assert.True(Facing() > 0.9998f);
        Assert.Equal(0f, creature.transform.eulerAngles.x, 3);

        // Cosine of the horizontal angle between the creature's forward and the hero: y is dropped
        // from the offset, and since forward is not flattened, any tilt only lowers the value.
        float Facing()
        {
            Vector3 to = m.currHero.transform.position - creature.transform.position, forward = creature.transform.forward;
            to.y = 0;
            to = to.normalized;
            return forward.x * to.x + forward.z * to.z;
        }
    }

    [Fact]
    public void AHitShowsTheDamageTextAndTheKillingHitWins()
    {
        // With 20 life, the first 12-point hit leaves 8 and the second kills.
        LoadHunt(mm => mm.currMonsterList[0].attrib.MaxLife = 20);
        Do("release");
        Throw(Aim(Part("body").position));
        Until(() => creature.attrib.currLife < 20, 3);
        // The plain damage text reads 12.00, and no result menu shows while the creature lives.
        Assert.Contains(UnityEngine.Object.FindObjectsOfType<TextMeshPro>(), t => t.name == "dmgTxt(Clone)" && t.text == "12.00");
        Assert.False(ui.resultMenu.activeSelf);
        Throw(Aim(Part("body").position));
        Until(() => creature.attrib.currLife == 0, 3);
        Assert.True(creature.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("dead"));
        Assert.True(Shows(ui.resultMenu, "winEffect"));
        Assert.False(m.isGameStarted);
        // A spear into the carcass does nothing more to it.
        float fury = m.currentFuryValue;
        Do("release");
        Transform spear = Throw(Aim(Part("body").position));
        Until(() => spear.GetComponent<Bullets>().isPitched, 3);
        // The fury value must not change, so a spear into the carcass counts for nothing.
        Assert.Equal(fury, m.currentFuryValue);
    }

    [Fact]
    public void TheRoundIsWonOnlyWhenEveryCreatureIsDead()
    {
        // A clone of the creature joins the list, so two creatures must die before the win.
        LoadHunt(mm => mm.currMonsterList.Add(UnityEngine.Object.Instantiate(mm.currMonsterList[0])));
        Do("release");
        // 100 damage takes all of a creature's life; the first kill alone leaves the result menu
        // shut.
        creature.reduceMonsterLife(100);
        Assert.False(ui.resultMenu.activeSelf);
        m.currMonsterList[1].reduceMonsterLife(100);
        Assert.True(Shows(ui.resultMenu, "winEffect"));
    }

    [Fact]
    public void AHitThatLeavesTheCreatureAliveWithNoSpearsLeftLoses()
    {
        LoadHunt();
        Do("release");
        // With one spear left the throw empties the quiver, and a creature that survives then
        // means a loss.
        m.currHero.attrib.currSpearNum = 1;
        Throw(Aim(Part("body").position));
        Until(() => creature.attrib.currLife < full, 3);
        Assert.True(Shows(ui.resultMenu, "looseGrp"));
    }

    [Fact]
    public void TheHeroRunsAndStopsAtTheEndTrigger()
    {
        LoadHunt();
        Do("release", "press backwardStart", "wait 1");
        float z = m.currHero.transform.position.z;
        Assert.True(z > 6);
        Do("press backwardStop", "wait 1");
        // Two-digit precision means that after the stop the hero may drift by less than 0.005.
        Assert.Equal(z, m.currHero.transform.position.z, 2);
        Do("press backwardStart", "wait 15");
        Assert.True(m.currHero.isReachEnd);
        // The end trigger holds the hero between 38.5 and 40, and a second of forward running
        // afterwards must leave it there.
        Assert.InRange(m.currHero.transform.position.z, 38.5f, 40f);
        Do("press forwardStart", "wait 1");
        Assert.InRange(m.currHero.transform.position.z, 38.5f, 40f);
    }

    [Fact]
    public void ReviveRestoresTheHeroAndTheFightGoesOnToALastLoss()
    {
        Load("hunt", NoHunters);
        Do("release");
        // Three spears before death, to check that the revive refills them to 10.
        m.currHero.attrib.currSpearNum = 3;
        m.currHero.reduceHeroLife(1000);
        Assert.True(Shows(ui.resultMenu, "looseGrp/savemeButton"));
        Do("press heroRecovery");
        Assert.Equal(100f, m.currHero.attrib.currLife);
        Assert.Equal(10, m.currHero.attrib.currSpearNum);
        Assert.True(Shows(m.currHero.gameObject, "reviveEffect"));
        Assert.True(m.currHero.heroAnimatior.GetCurrentAnimatorStateInfo(0).IsName("revive"));
        Assert.False(ui.resultMenu.activeSelf);
        Do("release");
        Assert.True(m.isGameStarted);
        Until(() => m.currHero.attrib.currLife == 0, 40);
        Assert.True(Shows(ui.resultMenu, "looseGrp/nextButton"));
        // After a revive the round goes on to a second death, which offers only the next button.
        Assert.False(Shows(ui.resultMenu, "looseGrp/savemeButton") || Shows(ui.resultMenu, "looseGrp/noAdsBonusButton"));
    }

    [Fact]
    public void AWinShowsTheLevelRewardAndTheAdOffer()
    {
        LoadHunt();
        Do("release");
        creature.reduceMonsterLife(100);
        string win = "winEffect/winGrp/";
        Assert.Equal("+100", ui.resultMenu.transform.Find(win + "moneyNum").GetComponent<TextMeshProUGUI>().text);
        // The ad offer is three times the base reward of 100.
        Assert.Equal("+300", ui.resultMenu.transform.Find(win + "adsBonusButton/moneyNum").GetComponent<TextMeshProUGUI>().text);
        Assert.Equal(100, m.levelCurrReward);
        Assert.False(Shows(ui.resultMenu, "progressBar") || Shows(ui.resultMenu, "continueButton"));
    }

    [Fact]
    public void ALossRewardsTheShareOfLifeRemoved()
    {
        LoadHunt();
        Do("release");
        creature.attrib.currLife = full / 4;
        m.currHero.reduceHeroLife(1000);
        // Three quarters of the creature's life was removed, so the loss pays 75 of the level's
        // 100.
        Assert.Equal("+75", ui.resultMenu.transform.Find("looseGrp/moneyNum").GetComponent<TextMeshProUGUI>().text);
    }

    [Fact]
    public void ATreasureLevelWinPaysTheTreasureGathered()
    {
        Saved(d => d.gameLevel = 3);
        LoadHunt();
        Do("release");
        m.addTreasureLevelReward(57.5f);
        creature.reduceMonsterLife(100);
        // 57.5 gathered shows as +57, so the fraction is dropped rather than rounded up.
        Assert.Equal("+57", ui.resultMenu.transform.Find("winEffect/winGrp/moneyNum").GetComponent<TextMeshProUGUI>().text);
    }

    [Fact]
    public void UpgradesCostMoreEachLevelAndRaiseTheHero()
    {
        Saved(d => d.gameMoney = 200);
        LoadHunt();
        Do("press clickUpdateBtn 1", "press clickUpdateBtn 1");
        // Two blood upgrades from 200 leave 50, so together they cost 150.
        Assert.Equal(50, data.gameMoney);
        Assert.Equal(3, data.bloodLevel);
        Assert.Equal(140f, m.currHero.attrib.MaxLife);
        Do("press clickUpdateBtn 0");
        // Item 0 is power, 1 is blood and 2 is spear count, as the asserts after each press show.
        Assert.Equal(11f, m.currMaxPower, 3);
    }

    [Fact]
    public void AnUpgradeWithTooLittleMoneyChangesNothing()
    {
        Saved(d => d.gameMoney = 30);
        LoadHunt();
        Do("press clickUpdateBtn 2");
        // 30 is too little for a spear-count upgrade, so money, level and maximum spears stay at
        // 30, 1 and 10.
        Assert.Equal(30, data.gameMoney);
        Assert.Equal(1, data.spearNumLevel);
        Assert.Equal(10, m.currHero.attrib.MaxSpearNum);
    }

    [Fact]
    public void ClosingTheShopInAFightLeavesTheStatusGroupHidden()
    {
        LoadHunt();
        // The shop is shown directly rather than through its button, and closing it must still
        // leave the status group hidden.
        ui.shopMenuGrp.SetActive(true);
        Do("press clickShopCloseMenu");
        Assert.False(ui.shopMenuGrp.activeSelf || ui.gamestateGrp.activeSelf);
    }

    [Fact]
    public void HuntersCloseInAndSpearTheirTargetsTaggedParts()
    {
        Load("hunt");
        var hunter = UnityEngine.Object.FindObjectsOfType<idleHuntHeroController>()[0];
        // Keeps the task's SharedBool itself, so each read of Value sees the current pursuit
        // state.
        SharedBool pursuing = hunter.GetComponent<BehaviorTree>().FindTask<BehaviorDesigner.Runtime.Tactical.Tasks.AttackPro>().isPursuing;
        Until(() => pursuing.Value, 1);
        Until(() => m.spearList.Any(s => s.GetComponent<Bullets>().isPitched), 5);
        Transform stuck = m.spearList.First(s => s.GetComponent<Bullets>().isPitched);
        // The stuck spear's parent carries a body or head tag and sits under a hunt creature.
        Assert.Contains(stuck.parent.tag, new[] { "animalsBody", "animalsHead" });
        Assert.NotNull(stuck.parent.GetComponentInParent<idleHuntMonsterController>());
        Assert.True(Vector3.Distance(hunter.transform.position, Scenes.huntAnimals[0].transform.position) <= hunter.attackDistance);
        // Once its spear has struck, the hunter must be within attack distance and no longer
        // pursuing.
        Assert.False(pursuing.Value);
    }

    [Fact]
    public void HitAnimalsStopAndTurnDeathSendsTheLeaderOnAndHuntersCelebrate()
    {
        Load("hunt");
        var deer = Scenes.huntAnimals[0];
        // The leader's position before the hunt, kept to show later that the leader has moved on
        // toward −z.
        Vector3 leader = m.heroGrp.GetComponent<BehaviorTree>().FindTask<BehaviorDesigner.Runtime.Tasks.Movement.LeaderFollow>().leader.Value.transform.position;
        Until(() => !deer.IsAlive(), 10);
        // A dead animal switches its agent and tree off and its obstacle on, so it stays put and
        // blocks navigation paths.
        Assert.False(deer.GetComponent<BehaviorTree>().enabled || deer.GetComponent<NavMeshAgent>().enabled);
        Assert.True(deer.GetComponent<NavMeshObstacle>().enabled);
        Until(() => Scenes.huntAnimals.All(a => !a.IsAlive()), 10);
        Do("wait 1");
        Assert.True(m.heroGrp.GetComponent<BehaviorTree>().FindTask<BehaviorDesigner.Runtime.Tasks.Movement.LeaderFollow>().leader.Value.transform.position.z < leader.z - 1);
        Assert.All(UnityEngine.Object.FindObjectsOfType<idleHuntHeroController>(), h => Assert.True(h.heroAnimatior.GetCurrentAnimatorStateInfo(0).IsName("victory")));
        // Eight more seconds clear away the carcass and every spear.
        Do("wait 8");
        Assert.False(deer.gameObject.activeSelf);
        Assert.Empty(m.spearList);
    }

    [Fact]
    public void AnAttackingAnimalPlaysItsSoundAndVibrates()
    {
        Load("hunt");
        var deer = Scenes.huntAnimals[0];
        int vibrations = Handheld.vibrateCount;
        // Raised and reset so the single point of damage cannot kill the animal.
        deer.startHealth = 1000;
        deer.ResetHealth();
        deer.Damage(1);
        // 0.6 s gives the animal time to attack, play its sound and vibrate the device.
        Do("wait 0.6");
        Assert.True(deer.GetComponent<AudioSource>().isPlaying);
        Assert.True(Handheld.vibrateCount > vibrations);
    }

    [Fact]
    public void PooledEffectsFloatPlayAndReturnToThePool()
    {
        LoadHunt();
        Do("release");
        Throw(Aim(Part("body").position));
        Until(() => creature.attrib.currLife < full, 3);
        // Single fails unless exactly one damage text and exactly one blast effect exist after one
        // hit.
        Transform text = UnityEngine.Object.FindObjectsOfType<TextMeshPro>().Single().transform;
        var blast = UnityEngine.Object.FindObjectsOfType<stgEffectCommonTimer>().Single();
        Assert.True(blast.GetComponent<ParticleSystem>().isPlaying);
        float y = text.position.y;
        Do("wait 0.5");
        // Within 0.5 s the text must rise by more than 0.1.
        Assert.True(text.position.y > y + 0.1f);
        Do("wait 0.6");
        Assert.False(text.gameObject.activeSelf || blast.gameObject.activeSelf);
        // 1.1 s after the hit both are back in the pool and inactive, with the text at a scale of
        // 0.02.
        Assert.Equal(0.02f, text.localScale.x, 4);
        Throw(Aim(Part("body").position));
        Until(() => creature.attrib.currLife < full - 12, 3);
        // The second hit shows the same text object again, so it is reused from the pool rather
        // than created anew.
        Assert.True(text.gameObject.activeSelf);
    }
}
