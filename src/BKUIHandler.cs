/*
 * Receives UI events and passes each one to the scene's BKStage, usually after playing a sound
 * effect through BKAudioManager. Initialize looks up both objects and must run before any handler
 * that uses them. The achievement and ranking handlers call Unity's Social API directly, and the
 * pause handler only changes Time.timeScale.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class BKUIHandler : MonoBehaviour {
    BKStage _stage;
    BKAudioManager _audioManager;
    
    /// <summary>
    /// Each call takes the first loaded object of each type that FindObjectOfType returns. If none
    /// exists, the field is null and later handlers that use it throw.
    /// </summary>
    public void Initialize()
    {
        _stage = FindObjectOfType<BKStage>();
        _audioManager = FindObjectOfType<BKAudioManager>();
    }

    /// <summary>
    /// The sound plays before InitStage, so it is heard even if the stage setup fails.
    /// </summary>
    public void OnStartButtonClick()
    {
        _audioManager.PlayEffect(BKUIAudioCode.Fight);
        _stage.InitStage();
    }

    /// <summary>
    /// Like the other purchase and selection handlers, this forwards the press to the stage.
    /// Whether the purchase goes through is decided there.
    /// </summary>
    public void OnBuyDefenderButtonClick()
    {
        _audioManager.PlayEffect(BKUIAudioCode.BuyDefender);
        _stage.BuyDefender();
    }

    /// <summary>
    /// The four direction handlers differ only in the BKDirection they pass. All four share the
    /// ControlDir sound.
    /// </summary>
    public void OnLeftTopButtonClick()
    {
        _audioManager.PlayEffect(BKUIAudioCode.ControlDir);
        _stage.SetDefenderDirection(BKDirection.LeftTop);
    }

    public void OnRightTopButtonClick()
    {
        _audioManager.PlayEffect(BKUIAudioCode.ControlDir);
        _stage.SetDefenderDirection(BKDirection.RightTop);
    }

    public void OnRightBottomButtonClick()
    {
        _audioManager.PlayEffect(BKUIAudioCode.ControlDir);
        _stage.SetDefenderDirection(BKDirection.RightBottom);
    }
    
    public void OnLeftBottomButtonClick()
    {
        _audioManager.PlayEffect(BKUIAudioCode.ControlDir);
        _stage.SetDefenderDirection(BKDirection.LeftBottom);
    }

    /// <summary>
    /// This pair handles press and release. The description stays visible only while the control is
    /// held, and neither event plays a sound.
    /// </summary>
    public void OnDefenderDescDown()
    {
        _stage.VisibleDefenderDescription(true);
    }

    public void OnDefenderDescUp()
    {
        _stage.VisibleDefenderDescription(false);
    }

    /// <summary>
    /// The item code comes from the UI event's argument.
    /// </summary>
    public void OnItemDescDown(int itemCode_)
    {
        _stage.VisibleItemDescription(true, itemCode_);
    }

    /// <summary>
    /// On release, 0 is passed together with false.
    /// </summary>
    public void OnItemDescUp()
    {
        _stage.VisibleItemDescription(false, 0);
    }

    /// <summary>
    /// This plays no click sound before forwarding.
    /// </summary>
    public void OnAdsButtonClick()
    {
        _stage.PlayAds();
    }

    public void OnFeedFacebookClick()
    {
        _audioManager.PlayEffect(BKUIAudioCode.Click);
        _stage.OpenFeedFacebook();
    }

    public void OnSkipAdsClick()
    {
        _audioManager.PlayEffect(BKUIAudioCode.Click);
        _stage.SkipAds();
    }

    public void OnPostClick(string message_)
    {
        _audioManager.PlayEffect(BKUIAudioCode.Click);
        _stage.PostScreenshot(message_);
    }

    public void OnPostCancelClick()
    {
        _audioManager.PlayEffect(BKUIAudioCode.Click);
        _stage.CloseFeedFacebook();
    }

    public void OnStoreClick()
    {
        _audioManager.PlayEffect(BKUIAudioCode.Click);
        _stage.ShowStore(true);
    }
    
    public void OnStoreOutClick()
    {
        _audioManager.PlayEffect(BKUIAudioCode.Click);
        _stage.ShowStore(false);
    }

    public void OnOptionClick()
    {
        _audioManager.PlayEffect(BKUIAudioCode.Click);
        _stage.OpenOption();
    }

    public void OnOptionOutClick()
    {
        _audioManager.PlayEffect(BKUIAudioCode.Click);
        _stage.CloseOption();
    }

    public void OnBGMClick()
    {
        _audioManager.PlayEffect(BKUIAudioCode.Click);
        _stage.ToggleBGM();
    }

    public void OnSoundClick()
    {
        _audioManager.PlayEffect(BKUIAudioCode.Click);
        _stage.ToggleSound();
    }

    public void OnLanguageClick()
    {
        _audioManager.PlayEffect(BKUIAudioCode.Click);
        _stage.ShowLanguageSelect(true);
    }

    public void OnLanguageOutClick()
    {
        _audioManager.PlayEffect(BKUIAudioCode.Click);
        _stage.ShowLanguageSelect(false);
    }

    public void OnLanguageSelectClick(int languageCode_)
    {
        _audioManager.PlayEffect(BKUIAudioCode.Click);
        _stage.ChangeLocalizationText(languageCode_);
    }

    public void OnGuideClick()
    {
        _audioManager.PlayEffect(BKUIAudioCode.Click);
        _stage.ShowGuide(true);
    }

    public void OnGuideOutClick()
    {
        _audioManager.PlayEffect(BKUIAudioCode.Click);
        _stage.ShowGuide(false);
    }

    public void OnUpdateNoteClick()
    {
        _audioManager.PlayEffect(BKUIAudioCode.Click);
        _stage.ShowUpdateNote(true);
    }

    public void OnUpdateNoteOutClick()
    {
        _audioManager.PlayEffect(BKUIAudioCode.Click);
        _stage.ShowUpdateNote(false);
    }
    
    public void OnCreditClick()
    {
        _audioManager.PlayEffect(BKUIAudioCode.Click);
        _stage.ShowCredit(true);
    }

    public void OnCreditOutClick()
    {
        _audioManager.PlayEffect(BKUIAudioCode.Click);
        _stage.ShowCredit(false);
    }

    public void OnRateClick()
    {
        _audioManager.PlayEffect(BKUIAudioCode.Click);
        _stage.LinkRate();
    }

    public void OnAlienVsAnimalClick()
    {
        _audioManager.PlayEffect(BKUIAudioCode.Click);
        _stage.LinkAlienVsAnimal();
    }

    public void OnPelraToClick()
    {
        _audioManager.PlayEffect(BKUIAudioCode.Click);
        _stage.LinkPelraTo();
    }

    public void OnFacebookClick()
    {
        _audioManager.PlayEffect(BKUIAudioCode.Click);
        _stage.LoginFacebook();
    }

    public void OnItemSelectClick(int itemCode_)
    {
        _audioManager.PlayEffect(BKUIAudioCode.Click);
        _stage.SelectItem(itemCode_);
    }

    public void OnItemBuyClick(int itemCode_)
    {
        _audioManager.PlayEffect(BKUIAudioCode.Click);
        _stage.BuyItem(itemCode_);
    }

    /// <summary>
    /// Using an item slot plays no sound here. The slot index is passed to the stage unchanged.
    /// </summary>
    public void OnItemSlotClick(int indexCode_)
    {
        _stage.UseItem(indexCode_);
    }

    /// <summary>
    /// Uses neither cached field, so it works even before Initialize.
    /// </summary>
    public void OnAchievementClick()
    {
        if(Social.localUser.authenticated)
        {
            Social.ShowAchievementsUI();
        }
        else
        {
            // The UI opens only after authentication succeeds. A failed attempt shows nothing and
            // reports nothing.
            Social.localUser.Authenticate((bool success_) => 
            {
                if (success_)
                    Social.ShowAchievementsUI();
                else
                { /*none*/ }
            });
        }
    }

    /// <summary>
    /// Same flow as OnAchievementClick, but it opens the leaderboard instead.
    /// </summary>
    public void OnRankingClick()
    {
        if (Social.localUser.authenticated)
        {
            Social.ShowLeaderboardUI();
        }
        else
        {
            Social.localUser.Authenticate((bool success_) =>
            {
                if (success_)
                    Social.ShowLeaderboardUI();
                else
                { /*none*/ }
            });
        }
    }

    /// <summary>
    /// Pausing sets the time scale to zero, which stops time-scaled updates. The click sound still
    /// plays before the change.
    /// </summary>
    public void OnPauseClick()
    {
        _audioManager.PlayEffect(BKUIAudioCode.Click);
        // This is an exact comparison. Any scale other than 1, such as 0.5, counts as paused and
        // is reset to 1.
        if(Time.timeScale == 1f)
        {
            Time.timeScale = 0f;
        }
        else 
        {
            Time.timeScale = 1f;
        }
    }

    public void OnDefenderSelectLeftClick()
    {
        _audioManager.PlayEffect(BKUIAudioCode.Click);
        _stage.SelectDefenderLeft();
    }

    public void OnDefenderSelectRightClick()
    {
        _audioManager.PlayEffect(BKUIAudioCode.Click);
        _stage.SelectDefenderRight();
    }

    /// <summary>
    /// The package number is passed through as given, with no click sound.
    /// </summary>
    public void OnBuyCoinPackageClick(int coinPackage_)
    {
        _stage.BuyCoinPackage(coinPackage_);
    }

    /// <summary>
    /// Plays no sound, and all toggle state stays in the stage.
    /// </summary>
    public void OnLogTextClick()
    {
        _stage.ToggleLogText();
    }
}
