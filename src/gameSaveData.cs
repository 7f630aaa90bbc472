/*
 * Holds the player's progress, upgrade levels and settings as one serializable record, and
 * initGameSaveData replaces that record with defaults for a new game.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class gameSaveData : MonoBehaviour
{
	[Serializable]
	public class gameSaveStatus
	{
		public int gameLevel;
		public int currGameScore;
		public string playerName;
		public bool isRemovedAds;
		public int bloodLevel;
		public int spearNumLevel;
		public int spearPowerLevel;
		public int runSpeedLevel;
		public int choosenSkinIndex;
		public int choosenSpearSkinIndex;
		public String currGameOffTime;
		public int gameMoney;
		public int gameDiamond;
		public bool isMusicOn;
		public bool isSoundOn;
		public bool isVibrateOn;
		public bool isTutorialFinished;
		public List<int> unlockedSkinIDList;
	}

	public gameSaveStatus gameData;

	public void initGameSaveData()
	{
		// A new instance replaces any existing record, so every earlier value is dropped.
		gameData = new gameSaveStatus();
		gameData.currGameOffTime = "";
		gameData.playerName = "玩家";
		gameData.currGameScore = 0;
		// Starts at 1 because heroController indexes levelConfigs with gameLevel - 1; the upgrade
		// levels start at 1 so (level - 1) * step adds nothing.
		gameData.gameLevel = 1;
		gameData.isRemovedAds = false;
		gameData.bloodLevel = 1;
		gameData.spearNumLevel = 1;
		gameData.spearPowerLevel = 1;
		gameData.runSpeedLevel = 1;
		gameData.choosenSkinIndex = 0;
		gameData.isMusicOn = true;
		gameData.isSoundOn = true;
		gameData.isVibrateOn = true;
		gameData.isTutorialFinished = false;
		// choosenSpearSkinIndex, gameMoney and gameDiamond are not set here and keep the language
		// default of 0.
		gameData.unlockedSkinIDList = new List<int>();
	}


}
