/*
 * Runs each player-facing job end to end. A test loads the scene, presses UI handlers by name
 * through Host.Press, runs game time, then checks UI objects and private state through the
 * GameTest helpers. The helpers here read audio sources and mixer values, buy and select items,
 * and lose a round quickly so the result screen can be reached. Several tests call Engine.Reset
 * and StartGame partway through, so the data folder is kept and the restarted game must show what
 * the first run saved.
 */
using System;
using System.IO;
using System.Linq;
using GoogleMobileAds.Api;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// One test a job, each through the host's scene and the player's presses.
/// </summary>
public class JobTests : GameTest
{
    static BKAudioManager Audio { get { return UnityEngine.Object.FindObjectOfType<BKAudioManager>(); } }

    static bool BGMPlaying(BKBGMCode code_)
    {
        // _bgmSource holds one AudioSource per BKBGMCode value, indexed by that value.
        return Get<AudioSource[]>(Audio, "_bgmSource")[(int)code_].isPlaying;
    }

    static GameObject ItemEntry(int code_)
    {
        // Item list entries are named by their item code, so code 3000001 is found by the name
        // "3000001".
        return UI._itemList.First(g => g.name == code_.ToString());
    }

    static float MixerFloat(string name_)
    {
        float value;
        // GetFloat returns false when the mixer does not expose that parameter, and the assert
        // fails the test there.
        Assert.True(Audio._masterMixer.GetFloat(name_, out value));
        return value;
    }

    static void BuyAndSelect(params int[] itemCodes_)
    {
        foreach (int code in itemCodes_)
        {
            Host.Press("OnItemBuyClick", code.ToString());
            // Select toggles (see Job05), so each code is meant to be passed once per call.
            Host.Press("OnItemSelectClick", code.ToString());
        }
    }

    // Starts a round the defender loses at once: it faces away from a strong foe with 1 health.
    static void LoseRound()
    {
        QuietStages();
        Host.Press("OnStartButtonClick");
        LoseThisRound();
    }

    static void LoseThisRound()
    {
        // Turns the defender toward RightBottom, away from LeftTop where the strong foe 6 comes
        // in. With 1 health, the first hit ends the round. The 20 s limit covers the UFO scene
        // that comes before the result panel (see Job16).
        Host.Press("OnRightBottomButtonClick");
        Defender.SetHealth(1);
        SendFoe(6, BKDirection.LeftTop);
        Assert.True(WaitFor(() => UI._resultPanel.activeSelf, 20f));
    }

    [Fact]
    public void Job01_StartShowsLogoScenarioThenReadyScreenWithMusicAndBanner()
    {
        // Loads without StartGame so the logo and scenario phases can be checked at 1 s, 4 s, 4.3
        // s and 7.3 s.
        Host.LoadScene();
        Host.Wait(1f);
        Assert.True(UI._logoPanel.activeSelf);
        Assert.True(BGMPlaying(BKBGMCode.Logo));

        Host.Wait(3f);
        Assert.False(UI._logoPanel.activeSelf);
        Assert.True(UI._scenarioPanel.activeSelf);
        bool subtitle = UI._scenarioSubText.gameObject.activeSelf;
        Host.Wait(0.3f);
        // The subtitle's visibility changes within 0.3 s, which checks that it blinks.
        Assert.NotEqual(subtitle, UI._scenarioSubText.gameObject.activeSelf);

        Host.Wait(3f);
        Assert.False(UI._scenarioPanel.activeSelf);
        Assert.Equal(Text(9100001), UI._defenderNameText.text);
        Assert.Equal("0", UI._currentCoin.text);
        Assert.Equal("0", UI._scoreText[(int)BKStageScore.BKStageScore_HighScore].text);
        Assert.Equal(Text(9010001), UI._startButtonTitle.text);
        Assert.True(BGMPlaying(BKBGMCode.Ready));
        Assert.False(BGMPlaying(BKBGMCode.Logo));
        Assert.True(Get<BannerView>(Stage, "_adMobBanner").IsShown);
        Assert.True(File.Exists(Path.Combine(_dataPath, "BKUserData.xml")));
        // Socket errors are allowed because no server runs; any other logged error fails the test.
        Assert.DoesNotContain(Engine.Errors, e => !(e is System.Net.Sockets.SocketException));
    }

