/*
 * xUnit tests that drive the game's components directly or through the shared GameTest helpers:
 * most start the game, press UI handlers by name through Host, advance frames with Engine or Host,
 * and then check state, some of it read or written by field name with Get and Set. The table test
 * rewrites CSV files under the build output and restores them in a finally block, so a failed
 * assertion does not leave altered tables behind for later tests.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules, branches and error paths the jobs rest on.
/// </summary>
public class RuleTests : GameTest
{
    [Fact]
    public void TableParseSplitsListsKeepsDefaultsAndFailsOnAMissingTable()
    {
        string folder = Path.Combine(AppContext.BaseDirectory, "Resources", "Table");
        // Both files are read before anything is changed so the finally block can restore them,
        // even though Text.csv is deleted below.
        string stage = File.ReadAllText(Path.Combine(folder, "Stage_Boss.csv"));
        string text = File.ReadAllText(Path.Combine(folder, "Text.csv"));
        try
        {
            // One row for stage code 7 with empty fields between and the list 3;5;5, which splits
            // into an int array that keeps the duplicate 5, while the empty fields stay null or 0.
            File.WriteAllText(Path.Combine(folder, "Stage_Boss.csv"), "1,7,,,,,,,,3;5;5,,,,,\n");
            File.Delete(Path.Combine(folder, "Text.csv"));
            BKTable table = new GameObject("BKTable").AddComponent<BKTable>();
            // With Text.csv gone, Initialize returns false, yet the tables already loaded stay
            // filled: four defenders, an empty text table.
            Assert.False(table.Initialize());
            BKStageTable row = (BKStageTable)table._stageTable[7];
            Assert.Equal(new int[] { 3, 5, 5 }, row._rushFoeCode);
            Assert.Null(row._extraFoeCode);
            Assert.Equal(0f, row._time);
            Assert.Null(row._backgoundPrefebName);
            Assert.Equal(4, table._defenderTable.Count);
            Assert.Empty(table._textTable);
        }
        finally
        {
            File.WriteAllText(Path.Combine(folder, "Stage_Boss.csv"), stage);
            File.WriteAllText(Path.Combine(folder, "Text.csv"), text);
        }
    }

    [Fact]
    public void OfflineStartWithoutAFileMakesDefaultData()
    {
        StartGame();
        Assert.Equal(1000001, UserData.GetSelectDefender());
        Assert.Equal(BKLanguage.English, UserData.GetSelectedLanguage());
        Assert.True(UserData.GetBGMEnable());
        Assert.Equal("Player", UserData.GetUserName());
        Assert.True(File.Exists(Path.Combine(_dataPath, "BKUserData.xml")));
    }

    [Fact]
    public void AddHealthHitsKillsAtZeroAndNeverHealsPastTheMaximum()
    {
        StartGame();
        QuietStages();
        Host.Press("OnStartButtonClick");
        BKDefender defender = Defender;
        // The defender starts at 150: 150 - 10 = 140, then +100 is capped at 150, and -1000 stops
        // at 0 and kills.
        Assert.Equal(140, defender.AddHealth(-10));
        Assert.Equal(BKCharacterState.Hit, defender.GetState());
        Assert.Equal(150, defender.AddHealth(100));
        Assert.Equal(0, defender.AddHealth(-1000));
        Assert.Equal(BKCharacterState.Dead, defender.GetState());

        // The foe's maximum is 60 by the same rules: 60 - 10 = 50, +30 caps at 60, -60 reaches 0.
        BKFoe foe = SendFoe(4, BKDirection.RightTop).GetComponent<BKFoe>();
        Assert.Equal(50, foe.AddHealth(-10));
        Assert.Equal(BKCharacterState.Hit, foe.GetState());
        Assert.Equal(60, foe.AddHealth(30));
        Assert.Equal(0, foe.AddHealth(-60));
        Assert.Equal(BKCharacterState.Dead, foe.GetState());
    }

    [Fact]
    public void ItemDurationAndCoolTimeScales()
    {
        BKTable table = new GameObject("BKTable").AddComponent<BKTable>();
        table.Initialize();
        BKItemManager manager = ScriptableObject.CreateInstance<BKItemManager>();
        manager.Initialize();
        BKItem sonic = manager.CreateItem(3000002);
        BKItem laser = manager.CreateItem(3000001);
        Assert.Equal(1f, laser.GetDurationTimeScale());
        Assert.Equal(1f, laser.GetCoolTimeScale());

        Engine.RunFrame();
        // The sonic item's duration scale is 0 until it is used.
        Assert.Equal(0f, sonic.GetDurationTimeScale());
        sonic.Use();
        // One step is one FixedUpdate on the item followed by one engine frame.
        Action seconds = () => { sonic.FixedUpdate(); Engine.RunFrame(); };
        for (int i = 0; i < 250; i++) seconds();
        // After 250 steps half the duration has passed and one sixth of the cool time has filled;
        // 260 more end the duration, so IsUsed turns true, and 1000 more end the cool time, so it
        // reads false with the scale back at 0.
        Assert.Equal(0.5f, sonic.GetDurationTimeScale(), 2);
        Assert.Equal(5f / 30f, sonic.GetCoolTimeScale(), 2);
        Assert.False(sonic.IsUsed());
        for (int i = 0; i < 260; i++) seconds();
        Assert.True(sonic.IsUsed());
        Assert.Equal(1f, sonic.GetDurationTimeScale());
        for (int i = 0; i < 1000; i++) seconds();
        Assert.False(sonic.IsUsed());
        Assert.Equal(0f, sonic.GetCoolTimeScale());
    }

    [Fact]
    public void NoThirdItemAndAUsedUpItemIsDeselected()
    {
        StartGame();
        UserData.AddCurrentCoin(1000);
        // Each item is bought and then selected in turn; the third select is refused because only
        // two items can be selected.
        foreach (string code in new string[] { "3000001", "3000003", "3000004" })
        {
            Host.Press("OnItemBuyClick", code);
            Host.Press("OnItemSelectClick", code);
        }
        Assert.Equal(2, UserData.GetSelectItemCount());
        Assert.False(UserData.GetItem(3000004)._selected);

        // A second 3000001 makes its count 2, so after start uses one of each selected item it
        // keeps one and stays selected, while 3000003 runs out and is deselected.
        Host.Press("OnItemBuyClick", "3000001");
        Host.Press("OnStartButtonClick");
        Assert.True(UserData.GetItem(3000001)._selected);
        Assert.Equal(1, UserData.GetItem(3000001)._count);
        Assert.False(UserData.GetItem(3000003)._selected);
        Assert.Equal(0, UserData.GetItem(3000003)._count);
        Assert.Equal(2, UserData.GetUsedItemCount());
    }

    [Fact]
    public void TooFewCoinsBuyNothing()
    {
        StartGame();
        // Ninety coins are too few for defender 1000002 and item 3000001, and the presses below
        // show that neither purchase goes through.
        UserData.AddCurrentCoin(90);
        ShowDefender(1000002);
        Assert.False(UI._buyButton.interactable);
        Host.Press("OnBuyDefenderButtonClick");
        Host.Press("OnItemBuyClick", "3000001");
        Assert.Equal(90, UserData.GetCurrentCoin());
        Assert.True(UI._buyButton.gameObject.activeSelf);
        Assert.Null(UserData.GetItem(3000001));
        Assert.Null(Get<GameObject>(Stage, "_selectDefender"));
        Assert.False(UI._itemList.First(g => g.name == "3000001").GetComponentsInChildren<UnityEngine.UI.Button>()[BKItem.BKItem_Buy].interactable);
    }

    [Fact]
    public void StagesPastTheLastRowKeepItsValuesAndRiseOnce()
    {
        StartGame();
        QuietStages();
        // Every stage row lasts 0.2 s, so twelve stages pass within the 4 s wait.
        foreach (BKStageTable row in Table._stageTable.Values)
            row._time = 0.2f;
        Host.Press("OnStartButtonClick");
        Assert.True(WaitFor(() => UI._currentStage.text == "Stage 13", 4f));
        // The score is 1 + 2 + … + 12 = 78, and the table index stays at 10, so stage 13 reuses
        // row 10's rush count.
        Assert.Equal(Enumerable.Range(1, 12).Sum(), Get<int>(Stage, "_currentScore"));
        Assert.Equal(10, Get<int>(Stage, "_stageTableIndex"));
        Assert.Equal(((BKStageTable)Table._stageTable[10])._rushCount, Get<int>(Stage, "_rushInitCount"));
        // Any logged error other than a SocketException fails the test.
        Assert.DoesNotContain(Engine.Errors, e => !(e is System.Net.Sockets.SocketException));
    }

    [Fact]
    public void RushDirectionWrapsAroundItsPattern()
    {
        StartGame();
        Host.Press("OnStartButtonClick");
        Host.Wait(1.1f);
        Assert.True(Get<bool>(Stage, "_isRushTime"));
        Set(Stage, "_rushInitCount", 100);
        Set(Stage, "_rushPatternIndex", 8);
        // Type 0 steps forward from 3 and wraps to 0, type 1 steps back from 0 and wraps to 3, and
        // the rush direction equals the new index cast to BKDirection.
        foreach ((int type, int from, int to) in new (int, int, int)[] { (0, 3, 0), (1, 0, 3) })
        {
            Set(Stage, "_rushPatternDirIndexingType", type);
            Set(Stage, "_rushPatternDirIndex", from);
            // Moving the rush start far into the past lets the single frame below advance the
            // pattern.
            Set(Stage, "_rushStartTime", -100f);
            Host.RunFrames(1);
            Assert.Equal(to, Get<int>(Stage, "_rushPatternDirIndex"));
            Assert.Equal((BKDirection)to, Get<BKDirection>(Stage, "_rushDirection"));
        }
    }
}
