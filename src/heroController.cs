/*
 * Runs the player hero. Its stats come from the saved upgrade levels, spears come from a PoolBoss
 * pool, it moves along z with DOTween, and it takes damage and dies. Shared state lives on
 * idleHeroGameManager.Instance, which this class reads for configuration and writes for game
 * flags, the spear list, the fury value and the UI. shotSpear only sets the "attackThrow" animator
 * flag, and no method here calls startShotSpear, which does the spawning. The aim controller must
 * set hitPointPos before each throw.
 */
using UnityEngine;
using DG.Tweening;
using DarkTonic.CoreGameKit;


public class heroController : MonoBehaviour
{
	public Vector3 hitPointPos;
	public GameObject spearPrefab;
	public GameObject rabbitSpearPrefab;
	public Transform currSpear;
	public Animator heroAnimatior;
	public Transform shotPos;
	public GameObject handSpear;
	/// <summary>
	/// Speed handed to the next spawned spear; each throw resets it to basePower, or during fury to
	/// baseMaxPower.
	/// </summary>
	public float currShotSpeed;
	public idleHeroGameManager.heroAttrib attrib;
	public bool isRunning;
	public bool isReachEnd;

	public Vector3 heroBackOriPos;
	public Vector3 heroForwardOriPos;

	// Start is called before the first frame update
	void Start()
	{
		heroAnimatior = GetComponent<Animator>();
		resetHeroStatus();
		isReachEnd = false;
		// The hero starts at the forward position when the first monster is PASSIVE and at the
		// back position otherwise.
		heroBackOriPos = new Vector3(-3.68f, 0.0f, 3.63f);
		heroForwardOriPos = new Vector3(-3.68f, 0.0f, 33.8f);

		// The loop breaks after the first element, so only currMonsterList[0] decides; an empty
		// list leaves the position unchanged.
		for (int i = 0; i < idleHeroGameManager.Instance.currMonsterList.Count; i++)
		{
			if (idleHeroGameManager.Instance.currMonsterList[i].attrib.monsterType == ANIMALL_TYPE.PASSIVE)  //被动
			{
				transform.position = heroForwardOriPos;
			}
			else
			{
				transform.position = heroBackOriPos;
			}
			break;
		}

		
	}


	public void updateHeroStatus()
	{
		currShotSpeed = idleHeroGameManager.Instance.basePower;
		// Each stat is base + (level - 1) * step; e.g. heroBaseBlood 100, bloodLevel 3, add 20
		// gives 100 + 2 * 20 = 140.
		attrib.MaxLife = idleHeroGameManager.Instance.heroBaseBlood + (idleHeroGameManager.Instance.gameStutasData.gameData.bloodLevel - 1) * idleHeroGameManager.Instance.heroBaseBloodUpdateAdd;
		attrib.currLife = attrib.MaxLife;
		attrib.MaxSpearNum = idleHeroGameManager.Instance.heroBaseSpearNum + (idleHeroGameManager.Instance.gameStutasData.gameData.spearNumLevel - 1) * idleHeroGameManager.Instance.heroBaseSpearNumUpdateAdd;
		attrib.currSpearNum = attrib.MaxSpearNum;
		// A percentage of the base per level; e.g. base 5, runSpeedLevel 3, percent 0.1 gives 5 +
		// 5 * 2 * 0.1 = 6.
		attrib.runSpeed = idleHeroGameManager.Instance.heroBaseRunSpeed + idleHeroGameManager.Instance.heroBaseRunSpeed * (idleHeroGameManager.Instance.gameStutasData.gameData.runSpeedLevel - 1) * idleHeroGameManager.Instance.heroBaseRunSpeedUpdatePercent;
		// Sets currMaxPower on the manager, while currShotSpeed above uses basePower.
		idleHeroGameManager.Instance.currMaxPower = idleHeroGameManager.Instance.baseMaxPower * (1.0f + (idleHeroGameManager.Instance.gameStutasData.gameData.spearPowerLevel - 1) * idleHeroGameManager.Instance.basePowerUpdatePercent);
	}