    [Fact]
    public void Job02_ChooseDefenderWithButtonsAndSwipe()
    {
        StartGame();
        // 1000002 is not owned at first, so the start button is hidden and the buy button shows
        // its price of 300.
        ShowDefender(1000002);
        Assert.Equal(Text(9100002), UI._defenderNameText.text);
        Assert.Equal("120/120", UI._currentHealth.text);
        Assert.True(UI._roleImage[(int)BKDefender.BKDefenderAttackType.Ranged].gameObject.activeSelf);
        Assert.False(UI._startButton.gameObject.activeSelf);
        Assert.True(UI._buyButton.gameObject.activeSelf);
        Assert.Equal("300", UI._buyCoinText.text);

        // A swipe to the right across the defender row turns to the slot on the left.
        int slot = Get<int>(Stage, "_currentDefenderSlot");
        // A drag from x 300 to x 700 at y 960 is a swipe to the right across the row.
        Host.Execute("drag 300 960 700 960");
        Assert.Equal(slot - 1, Get<int>(Stage, "_currentDefenderSlot"));
        Host.Execute("drag 700 960 300 960");
        Assert.Equal(slot, Get<int>(Stage, "_currentDefenderSlot"));
        // Released outside the row: no turn.
        Host.Execute("drag 300 400 700 400");
        Assert.Equal(slot, Get<int>(Stage, "_currentDefenderSlot"));
    }

    [Fact]
    public void Job03_BuyDefenderWithCoins()
    {
        StartGame();
        // 1000 coins minus the price of 300 leaves 700. The purchase also selects the bought
        // defender and counts one purchase.
        UserData.AddCurrentCoin(1000);
        ShowDefender(1000002);
        Host.Press("OnBuyDefenderButtonClick");
        Assert.Equal("700", UI._currentCoin.text);
        Assert.True(UI._startButton.gameObject.activeSelf);
        Assert.False(UI._buyButton.gameObject.activeSelf);
        Assert.Equal(1000002, Defender.GetCode());
        Assert.Equal(1, UserData.GetBuyDefenderCount());
    }

    [Fact]
    public void Job04_HoldToReadDescriptions()
    {
        StartGame();
        // The Down and Up handlers stand for pressing and releasing. Releasing hides the panel and
        // empties its text.
        Host.Press("OnDefenderDescDown");
        Assert.True(UI._descDefenderPanel.activeSelf);
        Assert.Equal(Text(9110001), UI._descDefenderText.text);
        Host.Press("OnDefenderDescUp");
        Assert.False(UI._descDefenderPanel.activeSelf);
        Assert.Equal(string.Empty, UI._descDefenderText.text);

        // Item 3000002 shows text 9210002, just as defender 1000001 showed 9110001.
        Host.Press("OnItemDescDown", "3000002");
        Assert.True(UI._descItemPanel.activeSelf);
        Assert.Equal(Text(9210002), UI._descItemText.text);
        Host.Press("OnItemDescUp");
        Assert.False(UI._descItemPanel.activeSelf);
    }

    [Fact]
    public void Job05_BuyItemsAndSelectThem()
    {
        StartGame();
        UserData.AddCurrentCoin(1000);
        // Buying 3000001 takes 100 coins: 1000 becomes 900, and its count text reads 1.
        Host.Press("OnItemBuyClick", "3000001");
        Assert.Equal("900", UI._currentCoin.text);
        // Both arrays are read once, so the later asserts see the same components change state.
        Text[] texts = ItemEntry(3000001).GetComponentsInChildren<Text>();
        Image[] images = ItemEntry(3000001).GetComponentsInChildren<Image>();
        Assert.Equal("1", texts[BKItem.BKItem_Count].text);

        Host.Press("OnItemSelectClick", "3000001");
        Assert.True(UserData.GetItem(3000001)._selected);
        Assert.True(images[BKItem.BKItem_PlugIn].enabled);
        Host.Press("OnItemSelectClick", "3000001");
        Assert.False(UserData.GetItem(3000001)._selected);
        Assert.False(images[BKItem.BKItem_PlugIn].enabled);
        Assert.True(images[BKItem.BKItem_NormalButton].enabled);
    }

