using UnityEngine;
using Xunit;

public class SaveDataTests
{
    [Fact]
    public void InitGameSaveDataGivesAFreshSave()
    {
        var save = new GameObject("save").AddComponent<gameSaveData>();
        save.initGameSaveData();
        var d = save.gameData;
        Assert.Equal(new[] { 1, 1, 1, 1, 1 }, new[] { d.gameLevel, d.bloodLevel, d.spearNumLevel, d.spearPowerLevel, d.runSpeedLevel });
        Assert.True(d.isMusicOn && d.isSoundOn && d.isVibrateOn);
        Assert.False(d.isTutorialFinished);
        Assert.Empty(d.unlockedSkinIDList);
    }
}