	public void resetHeroStatus()
	{
		// Refills life and spears to their maximums as well as recomputing them.
		updateHeroStatus();
		isRunning = false;
		handSpear.SetActive(true);
		// Treasure levels show the candy cane in hand instead of the spear; gameLevel must be at
		// least 1 for the index to be valid.
		if (idleHeroGameManager.Instance.levelConfigs[idleHeroGameManager.Instance.gameStutasData.gameData.gameLevel - 1].levelType == LEVEL_TYPE.TREASURE)
		{
			handSpear.transform.Find("CandyCane").gameObject.SetActive(true);
			handSpear.transform.Find("Spear").gameObject.SetActive(false);
		}
		else
		{
			handSpear.transform.Find("CandyCane").gameObject.SetActive(false);
			handSpear.transform.Find("Spear").gameObject.SetActive(true);
		}
		
	}

	public void heroRecovery()
	{
		heroAnimatior.SetBool("attackThrow", false);
		heroAnimatior.SetBool("backRun", false);
		heroAnimatior.SetBool("forwardRun", false);
		// dead() clears this flag again.
		heroAnimatior.SetBool("revive", true);
		transform.Find("reviveEffect").gameObject.SetActive(true);
		resetHeroStatus();
		idleHeroGameManager.Instance.isRevived = true;
		idleHeroGameManager.Instance.uiController.resultMenu.SetActive(false);
	}
	// Update is called once per frame
	void Update()
	{
	}

	public void shotSpear()
	{
		// The first call starts the fight instead of throwing. It hides the menus, shows the fight
		// menu with only the run buttons that fit the first monster's type, and refreshes the UI
		// without throwing.
		if (idleHeroGameManager.Instance.isGameStarted)
		{
			heroAnimatior.SetBool("attackThrow", true);
		}
		else
		{
			idleHeroGameManager.Instance.isGameStarted = true;
			idleHeroGameManager.Instance.uiController.mainMunGrp.SetActive(false);
			idleHeroGameManager.Instance.uiController.gamestateGrp.SetActive(false);
			idleHeroGameManager.Instance.uiController.showFightStartMenu();

			for (int i = 0; i < idleHeroGameManager.Instance.currMonsterList.Count; i++)
			{
				if (idleHeroGameManager.Instance.currMonsterList[i].attrib.monsterType == ANIMALL_TYPE.PASSIVE)  //被动
				{
					idleHeroGameManager.Instance.uiController.fightStateGrp.transform.Find("runBackButton").gameObject.SetActive(false);
					idleHeroGameManager.Instance.uiController.fightStateGrp.transform.Find("runBackButton2").gameObject.SetActive(false);
					idleHeroGameManager.Instance.uiController.fightStateGrp.transform.Find("runForwardButton").gameObject.SetActive(true);
					idleHeroGameManager.Instance.uiController.fightStateGrp.transform.Find("runForwardButton2").gameObject.SetActive(true);
				}
				else
				{
					idleHeroGameManager.Instance.uiController.fightStateGrp.transform.Find("runBackButton").gameObject.SetActive(true);
					idleHeroGameManager.Instance.uiController.fightStateGrp.transform.Find("runBackButton2").gameObject.SetActive(true);
					idleHeroGameManager.Instance.uiController.fightStateGrp.transform.Find("runForwardButton").gameObject.SetActive(false);
					idleHeroGameManager.Instance.uiController.fightStateGrp.transform.Find("runForwardButton2").gameObject.SetActive(false);
				}
				break;
			}
			
			idleHeroGameManager.Instance.uiController.refreshGameStatusUI();
		}
	}

	public void startShotSpear()
	{
		// Fury skips the spear count, so throws go on even at zero spears.
		if (attrib.currSpearNum > 0 || idleHeroGameManager.Instance.isFuryStart)
		{
			

			if (idleHeroGameManager.Instance.levelConfigs[idleHeroGameManager.Instance.gameStutasData.gameData.gameLevel - 1].levelType == LEVEL_TYPE.TREASURE)
			{
				// The rabbit spear also takes spearPrefab's rotation.
				currSpear = PoolBoss.Spawn(rabbitSpearPrefab.transform, shotPos.position, spearPrefab.transform.rotation, null);
			}
			else
			{
				currSpear = PoolBoss.Spawn(spearPrefab.transform, shotPos.position, spearPrefab.transform.rotation, null);
			}
			currSpear.position = shotPos.position;
			currSpear.gameObject.GetComponent<Bullets>().speed = currShotSpeed;
			currSpear.gameObject.GetComponent<Bullets>().startSpearFly(hitPointPos);
			handSpear.SetActive(false);
			idleHeroGameManager.Instance.spearList.Add(currSpear);

			// A normal throw uses one spear. A fury throw drains fury instead; e.g.
			// baseFuryMaxValue 100 and furySpearBonusMaxNum 10 take 10 per throw, floored at 0.
			if (!idleHeroGameManager.Instance.isFuryStart)
			{
				attrib.currSpearNum--;
				currShotSpeed = idleHeroGameManager.Instance.basePower;
			}
			else
			{
				currShotSpeed = idleHeroGameManager.Instance.baseMaxPower;
				idleHeroGameManager.Instance.currentFuryValue -= idleHeroGameManager.Instance.baseFuryMaxValue / idleHeroGameManager.Instance.furySpearBonusMaxNum;
				if (idleHeroGameManager.Instance.currentFuryValue < 0.0f)
				{
					idleHeroGameManager.Instance.currentFuryValue = 0.0f;
				}
			}		
		}
		// Runs even when no spear was thrown.
		idleHeroGameManager.Instance.uiController.refreshGameStatusUI();
	
	}