    [Fact]
    public void Job06_RoundStartFillsSlotsAndAppliesItems()
    {
        StartGame();
        UserData.AddCurrentCoin(1000);
        BuyAndSelect(3000004, 3000001);
        Host.Press("OnStartButtonClick");

        // Each selected item fills one slot button. Starting the round uses up 3000004: its count
        // drops to 0 and it is no longer selected.
        Assert.True(UI._itemSlotPanel.activeSelf);
        Assert.True(UI._slotButton[0].gameObject.activeSelf);
        Assert.True(UI._slotButton[1].gameObject.activeSelf);
        Assert.Equal(0, UserData.GetItem(3000004)._count);
        Assert.False(UserData.GetItem(3000004)._selected);
        // Health rises from the 150 shown in Job11 to 225, and the reach scale from 1.5 to 2.5,
        // because of the items applied at start.
        Assert.Equal("225/225", UI._currentHealth.text);
        Assert.Equal(2.5f, Get<GameObject>(Defender, "_attackDistanceGO").transform.localScale.x, 3);
        Assert.True(BGMPlaying(BKBGMCode.Play));

        // The next round without the Laser has the table's reach again.
        LoseThisRound();
        Host.Press("OnSkipAdsClick");
        Host.Press("OnStartButtonClick");
        // The collider depth of 150 and reach scale of 1.5 are the defender's own values, which
        // the round start restores once no item changes them.
        Assert.Equal(150f, Get<GameObject>(Defender, "_weaponGO").GetComponent<BoxCollider>().size.z, 3);
        Assert.Equal(1.5f, Get<GameObject>(Defender, "_attackDistanceGO").transform.localScale.x, 3);
    }

    [Fact]
    public void Job07_DirectionButtonsTurnTheDefender()
    {
        StartGame();
        Host.Press("OnStartButtonClick");
        Host.Press("OnRightTopButtonClick");
        // The pressed direction lights only its own button image.
        Assert.Equal(BKDirection.RightTop, Defender.GetDirection());
        Assert.True(UI._pressButtonImage[(int)BKDirection.RightTop].activeSelf);
        Assert.False(UI._pressButtonImage[(int)BKDirection.LeftTop].activeSelf);
        Vector3 weapon = Get<GameObject>(Defender, "_weaponGO").transform.position;
        // RightTop puts the weapon at positive x and z; Job10 shows LeftTop giving negative x.
        Assert.True(weapon.x > 0f && weapon.z > 0f);
        Assert.True(Get<AudioSource[]>(Audio, "_uiSource")[(int)BKUIAudioCode.ControlDir].isPlaying);
    }

    [Fact]
    public void Job08_FoesComeInRushesAlongTheDiagonals()
    {
        StartGame();
        Host.Press("OnStartButtonClick");
        // With the default rushes and seed 1, 8 s brings at least four foes.
        Host.Wait(8f);
        BKStageTable row = (BKStageTable)Table._stageTable[1];
        Assert.True(Foes.Length >= 4);
        foreach (GameObject foe in Foes)
        {
            // Each foe's code must come from stage 1's rush or extra foe lists.
            Assert.Contains(Get<BKFoeTable>(foe.GetComponent<BKFoe>(), "_tableData")._code, row._rushFoeCode.Concat(row._extraFoeCode));
            // Rounding removes float noise such as 44.9999 before the angle is compared with the
            // four diagonals.
            float angle = (float)Math.Round(foe.transform.localEulerAngles.y) % 360f;
            Assert.Contains(angle, new float[] { 45f, 135f, 225f, 315f });
        }
    }

    [Fact]
    public void Job09_MeleeHitsFoeInTheFacingDirection()
    {
        StartGame();
        QuietStages();
        Host.Press("OnStartButtonClick");
        // Only the foe from LeftTop, the way the defender faces at round start, is hit; the one
        // from RightTop stays alive.
        BKFoe front = SendFoe(1, BKDirection.LeftTop).GetComponent<BKFoe>();
        BKFoe side = SendFoe(1, BKDirection.RightTop).GetComponent<BKFoe>();
        Assert.True(WaitFor(() => front.GetState() == BKCharacterState.Dead, 8f));
        Assert.Equal(1, UserData.GetDefeatCount());
        // _scoreText[0] is the current score, which each defeated foe raises.
        Assert.Equal("1", UI._scoreText[0].text);
        Assert.NotEqual(BKCharacterState.Dead, side.GetState());
    }

    [Fact]
    public void Job10_ProjectilesFlyHitAndGo()
    {
        StartGame();
        QuietStages();
        // AcquireDefender gives the ranged defender without spending coins, so the start button
        // shows for it.
        UserData.AcquireDefender(1000002);
        ShowDefender(1000002);
        Host.Press("OnStartButtonClick");
        Assert.True(WaitFor(() => Get<System.Collections.Generic.List<GameObject>>(Stage, "_projectileList").Count > 0, 1f));
        // Lets the first shot move clear of the defender before its position is read.
        Host.RunFrames(5);
        Vector3 shot = Get<System.Collections.Generic.List<GameObject>>(Stage, "_projectileList")[0].transform.position;
        // Negative x and positive z mean the shot flies toward LeftTop.
        Assert.True(shot.x < 0f && shot.z > 0f);

        BKFoe foe = SendFoe(2, BKDirection.LeftTop).GetComponent<BKFoe>();
        Assert.True(WaitFor(() => foe.GetState() == BKCharacterState.Dead, 8f));
        Assert.Equal("1", UI._scoreText[0].text);
        Host.Wait(2f);
        // After 2 s the earlier shots have been removed, so at most two are still in the air.
        Assert.True(Get<System.Collections.Generic.List<GameObject>>(Stage, "_projectileList").Count <= 2);
    }

