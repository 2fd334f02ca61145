/*
 * Drives the game's uGUI screens by holding scene references to panels, texts, buttons and images,
 * and exposing setters that other code calls to show, hide and fill them. Initialize must run
 * before most other calls, because it derives the main panel's size, takes the UFO material, the
 * shared text table and the BKUIHandler that every click listener forwards to. FixedUpdate runs
 * two fixed-time timers: a blinking subtitle and a UFO frame animation, switched by
 * EnableScenarioPanel and ShowUFOAnimation. Item methods find entries by GameObject names that
 * InitializeItemList sets to item codes. ChangeLocalizationText fills labels and fonts by language
 * code, then re-centres title and icon pairs.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Public fields are serialized and assigned in the scene; nothing here looks them up, so an
/// unassigned one fails on its first use. Private fields hold layout values and animation state
/// that Initialize, FixedUpdate and the setters compute at run time.
/// </summary>
public class BKUIManager : MonoBehaviour
{
	//----------------------------------------------------------------------------------------------------
	//
	// Property
	//
	//----------------------------------------------------------------------------------------------------
	#region Property

	public GameObject _uiRoot               = null;

	//Logo Panel
	public GameObject _logoPanel            = null;

	//Play Screen Panel
	public GameObject _scenarioPanel        = null;
	/// <summary>
	/// Blinked on and off by FixedUpdate while _visibleSubTitle is set.
	/// </summary>
	public Text _scenarioSubText            = null;
	/// <summary>
	/// Fixed time of the last blink toggle, compared with Time.fixedTime so the toggle happens
	/// every 0.25 seconds.
	/// </summary>
	private float _subTitleTime             = 0f;
	/// <summary>
	/// Starts true, so the subtitle blinks from the first fixed step until
	/// EnableScenarioPanel(false) clears it.
	/// </summary>
	private bool  _visibleSubTitle          = true;
	public  GameObject _mainPanel           = null;
	/// <summary>
	/// Height in canvas reference units left below the square play area, computed in Initialize;
	/// half of it is the height of each direction button.
	/// </summary>
	private float _mainPanelHeight          = 0f;
	/// <summary>
	/// Set to the reference width, so the play area is treated as a square of that side;
	/// SetStageStart anchors the main panel at its negative.
	/// </summary>
	private float _playScreenHeight         = 0f;
	/// <summary>
	/// World y of the main panel after Initialize lifts it by the ads panel height.
	/// </summary>
	private float _mainPanelY               = 0f;
	public  Text _currentCoin               = null;
	public  GameObject _scorePanel          = null;
	/// <summary>
	/// _scoreTitle and _scoreText are indexed by BKStageScore values; SetScoreText accepts only
	/// indices 0 to 2.
	/// </summary>
	public  Text[] _scoreTitle              = null;
	public  Text[] _scoreText               = null;
	public  GameObject _stagePanel          = null;
	public  Image  _stageBarImage           = null;
	public  Text _currentStage              = null;
	public  Text _stageScoreText            = null;
	public  GameObject _stageHighScorePanel = null;
	public  Text _stageHighScoreTitle       = null;
	public  Text _stageHighScoreText        = null;
	public  GameObject _itemPanel           = null;
	/// <summary>
	/// InitializeItemList renames each entry to its item code, so SetItem and
	/// VisibleItemDescription can find an entry by parsing its name.
	/// </summary>
	public  GameObject[] _itemList          = null;
	public  GameObject _defenderPanel       = null;
	public  Text _defenderNameText          = null;
	/// <summary>
	/// Entries 0 and 1 are the two scroll arrows; SetDefenderButton hides 0 on the first slot and 1
	/// on the last.
	/// </summary>
	public  Button[] _selectScrollButton    = null;
	public  Text _currentHealth             = null;
	public  Image  _healthBarImage          = null;
	/// <summary>
	/// Indexed by BKDefender.BKDefenderAttackType cast to int; SetRoleIcon shows at most one of
	/// them.
	/// </summary>
	public  Image[] _roleImage              = null;
	public  GameObject _itemSlotPanel       = null;
	/// <summary>
	/// Indexed by BKStageSlot values; SetSlotItem fills one slot or hides both.
	/// </summary>
	public  Button[] _slotButton            = null;
	public  Image[] _slotCoolTimeImage      = null;
	public  GameObject _controlPanel        = null;
	/// <summary>
	/// Indexed by BKDirection values, like the two image arrays below; Initialize sizes four of
	/// these buttons.
	/// </summary>
	public  Button[] _dirButton             = null;
	public  GameObject[] _normalButtonImage = null;
	/// <summary>
	/// SetDirectionButton turns all of these off and then one on, so only one pressed image shows
	/// at a time.
	/// </summary>
	public  GameObject[] _pressButtonImage  = null;
	public  Text _startButtonTitle          = null;
	public  Button _startButton             = null;
	public  Text _buyButtonTitle            = null;
	public  Button _buyButton               = null;
    public  Text _buyCoinText               = null;
	public  Button _achievementButton       = null;
	public  Button _optionButton            = null;
	public  Button _rankingButton           = null;
	public  Button _pauseButton             = null;
	public  Button _buyCoinButton           = null;
	public  GameObject _descDefenderPanel   = null;
	public  Text _descDefenderText          = null;
	public  GameObject _descItemPanel       = null;
	public  Text _descItemText              = null;
	public  GameObject _AdsPanel            = null;

	//Result
	public  GameObject _resultPanel              = null;
	public  Image  _resultDefenderImage          = null;
	public  Text[] _resultScoreText              = null;
	public  Text _resultGainedCoinsText          = null;
	public  Text _resultTopTitle                 = null;
	public  Text _resultDefeatScoreTitle         = null;
	public  Text _resultStageScoreTitle          = null;
	public  Text _resultTotalScoreTitle          = null;
	public  Text _resultGainedCoinsTitle         = null;
	public  Text _resultAdsButtonTitle           = null;
	public  Text _resultAdsCoinText              = null;
	public  Text _resultFacebookButtonTitle      = null;

	//Feed
	public  GameObject _feedPanel = null;
	public  InputField _feedInput = null;
	public  Button _feedPost      = null;
	public  Image  _feedTopIcon   = null;
	public  Text _feedTopTitle    = null;
	public  Text _feedDescText    = null;
	public  Text _feedPostTitle   = null;
	public  Text _feedCancelTitle = null;

	//Store
	public  GameObject _storePanel         = null;
	public  Image  _storeTopIcon           = null;
	public  Text _storeTopTitle            = null;
	/// <summary>
	/// Indexed by BKStoreItem values; the descriptions are written by ChangeLocalizationText.
	/// </summary>
	public  Text[] _storeCoinDescText      = null;
	/// <summary>
	/// Text comes from SetStoreItemPrice, keyed by product id; only the font is set during
	/// localization.
	/// </summary>
	public  Text[] _storeCoinBuyPriceText  = null;
	public  Button[] _storeCoinBuyButton   = null;
	
	//Option
	public  GameObject   _optionPanel             = null;
	public  GameObject[] _optionBGMPanel          = null;
	public  Image[] _optionBGMImage               = null;
	public  GameObject[] _optionSoundPanel        = null;
	public  Image[] _optionSoundImage             = null;
	public  Button _optionCreditButton            = null;
	public  Button _optionFBButton                = null;
	public  Image  _optionTopIcon                 = null;
	public  Text _optionTopTitle                  = null;
	public  Text _optionEffectTitle               = null;
	public  Text _optionEffectOnButtonTitle       = null;
	public  Text _optionEffectOffButtonTitle      = null;
	public  Text _optionMusicTitle                = null;
	public  Text _optionMusicOnButtonTitle        = null;
	public  Text _optionMusicOffButtonTitle       = null;
	public  Text _optionSelectedLanguageButtonTitle = null;
	public  Text _optionGuideButtonTitle          = null;
	public  Text _optionUpdateNoteButtonTitle     = null;
	public  Text _optionCreditButtonTitle         = null;
	public  Text _optionRateButtonTitle           = null;
	public  Text _optionAvsATitle                 = null;
	public  Text _optionPurPlayButtonTitle        = null;
	public  Text _optionFacebookLoginButtonTitle  = null;
	public  Text _optionVersionText               = null;

	//Language
	public  GameObject _languagePanel = null;
	public  Image  _languageTopIcon   = null;
	public  Text _languageTopTitle    = null;

	//Guide
	public  GameObject _guidePanel = null;
	public  Text _guideTopTitle    = null;

	//UpdateNote
	public  GameObject _updateNotePanel = null;
	public  Text _updateNoteTopTitle    = null;

	//Credit
	public  GameObject _creditPanel = null;
	public  Text _creditTopTitle    = null;

	// UFO Animation
	public GameObject _ufo             = null;
	/// <summary>
	/// Played in order by FixedUpdate; the animation stops on the last frame instead of looping.
	/// </summary>
	public  Texture[] _ufoAniTexture   = null;
	/// <summary>
	/// Material instance taken from the renderer in Initialize; swapping its main texture shows a
	/// frame, so ShowUFOAnimation before Initialize fails.
	/// </summary>
	private  Material _ufoMat          = null;
	/// <summary>
	/// Fixed time when the last frame was shown; FixedUpdate moves on once more than 0.05 seconds
	/// have passed.
	/// </summary>
	private float     _ufoAniTime      = 0f;
	/// <summary>
	/// Index of the next frame to show, reset to 0 by ShowUFOAnimation.
	/// </summary>
	private int       _ufoAniIndex     = 0;
	/// <summary>
	/// Gates frame advancing in FixedUpdate; set only through ShowUFOAnimation.
	/// </summary>
	private bool      _visibleUFO      = false;

	// Text
	private System.Collections.Hashtable _textTable = null;
	/// <summary>
	/// Indexed by the same language code as each text entry's _text array, so it needs one font for
	/// every language code passed in.
	/// </summary>
	public Font[]                        _textFont  = null;

	//ItemDescription
	private float[] _descItemXPosition = null;

	// Log
	public GameObject _logPanel  = null;
	public GameObject _logObject = null;
	public Text _logText         = null;
	#endregion

	//----------------------------------------------------------------------------------------------------
	//
	// Handler
	//
	//----------------------------------------------------------------------------------------------------
	#region Handler

	private BKUIHandler _uiHandler = null;

	#endregion

    /// <summary>
    /// Shows the logo panel and hides the log panel at start; ToggleLogText can bring the log panel
    /// back.
    /// </summary>
    void Start()
    {
		_logoPanel.SetActive(true);
		_logPanel.SetActive(false);
    }

	void FixedUpdate() 
	{
		// Toggles the subtitle once at least 0.25 s of fixed time has passed, giving 0.25 s on and
		// 0.25 s off. activeInHierarchy is read, so if a parent is inactive the next toggle turns
		// the subtitle on.
		if(_visibleSubTitle && (_subTitleTime + 0.25f) <= Time.fixedTime)
		{
			_scenarioSubText.gameObject.SetActive(!_scenarioSubText.gameObject.activeInHierarchy);

			_subTitleTime = Time.fixedTime;
		}

		// Shows the frame at the current index, then advances the index unless it is already on
		// the last one. With 10 frames the index climbs to 9, after which frame 9 is set again
		// every 0.05 s.
		if(_visibleUFO && (_ufoAniTime + 0.05f) < Time.fixedTime)
		{
			_ufoMat.mainTexture = _ufoAniTexture[_ufoAniIndex];

			if(_ufoAniIndex < (_ufoAniTexture.Length - 1))
			{
				_ufoAniIndex++;
			}

			_ufoAniTime = Time.fixedTime;
		}
	}

	//----------------------------------------------------------------------------------------------------
	//
	// Function
	//
	//----------------------------------------------------------------------------------------------------
	#region Function

	// Initialize
	public bool Initialize()
	{
		// Set Main Panel Height
		CanvasScaler scaler = _uiRoot.GetComponent<CanvasScaler>();
		// The screen height is converted to reference units through the width ratio, then the
		// square play area is subtracted. With a reference width of 1080 and a 720×1280 screen:
		// 1280 × 1.5 − 1080 = 840.
		RectTransform rectMainPanel  = _mainPanel.GetComponent<RectTransform>();
		_mainPanelHeight             = Screen.height * (scaler.referenceResolution.x / Screen.width) - scaler.referenceResolution.x;
		_playScreenHeight            = scaler.referenceResolution.x;
		Vector2 mainPanelSize        = new Vector2(rectMainPanel.sizeDelta.x, _mainPanelHeight);
		rectMainPanel.sizeDelta      = mainPanelSize;

		// Moves the main panel up by the ads panel's rect height, keeping its x and z, so the ads
		// panel has room below it.
		RectTransform rectAdsPanel = _AdsPanel.GetComponent<RectTransform>();
		_mainPanelY             = rectMainPanel.transform.position.y + rectAdsPanel.rect.height;
		Vector3 mainPanelPos    = new Vector3(rectMainPanel.transform.position.x, _mainPanelY, rectMainPanel.transform.position.z);
		rectMainPanel.transform.position = mainPanelPos;

		// Set Dir Button Size
		Vector2 dirButtonSize             = new Vector2(scaler.referenceResolution.x * 0.5f, _mainPanelHeight * 0.5f);
		// Every direction button gets half the reference width and half the main panel height,
		// four equal quarters in size; with the numbers above, each is 540 × 420.
		RectTransform rectLeftDirButton   = _dirButton[(int)BKDirection.LeftTop].GetComponent<RectTransform>();
		RectTransform rectUpDirButton     = _dirButton[(int)BKDirection.RightTop].GetComponent<RectTransform>();
		RectTransform rectRightDirButton  = _dirButton[(int)BKDirection.RightBottom].GetComponent<RectTransform>();
		RectTransform rectDownDirButton   = _dirButton[(int)BKDirection.LeftBottom].GetComponent<RectTransform>();
		rectLeftDirButton.sizeDelta  = dirButtonSize;
		rectUpDirButton.sizeDelta    = dirButtonSize;
		rectRightDirButton.sizeDelta = dirButtonSize;
		rectDownDirButton.sizeDelta  = dirButtonSize;

		// UFO
		_ufoMat = _ufo.GetComponent<Renderer>().material;

		// Text
		_textTable = GameObject.FindObjectOfType<BKTable>()._textTable;

		// Item Description
		_descItemXPosition = new float[(int)BKItemCode.BKItemCode_Max];
		// Offsets for the item description popup, stored at each item code's slot;
		// VisibleItemDescription adds 540 to the entry it picks.
		_descItemXPosition[(int)BKItemCode.BKItemCode_Laser]  = -384f;
		_descItemXPosition[(int)BKItemCode.BKItemCode_Sonic]  = -187f;
		_descItemXPosition[(int)BKItemCode.BKItemCode_Recover] = 20f;
		_descItemXPosition[(int)BKItemCode.BKItemCode_Block]   = 166f;
		_descItemXPosition[(int)BKItemCode.BKItemCode_Bomb]    = 370f;

		// Each listener added in this class reads this field when its click happens, so clicks
		// before Initialize would reach a null handler.
		_uiHandler = GameObject.FindObjectOfType<BKUIHandler>();

		// Application.version is the version string of the built player.
		_optionVersionText.text = "Ver. " + Application.version;

		// Returns true on every path; a missing reference or component throws rather than
		// returning false.
		return true;
	}
	// CleanUp
	public void CleanUp()
	{}

	// EnableLogoPanel
	public void EnableLogoPanel(bool enable_)
	{
		_logoPanel.SetActive(enable_);
	}

	// EnableScenarioPanel
	public void EnableScenarioPanel(bool enable_)
	{
		// Also starts or stops the blink in FixedUpdate. The blink timer is not reset, so after a
		// long pause the first toggle comes on the next fixed step.
		if(enable_)
		{
			_visibleSubTitle = true;
		}
		else
		{
			_visibleSubTitle = false;
		}

		_scenarioPanel.SetActive(enable_);
	}

	// VisibleDefenderDescription
	public void VisibleDefenderDescription(bool visible_, string text_)
	{
		if(visible_)
		{
			_descDefenderPanel.gameObject.SetActive(true);
			_descDefenderText.text = text_;
		}
		else
		{
			// Clearing the text on hide keeps the old description from flashing when the panel
			// next opens.
			_descDefenderPanel.gameObject.SetActive(false);
			_descDefenderText.text = string.Empty;
		}
	}

	// VisibleItemDescription
	public void VisibleItemDescription(bool visible_, int itemCode_, string text_)
	{
		if(visible_)
		{
			// Finds the list position whose name equals the code. Convert.ToInt32 throws on a name
			// that is not a number, so InitializeItemList must have run. With no match the index
			// stays 0; with several matches the last wins.
			int index = 0;
			for(int i=0; i<_itemList.Length; i++)
			{
				int code = Convert.ToInt32(_itemList[i].name);
				if(code == itemCode_)
				{
					index = i;
				}
			}

			Vector3 descPos = _descItemPanel.transform.localPosition;
			// The list position, not the item code, selects the offset; an entry of −187 gives a
			// local x of 353.
			descPos.x       = _descItemXPosition[index] + 540f;
			_descItemPanel.transform.localPosition = descPos;
			_descItemPanel.gameObject.SetActive(true);
			_descItemText.text = text_;
		}
		else
		{
			_descItemPanel.gameObject.SetActive(false);
			_descItemText.text = string.Empty;
		}
	}

	// Result
	public void EnableResultPanel(bool enable_, string defenderImageName_ = null)
	{
		// A null name keeps the previous defender sprite. Otherwise the texture is loaded from a
		// Resources folder and wrapped in a sprite covering the whole texture; Resources.Load
		// returns null for a missing asset, and reading its width then throws.
		if(defenderImageName_ != null)
		{
			Texture2D texture = Resources.Load<Texture2D>(defenderImageName_);
			Rect rect = new Rect(0, 0, texture.width, texture.height);
			Vector2 pivot = new Vector2(texture.width / 2f, texture.height / 2f);
			_resultDefenderImage.sprite = Sprite.Create(texture, rect, pivot);
		}
		
		_resultPanel.SetActive(enable_);
	}

	// Feed
	public void EnableFeedPanel(bool enable_)
	{
		// Clearing first keeps a single listener across repeated calls. The input text is read at
		// click time, not when the panel opens.
		_feedPost.onClick.RemoveAllListeners();
		_feedPost.onClick.AddListener(() => { 
			_uiHandler.OnPostClick(_feedInput.text);
		});

		_feedPanel.SetActive(enable_);
	}

	// Option
	public void EnableOptionPanel(bool enable_)
	{
		_optionPanel.SetActive(enable_);
	}

	// Direction
	public void SetDirectionButton(BKDirection direction_)
	{
		// Values at or below None or at or above Max are ignored and leave the current pressed
		// image.
		if((direction_ <= BKDirection.BKDirection_None) ||
		   (direction_ >= BKDirection.BKDirection_Max))
		{
			return;
		}

		// Clears every pressed image below BKDirection_Max, so _pressButtonImage needs that many
		// entries; the normal images are never touched here.
		for(int i=0; i<(int)BKDirection.BKDirection_Max; i++)
		{
			_pressButtonImage[i].SetActive(false);
		}

		_pressButtonImage[(int)direction_].SetActive(true);
	}

	// ItemSlot
	public void EnableItemSlotPanel(bool enable_)
	{
		_itemSlotPanel.SetActive(enable_);
	}

	// Defender Button & Title
	public void SetDefenderButton(bool acquired_, int coin_, int currentSlot_, int maxSlot_, bool enable_)
	{
		// An acquired defender shows Start. Otherwise Buy shows the price and takes its
		// interactable state from enable_, which is ignored in the acquired case.
		if(acquired_)
		{
			_startButton.gameObject.SetActive(true);
			_buyButton.gameObject.SetActive(false);
		}
		else
		{
			_startButton.gameObject.SetActive(false);
			_buyButton.gameObject.SetActive(true);
			_buyCoinText.text = coin_.ToString();
			_buyButton.interactable = enable_;
		}

		// Both arrows are shown, then the one at an end is hidden. With maxSlot_ 5, slot 0 hides
		// arrow 0 and slot 4 hides arrow 1; with maxSlot_ 1 both are hidden.
		_selectScrollButton[0].gameObject.SetActive(true);
		_selectScrollButton[1].gameObject.SetActive(true);
		if(currentSlot_ == 0)
		{
			_selectScrollButton[0].gameObject.SetActive(false);
		}
		if(currentSlot_ == (maxSlot_ - 1))
		{
			_selectScrollButton[1].gameObject.SetActive(false);
		}
	}
	public void SetDefenderName(string defenderName_)
	{
		_defenderNameText.text = defenderName_;
	}
	public void EnableDefenderPanel(bool enable_)
	{
		_defenderPanel.gameObject.SetActive(enable_);
	}
	/// <summary>
	/// Shows or hides both arrows together, ignoring the first and last slot rule in
	/// SetDefenderButton.
	/// </summary>
	public void SetVisibleDefenderScrollButton(bool enable_)
	{
		_selectScrollButton[0].gameObject.SetActive(enable_);
		_selectScrollButton[1].gameObject.SetActive(enable_);
	}

	// Item
	public void InitializeItemList(BKTable _table)
	{
		// Pairs the table's items, in its enumeration order, with successive list entries, so
		// _itemList needs at least as many entries as the table; extra entries are left alone.
		int index = 0;
		foreach(BKItemTable itemTable in _table._itemTable.Values)
		{
			_itemList[index].transform.SetParent(_itemPanel.transform);
			// The code written as the name is what SetItem, SetItemButton and
			// VisibleItemDescription rely on when they parse or pair entries.
			_itemList[index].name                 = itemTable._code.ToString();
			Text[] textArr                        = _itemList[index].GetComponentsInChildren<Text>();
			// Child components are picked by the fixed BKItem positions, so the prefab's child
			// order must match those constants.
			textArr[BKItem.BKItem_Count].text = string.Empty;
			textArr[BKItem.BKItem_Coin].text  = itemTable._coinPrice.ToString();

			Image[] imageArr                  = _itemList[index].GetComponentsInChildren<Image>();
			Texture2D texture                 = Resources.Load<Texture2D>(itemTable._iconName);
			Rect rect                         = new Rect(0, 0, texture.width, texture.height);
			Vector2 pivot                     = new Vector2(texture.width / 2f, texture.height / 2f);
			imageArr[BKItem.BKItem_Icon].sprite = Sprite.Create(texture, rect, pivot);
			// The plug-in marker and both button images start hidden until SetItem sets them.
			imageArr[BKItem.BKItem_PlugIn].enabled = false;
			imageArr[BKItem.BKItem_NormalButton].enabled = false;
			imageArr[BKItem.BKItem_PressButton].enabled = false;

			// Copied into a local so each listener keeps this item's code.
			int itemCode = itemTable._code;
			Button[] buttonArr = _itemList[index].GetComponentsInChildren<Button>();
			// The select button is the second Button among the entry's children. Removing
			// listeners first keeps a second call from stacking handlers.
			buttonArr[1].onClick.RemoveAllListeners();
			buttonArr[1].onClick.AddListener(() => {
				_uiHandler.OnItemSelectClick(itemCode);
			});

			buttonArr[BKItem.BKItem_Buy].onClick.RemoveAllListeners();
			buttonArr[BKItem.BKItem_Buy].onClick.AddListener(() => {
				_uiHandler.OnItemBuyClick(itemCode);
			});

			// Buy starts disabled; SetItemButton or SetItem enables it.
			buttonArr[BKItem.BKItem_Buy].interactable = false;

			++index;
		}
	}
	public void SetItem(int itemCode_, bool select_, int price_, int count_, bool enable_)
	{
		// Same name lookup as VisibleItemDescription; the last match wins, and no match returns
		// without changing anything.
		GameObject obj = null;
		for(int i=0; i<_itemList.Length; i++)
		{
			int code = Convert.ToInt32(_itemList[i].name);
			if(code == itemCode_)
			{
				obj = _itemList[i];
			}
		}

		if(obj == null)
		{
			return;
		}

		Button[] buttons   = obj.GetComponentsInChildren<Button>();
		Image[] images     = obj.GetComponentsInChildren<Image>();
		Text[] texts       = obj.GetComponentsInChildren<Text>();
		// With a count, select_ true shows the plug-in marker and hides the normal button image,
		// and the count and price are written. The pressed image is always hidden.
		if(count_ != (int)BKItemCount.BKItemCount_None)
		{
			images[BKItem.BKItem_NormalButton].enabled = !select_;
			images[BKItem.BKItem_PressButton].enabled = false;
			images[BKItem.BKItem_PlugIn].enabled = select_;
			
			texts[BKItem.BKItem_Count].text = count_.ToString();
			texts[BKItem.BKItem_Coin].text = price_.ToString();
		}
		else
		{
			// With BKItemCount_None, all markers hide, the count is blanked and only the price
			// shows.
			images[BKItem.BKItem_NormalButton].enabled = false;
			images[BKItem.BKItem_PressButton].enabled = false;
			images[BKItem.BKItem_PlugIn].enabled = false;

			texts[BKItem.BKItem_Count].text = string.Empty;
			texts[BKItem.BKItem_Coin].text = price_.ToString();
		}

		// Buy interactability comes from enable_ in both cases.
		buttons[BKItem.BKItem_Buy].interactable = enable_;
	}

	// Button
	public void SetItemButton(BKTable _table, int currentCoin_)
	{
		// Uses the same enumeration order pairing as InitializeItemList. Buy is enabled when coins
		// reach the price: 100 coins against a price of 100 enables it, 99 does not.
		int index = 0;
		foreach(BKItemTable itemTable in _table._itemTable.Values)
		{
			Button[] buttonArr      = _itemList[index].GetComponentsInChildren<Button>();
			bool enable             = currentCoin_ >= itemTable._coinPrice ? true : false;
			buttonArr[BKItem.BKItem_Buy].interactable = enable;

			++index;
		}
	}

	// SlotItem
	public void SetSlotItem(int index_, int itemCode_, BKItemTable itemTable_)
	{
		// The listener reads this copy of the slot index when it is clicked.
		int indexCode = index_;
		// The None value clears listeners from both slots and hides them.
		if(index_ == (int)BKStageSlot.BKStageSlot_None)
		{
			_slotButton[(int)BKStageSlot.BKStageSlot_Left].onClick.RemoveAllListeners();
			_slotButton[(int)BKStageSlot.BKStageSlot_Right].onClick.RemoveAllListeners();
			_slotButton[(int)BKStageSlot.BKStageSlot_Left].gameObject.SetActive(false);
			_slotButton[(int)BKStageSlot.BKStageSlot_Right].gameObject.SetActive(false);
		}
		else
		{
		// Any value other than None is used directly as a _slotButton index.
		_slotButton[index_].gameObject.SetActive(true);
			Image[] images    = _slotButton[index_].GetComponentsInChildren<Image>();

			// Two textures are loaded: the item icon and its use icon, each wrapped in a
			// whole-texture sprite on the slot's fixed BKItemSlot child images.
			Texture2D icontexture               = Resources.Load<Texture2D>(itemTable_._iconName);
			Rect rect                           = new Rect(0, 0, icontexture.width, icontexture.height);
			Vector2 pivot                       = new Vector2(icontexture.width / 2f, icontexture.height / 2f);
			images[(int)BKItemSlot.BKItemSlot_Icon].sprite = Sprite.Create(icontexture, rect, pivot);

			Texture2D usetexture                 = Resources.Load<Texture2D>(itemTable_._useIconName);
			rect                           = new Rect(0, 0, usetexture.width, usetexture.height);
			pivot                          = new Vector2(usetexture.width / 2f, usetexture.height / 2f);
			images[(int)BKItemSlot.BKItemSlot_Action].sprite = Sprite.Create(usetexture, rect, pivot);

			// Old listeners are removed first, so a slot that loses its listener below keeps none.
			_slotButton[index_].onClick.RemoveAllListeners();

			// Only items with _userActivation above zero get a click listener; their action image
			// starts empty (fill 0), while others show it full (fill 1).
			if(itemTable_._userActivation > 0)
			{
			_slotButton[index_].onClick.AddListener(() => {
				_uiHandler.OnItemSlotClick(indexCode);
			});
				images[(int)BKItemSlot.BKItemSlot_Action].fillAmount = 0f;
			}
			else
			{
				images[(int)BKItemSlot.BKItemSlot_Action].fillAmount = 1f;
			}
		}
	}
	/// <summary>
	/// Image.fillAmount clamps to the range 0 to 1. index_ is not range checked.
	/// </summary>
	public void SetSlotItemCoolTime(int index_, float fillAmount)
	{
		_slotCoolTimeImage[index_].fillAmount = fillAmount;
	}

	// Stage
	public void SetStageStart(bool start_)
	{
		// Starting anchors the main panel at minus the play area height; stopping raises it by the
		// ads panel height, since the ads panel shows again. With 1080 and a 150-unit ads panel:
		// −1080 in play, −930 otherwise.
		RectTransform rectMainPanel = _mainPanel.GetComponent<RectTransform>();
		RectTransform rectAdsPanel  = _AdsPanel.GetComponent<RectTransform>();

		Vector2 mainPanelPos = new Vector2();
		if(start_)
		{
			mainPanelPos.Set(rectMainPanel.anchoredPosition.x, -_playScreenHeight);
		}
		else
		{
			mainPanelPos.Set(rectMainPanel.anchoredPosition.x, -_playScreenHeight + rectAdsPanel.rect.height);
		}

		rectMainPanel.anchoredPosition = mainPanelPos;

		// Each of these follows start_ or its opposite. The stage high score panel is always
		// hidden here, and SetVisibleHighScore shows it again.
		_scorePanel.gameObject.SetActive(!start_);
		_stagePanel.gameObject.SetActive(start_);
		_startButton.gameObject.SetActive(!start_);
		_controlPanel.SetActive(start_);
		_AdsPanel.SetActive(!start_);
		_achievementButton.gameObject.SetActive(!start_);
		_rankingButton.gameObject.SetActive(!start_);
		_pauseButton.gameObject.SetActive(start_);
		_buyCoinButton.gameObject.SetActive(!start_);

		_stageHighScorePanel.gameObject.SetActive(false);
	}
	public void SetScoreText(int index_, int score_)
	{
		// Only indices 0 to 2 are accepted; other values change nothing.
		if((index_ < 0) || (index_ > 2))
		{
			return;
		}

		// The high score is also mirrored into the stage panel. _stageScoreText takes the score
		// for every index, so the most recent call sets it.
		if(index_ == (int)BKStageScore.BKStageScore_HighScore)
		{
			_stageHighScoreText.text = score_.ToString();
		}

		_scoreText[index_].text = score_.ToString();
		_stageScoreText.text    = score_.ToString();
	}
	public void SetVisibleHighScore(bool visible_)
	{
		_stageHighScorePanel.gameObject.SetActive(visible_);
	}
	/// <summary>
	/// Scales the bar on x only; 1 keeps the image's full width.
	/// </summary>
	public void SetStageBar(float scale_)
	{
		Vector3 scale = new Vector3(scale_, 1f, 1f);
		_stageBarImage.transform.localScale = scale;
	}
	public void SetStageText(int currentStage)
	{
		_currentStage.text = "Stage " + currentStage.ToString();
	}
	/// <summary>
	/// The bar's x scale is current divided by max as floats; 30 of 120 gives 0.25.
	/// </summary>
	public void SetHealthText(int currentHealth, int maxHealth)
	{
		_currentHealth.text = currentHealth.ToString() + "/" + maxHealth.ToString();

		Vector3 scale = new Vector3((float)currentHealth / maxHealth, 1f, 1f);
		_healthBarImage.transform.localScale = scale;
	}
	/// <summary>
	/// Both role icons hide first, so None leaves neither shown.
	/// </summary>
	public void SetRoleIcon(BKDefender.BKDefenderAttackType attackType_)
	{
		_roleImage[(int)BKDefender.BKDefenderAttackType.Melee].gameObject.SetActive(false);
		_roleImage[(int)BKDefender.BKDefenderAttackType.Ranged].gameObject.SetActive(false);
		if(attackType_ == BKDefender.BKDefenderAttackType.BKDefenderAttackType_None)
		{
			return;
		}
		_roleImage[(int)attackType_].gameObject.SetActive(true);
	}
	public void SetCoinText(int currentCoin)
	{
		_currentCoin.text = currentCoin.ToString();
	}

	// Result
	public void SetResultScore(int index_, int score_)
	{
		// Only indices 0 to 2 are accepted; other values change nothing.
		if((index_ < 0) || (index_ > 2))
		{
			return;
		}

		_resultScoreText[index_].text = score_.ToString();
	}
	public void SetResultCoinText(int resultCoin_)
	{
		_resultGainedCoinsText.text = resultCoin_.ToString();
	}

	// Ads
	public void SetResultAdCoinText(int adCoin_)
	{
		_resultAdsCoinText.text = adCoin_.ToString();
	}

	// UFO
	public void ShowUFOAnimation(bool visible_)
	{
		// Resets to frame 0 and shows it at once, whether showing or hiding; FixedUpdate then
		// advances frames only while _visibleUFO is set.
		_ufo.SetActive(visible_);
		_ufoAniTime = Time.fixedTime;
		_ufoAniIndex = 0;
		_visibleUFO = visible_;
		_ufoMat.mainTexture = _ufoAniTexture[_ufoAniIndex];
	}

	// Facebook
	public void SetOptionFacebookLogin(bool login_, int languageCode_)
	{
		// Picks one of two text entries by login state, using the language's text and font, the
		// same way ChangeLocalizationText sets this label.
		if(login_)
		{
			_optionFacebookLoginButtonTitle.text = ((BKTextTable)_textTable[9052006])._text[languageCode_];
			_optionFacebookLoginButtonTitle.font = _textFont[languageCode_];
		}
		else
		{
			_optionFacebookLoginButtonTitle.text = ((BKTextTable)_textTable[9052007])._text[languageCode_];
			_optionFacebookLoginButtonTitle.font = _textFont[languageCode_];
		}
	}

	// Log
	public void ToggleLogText()
	{
		// Reads activeSelf, so the toggle follows the panel's own flag even under an inactive
		// parent.
		_logPanel.SetActive(!_logPanel.activeSelf);
	}

	// Store
	public void SetStoreItemPrice(UnityEngine.Purchasing.Product product_)
	{
		// Maps the five product ids to price slots 0 to 4. An id matching none of them leaves
		// index 0, so its price is written to the first slot.
		int index = 0;
		if(product_.definition.id == "blocking.coin_pack_0")
		{
			index = 0;
		}
		if(product_.definition.id == "blocking.coin_pack_1")
		{
			index = 1;
		}
		if(product_.definition.id == "blocking.coin_pack_2")
		{
			index = 2;
		}
		if(product_.definition.id == "blocking.coin_pack_3")
		{
			index = 3;
		}
		if(product_.definition.id == "blocking.coin_pack_4")
		{
			index = 4;
		}

		// Shows the ISO currency code followed directly by the store's localized price string.
		_storeCoinBuyPriceText[index].text = product_.metadata.isoCurrencyCode + product_.metadata.localizedPriceString;
	}

	public void SetStoreItemBuyButtom(bool enable_)
	{
		// Sets every store button below BKStoreItem_Max, so _storeCoinBuyButton needs that many
		// entries.
		for(int i=0; i<(int)BKStoreItem.BKStoreItem_Max; i++)
		{
			_storeCoinBuyButton[i].interactable = enable_;
		}
	}
	#endregion

	//----------------------------------------------------------------------------------------------------
	//
	// Localization
	//
	//----------------------------------------------------------------------------------------------------
	#region Localization

	public void ChangeLocalizationText(int languageCode_, bool loginFB_)
	{
		// Play Screen
		_scoreTitle[(int)BKStageScore.BKStageScore_Coin].text = ((BKTextTable)_textTable[9000003])._text[languageCode_];
		// Each label takes _text[languageCode_] from the table entry under its key and the font
		// _textFont[languageCode_]. A missing key makes the Hashtable return null, and reading
		// _text then throws.
		_scoreTitle[(int)BKStageScore.BKStageScore_Coin].font = _textFont[languageCode_];
		_scoreTitle[(int)BKStageScore.BKStageScore_Current].text = ((BKTextTable)_textTable[9000002])._text[languageCode_];
		_scoreTitle[(int)BKStageScore.BKStageScore_Current].font = _textFont[languageCode_];
		_scoreTitle[(int)BKStageScore.BKStageScore_HighScore].text = ((BKTextTable)_textTable[9000001])._text[languageCode_];
		_scoreTitle[(int)BKStageScore.BKStageScore_HighScore].font = _textFont[languageCode_];
		// The stage high score title reuses the same entry as the score panel's high score title.
		_stageHighScoreTitle.text = ((BKTextTable)_textTable[9000001])._text[languageCode_];
		_stageHighScoreTitle.font = _textFont[languageCode_];
		_startButtonTitle.text = ((BKTextTable)_textTable[9010001])._text[languageCode_];
		_startButtonTitle.font = _textFont[languageCode_];
		_buyButtonTitle.text = ((BKTextTable)_textTable[9000004])._text[languageCode_];
		_buyButtonTitle.font = _textFont[languageCode_];

		// Result
		_resultTopTitle.text = ((BKTextTable)_textTable[9020001])._text[languageCode_];
		_resultTopTitle.font = _textFont[languageCode_];
		_resultDefeatScoreTitle.text = ((BKTextTable)_textTable[9020002])._text[languageCode_];
		_resultDefeatScoreTitle.font = _textFont[languageCode_];
		_resultStageScoreTitle.text  = ((BKTextTable)_textTable[9020003])._text[languageCode_];
		_resultStageScoreTitle.font  = _textFont[languageCode_];
		_resultTotalScoreTitle.text  = ((BKTextTable)_textTable[9020004])._text[languageCode_];
		_resultTotalScoreTitle.font  = _textFont[languageCode_];
		_resultGainedCoinsTitle.text = ((BKTextTable)_textTable[9020005])._text[languageCode_];
		_resultGainedCoinsTitle.font = _textFont[languageCode_];
		_resultAdsButtonTitle.text = ((BKTextTable)_textTable[9020006])._text[languageCode_];
		_resultAdsButtonTitle.font = _textFont[languageCode_];
		_resultFacebookButtonTitle.text = ((BKTextTable)_textTable[9020007])._text[languageCode_];
		_resultFacebookButtonTitle.font = _textFont[languageCode_];

		// Feed
		_feedTopTitle.text = ((BKTextTable)_textTable[9030001])._text[languageCode_];
		_feedTopTitle.font = _textFont[languageCode_];
		_feedDescText.text = ((BKTextTable)_textTable[9030002])._text[languageCode_];
		_feedDescText.font = _textFont[languageCode_];
		_feedPostTitle.text = ((BKTextTable)_textTable[9030003])._text[languageCode_];
		_feedPostTitle.font = _textFont[languageCode_];
		_feedCancelTitle.text = ((BKTextTable)_textTable[9030004])._text[languageCode_];
		_feedCancelTitle.font = _textFont[languageCode_];

		// Store
		_storeTopTitle.text = ((BKTextTable)_textTable[9040001])._text[languageCode_];
		_storeTopTitle.font = _textFont[languageCode_];
		// Each store description has three lines: the coin amount as a fixed string followed by a
		// shared entry, a pack-specific entry, and a shared last entry.
		_storeCoinDescText[(int)BKStoreItem.BKStoreItem_Coin230].text  = "230 " + ((BKTextTable)_textTable[9040100])._text[languageCode_] + "\n" + ((BKTextTable)_textTable[9041001])._text[languageCode_] + "\n" + ((BKTextTable)_textTable[9042000])._text[languageCode_];
		_storeCoinDescText[(int)BKStoreItem.BKStoreItem_Coin230].font  = _textFont[languageCode_];
		_storeCoinDescText[(int)BKStoreItem.BKStoreItem_Coin1270].text = "1,270 " + ((BKTextTable)_textTable[9040100])._text[languageCode_] + "\n" + ((BKTextTable)_textTable[9041002])._text[languageCode_] + "\n" + ((BKTextTable)_textTable[9042000])._text[languageCode_];
		_storeCoinDescText[(int)BKStoreItem.BKStoreItem_Coin1270].font = _textFont[languageCode_];
		_storeCoinDescText[(int)BKStoreItem.BKStoreItem_Coin2760].text = "2,760 " + ((BKTextTable)_textTable[9040100])._text[languageCode_] + "\n" + ((BKTextTable)_textTable[9041003])._text[languageCode_] + "\n" + ((BKTextTable)_textTable[9042000])._text[languageCode_];
		_storeCoinDescText[(int)BKStoreItem.BKStoreItem_Coin2760].font = _textFont[languageCode_];
		_storeCoinDescText[(int)BKStoreItem.BKStoreItem_Coin5980].text = "5,980 " + ((BKTextTable)_textTable[9040100])._text[languageCode_] + "\n" + ((BKTextTable)_textTable[9041004])._text[languageCode_] + "\n" + ((BKTextTable)_textTable[9042000])._text[languageCode_];
		_storeCoinDescText[(int)BKStoreItem.BKStoreItem_Coin5980].font = _textFont[languageCode_];
		_storeCoinDescText[(int)BKStoreItem.BKStoreItem_Coin17250].text = "17,250 " + ((BKTextTable)_textTable[9040100])._text[languageCode_] + "\n" + ((BKTextTable)_textTable[9041005])._text[languageCode_] + "\n" + ((BKTextTable)_textTable[9042000])._text[languageCode_];
		_storeCoinDescText[(int)BKStoreItem.BKStoreItem_Coin17250].font = _textFont[languageCode_];
		// Price texts get only the font here; their text comes from SetStoreItemPrice.
		_storeCoinBuyPriceText[(int)BKStoreItem.BKStoreItem_Coin230].font  = _textFont[languageCode_];
		_storeCoinBuyPriceText[(int)BKStoreItem.BKStoreItem_Coin1270].font = _textFont[languageCode_];
		_storeCoinBuyPriceText[(int)BKStoreItem.BKStoreItem_Coin2760].font = _textFont[languageCode_];
		_storeCoinBuyPriceText[(int)BKStoreItem.BKStoreItem_Coin5980].font = _textFont[languageCode_];
		_storeCoinBuyPriceText[(int)BKStoreItem.BKStoreItem_Coin17250].font = _textFont[languageCode_];

		// Option
		_optionTopTitle.text     = ((BKTextTable)_textTable[9050001])._text[languageCode_];
		_optionTopTitle.font     = _textFont[languageCode_];
		_optionEffectTitle.text  = ((BKTextTable)_textTable[9050002])._text[languageCode_];
		_optionEffectTitle.font  = _textFont[languageCode_];
		// The effect and music on and off buttons share the same two entries.
		_optionEffectOnButtonTitle.text = ((BKTextTable)_textTable[9050004])._text[languageCode_];
		_optionEffectOnButtonTitle.font = _textFont[languageCode_];
		_optionEffectOffButtonTitle.text = ((BKTextTable)_textTable[9050005])._text[languageCode_];
		_optionEffectOffButtonTitle.font = _textFont[languageCode_];
		_optionMusicTitle.text   = ((BKTextTable)_textTable[9050003])._text[languageCode_];
		_optionMusicTitle.font   = _textFont[languageCode_];
		_optionMusicOnButtonTitle.text = ((BKTextTable)_textTable[9050004])._text[languageCode_];
		_optionMusicOnButtonTitle.font = _textFont[languageCode_];
		_optionMusicOffButtonTitle.text = ((BKTextTable)_textTable[9050005])._text[languageCode_];
		_optionMusicOffButtonTitle.font = _textFont[languageCode_];
		_optionSelectedLanguageButtonTitle.text = ((BKTextTable)_textTable[9051000])._text[languageCode_];
		_optionSelectedLanguageButtonTitle.font = _textFont[languageCode_];
		_optionGuideButtonTitle.text = ((BKTextTable)_textTable[9052001])._text[languageCode_];
		_optionGuideButtonTitle.font = _textFont[languageCode_];
		_optionUpdateNoteButtonTitle.text = ((BKTextTable)_textTable[9052002])._text[languageCode_];
		_optionUpdateNoteButtonTitle.font = _textFont[languageCode_];
		_optionCreditButtonTitle.text = ((BKTextTable)_textTable[9052003])._text[languageCode_];
		_optionCreditButtonTitle.font = _textFont[languageCode_];
		_optionRateButtonTitle.text = ((BKTextTable)_textTable[9052004])._text[languageCode_];
		_optionRateButtonTitle.font = _textFont[languageCode_];
		// _optionAvsATitle receives only a font; its text stays as it is in the scene.
		_optionAvsATitle.font = _textFont[languageCode_];
		_optionPurPlayButtonTitle.text = ((BKTextTable)_textTable[9052005])._text[languageCode_];
		_optionPurPlayButtonTitle.font = _textFont[languageCode_];
		// Same two-way choice as SetOptionFacebookLogin, driven by loginFB_.
		if(loginFB_)
		{
			_optionFacebookLoginButtonTitle.text = ((BKTextTable)_textTable[9052006])._text[languageCode_];
		}
		else
		{
			_optionFacebookLoginButtonTitle.text = ((BKTextTable)_textTable[9052007])._text[languageCode_];
		}
		_optionFacebookLoginButtonTitle.font = _textFont[languageCode_];

		// Language
		_languageTopTitle.text = ((BKTextTable)_textTable[9060001])._text[languageCode_];
		_languageTopTitle.font = _textFont[languageCode_];

		// Guide
		_guideTopTitle.text = ((BKTextTable)_textTable[9070001])._text[languageCode_];
		_guideTopTitle.font = _textFont[languageCode_];

		// UpdateNote
		_updateNoteTopTitle.text = ((BKTextTable)_textTable[9080001])._text[languageCode_];
		_updateNoteTopTitle.font = _textFont[languageCode_];

		// Credit
		_creditTopTitle.text = ((BKTextTable)_textTable[9090001])._text[languageCode_];
		_creditTopTitle.font = _textFont[languageCode_];

		// Text Icon
		CharacterInfo characterInfo;
		// The steps below measure each title's rendered width and place its icon to the left of
		// it.
		float totalTitleWidth = 0;
		Vector2 iconPosition = new Vector2();
		char symbol;
		// Glyphs must be requested into the font texture before GetCharacterInfo reports them;
		// summing each character's advance gives the title width at its font size and style.
		_feedTopTitle.font.RequestCharactersInTexture(_feedTopTitle.text, _feedTopTitle.fontSize, _feedTopTitle.fontStyle);
		totalTitleWidth = 0;
		for(int i=0; i<_feedTopTitle.text.Length; i++)
		{
			symbol = _feedTopTitle.text[i];
			_feedTopTitle.font.GetCharacterInfo(symbol, out characterInfo, _feedTopTitle.fontSize, _feedTopTitle.fontStyle);
			totalTitleWidth += characterInfo.advance;
		}
		// The title moves right by half the icon's width. The icon's x is −(title width)/2 − 20,
		// since the two icon width terms cancel; a 300-wide title puts the icon at −170.
		iconPosition.Set(_feedTopIcon.rectTransform.rect.width * 0.5f, _feedTopTitle.rectTransform.anchoredPosition.y);
		_feedTopTitle.rectTransform.anchoredPosition = iconPosition;
		iconPosition.Set((-(totalTitleWidth - _feedTopIcon.rectTransform.rect.width + _feedTopIcon.rectTransform.rect.width) * 0.5f) - 20f, _feedTopIcon.rectTransform.anchoredPosition.y);
		_feedTopIcon.rectTransform.anchoredPosition = iconPosition;

		// Same measure-and-place steps for the store title and its icon.
		_storeTopTitle.font.RequestCharactersInTexture(_storeTopTitle.text, _storeTopTitle.fontSize, _storeTopTitle.fontStyle);
		totalTitleWidth = 0;
		for(int i=0; i<_storeTopTitle.text.Length; i++)
		{
			symbol = _storeTopTitle.text[i];
			_storeTopTitle.font.GetCharacterInfo(symbol, out characterInfo, _storeTopTitle.fontSize, _storeTopTitle.fontStyle);
			totalTitleWidth += characterInfo.advance;
		}
		iconPosition.Set(_storeTopIcon.rectTransform.rect.width * 0.5f, _storeTopTitle.rectTransform.anchoredPosition.y);
		_storeTopTitle.rectTransform.anchoredPosition = iconPosition;
		iconPosition.Set((-(totalTitleWidth - _storeTopIcon.rectTransform.rect.width + _storeTopIcon.rectTransform.rect.width) * 0.5f) - 20f, _storeTopIcon.rectTransform.anchoredPosition.y);
		_storeTopIcon.rectTransform.anchoredPosition = iconPosition;

		// Same steps for the option title and its icon.
		_optionTopTitle.font.RequestCharactersInTexture(_optionTopTitle.text, _optionTopTitle.fontSize, _optionTopTitle.fontStyle);
		totalTitleWidth = 0;
		for(int i=0; i<_optionTopTitle.text.Length; i++)
		{
			symbol = _optionTopTitle.text[i];
			_optionTopTitle.font.GetCharacterInfo(symbol, out characterInfo, _optionTopTitle.fontSize, _optionTopTitle.fontStyle);
			totalTitleWidth += characterInfo.advance;
		}
		iconPosition.Set(_optionTopIcon.rectTransform.rect.width * 0.5f, _optionTopTitle.rectTransform.anchoredPosition.y);
		_optionTopTitle.rectTransform.anchoredPosition = iconPosition;
		iconPosition.Set((-(totalTitleWidth - _optionTopIcon.rectTransform.rect.width + _optionTopIcon.rectTransform.rect.width) * 0.5f) - 20f, _optionTopIcon.rectTransform.anchoredPosition.y);
		_optionTopIcon.rectTransform.anchoredPosition = iconPosition;

		// Same steps for the language title and its icon.
		_languageTopTitle.font.RequestCharactersInTexture(_languageTopTitle.text, _languageTopTitle.fontSize, _languageTopTitle.fontStyle);
		totalTitleWidth = 0;
		for(int i=0; i<_languageTopTitle.text.Length; i++)
		{
			symbol = _languageTopTitle.text[i];
			_languageTopTitle.font.GetCharacterInfo(symbol, out characterInfo, _languageTopTitle.fontSize, _languageTopTitle.fontStyle);
			totalTitleWidth += characterInfo.advance;
		}
		iconPosition.Set(_languageTopIcon.rectTransform.rect.width * 0.5f, _languageTopTitle.rectTransform.anchoredPosition.y);
		_languageTopTitle.rectTransform.anchoredPosition = iconPosition;
		iconPosition.Set((-(totalTitleWidth - _languageTopIcon.rectTransform.rect.width + _languageTopIcon.rectTransform.rect.width) * 0.5f) - 20f, _languageTopIcon.rectTransform.anchoredPosition.y);
		_languageTopIcon.rectTransform.anchoredPosition = iconPosition;
	}

	#endregion
}