	public void showSpear()
	{
		if (attrib.currSpearNum > 0 && !handSpear.activeSelf)
		{
			handSpear.SetActive(true);
		}
	}


	public void finishShot()
	{
		heroAnimatior.SetBool("attackThrow", false);
		if (attrib.currSpearNum > 0)
		{
			handSpear.SetActive(true);
		}
	}


	private void OnTriggerEnter(Collider c)
	{
		// Either end tag stops both directions and sets isReachEnd. Only Start clears it, so both
		// start methods then return at once.
		if (c.gameObject.tag == "frontEnd" || c.gameObject.tag == "backEnd")
		{
			isReachEnd = true;
			backwardStop();
			forwardStop();
		}
	}


	public void forwardStart()
	{
		// Killing tweens first cancels any earlier run even when the method returns early.
		transform.DOKill();
		if (isReachEnd)
		{
			return;
		}

		// With SetSpeedBased, runSpeed is units per second, and the 999-unit distance keeps the
		// move going until a stop or the end trigger kills it. Forward runs toward -z, backward
		// toward +z.
		transform.DOBlendableMoveBy(new Vector3(0.0f, 0.0f, -999.0f), attrib.runSpeed).SetSpeedBased();

		heroAnimatior.SetBool("attackThrow", false);
		heroAnimatior.SetBool("forwardRun", true);
		if (attrib.currSpearNum > 0)
		{
			handSpear.SetActive(true);
		}
		isRunning = true;

	}

	public void forwardStop()
	{
		if (attrib.currSpearNum > 0)
		{
			handSpear.SetActive(true);
		}
		transform.DOKill();
		heroAnimatior.SetBool("forwardRun", false);

		isRunning = false;
	}

	public void backwardStart()
	{
		transform.DOKill();
		if (isReachEnd)
		{
			return;
		}

		transform.DOBlendableMoveBy(new Vector3(0.0f, 0.0f, 999.0f), attrib.runSpeed).SetSpeedBased();
		heroAnimatior.SetBool("attackThrow", false);
		heroAnimatior.SetBool("backRun", true);
		if (attrib.currSpearNum > 0) 
		{
			handSpear.SetActive(true);
		}
		isRunning = true;
	}

	public void backwardStop()
	{
		if (attrib.currSpearNum > 0)
		{
			handSpear.SetActive(true);
		}
		transform.DOKill();
		heroAnimatior.SetBool("backRun", false);
		isRunning = false;
	}

	public void reduceHeroLife(float damage)
	{
		if (idleHeroGameManager.Instance.isPhoneVibrate)
		{
			Handheld.Vibrate();
		}

		attrib.currLife -= damage;
		// Clamped to 0 so the exact == 0 check below can trigger death.
		if (attrib.currLife < 0.0f)
		{
			attrib.currLife = 0.0f;
		}
		// Below 20% of max; e.g. MaxLife 140 shows the effect under 28. Nothing in this class
		// hides it again.
		if (attrib.currLife < 0.2f * attrib.MaxLife)  //低血量，显示小动画
		{
			idleHeroGameManager.Instance.uiController.lowBloodEffect.SetActive(true);

		}
		if (attrib.currLife == 0.0f)  //播死亡动画，游戏结束
		{
			dead();
		}
		idleHeroGameManager.Instance.uiController.refreshGameStatusUI();
	}

	public void dead()
	{
		heroAnimatior.SetBool("revive", false);
		// The integer Range excludes its max, so this plays die1, die2 or die3.
		int randaInd = Random.Range(1, 4);
		heroAnimatior.Play("die" + randaInd.ToString());
		
		// false reports the level as lost.
		idleHeroGameManager.Instance.showLevelResult(false);
	}
}