    [Fact]
    public void Job11_FoeReachingTheDefenderStopsAndAttacks()
    {
        StartGame();
        QuietStages();
        Host.Press("OnStartButtonClick");
        // Facing RightBottom, the defender never hits foe 5 coming from LeftTop, so the foe
        // reaches it and stops.
        Host.Press("OnRightBottomButtonClick");
        BKFoe foe = SendFoe(5, BKDirection.LeftTop).GetComponent<BKFoe>();
        Assert.True(WaitFor(() => foe.GetVelocity() == 0f, 10f));
        Vector3 stop = foe.transform.position;
        Host.Wait(2.2f);
        Assert.Equal(stop, foe.transform.position);
        // In 2.2 s the stopped foe attacks twice for 15 each: 150 becomes 120. The health bar
        // scale is 120 / 150 = 0.8.
        Assert.Equal(150 - 2 * 15, Defender.GetHealth());
        Assert.Equal("120/150", UI._currentHealth.text);
        Assert.Equal(0.8f, UI._healthBarImage.transform.localScale.x, 3);
    }

    [Fact]
    public void Job12_PacksAfterAStageClearArePickedUp()
    {
        StartGame();
        QuietStages();
        ((BKStageTable)Table._stageTable[1])._time = 1f;
        UserData.AddCurrentCoin(1000);
        BuyAndSelect(3000003);
        Host.Press("OnStartButtonClick");
        // Lowering health first lets the pack's 45 be seen: 50 becomes 95.
        Defender.SetHealth(50);
        Host.Wait(1.1f);
        Assert.Single(Get<System.Collections.Generic.List<GameObject>>(Stage, "_healthList"));
        Assert.Single(Get<System.Collections.Generic.List<GameObject>>(Stage, "_coinList"));

        // Six more seconds let both packs be collected, so the coin list is empty afterwards.
        Host.Wait(6f);
        Assert.Equal(50 + 45, Defender.GetHealth());
        Assert.Equal("970", UI._currentCoin.text);
        Assert.Empty(Get<System.Collections.Generic.List<GameObject>>(Stage, "_coinList"));
    }

    [Fact]
    public void Job13_SlotItemsSlowAndBomb()
    {
        StartGame();
        QuietStages();
        UserData.AddCurrentCoin(1000);
        BuyAndSelect(3000002, 3000005);
        ((BKItemTable)Table._itemTable[3000002])._durationTime = 5f;
        Host.Press("OnStartButtonClick");
        Host.Press("OnRightBottomButtonClick");
        BKFoe foe = SendFoe(5, BKDirection.LeftTop).GetComponent<BKFoe>();
        Assert.Equal(0f, UI._slotCoolTimeImage[0].fillAmount);

        UI._slotButton[0].onClick.Invoke();
        // Foe 5 walks at 0.02 (see the end of this test), and the table's slow of 0.5 halves it to
        // 0.01.
        Assert.Equal(0.01f, foe.GetVelocity(), 4);
        Host.Wait(3f);
        // After 3 s the cool time has counted most of the way down, so only a small fill is left.
        Assert.InRange(UI._slotCoolTimeImage[0].fillAmount, 0.05f, 0.2f);
        // A second press while the slow runs neither slows again nor restarts the times.
        UI._slotButton[0].onClick.Invoke();
        Host.Wait(2.2f);
        // At 5.2 s the slow has ended and the speed is back to 0.02, so the second press neither
        // slowed the foe again nor extended the slow.
        Assert.Equal(0.02f, foe.GetVelocity(), 4);

        SendFoe(1, BKDirection.LeftBottom);
        UI._slotButton[1].onClick.Invoke();
        // The bomb in slot 1 kills every foe on the stage within one frame.
        Host.RunFrames(1);
        Assert.All(Foes, f => Assert.Equal(BKCharacterState.Dead, f.GetComponent<BKFoe>().GetState()));
        Assert.Equal("5", UI._scoreText[0].text);
    }

