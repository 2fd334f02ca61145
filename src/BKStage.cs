/*
 * Runs one game session as a ScriptableObject state machine that moves from Logo to Scenario to
 * Ready (defender selection and shop) to Playing to Result. Each state is stepped in FixedUpdate
 * against Time.fixedTime deadlines. Awake finds the scene's audio, camera, user data, UI and table
 * objects, and Initialize must then run to build the managers, entity lists, defenders and UI
 * state. During play, foes spawn in timed rush waves and extra batches driven by the current stage
 * table row, and attacks and pickups are resolved here. When the defender reaches Remove,
 * ResetStage scores the run, reports to Google Play Games, saves and shows results. The public
 * methods are UI and callback entry points for shop, ads, options, localization and Facebook
 * sharing, and each updates BKUserData and BKUIManager together.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Facebook.Unity;
using GooglePlayGames;
using UnityEngine.SocialPlatforms;
using UnityEngine.Purchasing;
using UnityEngine.Advertisements;
using UnityEngine.Networking;
using UnityEngine.UI;
using GoogleMobileAds.Api;

/// <summary>
/// All session state lives in these fields, so every public entry point reads and writes the same
/// stage, score, entity lists and selection.
/// </summary>
public class BKStage: ScriptableObject
{
	/* Private declarations */
	private enum BKState
	{
		/// <summary>
		/// BKState_None, BKState_Begin, BKState_End and BKState_Count are range markers that share
		/// values with real states: Begin equals Logo (0), End equals Result (4), and Count is 5,
		/// the number of real states.
		/// </summary>
		BKState_None = -1,
		BKState_Begin = 0,
		Logo = BKState_Begin,
		Scenario,
		Ready,
		Playing,
		Result,
		BKState_End = Result,
		BKState_Count,
	};
	/// <summary>
	/// _state starts at Logo. FixedUpdate advances Logo to Scenario to Ready on timers, InitStage
	/// moves to Playing, ResetStage moves to Result, and PlayAds or SkipAds return to Ready.
	/// </summary>
	private BKState _state = BKState.Logo;
	/// <summary>
	/// _startStage is the stage table key InitStage restarts from. No code here changes it, so each
	/// run begins at row 1.
	/// </summary>
	private int _startStage = 1;
	private int _currentStage = 1;
	/// <summary>
	/// _nextStageTime is the fixedTime at which the current stage is cleared; the stage bar and the
	/// rush start are both computed from the time left until it.
	/// </summary>
	private float _nextStageTime = 0.0f;
	/// <summary>
	/// _nextFoeTime gates extra-foe spawns only. Setting it to 0 makes the next extra foe spawn on
	/// the following fixed step.
	/// </summary>
	private float _nextFoeTime = 2.0f;
	private int _stageTableIndex = 1;
	private bool _isRushTime = false;
	private float _rushStartTime = 0.0f;
	private BKDirection _rushDirection = BKDirection.BKDirection_None;
	/// <summary>
	/// _extraFoe counts extra foes still to spawn in the current batch; FixedUpdate refills it from
	/// the stage row only when it is below 1.
	/// </summary>
	private int _extraFoe = 0;
	private int _rushCount = 0;
	private int _rushInitCount = 0;
	/// <summary>
	/// _rushPattern holds 12 rows of 4 direction codes, filled in Awake and cast to BKDirection
	/// when read.
	/// </summary>
	private int[][] _rushPattern;
	private int _rushPatternIndex = 0;
	private int _rushPatternDirIndex = 0;
	/// <summary>
	/// _rushPatternDirIndexingType picks the walk through a pattern row: 0 steps forward, 1 steps
	/// backward, and both wrap within 0..3.
	/// </summary>
	private int _rushPatternDirIndexingType = 0;
	private int _currentScore = 0;
	/// <summary>
	/// _resultDefeatScore and _resultStageScore split _currentScore by source for the result panel.
	/// Every place that adds to _currentScore also adds to one of them, and InitStage resets all
	/// three together, so their sum equals _currentScore for a run.
	/// </summary>
	private int _resultDefeatScore = 0;
	private int _resultStageScore = 0;
	private int _resultGainedCoins = 0;
	/// <summary>
	/// _timeMinCount is the fixedTime of the last play-time tick.
	/// </summary>
	private float _timeMinCount = 0.0f;
	/// <summary>
	/// _currentDefenderSlot is a key of _defenderList; SelectDefenderLeft and SelectDefenderRight
	/// keep it within 0..Count-1.
	/// </summary>
	private int _currentDefenderSlot = 0;
	private Dictionary<int, GameObject> _defenderList;
	/// <summary>
	/// _selectDefender is the defender object in the current slot, or null when
	/// BKUserData.SelectDefender refused its code. InitStage will not start a run while it is null.
	/// </summary>
	private GameObject _selectDefender;
	private GameObject _backgound;
	private bool _deadUFO = false;
	private List<GameObject> _healthList;
	private List<GameObject> _coinList;
	private List<GameObject> _foeList;
	private List<GameObject> _projectileList;
	/// <summary>
	/// _selectItem has two slots, filled in InitStage from the saved items marked selected; UseItem
	/// indexes it directly.
	/// </summary>
	private BKItem[] _selectItem;
	/// <summary>
	/// _additionalAttackRange, _additionalhealth and _slowFoeMovement are item effects. Initialize
	/// and InitStage reset them to neutral values (0, 1 and 1). _slowFoeMovement scales foe speeds
	/// and spawn scales while a slow item is active.
	/// </summary>
	private float _additionalAttackRange = 0.0f;
	private Vector3 _previousPoint;
	/// <summary>
	/// _minScrollY and _maxScrollY bound, in screen pixels, the horizontal band in which a swipe
	/// release is read as a defender change.
	/// </summary>
	private float _minScrollY = 0.0f;
	private float _maxScrollY = 0.0f;
	private float _additionalhealth = 1.0f;
	private float _slowFoeMovement = 1.0f;
	/// <summary>
	/// _adRewardCoinCount is the coin reward for a completed rewarded video; Initialize also shows
	/// it on the result panel.
	/// </summary>
	private int _adRewardCoinCount = 15;
	private Camera _mainCamera = null;
	private BKUserData _userData = null;
	private BKUIManager _uiManager = null;
	private BKTable _table = null;
	private BKCharacterManager _characterManager = null;
	private BKItemManager _itemManager = null;
	private BKAudioManager _audioManager = null;
	private Hashtable _textTable = null;
	/// <summary>
	/// ResetStage and BuyDefender fix the meaning of these indices. Entries 0 to 4 are achievement
	/// IDs matching the _achievementStep rows, 5 is the high-score leaderboard and 6 is the
	/// max-stage leaderboard.
	/// </summary>
	public string[] _leaderBoardID;
	private int[][] _achievementStep;
	/// <summary>
	/// _logoBGM makes the logo music start once instead of on every fixed step of the Logo state.
	/// </summary>
	private bool _logoBGM = false;
	private float _nextSceneTime = 0.0f;
	/// <summary>
	/// _screenshot holds the PNG bytes of the result area captured by TakeScreenshot and uploaded
	/// by PostScreenshot.
	/// </summary>
	private byte[] _screenshot;
	private BannerView _adMobBanner;
	private InterstitialAd _adMobInterstitial;
	/// <summary>
	/// Both AdRequest objects are kept so ResetStage can reload the banner and the interstitial
	/// with the same requests.
	/// </summary>
	private AdRequest _requestBanner;
	private AdRequest _requestInterstitial;
	private BKUnityIAPHelper _iapHelper;

	/* Unity methods */

	private void Awake()
	{
		// Each FindObjectOfType lookup takes a loaded object of that type from the scene. Table
		// and user data are not read here; that waits for Initialize.
		_audioManager = (BKAudioManager)FindObjectOfType(typeof(BKAudioManager));
		_mainCamera = (Camera)FindObjectOfType(typeof(Camera));
		_userData = (BKUserData)FindObjectOfType(typeof(BKUserData));
		_uiManager = (BKUIManager)FindObjectOfType(typeof(BKUIManager));
		_table = (BKTable)FindObjectOfType (typeof(BKTable));

		// Rows 0 to 3 send every foe of a rush from one direction code. Rows 4 to 7 alternate
		// between two codes in pairs. Rows 8 to 11 use all four codes in different orders.
		// FixedUpdate picks a row and a start column at random and walks along the row.
		_rushPattern = new int[12][];
		for(int i=0; i<12; i++)
		{
			_rushPattern[i] = new int[4];
		}
		_rushPattern[0][0] = 0;
		_rushPattern[0][1] = 0;
		_rushPattern[0][2] = 0;
		_rushPattern[0][3] = 0;
		_rushPattern[1][0] = 1;
		_rushPattern[1][1] = 1;
		_rushPattern[1][2] = 1;
		_rushPattern[1][3] = 1;
		_rushPattern[2][0] = 2;
		_rushPattern[2][1] = 2;
		_rushPattern[2][2] = 2;
		_rushPattern[2][3] = 2;
		_rushPattern[3][0] = 3;
		_rushPattern[3][1] = 3;
		_rushPattern[3][2] = 3;
		_rushPattern[3][3] = 3;
		_rushPattern[4][0] = 0;
		_rushPattern[4][1] = 0;
		_rushPattern[4][2] = 1;
		_rushPattern[4][3] = 1;
		_rushPattern[5][0] = 1;
		_rushPattern[5][1] = 1;
		_rushPattern[5][2] = 2;
		_rushPattern[5][3] = 2;
		_rushPattern[6][0] = 2;
		_rushPattern[6][1] = 2;
		_rushPattern[6][2] = 3;
		_rushPattern[6][3] = 3;
		_rushPattern[7][0] = 3;
		_rushPattern[7][1] = 3;
		_rushPattern[7][2] = 0;
		_rushPattern[7][3] = 0;
		_rushPattern[8][0] = 0;
		_rushPattern[8][1] = 1;
		_rushPattern[8][2] = 2;
		_rushPattern[8][3] = 3;
		_rushPattern[9][0] = 0;
		_rushPattern[9][1] = 1;
		_rushPattern[9][2] = 3;
		_rushPattern[9][3] = 2;
		_rushPattern[10][0] = 0;
		_rushPattern[10][1] = 3;
		_rushPattern[10][2] = 1;
		_rushPattern[10][3] = 2;
		_rushPattern[11][0] = 0;
		_rushPattern[11][1] = 2;
		_rushPattern[11][2] = 1;
		_rushPattern[11][3] = 3;

		_leaderBoardID = new string[7];
		_leaderBoardID[0] = "PLAY_GAMES_ID_0";
		_leaderBoardID[1] = "PLAY_GAMES_ID_1";
		_leaderBoardID[2] = "PLAY_GAMES_ID_2";
		_leaderBoardID[3] = "PLAY_GAMES_ID_3";
		_leaderBoardID[4] = "PLAY_GAMES_ID_4";
		_leaderBoardID[5] = "PLAY_GAMES_ID_5";
		_leaderBoardID[6] = "PLAY_GAMES_ID_6";

		// Row i holds five thresholds for the achievement in _leaderBoardID[i]: defeats, play
		// time, gained coins, bought defenders and used items. Each row rises left to right. Only
		// column 1 is read.
		_achievementStep = new int[5][];
		for(int i=0; i<5; i++)
		{
			_achievementStep[i] = new int[5];
		}
		_achievementStep[0][0] = 15;
		_achievementStep[1][0] = 300;
		_achievementStep[2][0] = 10;
		_achievementStep[3][0] = 1;
		_achievementStep[4][0] = 1;

		_achievementStep[0][1] = 500;
		_achievementStep[1][1] = 3600;
		_achievementStep[2][1] = 150;
		_achievementStep[3][1] = 1;
		_achievementStep[4][1] = 10;

		_achievementStep[0][2] = 1500;
		_achievementStep[1][2] = 86400;
		_achievementStep[2][2] = 2000;
		_achievementStep[3][2] = 1;
		_achievementStep[4][2] = 100;

		_achievementStep[0][3] = 30000;
		_achievementStep[1][3] = 604800;
		_achievementStep[2][3] = 5000;
		_achievementStep[3][3] = 2;
		_achievementStep[4][3] = 300;

		_achievementStep[0][4] = 1200000;
		_achievementStep[1][4] = 2419200;
		_achievementStep[2][4] = 12000;
		_achievementStep[3][4] = 2;
		_achievementStep[4][4] = 1000;

		_iapHelper = (BKUnityIAPHelper)FindObjectOfType (typeof(BKUnityIAPHelper));
	}

	// Start is called before the first frame update
	private void Start()
	{
	}

	public void Update()
	{
		// Swipes are read only in Ready, where the defender row is on screen. The press point is
		// stored and compared with the release point.
		if (_state == BKState.Ready)
		{
			if (Input.GetMouseButtonDown (0))
			{
				_previousPoint = Input.mousePosition;
			}
			if (Input.GetMouseButtonUp (0))
			{
				Vector3 currentPoint = Input.mousePosition;
				// Only the release height is tested against the band set in Initialize, so a press
				// may start outside it.
				if (currentPoint.y >= _minScrollY && currentPoint.y <= _maxScrollY)
				{
					Vector2 swipe = currentPoint - _previousPoint;
					// Moves of 3 pixels or less count as taps and change nothing.
					if (swipe.magnitude > 3.0f)
					{
						// The angle to up is 0..180. The cross product's z equals the swipe's x,
						// so for a leftward swipe the angle becomes 360 minus it. Example: swipe
						// (10, 0) gives 90 and runs SelectDefenderLeft; (-10, 0) gives 270 and
						// runs SelectDefenderRight. Since higher slots sit further right, dragging
						// right brings the left neighbour to the centre. A straight-down swipe
						// gives exactly 180 and counts as right.
						float ang = Vector2.Angle (swipe, Vector2.up);
						if (Vector3.Cross (swipe, Vector2.up).z < 0)
						{
							ang = 360.0f - ang;
						}
						if (ang < 180.0f)
						{
							// Rotate to left
							SelectDefenderLeft ();
						}
						else
						{
							// Rotate to right
							SelectDefenderRight ();
						}
					}
				}
			}
		}
		if (_state == BKState.Playing)
		{
		}
	}

	public void FixedUpdate()
	{
		if (_state == BKState.Logo)
		{
			if (!_logoBGM)
			{
				_audioManager.PlayBGM(BKBGMCode.Logo);
				_logoBGM = true;
			}

			// _nextSceneTime is first set to fixedTime + 3 in Initialize, so the logo is shown for
			// about 3 seconds before this branch runs. The branch then sets a 3-second deadline
			// for the scenario panel.
			if (_nextSceneTime <= Time.fixedTime)
			{
				_nextSceneTime = Time.fixedTime + 3.0f;

				_state = BKState.Scenario;

				_uiManager.EnableLogoPanel(false);
				_uiManager.EnableScenarioPanel(true);
			}
		}
		else if (_state == BKState.Scenario)
		{
			// Leaving Scenario enters Ready and creates the AdMob banner and interstitial unless
			// the user has the no-banner-ads flag. Both are only loaded here; HandleAdLoadedBanner
			// shows the banner, and only if the state is still Ready when loading finishes.
			if (_nextSceneTime <= Time.fixedTime)
			{
				_nextSceneTime = Time.fixedTime + 2.0f;

				_state = BKState.Ready;

				_uiManager.EnableScenarioPanel(false);

				if (!_userData.GetNoBannerAds ())
				{
					_adMobBanner = new BannerView ("ADMOB_BANNER_AD_UNIT_ID", AdSize.SmartBanner, AdPosition.Bottom);
					// Called when an ad request has successfully loaded.
					_adMobBanner.OnAdLoaded += HandleAdLoadedBanner;
					// Called when an ad request failed to load.
					_adMobBanner.OnAdFailedToLoad += HandleAdFailedToLoadBanner;
					// Called when an ad is clicked.
					_adMobBanner.OnAdOpening += HandleAdOpenedBanner;
					// Called when the user returned from the app after an ad click.
					_adMobBanner.OnAdClosed += HandleAdClosedBanner;
					// Called when the ad click caused the user to leave the application.
					_adMobBanner.OnAdLeavingApplication += HandleAdLeftApplicationBanner;
					// Create an ad request.
					_requestBanner = new AdRequest.Builder ()
						.AddTestDevice (AdRequest.TestDeviceSimulator)
						.AddTestDevice ("TEST_DEVICE_ID_1")
						.AddTestDevice ("TEST_DEVICE_ID_2")
						.AddKeyword ("game")
						.TagForChildDirectedTreatment(false)
						.AddExtra ("color_bg", "F0F100")
						.Build();
					// Load the banner with the request.
					_adMobBanner.LoadAd (_requestBanner);

					_adMobInterstitial = new InterstitialAd("ADMOB_INTERSTITIAL_AD_UNIT_ID");
					// Called when an ad request has successfully loaded.
					_adMobInterstitial.OnAdLoaded += HandleAdLoadedInterstitial;
					// Called when an ad request failed to load.
					_adMobInterstitial.OnAdFailedToLoad += HandleAdFailedToLoadInterstitial;
					// Called when an ad is shown.
					_adMobInterstitial.OnAdOpening += HandleAdOpenedInterstitial;
					// Called when the ad is closed.
					_adMobInterstitial.OnAdClosed += HandleAdClosedInterstitial;
					// Called when the ad click caused the user to leave the application.
					_adMobInterstitial.OnAdLeavingApplication += HandleAdLeftApplicationInterstitial;
					// Create an ad request.
					_requestInterstitial = new AdRequest.Builder ()
						.AddTestDevice (AdRequest.TestDeviceSimulator)
						.AddTestDevice ("TEST_DEVICE_ID_1")
						.AddTestDevice ("TEST_DEVICE_ID_2")
						.AddKeyword ("game")
						.TagForChildDirectedTreatment(false)
						.AddExtra ("color_bg", "F0F100")
						.Build();
					// Load the interstitial with the request.
					_adMobInterstitial.LoadAd (_requestInterstitial);
				}

				// The Ready music starts whether or not ads were created.
				_audioManager.PlayBGM(BKBGMCode.Ready);
			}
		}
		else if (_state == BKState.Ready)
		{
		}
		else if (_state == BKState.Playing)
		{
			// Defender
			if ((_selectDefender.GetComponent<BKDefender>().GetAttackType() == BKDefender.BKDefenderAttackType.Ranged) &&
					_selectDefender.GetComponent<BKDefender>().AttackTime() && (_selectDefender.GetComponent<BKDefender>().GetState() != BKCharacterState.Remove))
			{
				_selectDefender.GetComponent<BKDefender>().SetState(BKCharacterState.Attack);
				CreateProjectile();
			}

			// Projectile
			foreach (GameObject obj in _projectileList.ToList())
			{
				if (obj.GetComponent<BKProjectile>().GetOutOfRange())
				{
					obj.GetComponent<BKProjectile>().CleanUp();
					Destroy(obj);
					_projectileList.Remove(obj);
				}
			}

			// Foe
			foreach (GameObject obj in _foeList.ToList())
			{
				// Foes marked Remove are dropped. Other foes that are not Dead hit the defender
				// whenever their own attack timer fires.
				if (obj.GetComponent<BKFoe>().GetState() == BKCharacterState.Remove)
				{
					obj.GetComponent<BKFoe>().CleanUp();
					Destroy(obj);
					_foeList.Remove(obj);
				}
				else
				{
					if (obj.GetComponent<BKFoe>().AttackTime() && (obj.GetComponent<BKFoe>().GetState() != BKCharacterState.Dead))
					{
						obj.GetComponent<BKFoe>().SetState(BKCharacterState.Attack);

						// Damage is subtracted only while the defender's health is above 0, but
						// the health text is refreshed on every hit.
						if (_selectDefender.GetComponent<BKDefender>().GetHealth() > 0)
							_selectDefender.GetComponent<BKDefender>().AddHealth(-obj.GetComponent<BKFoe>().GetAttackPower());
						_uiManager.SetHealthText(
							_selectDefender.GetComponent<BKDefender>().GetHealth(), _selectDefender.GetComponent<BKDefender>().GetMaxHealth());
					}
				}
			}
			// Slot
			int index = 0;
			// index counts slot positions for the UI, including empty slots. if (item) uses
			// Unity's object truth test, which is false both for null and for items already
			// destroyed by ResetStage.
			foreach(BKItem item in _selectItem)
			{
				if (item)
				{
					item.FixedUpdate();
					_uiManager.SetSlotItemCoolTime(index, item.GetCoolTimeScale());
					if (item.IsUsed())
					{
						// For a used slow item, dividing by _slowFoeMovement undoes the multiply
						// applied in UseItem. Resetting the factor to 1 makes later passes divide
						// by 1, so the restore takes effect once. Example: velocity 4 slowed by
						// 0.5 becomes 2, then 2 / 0.5 restores 4.
						if (item.GetTableData()._slow > 0.0f)
						{
							foreach (GameObject foe in _foeList)
							{
								foe.GetComponent<BKFoe>().SetVelocity(foe.GetComponent<BKFoe>().GetVelocity() / _slowFoeMovement);
							}
							_slowFoeMovement = 1.0f;
						}
					}
				}
				index++;
			}

			// Game timer
			if (_timeMinCount+1.0f < Time.fixedTime)
			{
				_userData.AddPlayTime(1);

				_timeMinCount = Time.fixedTime;
			}

			// A stage is cleared when its time runs out while the defender is neither Dead nor
			// Remove. The stage number is added to both scores before it increments, so clearing
			// stage 3 adds 3.
			if ((_nextStageTime <= Time.fixedTime) &&
					(_selectDefender.GetComponent<BKDefender>().GetState() != BKCharacterState.Dead) && (_selectDefender.GetComponent<BKDefender>().GetState() != BKCharacterState.Remove))
			{
				_audioManager.PlayEnv(BKEnvAudioCode.StageClear);

				_currentScore += _currentStage;
				_resultStageScore += _currentStage;
				_currentStage++;

				// _stageTableIndex stops at the table Count and so keeps reusing the last row,
				// while _currentStage keeps growing. Every row lookup goes through
				// _stageTableIndex, so stages past the last row keep its values.
				_stageTableIndex++;
				if (_stageTableIndex > _table._stageTable.Count)
					_stageTableIndex = _table._stageTable.Count;
				// The background prefab is replaced only when the new row names a different prefab
				// from the row before it.
				if (((BKStageTable)_table._stageTable [_stageTableIndex])._backgoundPrefebName != ((BKStageTable)_table._stageTable [_stageTableIndex - 1])._backgoundPrefebName)
				{
					Destroy(_backgound);
					_backgound = Instantiate (Resources.Load<GameObject> (((BKStageTable)_table._stageTable [_stageTableIndex])._backgoundPrefebName));
				}

				_uiManager.SetStageText(_currentStage);
				_uiManager.SetStageBar(0.0f);
				// The new deadline and rush count come from the new row. One health or coin pack
				// spawns when the row's pack value is positive, and that value is passed on to the
				// character manager.
				_nextStageTime = Time.fixedTime + ((BKStageTable)_table._stageTable[_stageTableIndex])._time;
				_rushInitCount = ((BKStageTable)_table._stageTable [_stageTableIndex])._rushCount;

				if (((BKStageTable)_table._stageTable[_stageTableIndex])._healthPack > 0)
					CreateHealth(BKDirection.BKDirection_None);
				if (((BKStageTable)_table._stageTable[_stageTableIndex])._coinPack > 0)
					CreateCoin(BKDirection.BKDirection_None);

				// Clearing _isRushTime makes the next rush start about one second into the new
				// stage.
				_extraFoe = 0;
				_isRushTime = false;
			}

			// Progress is elapsed time over total stage time. Example: _time 20 with 5 seconds
			// left gives 1 - 5/20 = 0.75.
			_uiManager.SetStageBar((1.0f - ((_nextStageTime - Time.fixedTime) / ((BKStageTable)_table._stageTable[_stageTableIndex])._time)));

			// A rush begins once at most _time - 1 seconds remain. Example: with _time 20 it
			// starts when 19 or fewer seconds are left. It then picks a random pattern row
			// (0..11), start column (0..3) and walk type (0 or 1); Random.Range with int bounds
			// excludes the upper bound.
			if (!_isRushTime)
			{
				if ((_nextStageTime - Time.fixedTime) <= (((BKStageTable)_table._stageTable[_stageTableIndex])._time-1))
				{
					_isRushTime = true;
					_rushStartTime = Time.fixedTime;
					_rushCount = 0;
					_rushPatternIndex = UnityEngine.Random.Range (0, 12);
					_rushPatternDirIndex = UnityEngine.Random.Range (0, 4);
					_rushPatternDirIndexingType = UnityEngine.Random.Range (0, 2);
					_rushDirection = (BKDirection)_rushPattern [_rushPatternIndex] [_rushPatternDirIndex];
				}
			}
			if (_isRushTime)
			{
				// The spawn interval grows while foes are slowed: interval plus interval times (1
				// - _slowFoeMovement). Example: _rushIntervalTime 0.5 with a 0.6 slow gives 0.5 +
				// 0.5 * 0.4 = 0.7 seconds; with no slow (factor 1) it stays 0.5.
				if ((_rushStartTime + ((BKStageTable)_table._stageTable[_stageTableIndex])._rushIntervalTime + ((BKStageTable)_table._stageTable[_stageTableIndex])._rushIntervalTime * (1.0f - _slowFoeMovement)) <= Time.fixedTime)
				{
					_rushStartTime = Time.fixedTime;

					// A random foe code from the row's rush list spawns from _rushDirection, with
					// both velocity scales multiplied by the slow factor.
					int foeCodeIndex = UnityEngine.Random.Range (0, ((BKStageTable)_table._stageTable[_stageTableIndex])._rushFoeCode.Length);
					CreateFoe(((BKStageTable)_table._stageTable[_stageTableIndex])._rushFoeCode[foeCodeIndex],
						((BKStageTable)_table._stageTable[_stageTableIndex])._foeMinVelocityScale * _slowFoeMovement,
						((BKStageTable)_table._stageTable[_stageTableIndex])._foeMaxVelocityScale * _slowFoeMovement,
						_rushDirection);
					// The column then moves one step and wraps. Example: row 9 holds 0, 1, 3, 2.
					// Starting at column 2 with type 1, spawns use codes 3, 1 and 0, then column
					// -1 wraps to 3 and gives code 2.
					if (_rushPatternDirIndexingType == 0)
					{
						_rushPatternDirIndex++;
					}
					else
					{
						_rushPatternDirIndex--;
					}
					if (_rushPatternDirIndex > 3)
					{
						_rushPatternDirIndex = 0;
					}
					else if (_rushPatternDirIndex < 0)
					{
						_rushPatternDirIndex = 3;
					}

					_rushDirection = (BKDirection)_rushPattern [_rushPatternIndex] [_rushPatternDirIndex];

					_rushCount++;
					// After _rushInitCount spawns, the rush draws a new random pattern. If no
					// extra batch is pending, _extraFoeCount extra foes are queued, and clearing
					// _nextFoeTime makes the first one spawn at once.
					if (_rushCount >= _rushInitCount)
					{
						if (_extraFoe < 1)
						{
							_nextFoeTime = 0.0f;
							_extraFoe = ((BKStageTable)_table._stageTable[_stageTableIndex])._extraFoeCount;
						}

						_rushPatternIndex = UnityEngine.Random.Range (0, 12);
						_rushPatternDirIndex = UnityEngine.Random.Range (0, 4);
						_rushPatternDirIndexingType = UnityEngine.Random.Range (0, 2);
						_rushCount = 0;
					}
				}
			}

			// Extra foes spawn one at a time while _extraFoe is nonzero. Both velocity bounds are
			// 1.7 times those of rush foes, no direction is set, and the gap before the next one
			// is a random time between the row's min and max gen times.
			if ((_nextFoeTime <= Time.fixedTime) && (_extraFoe != 0))
			{
				int foeCodeIndex = UnityEngine.Random.Range (0, ((BKStageTable)_table._stageTable[_stageTableIndex])._extraFoeCode.Length);
				CreateFoe(((BKStageTable)_table._stageTable[_stageTableIndex])._extraFoeCode[foeCodeIndex],
					((BKStageTable)_table._stageTable[_stageTableIndex])._foeMinVelocityScale * _slowFoeMovement * 1.7f,
					((BKStageTable)_table._stageTable[_stageTableIndex])._foeMaxVelocityScale * _slowFoeMovement * 1.7f,
					BKDirection.BKDirection_None);

				_nextFoeTime = Time.fixedTime + UnityEngine.Random.Range(((BKStageTable)_table._stageTable[_stageTableIndex])._foeMinGenTime, ((BKStageTable)_table._stageTable[_stageTableIndex])._foeMaxGenTime);
				_extraFoe--;
			}

			// High score alert
			if (_userData.GetMaxScore() > 25)
			{
				if (_currentScore > _userData.GetMaxScore()-20 && _currentScore < _userData.GetMaxScore())
					_uiManager.SetVisibleHighScore(true);
				else
					_uiManager.SetVisibleHighScore(false);
			}

			// Dead defender
			if ((_selectDefender.GetComponent<BKDefender>().GetState() == BKCharacterState.Dead) && !_deadUFO)
			{
				_audioManager.StopBGM(BKBGMCode.Play);
				_audioManager.PlayEnv(BKEnvAudioCode.UFO);

				_uiManager.ShowUFOAnimation(true);
				_deadUFO = true;

				// Show dead foe
				foreach (GameObject foe in _foeList)
				{
					foe.GetComponent<BKFoe>().SetPullout();
				}
			}

			// Remove defender
			if (_selectDefender.GetComponent<BKDefender>().GetState() == BKCharacterState.Remove)
			{
				ResetStage ();
			}
		}
		else if (_state == BKState.Result)
		{
			// While in Result, the selected defender is reset on every fixed step.
			_selectDefender.GetComponent<BKDefender>().Reset();
		}
	}

	/* Class methods */
	public bool Initialize()
	{
		// Initialize must run once after Awake and before play. It builds the managers and lists
		// that FixedUpdate, InitStage and ResetStage use, and it always returns true.
		bool result = true;

		_textTable = _table._textTable;

		_characterManager = (BKCharacterManager)BKCharacterManager.CreateInstance(typeof(BKCharacterManager));
		_characterManager.Initialize();

		_itemManager = (BKItemManager)BKItemManager.CreateInstance(typeof(BKItemManager));
		_itemManager.Initialize();

		_defenderList = new Dictionary<int, GameObject>();
		_healthList = new List<GameObject>();
		_coinList = new List<GameObject>();
		_projectileList = new List<GameObject>();
		_foeList = new List<GameObject>();

		_defenderList.Clear();
		_healthList.Clear();
		_coinList.Clear();
		_projectileList.Clear();
		_foeList.Clear();

		_nextFoeTime = Time.fixedTime + 2.0f;

		_selectItem = new BKItem[2];
		_selectItem[0] = null;
		_selectItem[1] = null;

		_additionalAttackRange = 0;
		_additionalhealth = 1.0f;
		_slowFoeMovement = 1.0f;

		_isRushTime = false;
		_rushCount = 0;
		_extraFoe = 0;

		_previousPoint.Set(0.0f, 0.0f, 0.0f);
		// The swipe band spans 70 pixels above and below the screen height of the world origin,
		// where SetSelectDefender places the selected defender.
		_previousPoint = _mainCamera.WorldToScreenPoint(Vector3.zero);
		_minScrollY = _previousPoint.y - 70.0f;
		_maxScrollY = _previousPoint.y + 70.0f;

		// Score text slots: 0 is the current score, 1 the previous score and 2 the best score, the
		// same meanings ResetStage uses.
		_uiManager.SetScoreText(0, _currentScore);
		_uiManager.SetScoreText(1, _userData.GetPreviousScore());
		_uiManager.SetScoreText(2, _userData.GetMaxScore());
		_uiManager.SetStageText(_currentStage);
		_uiManager.SetCoinText(_userData.GetCurrentCoin());
		_uiManager.SetResultAdCoinText (_adRewardCoinCount);

		_resultDefeatScore = 0;
		_resultStageScore = 0;
		_resultGainedCoins = 0;

		_timeMinCount = 0.0f;

		// User Item setting
		_uiManager.InitializeItemList(_table);
		_uiManager.SetItemButton (_table, _userData.GetCurrentCoin ());
		Dictionary<int, BKSaveItem> itemList = _userData.GetItemList ();
		// Each saved item's buy button is active only when the current coins cover its price.
		foreach (BKSaveItem item in itemList.Values)
		{
			bool active = _userData.GetCurrentCoin() >= ((BKItemTable)_table._itemTable[item._code])._coinPrice ? true : false;
			_uiManager.SetItem(item._code, item._selected, ((BKItemTable)_table._itemTable[item._code])._coinPrice, item._count, active);
		}

		_uiManager.SetStageStart(false);

		// Both the logo and the scenario panels are enabled. After 3 seconds FixedUpdate hides the
		// logo panel, and after a further 3 seconds it hides the scenario panel to reach Ready.
		_nextSceneTime = Time.fixedTime + 3.0f;
		_uiManager.EnableLogoPanel(true);
		_uiManager.EnableScenarioPanel(true);
		_uiManager.EnableResultPanel(false, null);
		_uiManager.EnableOptionPanel(false);
		_uiManager.EnableItemSlotPanel(false);
		_uiManager.EnableFeedPanel(false);

		// Index 1 of each option image and panel is visible exactly when that setting is disabled;
		// ToggleBGM and ToggleSound keep the same rule.
		_uiManager._optionBGMImage[1].enabled = !(_userData.GetBGMEnable());
		_uiManager._optionBGMPanel[1].gameObject.SetActive(!_userData.GetBGMEnable());
		_uiManager._optionSoundImage[1].enabled = !(_userData.GetSoundEnable());
		_uiManager._optionSoundPanel[1].gameObject.SetActive(!_userData.GetSoundEnable());
		_audioManager.EnableBGMAudio(_userData.GetBGMEnable());
		_audioManager.EnableEffectAudio(_userData.GetSoundEnable());

		_uiManager.ChangeLocalizationText((int)_userData.GetSelectedLanguage(), false);

		// Gravity is set along negative z at 30, not along the default negative y.
		Physics.gravity = new Vector3(0, 0, -30);

		// Each defender table row gets one defender object keyed by its enumeration index. The
		// slot whose code matches the saved selection becomes current; if none matches, the slot
		// keeps its earlier value, 0 on first use.
		int index = 0;
		foreach (BKDefenderTable data in _table._defenderTable.Values)
		{
			GameObject newEntity = _characterManager.CreateDefender(data._code);
			newEntity.GetComponent<BKDefender>().SetDirection(BKDirection.BKDirection_None);

			_defenderList.Add(index, newEntity);
			if(_userData.GetSelectDefender() == data._code)
				_currentDefenderSlot = index;

			index++;
		}
		SetSelectDefender();

		// The first background is loaded from a fixed resource path rather than from the stage
		// table; FixedUpdate replaces it when a stage row names a different prefab.
		_backgound = Instantiate (Resources.Load<GameObject> ("GameObject/Background/Background_Red"));
			
		return result;
	}

	/// <summary>
	/// CleanUp destroys everything Initialize and play created, including the ads. Unlike
	/// ResetStage it does not clear the lists, and Initialize creates fresh lists if it runs again.
	/// </summary>
	public void CleanUp()
	{
		if (_backgound != null)
			Destroy(_backgound);

		// Defender
		if (_defenderList.Count > 0)
		{
			foreach (GameObject obj in _defenderList.Values)
			{
				obj.GetComponent<BKDefender>().CleanUp();
				Destroy(obj);
			}
		}
		// Health
		if (_healthList.Count > 0)
		{
			foreach (GameObject obj in _healthList)
			{
				obj.GetComponent<BKHealth>().CleanUp();
				Destroy(obj);
			}
		}
		// Coin
		if (_coinList.Count > 0)
		{
			foreach (GameObject obj in _coinList)
			{
				obj.GetComponent<BKCoin>().CleanUp();
				Destroy(obj);
			}
		}
		// Projectile
		if (_projectileList.Count > 0)
		{
			foreach (GameObject obj in _projectileList)
			{
				obj.GetComponent<BKProjectile>().CleanUp();
				Destroy(obj);
			}
		}
		// Foe
		if (_foeList.Count > 0)
		{
			foreach (GameObject obj in _foeList)
			{
				obj.GetComponent<BKFoe>().CleanUp();
				Destroy(obj);
			}
		}

		Destroy(_itemManager);
		Destroy(_characterManager);

		// The banner and interstitial exist only if Ready was reached without the no-banner-ads
		// flag, hence the null checks.
		if (_adMobBanner != null)
			_adMobBanner.Destroy ();
		if (_adMobInterstitial != null)
			_adMobInterstitial.Destroy ();
	}

	public bool InitStage()
	{
		// A null _selectDefender means the current slot is not owned; the caller gets false and no
		// state changes.
		if (_selectDefender == null)
			return false;

		bool result = true;

		// The run restarts at _startStage, which serves both as the displayed stage and as the
		// table key.
		_currentStage = _startStage;
		_stageTableIndex = _startStage;
		_nextStageTime = Time.fixedTime + ((BKStageTable)_table._stageTable[_stageTableIndex])._time;
		_isRushTime = false;
		_rushCount = 0;
		_rushInitCount = ((BKStageTable)_table._stageTable [_currentStage])._rushCount;
		_extraFoe = 0;

		_currentScore = 0;
		_resultDefeatScore = 0;
		_resultStageScore = 0;
		_resultGainedCoins = 0;

		// Setting _timeMinCount to now puts the first play-time tick a second after the start.
		_timeMinCount = Time.fixedTime;

		// The camera is reset to its play position and orthographic size at the start of each run.
		Vector3 cameraPos = new Vector3 (0.0f, 10.0f, 0.0f);
		_mainCamera.transform.position = cameraPos;
		_mainCamera.orthographicSize = 5.0f;

		// ReadySelectDefender points the defender to LeftTop, deactivates the other defenders and
		// resets the chosen one to Idle.
		ReadySelectDefender();

		_additionalAttackRange = 0.0f;
		_additionalhealth = 1.0f;
		_slowFoeMovement = 1.0f;
		// Each selected item, up to two, takes one unit from the saved stock, fills the next slot,
		// is applied at once and is counted as used. An item whose stock reaches 0 is deselected,
		// so later runs will not pick it.
		if (_userData.GetSelectItemCount () > 0)
		{
			_uiManager.EnableItemSlotPanel (true);
			_uiManager.SetSlotItem (-1, 0, null);
			Dictionary<int, BKSaveItem> itemList = _userData.GetItemList ();
			int curIndex = 0;
			foreach (BKSaveItem item in itemList.Values)
			{
				if (item._selected && curIndex < 2)
				{
					_userData.AddItem(item._code, -1);
					_uiManager.SetSlotItem (curIndex, item._code, (BKItemTable)_table._itemTable[item._code]);

					if (_userData.GetItem(item._code)._count <= 0)
						_userData.SelectItem(item._code, false);

					bool active = _userData.GetCurrentCoin() >= ((BKItemTable)_table._itemTable[item._code])._coinPrice ? true : false;
					_uiManager.SetItem(item._code, item._selected, ((BKItemTable)_table._itemTable[item._code])._coinPrice, item._count, active);

					_selectItem [curIndex] = _itemManager.CreateItem (item._code);
					ApplyItem (_selectItem [curIndex]);
					_userData.AddUsedItemCount (1);
					curIndex++;
				}
			}
		}
		else
			_uiManager.EnableItemSlotPanel (false);

		_uiManager.SetScoreText(0, _currentScore);
		_uiManager.SetStageText(_currentStage);
		// The health text is refreshed after items are applied, so an armor item's raised maximum
		// is shown.
		_uiManager.SetHealthText(_selectDefender.GetComponent<BKDefender>().GetHealth(), _selectDefender.GetComponent<BKDefender>().GetMaxHealth());
		_uiManager.SetRoleIcon(BKDefender.BKDefenderAttackType.BKDefenderAttackType_None);

		_uiManager.EnableDefenderPanel(false);
		_uiManager.SetStageStart(true);
		_uiManager.SetStageBar(0);

		// The banner stays hidden during play until SkipAds or a banner load in Ready shows it
		// again.
		if (_adMobBanner != null)
			_adMobBanner.Hide ();

		_audioManager.StopBGM(BKBGMCode.Ready);
		// The play music starts 2 seconds late: the delay is in samples at 44100 Hz.
		_audioManager.PlayBGM(BKBGMCode.Play, 44100*2);

		_state = BKState.Playing;

		return result;
	}

	/// <summary>
	/// Ends a run. It reloads the ads, destroys all foes, projectiles and packs, destroys the used
	/// items, enters Result, fills the result panel, reports to Google Play Games, updates the
	/// saved scores, saves and captures the screenshot. Reporting must come before SetMaxScore and
	/// SetMaxStage, because both checks compare against the old best.
	/// </summary>
	public void ResetStage()
	{
		if (!_userData.GetNoBannerAds ())
		{
			if (_adMobBanner != null)
				_adMobBanner.LoadAd (_requestBanner);
			if (_adMobInterstitial != null)
				_adMobInterstitial.LoadAd (_requestInterstitial);
		}

		// Health
		if (_healthList.Count > 0)
		{
			foreach (GameObject obj in _healthList)
			{
				obj.GetComponent<BKHealth>().CleanUp();
				Destroy(obj);
			}
			_healthList.Clear();
		}
		// Coin
		if (_coinList.Count > 0)
		{
			foreach (GameObject obj in _coinList)
			{
				obj.GetComponent<BKCoin>().CleanUp();
				Destroy(obj);
			}
			_coinList.Clear();
		}
		// Projectile
		if (_projectileList.Count > 0)
		{
			foreach (GameObject obj in _projectileList)
			{
				obj.GetComponent<BKProjectile>().CleanUp();
				Destroy(obj);
			}
			_projectileList.Clear();
		}
		// Foe
		if (_foeList.Count > 0)
		{
			foreach (GameObject obj in _foeList)
			{
				obj.GetComponent<BKFoe>().CleanUp();
				Destroy(obj);
			}
			_foeList.Clear();
		}

		SetDefenderDirection(BKDirection.BKDirection_None);
		_nextFoeTime = 2.0f;

		// Use Item
		if (_selectItem [0])
		{
			Destroy (_selectItem [0]);
		}
		if (_selectItem [1])
		{
			Destroy (_selectItem [1]);
		}
		// UI
		_uiManager.SetStageStart(false);
		_uiManager.EnableItemSlotPanel(false);

		// Result ui
		_state = BKState.Result;

		// Result score slots: 0 is the defeat score, 1 the stage score and 2 their total.
		_uiManager.SetResultScore(0, _resultDefeatScore);
		_uiManager.SetResultScore(1, _resultStageScore);
		_uiManager.SetResultScore(2, _resultDefeatScore+_resultStageScore);
		_uiManager.SetResultCoinText(_resultGainedCoins);

		_audioManager.PlayBGM(BKBGMCode.Result);

		_deadUFO = false;
		_uiManager.ShowUFOAnimation(false);

		//score reporting && achievement
		if (Social.localUser.authenticated)
		{
			if (_currentScore > _userData.GetMaxScore())
				Social.ReportScore(_currentScore, _leaderBoardID[5], OnReportScoreHighScoreResult);

			if (_currentStage > _userData.GetMaxStage())
				Social.ReportScore(_currentStage, _leaderBoardID[6], OnReportScoreMaxStageResult);

			if (_userData.GetDefeatCount() >= _achievementStep[0][1])
				((PlayGamesPlatform)Social.Active).IncrementAchievement(_leaderBoardID[0], 5, OnReportProgressAlienSlayerResult);

			if (_userData.GetPlayTime() >= _achievementStep[1][1])
				((PlayGamesPlatform)Social.Active).IncrementAchievement(_leaderBoardID[1], 5, OnReportProgressAnimalTimesResult);

			if (_userData.GetGainedCoin() >= _achievementStep[2][1])
				((PlayGamesPlatform)Social.Active).IncrementAchievement(_leaderBoardID[2], 5, OnReportProgressCoinCollectorResult);

			if (_userData.GetBuyDefenderCount() >= _achievementStep[3][1])
				((PlayGamesPlatform)Social.Active).IncrementAchievement(_leaderBoardID[3], 5, OnReportProgressAnimalFriendsResult);

			if (_userData.GetUsedItemCount() >= _achievementStep[4][1])
				((PlayGamesPlatform)Social.Active).IncrementAchievement(_leaderBoardID[4], 5, OnReportProgressUsefulThingsResult);
		}

		_uiManager.SetScoreText(1, _currentScore);

		if (_currentScore > _userData.GetMaxScore())
		{
			_userData.SetMaxScore(_currentScore);
			_uiManager.SetScoreText(2, _userData.GetMaxScore());
		}
		_userData.SetPreviousScore(_currentScore);
		_uiManager.SetScoreText(1, _userData.GetPreviousScore());

		if (_currentStage > _userData.GetMaxStage())
			_userData.SetMaxStage(_currentStage);

		// The result image name comes from the selected defender's table row.
		_uiManager.EnableResultPanel(true, ((BKDefenderTable)_table._defenderTable[_selectDefender.GetComponent<BKDefender>().GetCode()])._resultImageName);
		_uiManager.EnableDefenderPanel(true);

		// SetSelectDefender lays the defender row out again for the Ready screen that follows.
		SetSelectDefender();

		_userData.SaveXmlFile();

		// The screenshot coroutine runs on the UI manager, because a ScriptableObject has no
		// StartCoroutine of its own.
		_uiManager.StartCoroutine (TakeScreenshot ());
	}

	/// <summary>
	/// Keeps the defender's facing and the direction buttons in step.
	/// </summary>
	public void SetDefenderDirection(BKDirection direction_)
	{
		_selectDefender.GetComponent<BKDefender>().SetDirection(direction_);

		_uiManager.SetDirectionButton(direction_);
	}

	/// <summary>
	/// Text lookup chain: defender code to defender table row, then to its description text code,
	/// then to the text table row, then to the entry for the selected language index.
	/// </summary>
	public void VisibleDefenderDescription(bool visible_)
	{
		if (visible_)
			_uiManager.VisibleDefenderDescription (true, ((BKTextTable)_textTable[((BKDefenderTable)_table._defenderTable[_defenderList[_currentDefenderSlot].GetComponent<BKDefender>().GetCode()])._descTextCode])._text[(int)_userData.GetSelectedLanguage()]);
		else
			_uiManager.VisibleDefenderDescription (false, string.Empty);
	}

	/// <summary>
	/// Follows the same lookup chain as the defender description, but through the item table row
	/// for itemCode_.
	/// </summary>
	public void VisibleItemDescription(bool visible_, int itemCode_ = 0)
	{
		if (visible_)
			_uiManager.VisibleItemDescription (visible_, itemCode_, ((BKTextTable)_textTable[((BKItemTable)_table._itemTable[itemCode_])._descTextCode])._text[(int)_userData.GetSelectedLanguage()]);
		else
			_uiManager.VisibleItemDescription (visible_, itemCode_, string.Empty);
	}

	/// <summary>
	/// Compares codes to keep only the selected defender active, resetting it to Idle before play;
	/// every other defender is deactivated.
	/// </summary>
	public void ReadySelectDefender()
	{
		SetDefenderDirection(BKDirection.LeftTop);
		foreach (GameObject obj in _defenderList.Values)
		{
			if (_selectDefender.GetComponent<BKDefender>().GetCode() != obj.GetComponent<BKDefender>().GetCode())
				obj.GetComponent<BKDefender>().SetActive(false);
			else
			{
				_selectDefender.GetComponent<BKDefender>().Reset();
				_selectDefender.GetComponent<BKDefender>().SetState(BKCharacterState.Idle);
				_selectDefender.GetComponent<BKDefender>().SetActive(true);
			}
		}
	}

	/// <summary>
	/// Lays the defenders out 2.7 units apart, with the current slot at x 0 and scale 1 and the
	/// others at 0.8. Example: slot 2 places slots 0 to 3 at x -5.4, -2.7, 0 and 2.7. If BKUserData
	/// refuses the slot's code, _selectDefender becomes null and the button shows the price, active
	/// only when the coins cover it.
	/// </summary>
	public void SetSelectDefender()
	{
		int index = 0;
		int code = 0;
		Vector3 pos = new Vector3((_currentDefenderSlot * -2.7f), 0.0f, 0.0f);
		Vector3 scale = new Vector3 ();
		foreach (GameObject obj in _defenderList.Values)
		{
			if (_currentDefenderSlot == index)
			{
				code = obj.GetComponent<BKDefender>().GetCode();
				if (_userData.SelectDefender(code) == true)
				{
					_selectDefender = obj;
				}
				else
				{
					_selectDefender = null;
				}
				scale.Set(1.0f, 1.0f, 1.0f);

				// The preview shows full health, max over max.
				_uiManager.SetHealthText(
					obj.GetComponent<BKDefender>().GetMaxHealth(), obj.GetComponent<BKDefender>().GetMaxHealth());
				_uiManager.SetRoleIcon(((BKDefenderTable)_table._defenderTable[code])._attackType);
			}
			else
				scale.Set(0.8f, 0.8f, 0.8f);

			obj.GetComponent<BKDefender>().SetActive(true);
			obj.GetComponent<BKDefender>().SetVisibleAttackRange(false);
			obj.GetComponent<BKDefender>().SetScale(scale);
			obj.GetComponent<BKDefender>().SetPosition(pos);
			pos.x+=2.7f;
			index++;
		}
		if (_selectDefender != null)
		{
			_uiManager.SetDefenderButton(true, 0, _currentDefenderSlot, _defenderList.Count, true);
			_uiManager.SetDefenderName(((BKTextTable)_textTable[((BKDefenderTable)_table._defenderTable[code])._nameTextCode])._text[(int)_userData.GetSelectedLanguage()]);
		}
		else
		{
			bool active = _userData.GetCurrentCoin() >= ((BKDefenderTable)_table._defenderTable[code])._coinPrice ? true : false;
			_uiManager.SetDefenderButton(false, ((BKDefenderTable)_table._defenderTable[code])._coinPrice, _currentDefenderSlot, _defenderList.Count, active);
			_uiManager.SetDefenderName(((BKTextTable)_textTable[((BKDefenderTable)_table._defenderTable[code])._nameTextCode])._text[(int)_userData.GetSelectedLanguage()]);
		}
	}

	/// <summary>
	/// A projectile is built from the saved defender selection, the item range bonus and the
	/// defender's facing. A null result is not tracked and the method returns false.
	/// </summary>
	private bool CreateProjectile()
	{
		bool result = true;
		GameObject obj = _characterManager.CreateProjectile(
			_userData.GetSelectDefender(), _additionalAttackRange, _selectDefender.GetComponent<BKDefender>().GetDirection());

		if (obj == null)
		{
			result = false;
			return result;
		}
		_projectileList.Add(obj);

		return result;
	}

	/// <summary>
	/// Builds a health pack from the current stage row's _healthPack value and tracks it for pickup
	/// and cleanup; returns false when none is created.
	/// </summary>
	private bool CreateHealth(BKDirection direction_ = BKDirection.BKDirection_None)
	{
		bool result = true;
		GameObject obj = _characterManager.CreateHealth(((BKStageTable)_table._stageTable [_stageTableIndex])._healthPack);

		if (obj == null)
		{
			result = false;
			return result;
		}
		_healthList.Add(obj);

		return result;
	}

	/// <summary>
	/// Builds a coin pack from the current stage row's _coinPack value and tracks it for pickup and
	/// cleanup; returns false when none is created.
	/// </summary>
	private bool CreateCoin(BKDirection direction_ = BKDirection.BKDirection_None)
	{
		bool result = true;
		GameObject obj = _characterManager.CreateCoin(((BKStageTable)_table._stageTable [_stageTableIndex])._coinPack);

		if (obj == null)
		{
			result = false;
			return result;
		}
		_coinList.Add(obj);

		return result;
	}

	/// <summary>
	/// Foes are created only during Playing. A foe that spawns after the defender has died is
	/// pulled out at once, matching the foes already on the field.
	/// </summary>
	private bool CreateFoe(int code_, float velocityMinScale_ = 1.0f, float velocityMaxScale_ = 1.0f, BKDirection direction_ = BKDirection.BKDirection_None)
	{
		bool result = true;

		if (_state != BKState.Playing)
			return false;

		GameObject obj = _characterManager.CreateFoe(code_, velocityMinScale_, velocityMaxScale_, direction_);
		if (obj == null)
		{
			result = false;
			return result;
		}

		if (_selectDefender.GetComponent<BKDefender>().GetState() == BKCharacterState.Dead)
			obj.GetComponent<BKFoe>().SetPullout();

		_foeList.Add(obj);

		return result;
	}

	/// <summary>
	/// Takes the picked-up object. The pickup sound plays whenever any pack exists. The matching
	/// pack heals by its value times _additionalhealth, truncated to an int. Example: 25 with an
	/// effect of 1.5 heals 37.
	/// </summary>
	public void GetHealthPack(GameObject health_)
	{
		if (_healthList.Count > 0)
		{
			_audioManager.PlayEnv(BKEnvAudioCode.GetHealth);

			foreach (GameObject obj in _healthList.ToList())
			{
				if (obj.GetComponent<BKHealth>().GetGameObject() == health_)
				{
					_selectDefender.GetComponent<BKDefender>().AddHealth((int)(obj.GetComponent<BKHealth>().GetHealth() * _additionalhealth));
					_uiManager.SetHealthText(
						_selectDefender.GetComponent<BKDefender>().GetHealth(), _selectDefender.GetComponent<BKDefender>().GetMaxHealth());
					obj.GetComponent<BKHealth>().CleanUp();
					Destroy(obj);
					_healthList.Remove(obj);
				}
			}
		}
	}

	/// <summary>
	/// Adds the coin amount to the saved coins and to the run's gained total, then refreshes the
	/// coin text and the buy buttons, which both depend on coins.
	/// </summary>
	public void GetCoinPack(GameObject coin_)
	{
		if (_coinList.Count > 0)
		{
			_audioManager.PlayEnv(BKEnvAudioCode.GetCoin);

			foreach (GameObject obj in _coinList.ToList())
			{
				if (obj.GetComponent<BKCoin>().GetGameObject() == coin_)
				{
					_userData.AddCurrentCoin(obj.GetComponent<BKCoin>().GetAmount());
					_resultGainedCoins += obj.GetComponent<BKCoin>().GetAmount();
					_uiManager.SetCoinText(_userData.GetCurrentCoin());
					_uiManager.SetItemButton(_table, _userData.GetCurrentCoin());
					obj.GetComponent<BKCoin>().CleanUp();
					Destroy(obj);
					_coinList.Remove(obj);
				}
			}
		}
	}

	/// <summary>
	/// A melee hit needs the defender's attack timer, read once before the loop, and the foe within
	/// melee distance. A hit that takes the foe to 0 or below adds its defeat score; among the
	/// attack methods here, only this one also adds to the saved defeat count.
	/// </summary>
	public void AttackFoe(GameObject foe_)
	{
		bool attack = _selectDefender.GetComponent<BKDefender>().AttackTime();
		foreach (GameObject obj in _foeList.ToList())
		{
			if (obj.GetComponent<BKFoe>().GetGameObject() == foe_ && attack && obj.GetComponent<BKFoe>().GetMeleeAttackDistance())
			{
				if (_selectDefender.GetComponent<BKDefender>().GetState() != BKCharacterState.Remove)
				{
					_selectDefender.GetComponent<BKDefender>().SetState(BKCharacterState.Attack);

					if (obj.GetComponent<BKFoe>().AddHealth(-_selectDefender.GetComponent<BKDefender>().GetAttackPower()) <= 0)
					{
						_currentScore += obj.GetComponent<BKFoe>().GetDefeatScore();
						_resultDefeatScore += obj.GetComponent<BKFoe>().GetDefeatScore();
						_userData.AddDefeatCount(1);
						_uiManager.SetScoreText(0, _currentScore);
					}
				}
			}
		}
	}

	/// <summary>
	/// Hits every tracked foe for three times MAX_AGENT_HEALTH, adding the defeat score of each foe
	/// that reaches 0 or below.
	/// </summary>
	public void BombFoe()
	{
		foreach (GameObject obj in _foeList.ToList())
		{
			if (obj.GetComponent<BKFoe>().AddHealth(-BKDefine.MAX_AGENT_HEALTH * 3) <= 0)
			{
				_currentScore += obj.GetComponent<BKFoe>().GetDefeatScore();
				_resultDefeatScore += obj.GetComponent<BKFoe>().GetDefeatScore();
				_uiManager.SetScoreText(0, _currentScore);
			}
		}
	}

	/// <summary>
	/// Damages the matched foe with the defender's attack power, then destroys the projectile that
	/// hit it; both lists are matched by GameObject.
	/// </summary>
	public void AttackFoeRanged(GameObject foe_, GameObject projectile_)
	{
		foreach (GameObject obj in _foeList.ToList())
		{
			if (obj.GetComponent<BKFoe>().GetGameObject() == foe_)
			{
				if (obj.GetComponent<BKFoe>().AddHealth(-_selectDefender.GetComponent<BKDefender>().GetAttackPower()) <= 0)
				{
					_currentScore += obj.GetComponent<BKFoe>().GetDefeatScore();
					_resultDefeatScore += obj.GetComponent<BKFoe>().GetDefeatScore();
					_uiManager.SetScoreText(0, _currentScore);
				}
			}
		}
		foreach (GameObject obj in _projectileList.ToList())
		{
			if (obj.GetComponent<BKProjectile>().GetGameObject() == projectile_)
			{
				obj.GetComponent<BKProjectile>().CleanUp();
				Destroy(obj);
				_projectileList.Remove(obj);
			}
		}
	}

	/// <summary>
	/// Buys the defender in the current slot when coins cover its price. SetSelectDefender can then
	/// select it, now that it is owned.
	/// </summary>
	public void BuyDefender()
	{
		if (_userData.GetCurrentCoin() >= _defenderList[_currentDefenderSlot].GetComponent<BKDefender>().GetCoinPrice())
		{
			_userData.AddCurrentCoin (-_defenderList[_currentDefenderSlot].GetComponent<BKDefender> ().GetCoinPrice ());
			_uiManager.SetCoinText (_userData.GetCurrentCoin());
			_uiManager.SetItemButton (_table, _userData.GetCurrentCoin());
			_userData.AcquireDefender (_defenderList [_currentDefenderSlot].GetComponent<BKDefender> ().GetCode ());
			SetSelectDefender ();

			//score reporting && achievement
			if (_userData.GetBuyDefenderCount()>=_achievementStep[3][1])
				((PlayGamesPlatform)Social.Active).IncrementAchievement(_leaderBoardID[3], 5, OnReportProgressAnimalFriendsResult);
		}
	}

	/// <summary>
	/// Leaves the result panel for Ready and plays a rewarded video if one is ready. The Complete,
	/// Skip and Fail callbacks below each restart the Ready music.
	/// </summary>
	public void PlayAds()
	{
		_uiManager.EnableResultPanel(false, null);

		_state = BKState.Ready;

		if (UnityAdsHelper.IsReady("rewardedVideoZone"))
		{
			UnityAdsHelper.ShowAd("rewardedVideoZone", CompleteAdsRewardedPlacement, SkipAdsRewardedPlacement, FailAdsRewardedPlacement);
		}
	}

	/// <summary>
	/// Leaves the result panel for Ready. With ads allowed, the banner is shown, and a loaded
	/// interstitial is shown one time in three, since Random.Range(0, 3) returns 0, 1 or 2. If a
	/// loaded interstitial is not picked, the Ready music restarts here; a shown one restarts it on
	/// close in HandleAdClosedInterstitial.
	/// </summary>
	public void SkipAds()
	{
		_uiManager.EnableResultPanel(false, null);
		if (!_userData.GetNoBannerAds () && _adMobBanner != null)
			_adMobBanner.Show ();
		if (!_userData.GetNoBannerAds () && _adMobInterstitial != null && _adMobInterstitial.IsLoaded ())
		{
			if (UnityEngine.Random.Range (0, 3) == 0)
				_adMobInterstitial.Show ();
			else
			{
				_audioManager.PlayBGM (BKBGMCode.Ready);
			}
		}
		_state = BKState.Ready;
	}

	/// <summary>
	/// Grants _adRewardCoinCount coins, refreshes every coin-priced control and saves.
	/// </summary>
	public void CompleteAdsRewardedPlacement()
	{
		_userData.AddCurrentCoin (_adRewardCoinCount);
		_uiManager.SetCoinText (_userData.GetCurrentCoin());
		_uiManager.SetItemButton (_table, _userData.GetCurrentCoin());
		SetSelectDefender();
		_userData.SaveXmlFile();
		_audioManager.PlayBGM (BKBGMCode.Ready);
	}

	public void SkipAdsRewardedPlacement()
	{
		_audioManager.PlayBGM (BKBGMCode.Ready);
	}

	public void FailAdsRewardedPlacement()
	{
		_audioManager.PlayBGM(BKBGMCode.Ready);
	}

	/// <summary>
	/// Toggles whether an owned item is used in the next run. Selecting a third item is refused
	/// while two are selected. An item with no stock is forced to unselected instead. Saves after a
	/// toggle.
	/// </summary>
	public void SelectItem(int itemCode_)
	{
		BKSaveItem item = _userData.GetItem (itemCode_);

		if (item == null)
			return;
		if (!item._selected)
		{
			if (_userData.GetSelectItemCount () >= 2)
				return;
		}
		if(item._count<=0)
		{
			_userData.SelectItem(itemCode_, false);
			return;
		}
		// active
		bool active = _userData.GetCurrentCoin() >= ((BKItemTable)_table._itemTable[itemCode_])._coinPrice ? true : false;

		_userData.SelectItem(itemCode_, !item._selected);
		_uiManager.SetItem(itemCode_, item._selected, ((BKItemTable)_table._itemTable[itemCode_])._coinPrice, item._count, active);

		_userData.SaveXmlFile();
	}

	/// <summary>
	/// Buys one unit at its coin price, refreshes the item, coin, button and defender price states
	/// that depend on the coin total, then saves.
	/// </summary>
	public void BuyItem(int itemCode_)
	{
		if (_userData.GetCurrentCoin() >= ((BKItemTable)_table._itemTable[itemCode_])._coinPrice)
		{
			_userData.AddCurrentCoin (-((BKItemTable)_table._itemTable[itemCode_])._coinPrice);
			_userData.AddItem (itemCode_, 1);
			BKSaveItem item = _userData.GetItem (itemCode_);
			_uiManager.SetCoinText (_userData.GetCurrentCoin());

			// active
			bool active = _userData.GetCurrentCoin() >= ((BKItemTable)_table._itemTable[itemCode_])._coinPrice ? true : false;

			_uiManager.SetItem(itemCode_, item._selected, ((BKItemTable)_table._itemTable[itemCode_])._coinPrice, item._count, active);
			_uiManager.SetItemButton (_table, _userData.GetCurrentCoin());
			SetSelectDefender();
			_userData.SaveXmlFile();
		}
	}

	/// <summary>
	/// Adds coins and refreshes the displays without saving; PurchaseCoinPackage saves afterwards.
	/// </summary>
	public void PurchaseCoins(int coinAmount_)
	{
		_userData.AddCurrentCoin (coinAmount_);
		_uiManager.SetCoinText (_userData.GetCurrentCoin());
		_uiManager.SetItemButton (_table, _userData.GetCurrentCoin());
		SetSelectDefender();
	}

	/// <summary>
	/// Maps package index 0..4 to a coin amount. Any other index adds 0 coins but still records the
	/// package count. The method then saves, calls SendUserDataToServer when the local user is
	/// authenticated, and closes the store.
	/// </summary>
	public void PurchaseCoinPackage(int packageIndex_)
	{
		int coinAmount_ = 0;

		if (packageIndex_ == 0)
		{
			coinAmount_ = 230;
		}
		else if (packageIndex_ == 1)
		{
			coinAmount_ = 1270;
		}
		else if (packageIndex_ == 2)
		{
			coinAmount_ = 2760;
		}
		else if (packageIndex_ == 3)
		{
			coinAmount_ = 5980;
		}
		else if (packageIndex_ == 4)
		{
			coinAmount_ = 17250;
		}
		
		PurchaseCoins (coinAmount_);
		_userData.AddBuyPackageCount (packageIndex_, 1);
		if (_adMobBanner != null)
			_adMobBanner.Hide ();
		_userData.SaveXmlFile ();

		if (Social.localUser.authenticated)
		{
			_userData.SendUserDataToServer();
		}

		ShowStore (false);
	}

	/// <summary>
	/// Uses the item in slot indexCode_; an item already used, or a failed Use, does nothing. A
	/// slow item multiplies every foe's velocity by its factor and stores the factor, which also
	/// scales new spawns until FixedUpdate restores it. A bomb item hits all foes through BombFoe.
	/// </summary>
	public void UseItem(int indexCode_)
	{
		if (_selectItem [indexCode_].IsUsed())
			return;

		_audioManager.PlayEffect (BKUIAudioCode.Click);

		if (!_selectItem [indexCode_].Use())
			return;
		if (_selectItem [indexCode_].GetTableData ()._slow > 0.0f)
		{
			_slowFoeMovement = _selectItem [indexCode_].GetTableData ()._slow;
			foreach (GameObject foe in _foeList)
			{
				foe.GetComponent<BKFoe>().SetVelocity(foe.GetComponent<BKFoe>().GetVelocity() * _slowFoeMovement);
			}
		}

		if (_selectItem [indexCode_].GetTableData ()._bomb > 0)
		{
			BombFoe ();
		}
	}

	/// <summary>
	/// Applies passive effects at run start. Armor multiplies max health, truncated to an int, then
	/// adds MAX_AGENT_HEALTH to current health; example: max 100 with armor 1.5 becomes 150. The
	/// range and health-pack effects are stored for CreateProjectile and GetHealthPack, and a later
	/// item of the same kind replaces the stored value rather than adding to it.
	/// </summary>
	public void ApplyItem(BKItem item_)
	{
		if (item_.GetTableData ()._armor > 0.0f)
		{
			_selectDefender.GetComponent<BKDefender> ().SetMaxHealth ((int)(_selectDefender.GetComponent<BKDefender> ().GetMaxHealth () * item_.GetTableData ()._armor));
			_selectDefender.GetComponent<BKDefender> ().AddHealth (BKDefine.MAX_AGENT_HEALTH);
		}
		if (item_.GetTableData ()._additionalAttackRange > 0.0f)
		{
			_additionalAttackRange = item_.GetTableData()._additionalAttackRange;
			_selectDefender.GetComponent<BKDefender> ().SetAttackRange (_additionalAttackRange);
		}
		if (item_.GetTableData ()._additionalHealthEffect > 0.0f)
		{
			_additionalhealth = item_.GetTableData()._additionalHealthEffect;
		}
	}

	public void SetStoreItemPrice(UnityEngine.Purchasing.Product product_)
	{
		_uiManager.SetStoreItemPrice (product_);
	}

	/// <summary>
	/// Each time the store is toggled, the buy buttons are set from the local user's authentication
	/// state.
	/// </summary>
	public void ShowStore(bool visible_)
	{
		_uiManager.SetStoreItemBuyButtom(Social.localUser.authenticated);
		_uiManager._storePanel.gameObject.SetActive (visible_);
	}

	/// <summary>
	/// Passes true to SetOptionFacebookLogin when not logged in and false when logged in;
	/// LoginFacebook and OnLoginCallback follow the same rule.
	/// </summary>
	public void OpenOption()
	{
		_uiManager.EnableOptionPanel(true);

		if (FB.IsLoggedIn)
			_uiManager.SetOptionFacebookLogin(false, (int)_userData.GetSelectedLanguage());
		else
			_uiManager.SetOptionFacebookLogin(true, (int)_userData.GetSelectedLanguage());
	}

	public void CloseOption()
	{
		_uiManager.EnableOptionPanel(false);
	}

	/// <summary>
	/// Flips the saved BGM flag, then sets the index 1 image and panel and the music output from
	/// the new value.
	/// </summary>
	public void ToggleBGM()
	{
		_userData.SetBGMEnable(!_userData.GetBGMEnable());
		_uiManager._optionBGMImage[1].enabled = !(_userData.GetBGMEnable());
		_uiManager._optionBGMPanel[1].gameObject.SetActive(!_userData.GetBGMEnable());
		_audioManager.EnableBGMAudio(_userData.GetBGMEnable());
	}

	public void ToggleSound()
	{
		_userData.SetSoundEnable(!_userData.GetSoundEnable());
		_uiManager._optionSoundImage[1].enabled = !(_userData.GetSoundEnable());
		_uiManager._optionSoundPanel[1].gameObject.SetActive(!_userData.GetSoundEnable());
		_audioManager.EnableEffectAudio(_userData.GetSoundEnable());
	}

	public void ShowLanguageSelect(bool visible_)
	{
		_uiManager._languagePanel.gameObject.SetActive(visible_);
	}

	/// <summary>
	/// Does nothing if the language is already selected. Otherwise it saves the new language,
	/// localizes the UI again, reloads the current defender's name from the text table and closes
	/// the language panel.
	/// </summary>
	public void ChangeLocalizationText(int languageCode_)
	{
		if (languageCode_ == (int)_userData.GetSelectedLanguage())
			return;

		_userData.SetSelectedLanguage((BKLanguage)languageCode_);
		_uiManager.ChangeLocalizationText (languageCode_, !FB.IsLoggedIn);
		_uiManager.SetDefenderName (((BKTextTable)_textTable [((BKDefenderTable)_table._defenderTable [_defenderList[_currentDefenderSlot].GetComponent<BKDefender> ().GetCode ()])._nameTextCode])._text [(int)_userData.GetSelectedLanguage ()]);
		ShowLanguageSelect (false);
	}

	public void ShowGuide(bool visible_)
	{
		_uiManager._guidePanel.gameObject.SetActive(visible_);
	}

	public void ShowUpdateNote(bool visible_)
	{
		_uiManager._updateNotePanel.gameObject.SetActive(visible_);
	}

	public void ShowCredit(bool visible_)
	{
		_uiManager._creditPanel.gameObject.SetActive(visible_);
	}

	public void LinkRate()
	{
		Application.OpenURL("market://details?id=com.PelraTo.Blocking");
	}

	public void LinkAlienVsAnimal()
	{
		Application.OpenURL("http://www.facebook.com/AlienVsAnimal");
	}

	public void LinkPelraTo()
	{
		Application.OpenURL("http://www.pelrato.example");
	}

	/// <summary>
	/// Toggles Facebook login. A logout updates the button at once; a login asks for publish
	/// permission and leaves the button update to OnLoginCallback.
	/// </summary>
	public void LoginFacebook()
	{
		if (FB.IsLoggedIn)
		{
			FB.LogOut ();
			_uiManager.SetOptionFacebookLogin(true, (int)_userData.GetSelectedLanguage());
		}
		else
		{
			var perms = new List<string>(){"publish_actions"};
			FB.LogInWithPublishPermissions(perms, OnLoginCallback);
		}
	}

	/// <summary>
	/// Moves one slot left, clamped at 0, and lays out the row again.
	/// </summary>
	public void SelectDefenderLeft()
	{
		_currentDefenderSlot--;
		if (_currentDefenderSlot < 0)
			_currentDefenderSlot = 0;
		SetSelectDefender();
	}

	/// <summary>
	/// Moves one slot right, clamped at Count - 1, and lays out the row again.
	/// </summary>
	public void SelectDefenderRight()
	{
		_currentDefenderSlot++;
		if (_currentDefenderSlot >= _defenderList.Count)
			_currentDefenderSlot = _defenderList.Count - 1;
		SetSelectDefender();
	}

	/// <summary>
	/// Opens the share panel when logged in. Otherwise it starts the same login as LoginFacebook,
	/// and the panel stays closed.
	/// </summary>
	public void OpenFeedFacebook()
	{
		if (FB.IsLoggedIn)
		{
			_uiManager.EnableFeedPanel (true);
		}
		else
		{
			var perms = new List<string>(){"publish_actions"};
			FB.LogInWithPublishPermissions(perms, OnLoginCallback);
		}
	}

	public void CloseFeedFacebook()
	{
		_uiManager.EnableFeedPanel (false);
	}

	/// <summary>
	/// Maps a package index to a store product key and asks the IAP helper to buy it; no coins are
	/// added here.
	/// </summary>
	public void BuyCoinPackage(int coinPackage_)
	{
		string productKey = null;
		if (coinPackage_ == 0)
		{
			productKey = "blocking.coin_pack_0";
		}
		else if (coinPackage_ == 1)
		{
			productKey = "blocking.coin_pack_1";
		}
		else if (coinPackage_ == 2)
		{
			productKey = "blocking.coin_pack_2";
		}
		else if (coinPackage_ == 3)
		{
			productKey = "blocking.coin_pack_3";
		}
		else if (coinPackage_ == 4)
		{
			productKey = "blocking.coin_pack_4";
		}
		
		_iapHelper.BuyProduct (productKey);
	}

	public void FeedFacebook(string message_)
	{
		_uiManager.EnableFeedPanel (false);
	}

	/// <summary>
	/// Waits for the end of the frame so the finished frame, with the result panel, is what
	/// ReadPixels reads. The region is 950 by 1000 units of the canvas reference resolution,
	/// centred horizontally and offset 690 units vertically, scaled to the screen. Example: a 1080
	/// by 1920 reference on a 1080 by 1920 screen gives a 950 by 1000 rect at x 65, y 690. Only the
	/// PNG bytes are kept; the texture is destroyed.
	/// </summary>
	IEnumerator TakeScreenshot()
	{
		yield return new WaitForEndOfFrame();

		CanvasScaler canvasScaler = _uiManager._uiRoot.GetComponent<CanvasScaler> ();

		int resultScreenWidth = (int)(Screen.width * (950.0f / canvasScaler.referenceResolution.x));
		int resultScreenHeight = (int)(Screen.height * (1000.0f / canvasScaler.referenceResolution.y));
		int resultScreenLeft = (Screen.width - resultScreenWidth)/2;
		int resultScreenTop = (int)(Screen.height * (690.0f / canvasScaler.referenceResolution.y));

		Texture2D tex = new Texture2D (resultScreenWidth, resultScreenHeight, TextureFormat.RGB24, false);
		// Read screen contents into the texture
		tex.ReadPixels(new Rect(resultScreenLeft, resultScreenTop, resultScreenWidth, resultScreenHeight), 0, 0);
		tex.Apply();

		_screenshot = tex.EncodeToPNG();
		Destroy(tex);
	}
		
	/// <summary>
	/// Uploads the last captured PNG, with the message, to the user's Facebook photos through
	/// FB.API, then closes the share panel without waiting for FeedCallback.
	/// </summary>
	public void PostScreenshot(string message_)
	{
		WWWForm wwwForm = new WWWForm ();
		wwwForm.AddBinaryData ("image", _screenshot, "blocking.png");
		wwwForm.AddField ("message", message_);
		FB.API ("me/photos", HttpMethod.POST, FeedCallback, wwwForm);

		_uiManager.EnableFeedPanel (false);
	}

	/// <summary>
	/// Sets the login button from FB.IsLoggedIn once the login attempt finishes, whether it
	/// succeeded or not.
	/// </summary>
	void OnLoginCallback(IResult result_)
	{
		if (FB.IsLoggedIn)
		{
			_uiManager.SetOptionFacebookLogin(false, (int)_userData.GetSelectedLanguage());
		}
		else
		{
			_uiManager.SetOptionFacebookLogin(true, (int)_userData.GetSelectedLanguage());
		}
	}

	void FeedCallback(IResult result_)
	{
	}

	void OnReportScoreHighScoreResult (bool success_)
	{
		if (success_)
		{
		}
		else
		{
		}
	}

	void OnReportScoreMaxStageResult (bool success_)
	{
		if (success_)
		{
		}
		else
		{
		}
	}

	void OnReportProgressAlienSlayerResult (bool success_)
	{
		if (success_)
		{
		}
		else
		{
		}
	}

	void OnReportProgressAnimalTimesResult (bool success_)
	{
		if (success_)
		{
		}
		else
		{
		}
	}

	void OnReportProgressCoinCollectorResult (bool success_)
	{
		if (success_)
		{
		}
		else
		{
		}
	}

	void OnReportProgressAnimalFriendsResult (bool success_)
	{
		if (success_)
		{
		}
		else
		{
		}
	}

	void OnReportProgressUsefulThingsResult (bool success_)
	{
		if (success_)
		{
		}
		else
		{
		}
	}

	/// <summary>
	/// Shows the banner only if it finishes loading while in Ready. A load that finishes in another
	/// state leaves the banner hidden until SkipAds calls Show.
	/// </summary>
	void HandleAdLoadedBanner(object sender, EventArgs args)
	{
		if (_state == BKState.Ready)
		{
			if (!_userData.GetNoBannerAds () && _adMobBanner != null)
				_adMobBanner.Show ();
		}
	}

	/// <summary>
	/// A failed banner load hides the banner view.
	/// </summary>
	void HandleAdFailedToLoadBanner(object sender, AdFailedToLoadEventArgs args)
	{
		if (_adMobBanner != null)
			_adMobBanner.Hide ();
	}

	void HandleAdOpenedBanner(object sender, EventArgs args)
	{
	}

	void HandleAdClosedBanner(object sender, EventArgs args)
	{
	}

	void HandleAdLeftApplicationBanner(object sender, EventArgs args)
	{
	}

	void HandleAdLoadedInterstitial(object sender, EventArgs args)
	{
		if (_state == BKState.Ready)
		{
			if (!_userData.GetNoBannerAds () && _adMobInterstitial != null)
			{
			}
		}
	}

	void HandleAdFailedToLoadInterstitial(object sender, AdFailedToLoadEventArgs args)
	{
	}

	void HandleAdOpenedInterstitial(object sender, EventArgs args)
	{
	}

	/// <summary>
	/// Restarts the Ready music when an interstitial closes.
	/// </summary>
	void HandleAdClosedInterstitial(object sender, EventArgs args)
	{
		_audioManager.PlayBGM (BKBGMCode.Ready);
	}

	void HandleAdLeftApplicationInterstitial(object sender, EventArgs args)
	{
	}

	public void ToggleLogText()
	{
		_uiManager.ToggleLogText();
	}
}