    [Fact]
    public void Job14_StagesClearAdvanceAndChangeBackground()
    {
        StartGame();
        QuietStages();
        for (int stage = 1; stage <= 4; stage++)
            ((BKStageTable)Table._stageTable[stage])._time = 1f;
        UserData.SetMaxScore(26);
        Host.Press("OnStartButtonClick");
        Host.Wait(0.5f);
        // Half a second into a 1 s stage, the stage bar is about half full.
        Assert.InRange(UI._stageBarImage.transform.localScale.x, 0.4f, 0.6f);
        Assert.Contains("Red", Get<GameObject>(Stage, "_backgound").name);

        Host.Wait(3f);
        Assert.Equal("Stage 4", UI._currentStage.text);
        // After 3.5 s stages 1 to 3 are cleared, and each cleared stage adds its own number to the
        // score.
        Assert.Equal(1 + 2 + 3, Get<int>(Stage, "_currentScore"));
        Assert.Contains("Blue", Get<GameObject>(Stage, "_backgound").name);
        Assert.False(UI._stageHighScorePanel.activeSelf);
        Host.Wait(1f);
        Assert.Equal("Stage 5", UI._currentStage.text);
        // The high score panel is hidden in stage 4 and shows once stage 5 begins.
        Assert.True(UI._stageHighScorePanel.activeSelf);
    }

    [Fact]
    public void Job15_PauseAndResume()
    {
        StartGame();
        QuietStages();
        Host.Press("OnStartButtonClick");
        GameObject foe = SendFoe(1, BKDirection.LeftTop);
        // OnPauseClick toggles pause; foes do not move while the game is paused.
        Host.Press("OnPauseClick");
        Vector3 paused = foe.transform.position;
        Host.RunFrames(50);
        Assert.Equal(paused, foe.transform.position);
        Host.Press("OnPauseClick");
        Host.RunFrames(5);
        Assert.NotEqual(paused, foe.transform.position);
    }

    [Fact]
    public void Job16_DeathShowsUfoThenResultsAndKeepsRecords()
    {
        StartGame();
        QuietStages();
        ((BKStageTable)Table._stageTable[1])._time = 1f;
        UserData.SetDefeatCount(500);
        Host.Press("OnStartButtonClick");
        Host.Press("OnRightBottomButtonClick");
        Host.Wait(1.1f);
        Defender.SetHealth(1);
        BKFoe foe = SendFoe(6, BKDirection.LeftTop).GetComponent<BKFoe>();
        Assert.True(WaitFor(() => UI._ufo.activeSelf, 10f));
        // The UFO shows first, the killing foe is marked _pullout, and the result panel waits
        // until the UFO scene ends.
        Assert.True(Get<bool>(foe, "_pullout"));
        Assert.False(UI._resultPanel.activeSelf);

        Assert.True(WaitFor(() => UI._resultPanel.activeSelf, 5f));
        Assert.False(UI._ufo.activeSelf);
        Assert.Equal("1", UI._resultScoreText[1].text);
        Assert.Equal("1", UI._resultScoreText[2].text);
        Assert.Equal("20", UI._resultGainedCoinsText.text);
        Assert.Equal(1, UserData.GetMaxScore());
        Assert.Equal(2, UserData.GetMaxStage());
        Assert.True(BGMPlaying(BKBGMCode.Result));
        Assert.Equal(5, PlayGamesPlatform.GetSteps("PLAY_GAMES_ID_0"));
        UnityEngine.SocialPlatforms.ILeaderboard board = Social.CreateLeaderboard();
        board.id = "PLAY_GAMES_ID_5";
        bool reported = false;
        // The test takes a true result from LoadScores on this board as proof that the round's
        // score was posted to it.
        board.LoadScores(result_ => reported = result_);
        Assert.True(reported);
        // The screenshot is ready two frames after the result panel, and its first four bytes are
        // the PNG file signature.
        Host.RunFrames(2);
        byte[] screenshot = Get<byte[]>(Stage, "_screenshot");
        Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, screenshot.Take(4).ToArray());

        // The records were saved: a restart shows them.
        Engine.Reset();
        StartGame();
        Assert.Equal("1", UI._scoreText[(int)BKStageScore.BKStageScore_HighScore].text);
    }

    [Fact]
    public void Job17_ResultAdForCoinsOrSkipBackToReady()
    {
        StartGame();
        LoseRound();
        // UnityAdsHelper.ShowAd calls onFinish at once, so watching the ad closes the result, pays
        // 15 coins and returns to the ready music.
        Host.Press("OnAdsButtonClick");
        Assert.False(UI._resultPanel.activeSelf);
        Assert.Equal("15", UI._currentCoin.text);
        Assert.True(BGMPlaying(BKBGMCode.Ready));

        LoseRound();
        // The banner is hidden on the result screen and shown again after skipping the ad.
        Assert.False(Get<BannerView>(Stage, "_adMobBanner").IsShown);
        Host.Press("OnSkipAdsClick");
        Assert.False(UI._resultPanel.activeSelf);
        Assert.True(Get<BannerView>(Stage, "_adMobBanner").IsShown);
        Assert.True(BGMPlaying(BKBGMCode.Ready));
        Host.Press("OnStartButtonClick");
        Assert.True(UI._stagePanel.activeSelf);
    }

    [Fact]
    public void Job18_ShareOnFacebook()
    {
        StartGame();
        LoseRound();
        // Lets the screenshot be taken before sharing. The first click only logs in; the second
        // opens the feed panel.
        Host.RunFrames(2);
        Host.Press("OnFeedFacebookClick");
        Assert.True(Facebook.Unity.FB.IsLoggedIn);
        Assert.False(UI._feedPanel.activeSelf);
        Host.Press("OnFeedFacebookClick");
        Assert.True(UI._feedPanel.activeSelf);

        UI._feedInput.text = "My best round";
        // The Facebook post is written to the console, so the capture shows the graph path, the
        // message and the file name.
        string post = CaptureOutput(() => UI._feedPost.onClick.Invoke());
        Assert.Contains("me/photos", post);
        Assert.Contains("My best round", post);
        Assert.Contains("blocking.png", post);
        Assert.False(UI._feedPanel.activeSelf);

        Host.Press("OnFeedFacebookClick");
        Host.Press("OnPostCancelClick");
        Assert.False(UI._feedPanel.activeSelf);
    }

    [Fact]
    public void Job19_StoreSellsCoinPackagesOnlyWhenPaid()
    {
        StartGame();
        Host.Press("OnStoreClick");
        Assert.True(UI._storePanel.activeSelf);
        Assert.Equal("USD$0.99", UI._storeCoinBuyPriceText[0].text);
        Assert.True(UI._storeCoinBuyButton[0].interactable);

        // An unpaid purchase adds no coins and leaves the store panel open.
        Host.Press("OnBuyCoinPackageClick", "1");
        Assert.Equal("0", UI._currentCoin.text);
        Assert.True(UI._storePanel.activeSelf);

        UnityPurchasing.SetNextPurchasePaid();
        Host.Press("OnBuyCoinPackageClick", "1");
        // The paid package adds 1270 coins, closes the store and turns banner ads off.
        Assert.Equal("1270", UI._currentCoin.text);
        Assert.False(UI._storePanel.activeSelf);
        Assert.True(UserData.GetNoBannerAds());
        Assert.False(Get<BannerView>(Stage, "_adMobBanner").IsShown);

        Engine.Reset();
        StartGame();
        Assert.Equal("1270", UI._currentCoin.text);
        // After a restart with banner ads off, the banner is never created, so the field stays
        // null.
        Assert.Null(Get<BannerView>(Stage, "_adMobBanner"));
    }

    [Fact]
    public void Job20_OptionsSoundFacebookPanelsAndLinks()
    {
        StartGame();
        Host.Press("OnOptionClick");
        Assert.True(UI._optionPanel.activeSelf);
        Assert.Equal(Text(9052006), UI._optionFacebookLoginButtonTitle.text);

        Host.Press("OnBGMClick");
        Host.Press("OnSoundClick");
        // Both toggles mute their mixer group at -80; a second Sound click sets the effects back
        // to 0.
        Assert.Equal(-80f, MixerFloat("BGMVolume"));
        Assert.Equal(-80f, MixerFloat("EffectVolume"));
        Assert.True(UI._optionBGMImage[1].enabled);
        Host.Press("OnSoundClick");
        Assert.Equal(0f, MixerFloat("EffectVolume"));

        Host.Press("OnFacebookClick");
        Assert.Equal(Text(9052007), UI._optionFacebookLoginButtonTitle.text);
        Host.Press("OnFacebookClick");
        Assert.Equal(Text(9052006), UI._optionFacebookLoginButtonTitle.text);

        foreach (string panel in new string[] { "Guide", "UpdateNote", "Credit" })
        {
            // Builds names like _guidePanel and _updateNotePanel from the button names.
            // Type.GetField without flags finds only public fields.
            GameObject go = (GameObject)typeof(BKUIManager).GetField("_" + panel.Substring(0, 1).ToLower() + panel.Substring(1) + "Panel").GetValue(UI);
            Host.Press("On" + panel + "Click");
            Assert.True(go.activeSelf);
            Host.Press("On" + panel + "OutClick");
            Assert.False(go.activeSelf);
        }
        // The rate link is printed to the console, so the capture shows the market URL.
        Assert.Contains("market://details", CaptureOutput(() => Host.Press("OnRateClick")));
        Host.Press("OnOptionOutClick");
        Assert.False(UI._optionPanel.activeSelf);

        // The music choice is saved with the user data and applied at the next start.
        UserData.SaveXmlFile();
        Engine.Reset();
        StartGame();
        Assert.Equal(-80f, MixerFloat("BGMVolume"));
        Assert.Equal(0f, MixerFloat("EffectVolume"));
        Assert.True(UI._optionBGMImage[1].enabled);
    }

    [Fact]
    public void Job21_LanguageChangesEveryTextAndFont()
    {
        StartGame();
        ShowDefender(1000002);
        Host.Press("OnLanguageClick");
        Assert.True(UI._languagePanel.activeSelf);
        // Language index 1 is Korean, and Text reads the same index from each text row.
        Host.Press("OnLanguageSelectClick", "1");

        Assert.False(UI._languagePanel.activeSelf);
        Assert.Equal(BKLanguage.Korean, UserData.GetSelectedLanguage());
        Assert.Equal(Text(9010001, 1), UI._startButtonTitle.text);
        Assert.Equal(Text(9100002, 1), UI._defenderNameText.text);
        Assert.Equal(Text(9052006, 1), UI._optionFacebookLoginButtonTitle.text);
        // Changing language also switches fonts to the font at the same index.
        Assert.Same(UI._textFont[1], UI._storeTopTitle.font);
        Assert.StartsWith("230 " + Text(9040100, 1), UI._storeCoinDescText[0].text);

        UserData.SaveXmlFile();
        Engine.Reset();
        StartGame();
        Assert.Equal(Text(9010001, 1), UI._startButtonTitle.text);
    }

    [Fact]
    public void Job22_AchievementsAndLeaderboardSignInFirst()
    {
        Host.LoadScene();
        Assert.False(Social.localUser.authenticated);
        // The achievement press signs the player in first and then opens achievements.
        Assert.Contains("achievements", CaptureOutput(() => Host.Press("OnAchievementClick")));
        Assert.True(Social.localUser.authenticated);
        Assert.Contains("leaderboard", CaptureOutput(() => Host.Press("OnRankingClick")));
    }

    [Fact]
    public void Job23_LogPanelTogglesAndShowsLoggedLines()
    {
        StartGame();
        Assert.False(UI._logPanel.activeSelf);
        Host.Press("OnLogTextClick");
        Assert.True(UI._logPanel.activeSelf);
        // With no server, only the request line gets logged; two frames let it reach the log text.
        UnityEngine.Object.FindObjectOfType<BKNetworkManager>().CkeckAccountFromServer("Player", (name_, response_) => { });
        Host.RunFrames(2);
        Assert.Contains("Check Account from Server Req", UI._logText.text);
        Assert.True(UI._logText.gameObject.activeInHierarchy);
        Host.Press("OnLogTextClick");
        Assert.False(UI._logPanel.activeSelf);
    }

    [Fact]
    public void Job24_UserDataFileIsSavedEncryptedAndLoadedBack()
    {
        StartGame();
        string file = Path.Combine(_dataPath, "BKUserData.xml");
        UserData.AddCurrentCoin(77);
        UserData.AddItem(3000003, 2);
        Assert.True(UserData.SaveXmlFile());
        // The saved file does not contain the plain field name, so the data is not stored as
        // readable XML.
        Assert.DoesNotContain("CurrentCoin", File.ReadAllText(file));
        // Decoding and encoding again gives back the same string, which shows the file data is
        // valid Base64.
        Assert.Equal(Convert.ToBase64String(Convert.FromBase64String(UserData.GetXmlFileData())), UserData.GetXmlFileData());

        Engine.Reset();
        StartGame();
        Assert.Equal("77", UI._currentCoin.text);
        Assert.Equal(2, UserData.GetItem(3000003)._count);

        UserData.DeleteXmlFile();
        Assert.False(File.Exists(file));
        // Once the file is deleted, loading fails and no file data is kept.
        Assert.False(UserData.LoadXmlFile());
        Assert.Null(UserData.GetXmlFileData());

        // A corrupted file is replaced by default data at the next start.
        File.WriteAllText(file, "<UserData>not base64</UserData>");
        Engine.Reset();
        StartGame();
        // The unreadable file does not stop the game from getting ready; it starts with 0 coins.
        Assert.True(UserData.GetReadyState());
        Assert.Equal("0", UI._currentCoin.text);
    }

    [Fact]
    public void Job27_TablesLoad()
    {
        // Builds the table without loading a scene, so only the table's own loading runs.
        BKTable table = new GameObject("BKTable").AddComponent<BKTable>();
        Assert.True(table.Initialize());
        Assert.Equal(10, table._stageTable.Count);
        Assert.Equal(4, table._defenderTable.Count);
        Assert.Equal(6, table._foeTable.Count);
        Assert.Equal((int)BKItemCode.BKItemCode_Max, table._itemTable.Count);
        Assert.Equal(new int[] { 1, 1, 2 }, ((BKStageTable)table._stageTable[1])._rushFoeCode);
        Assert.Equal("GameObject/Background/Background_Red", ((BKStageTable)table._stageTable[1])._backgoundPrefebName);
        Assert.Equal(BKDefender.BKDefenderAttackType.Ranged, ((BKDefenderTable)table._defenderTable[1000002])._attackType);
        Assert.Equal(0.5f, ((BKItemTable)table._itemTable[3000002])._slow);
        // Text row 9010001 has five non-empty languages.
        Assert.Equal(5, ((BKTextTable)table._textTable[9010001])._text.Count(t => !string.IsNullOrEmpty(t)));

        // The tables' decimal points read the same on a locale that writes a comma.
        System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentCulture;
        // de-DE writes 0,5, so reading 0.5 here shows the table parsing does not use the current
        // culture.
        System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
        try
        {
            BKTable comma = new GameObject("BKTable").AddComponent<BKTable>();
            Assert.True(comma.Initialize());
            Assert.Equal(0.5f, ((BKItemTable)comma._itemTable[3000002])._slow);
        }
        finally
        {
            // Restored in finally, so the culture change never leaks into the tests that follow.
            System.Globalization.CultureInfo.CurrentCulture = culture;
        }
    }

    [Fact]
    public void Job28_AnimationFramesScrollAndDeathEffects()
    {
        StartGame();
        QuietStages();
        Material background = Get<GameObject>(Stage, "_backgound").GetComponent<BKBackground>()._elementMat;
        float offset = background.GetTextureOffset("_MainTex").x;
        Host.RunFrames(10);
        // Ten frames move the background texture 0.03, which is 0.003 each frame.
        Assert.Equal(offset + 0.03f, background.GetTextureOffset("_MainTex").x, 3);

        Host.Press("OnStartButtonClick");
        Material defender = Defender.GetComponent<Renderer>().material;
        Texture frame = defender.mainTexture;
        Host.Wait(0.2f);
        // The defender's texture changes within 0.2 s, which shows its animation is playing.
        Assert.NotSame(frame, defender.mainTexture);

        Host.Press("OnRightBottomButtonClick");
        BKFoe foe = SendFoe(6, BKDirection.LeftTop).GetComponent<BKFoe>();
        Material foeMat = foe.GetComponent<Renderer>().material;
        frame = foeMat.mainTexture;
        Host.Wait(0.2f);
        Assert.NotSame(frame, foeMat.mainTexture);

        // A killed foe is knocked back outward and fades until removed.
        Vector3 before = foe.transform.position;
        // A large damage kills foe 6 at once. It is knocked back toward smaller x and starts to
        // fade.
        foe.AddHealth(-1000);
        Host.RunFrames(5);
        Assert.True(foe.transform.position.x < before.x);
        Assert.True(foeMat.color.a < 1f);
        Host.RunFrames(40);
        // Forty more frames let the fade end and the foe be removed from the list.
        Assert.DoesNotContain(foe.gameObject, Foes);

        // The dead defender: UFO frames, then it shrinks and spins.
        Defender.SetHealth(1);
        SendFoe(6, BKDirection.LeftTop);
        Assert.True(WaitFor(() => UI._ufo.activeSelf, 10f));
        Material ufo = UI._ufo.GetComponent<Renderer>().material;
        Host.Wait(0.2f);
        // The UFO moves past its first animation frame within 0.2 s.
        Assert.NotSame(UI._ufoAniTexture[0], ufo.mainTexture);
        Host.Wait(2.5f);
        Assert.True(Defender.transform.localScale.x < 1f);
        // 2.5 s later the defender has shrunk and turned.
        Assert.NotEqual(0f, Defender.transform.localEulerAngles.y);
    }
}
