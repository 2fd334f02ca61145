using UnityEngine;
using System.Collections;
using System.Xml;
using System.IO;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using Facebook.Unity;
using System;
using UnityEngine.Networking;
using UnityEngine.SocialPlatforms;

public class BKUserData : MonoBehaviour
{
    private string _pathFileName;
    private string _key;
    private string _pass;
    private Dictionary<int, BKSaveDefender> _currentDefender = new Dictionary<int, BKSaveDefender>();
    private Dictionary<int, BKSaveItem> _currentItem = new Dictionary<int, BKSaveItem>();
    private BKStage _stage;
    private bool _stageInitReady;
    private string _fileVersion;
    private string _userName;
    private int _previousScore;
    private int _maxScore;
    private int _currentCoin;
    private int _selectDefenderCode;
    private int _currentSelectItemCount;
    private BKLanguage _selectLanguage;
    private bool _enableBGM = true;
    private bool _enableSound = true;
    private int _maxStage;
    private int _defeatCount;
    private int _playTime;
    private int _gainedCoin;
    private int _buyDefenderCount;
    private int _usedItemCount;
    private bool _noBannerAds;
    private int[] _buyCoinPackageCount = new int[5];
    private System.Net.IPAddress[] _ip;
    private void Start()
    {

    }
    private void Awake()
    {
        _pathFileName = Application.persistentDataPath + "/BKUserData.xml";
        _key = "YOUR_32_CHARACTER_ENCRYPTION_KEY";
        _pass = "YOUR_ACCOUNT_PASSWORD";
        _stageInitReady = false;
        _currentDefender = new Dictionary<int, BKSaveDefender>();
        _currentItem = new Dictionary<int, BKSaveItem>();
        _stage = FindObjectOfType<BKStage>();
    }
    public bool Initialize()
    {
        return true;
    }
    public void CreateDefaultXmlFile()
    {
        _fileVersion = Application.version;
        _userName = "BKUserData";
        _previousScore = 0;
        _maxScore = 0;
        _currentCoin = 0;

        BKSaveDefender tempDefender;
        tempDefender = ScriptableObject.CreateInstance<BKSaveDefender>();
        tempDefender._code = 1000001;
        tempDefender._selected = true;

        _selectDefenderCode = tempDefender._code;
        _currentDefender.Clear();
        _currentDefender.Add(tempDefender._code, tempDefender);

        _currentItem.Clear();

        _enableBGM = true;
        _enableSound = true;

        _selectLanguage = BKLanguage.English;
        if (Application.systemLanguage == SystemLanguage.Korean)
        {
            _selectLanguage = BKLanguage.Korean;
        }
        else if (Application.systemLanguage == SystemLanguage.Japanese)
        {
            _selectLanguage = BKLanguage.Japanese;
        }
        else if (Application.systemLanguage == SystemLanguage.ChineseSimplified)
        {
            _selectLanguage = BKLanguage.SimlifiedChinese;
        }
        else if (Application.systemLanguage == SystemLanguage.ChineseTraditional)
        {
            _selectLanguage = BKLanguage.TraditionalChinese;
        }

        _maxStage = 0;
        _defeatCount = 0;
        _playTime = 0;
        _gainedCoin = 0;
        _buyDefenderCount = 0;
        _usedItemCount = 0;

        _noBannerAds = false;

        for (int i = 0; i < 5; ++i)
        {
            _buyCoinPackageCount[i] = 0;
        }
    }
    public bool LoadXmlFile()
    {
        if (File.Exists(_pathFileName) == false)
            return false;
        //load xml
        XmlDocument xmlDoc = new XmlDocument();
        try
        {
            xmlDoc.Load(_pathFileName);
            XmlElement xmlRoot = xmlDoc.DocumentElement;
            string innerText = xmlRoot.InnerXml;
            xmlRoot.InnerXml = Decrypt(innerText, _key);
        }
        catch (Exception e) when (e is XmlException || e is FormatException || e is CryptographicException)
        {
            // A corrupted file reads as no file, so the callers make default data.
            return false;
        }

        XmlNodeList list;

        list = xmlDoc.SelectNodes("/UserData/Version");
        if (list.Count <= 0)
        {
            return false;
        }
        foreach (XmlNode node in list)
        {
            _fileVersion = node["FileVersion"].InnerText;
        }

        list = xmlDoc.SelectNodes("/UserData/LocalUser");
        if (list.Count <= 0)
        {
            return false;
        }
        foreach (XmlNode node in list)
        {
            _userName = node["UserName"].InnerText;
        }
        list = xmlDoc.SelectNodes("/UserData/Score");
        foreach (XmlNode node in list)
        {
            _previousScore = Convert.ToInt32(node["PreviousScore"].InnerText);
            _maxScore = Convert.ToInt32(node["MaxScore"].InnerText);
        }
        list = xmlDoc.SelectNodes("/UserData/Money");
        foreach (XmlNode node in list)
        {
            _currentCoin = Convert.ToInt32(node["CurrentCoin"].InnerText);
        }
        list = xmlDoc.SelectNodes("/UserData/Defender/AcquiredDefender");
        foreach (XmlNode node in list)
        {
            BKSaveDefender tempDefender;
            tempDefender = ScriptableObject.CreateInstance<BKSaveDefender>();
            tempDefender._code = Convert.ToInt32(node["Code"].InnerText);
            tempDefender._selected = Convert.ToBoolean(node["Selected"].InnerText);
            if (tempDefender._selected)
            {
                _selectDefenderCode = tempDefender._code;
            }
            _currentDefender.Add(tempDefender._code, tempDefender);
        }
        list = xmlDoc.SelectNodes("/UserData/Item/AcquiredItem");
        foreach (XmlNode node in list)
        {
            BKSaveItem tempItem;
            tempItem = ScriptableObject.CreateInstance<BKSaveItem>();
            tempItem._code = Convert.ToInt32(node["Code"].InnerText);
            tempItem._count = Convert.ToInt32(node["Count"].InnerText);
            tempItem._selected = Convert.ToBoolean(node["Selected"].InnerText);
            if (tempItem._selected)
            {
                _currentSelectItemCount += 1;
            }
            _currentItem.Add(tempItem._code, tempItem);
        }
        list = xmlDoc.SelectNodes("/UserData/Option");
        foreach (XmlNode node in list)
        {
            _enableBGM = Convert.ToBoolean(node["EnableBGM"].InnerText);
            _enableSound = Convert.ToBoolean(node["EnableSound"].InnerText);
            _selectLanguage = (BKLanguage)Convert.ToInt32(node["Language"].InnerText);
        }
        list = xmlDoc.SelectNodes("/UserData/LeaderBoard");
        foreach (XmlNode node in list)
        {
            _maxStage = Convert.ToInt32(node["MaxStage"].InnerText);
            _defeatCount = Convert.ToInt32(node["DefeatAlien"].InnerText);
            _playTime = Convert.ToInt32(node["PlayTime"].InnerText);
            _gainedCoin = Convert.ToInt32(node["GainedCoin"].InnerText);
            _buyDefenderCount = Convert.ToInt32(node["BuyDefender"].InnerText);
            _usedItemCount = Convert.ToInt32(node["UsedItem"].InnerText);
        }
        list = xmlDoc.SelectNodes("/UserData/Product");
        foreach (XmlNode node in list)
        {
            _noBannerAds = Convert.ToBoolean(node["NoBanner"].InnerText);
            _buyCoinPackageCount[0] = Convert.ToInt32(node["Package0"].InnerText);
            _buyCoinPackageCount[1] = Convert.ToInt32(node["Package1"].InnerText);
            _buyCoinPackageCount[2] = Convert.ToInt32(node["Package2"].InnerText);
            _buyCoinPackageCount[3] = Convert.ToInt32(node["Package3"].InnerText);
            _buyCoinPackageCount[4] = Convert.ToInt32(node["Package4"].InnerText);
        }

        return true;
    }
    public bool SaveXmlFile()
    {
        XmlDocument xmlDoc = new XmlDocument();
        var xmlDec = xmlDoc.CreateXmlDeclaration("1.0", "utf-8", "yes");
        xmlDoc.AppendChild(xmlDec);
        XmlNode root = xmlDoc.CreateNode(XmlNodeType.Element, "UserData", string.Empty);
        xmlDoc.AppendChild(root);
        XmlNode newNode;
        XmlElement newElem;

        newNode = xmlDoc.CreateNode(XmlNodeType.Element, "Version", string.Empty);
        root.AppendChild(newNode);
        //version
        newElem = xmlDoc.CreateElement("FileVersion");
        newElem.InnerText = _fileVersion;
        newNode.AppendChild(newElem);

        newNode = xmlDoc.CreateNode(XmlNodeType.Element, "LocalUser", string.Empty);
        root.AppendChild(newNode);
        //userName
        newElem = xmlDoc.CreateElement("UserName");
        newElem.InnerText = _userName;
        newNode.AppendChild(newElem);

        newNode = xmlDoc.CreateNode(XmlNodeType.Element, "Score", string.Empty);
        root.AppendChild(newNode);
        //score
        newElem = xmlDoc.CreateElement("PreviousScore");
        newElem.InnerText = _previousScore.ToString();
        newNode.AppendChild(newElem);
        newElem = xmlDoc.CreateElement("MaxScore");
        newElem.InnerText = _maxScore.ToString();
        newNode.AppendChild(newElem);

        newNode = xmlDoc.CreateNode(XmlNodeType.Element, "Money", string.Empty);
        root.AppendChild(newNode);
        //money
        newElem = xmlDoc.CreateElement("CurrentCoin");
        newElem.InnerText = _currentCoin.ToString();
        newNode.AppendChild(newElem);

        if (_currentDefender.Count >= 1)
        {
            newNode = xmlDoc.CreateNode(XmlNodeType.Element, "Defender", string.Empty);
            root.AppendChild(newNode);
            //defender
            foreach (BKSaveDefender iter in _currentDefender.Values)
            {
                XmlNode tempNode = xmlDoc.CreateNode(XmlNodeType.Element, "AcquiredDefender", string.Empty);
                newNode.AppendChild(tempNode);

                newElem = xmlDoc.CreateElement("Code");
                newElem.InnerText = iter._code.ToString();
                tempNode.AppendChild(newElem);
                newElem = xmlDoc.CreateElement("Selected");
                newElem.InnerText = iter._selected.ToString();
                tempNode.AppendChild(newElem);
            }
        }
        if (_currentItem.Count >= 1)
        {
            newNode = xmlDoc.CreateNode(XmlNodeType.Element, "Item", string.Empty);
            root.AppendChild(newNode);
            //item
            foreach (BKSaveItem iter in _currentItem.Values)
            {
                XmlNode tempNode = xmlDoc.CreateNode(XmlNodeType.Element, "AcquiredItem", string.Empty);
                newNode.AppendChild(tempNode);

                newElem = xmlDoc.CreateElement("Code");
                newElem.InnerText = iter._code.ToString();
                tempNode.AppendChild(newElem);
                newElem = xmlDoc.CreateElement("Count");
                newElem.InnerText = iter._count.ToString();
                tempNode.AppendChild(newElem);
                newElem = xmlDoc.CreateElement("Selected");
                newElem.InnerText = iter._selected.ToString();
                tempNode.AppendChild(newElem);
            }
        }
        newNode = xmlDoc.CreateNode(XmlNodeType.Element, "Option", string.Empty);
        root.AppendChild(newNode);
        //option
        newElem = xmlDoc.CreateElement("EnableBGM");
        newElem.InnerText = _enableBGM.ToString();
        newNode.AppendChild(newElem);
        newElem = xmlDoc.CreateElement("EnableSound");
        newElem.InnerText = _enableSound.ToString();
        newNode.AppendChild(newElem);
        newElem = xmlDoc.CreateElement("Language");
        newElem.InnerText = ((int)_selectLanguage).ToString();
        newNode.AppendChild(newElem);

        newNode = xmlDoc.CreateNode(XmlNodeType.Element, "LeaderBoard", string.Empty);
        root.AppendChild(newNode);
        //leaderboard
        newElem = xmlDoc.CreateElement("MaxStage");
        newElem.InnerText = _maxStage.ToString();
        newNode.AppendChild(newElem);
        newElem = xmlDoc.CreateElement("DefeatAlien");
        newElem.InnerText = _defeatCount.ToString();
        newNode.AppendChild(newElem);
        newElem = xmlDoc.CreateElement("PlayTime");
        newElem.InnerText = _playTime.ToString();
        newNode.AppendChild(newElem);
        newElem = xmlDoc.CreateElement("GainedCoin");
        newElem.InnerText = _gainedCoin.ToString();
        newNode.AppendChild(newElem);
        newElem = xmlDoc.CreateElement("BuyDefender");
        newElem.InnerText = _buyDefenderCount.ToString();
        newNode.AppendChild(newElem);
        newElem = xmlDoc.CreateElement("UsedItem");
        newElem.InnerText = _usedItemCount.ToString();
        newNode.AppendChild(newElem);

        newNode = xmlDoc.CreateNode(XmlNodeType.Element, "Product", string.Empty);
        root.AppendChild(newNode);
        //product
        newElem = xmlDoc.CreateElement("NoBanner");
        newElem.InnerText = _noBannerAds.ToString();
        newNode.AppendChild(newElem);
        newElem = xmlDoc.CreateElement("Package0");
        newElem.InnerText = _buyCoinPackageCount[0].ToString();
        newNode.AppendChild(newElem);
        newElem = xmlDoc.CreateElement("Package1");
        newElem.InnerText = _buyCoinPackageCount[1].ToString();
        newNode.AppendChild(newElem);
        newElem = xmlDoc.CreateElement("Package2");
        newElem.InnerText = _buyCoinPackageCount[2].ToString();
        newNode.AppendChild(newElem);
        newElem = xmlDoc.CreateElement("Package3");
        newElem.InnerText = _buyCoinPackageCount[3].ToString();
        newNode.AppendChild(newElem);
        newElem = xmlDoc.CreateElement("Package4");
        newElem.InnerText = _buyCoinPackageCount[4].ToString();
        newNode.AppendChild(newElem);

        XmlElement xmlRoot = xmlDoc.DocumentElement;
        string innerText = xmlRoot.InnerXml;
        xmlRoot.InnerXml = Encrypt(innerText, _key);

        XmlWriterSettings settings = new XmlWriterSettings();
        settings.Indent = true;
        settings.IndentChars = ("    ");
        settings.NewLineChars = ("\r\n");
        settings.NewLineHandling = NewLineHandling.Replace;
        XmlWriter writer = XmlWriter.Create(_pathFileName, settings);
        xmlDoc.Save(writer);
        writer.Close();

        return true;
    }
    public void DeleteXmlFile()
    {
        if (File.Exists(_pathFileName) == false)
            return;

        File.Delete(_pathFileName);
    }
    public string GetXmlFileData()
    {
        if (File.Exists(_pathFileName) == false)
            return null;

        //load xml
        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.Load(_pathFileName);
        XmlElement xmlRoot = xmlDoc.DocumentElement;
        string innerText = xmlRoot.InnerXml;
        return innerText;
    }
    public bool GetReadyState()
    {
        return _stageInitReady;
    }
    public void SetReadyState()
    {
        if (Social.localUser.authenticated)
        {
            GetLeaderboardHighScore();
        }
        else
        {
            _stageInitReady = true;
        }
    }
    public string GetFileVersion()
    {
        return _fileVersion;
    }
    public void SetFileVersion(string fileVersion_)
    {
        _fileVersion = fileVersion_;
    }
    public string GetUserName()
    {
        return _userName;
    }
    public void SetUserName(string userName_)
    {
        string replaceName;
        replaceName = userName_;
#if UNITY_STANDALONE_WIN
        string tempText = "_";
        tempText = tempText + "win";
        replaceName = replaceName + tempText;
#elif UNITY_ANDROID
		string tempText = "_";
		tempText = tempText + "android";
		replaceName = replaceName + tempText;
#elif UNITY_IPHONE
		string tempText = "_";
		tempText = tempText + "ios";
		replaceName = replaceName + tempText;
#endif
        _userName = replaceName;
    }
    public void SetPreviousScore(int score_)
    {
        _previousScore = score_;
    }
    public int GetPreviousScore()
    {
        return _previousScore;
    }
    public void SetMaxScore(int score_)
    {
        _maxScore = score_;

    }
    public void SetMaxScoreLeader(int score_)
    {
        _maxScore = score_;
    }
    public int GetMaxScore()
    {
        return _maxScore;
    }
    public void SetCurrentCoin(int currentCoin_)
    {
        _currentCoin = currentCoin_;
    }
    public void AddCurrentCoin(int coin_)
    {
        _currentCoin += coin_;

        if (_currentCoin < 0)
        {
            _currentCoin = 0;
        }

        if (coin_ > 0)
        {
            _gainedCoin += coin_;
        }
    }
    public int GetCurrentCoin()
    {
        return _currentCoin;
    }
    public void AcquireDefender(int code_)
    {
        if (_currentDefender.ContainsKey(code_) == true)
            return;

        BKSaveDefender TempDefender;
        TempDefender = ScriptableObject.CreateInstance<BKSaveDefender>();
        TempDefender._code = code_;
        TempDefender._selected = false;

        _currentDefender.Add(TempDefender._code, TempDefender);

        ++_buyDefenderCount;
    }
    public bool SelectDefender(int code_)
    {
        if (_currentDefender.ContainsKey(code_) == false)
            return false;

        foreach (BKSaveDefender iter in _currentDefender.Values)
        {
            iter._selected = false;
        }
        _selectDefenderCode = code_;
        _currentDefender[code_]._selected = true;
        return true;
    }
    public int GetSelectDefender()
    {
        return _selectDefenderCode;
    }
    public void AddItem(int code_, int count_ = 0)
    {
        if (_currentItem.ContainsKey(code_) == true)
        {
            _currentItem[code_]._count += count_;
            if (_currentItem[code_]._count < 0)
            {
                _currentItem[code_]._count = 0;
            }
            return;
        }

        BKSaveItem TempItem;
        TempItem = ScriptableObject.CreateInstance<BKSaveItem>();
        TempItem._code = code_;
        TempItem._count = count_;

        _currentItem.Add(code_, TempItem);
    }
    public BKSaveItem GetItem(int itemCode_)
    {
        if (_currentItem.ContainsKey(itemCode_))
        {
            return _currentItem[itemCode_];
        }
        return null;
    }
    public Dictionary<int, BKSaveItem> GetItemList()
    {
        return _currentItem;
    }
    public void SelectItem(int code_, bool selected_ = true)
    {
        if (_currentItem.ContainsKey(code_) == true)
        {
            _currentItem[code_]._selected = selected_;

            _currentSelectItemCount = 0;
            foreach (BKSaveItem iter in _currentItem.Values)
            {
                if (iter._count > 0 && iter._selected)
                {
                    ++_currentSelectItemCount;
                }
            }
        }
    }
    public int GetSelectItemCount()
    {
        return _currentSelectItemCount;
    }
    public bool GetBGMEnable()
    {
        return _enableBGM;
    }
    public void SetBGMEnable(bool enable_)
    {
        _enableBGM = enable_;
    }
    public bool GetSoundEnable()
    {
        return _enableSound;
    }
    public void SetSoundEnable(bool enable_)
    {
        _enableSound = enable_;
    }

    public BKLanguage GetSelectedLanguage()
    {
        return _selectLanguage;
    }
    public void SetSelectedLanguage(BKLanguage languageCode_)
    {
        _selectLanguage = languageCode_;
    }
    public int GetMaxStage()
    {
        return _maxStage;
    }
    public void SetMaxStage(int maxStage_)
    {
        _maxStage = maxStage_;
    }
    public int GetDefeatCount()
    {
        return _defeatCount;
    }
    public void SetDefeatCount(int defeatCount_)
    {
        _defeatCount = defeatCount_;
    }
    public void AddDefeatCount(int defeatCount_)
    {
        _defeatCount += defeatCount_;
    }
    public int GetPlayTime()
    {
        return _playTime;
    }
    public void SetPlayTime(int playTime_)
    {
        _playTime = playTime_;
    }
    public void AddPlayTime(int addPlayTime_)
    {
        _playTime += addPlayTime_;
    }
    public int GetGainedCoin()
    {
        return _gainedCoin;
    }
    public void SetGainedCoin(int gainedCoin_)
    {
        _gainedCoin = gainedCoin_;
    }
    public int GetBuyDefenderCount()
    {
        return _buyDefenderCount;
    }
    public void SetBuyDefenderCount(int defenderCount_)
    {
        _buyDefenderCount = defenderCount_;
    }
    public int GetUsedItemCount()
    {
        return _usedItemCount;
    }
    public void SetUsedItemCount(int usedItemCount_)
    {
        _usedItemCount = usedItemCount_;
    }
    public void AddUsedItemCount(int addUsedItemCount_)
    {
        _usedItemCount += addUsedItemCount_;
    }
    public bool GetNoBannerAds()
    {
        return _noBannerAds;
    }
    public void SetNoBannerAds(bool noBannerAds_)
    {
        _noBannerAds = noBannerAds_;
    }
    public void AddBuyPackageCount(int packageIndex_, int buyCount_)
    {
        _noBannerAds = true;
        _buyCoinPackageCount[packageIndex_] += buyCount_;
    }

    public void CkeckAccountFromServer(string userName_)
    {
        SetUserName(userName_);
        StartCoroutine(CheckAccount(userName_, EventHandlerCheckAccount));
    }
    public void CreateAccountToServer()
    {
        StartCoroutine(CreateAccount(EventHandlerCreateAccount));
    }
    public void LoginToServer( string userName_ )
    {
        StartCoroutine( Login( userName_ , EventHandlerLogin ) );
    }
    public void RecvUserDataFromServer()
    {
       StartCoroutine( RecvUserData( EventHandlerReceiveUserData ) );
    }
    public void SendUserDataToServer()
    {
        StartCoroutine( SendUserData() );
    }

    IEnumerator CheckAccount(string userName_, Action<string, int> eventHandler_)
    {
        string nameReplaced = Uri.EscapeDataString(GetUserName());
        UnityWebRequest webRequest = UnityWebRequest.Get("http://api.game-server.example/blocking/blocking_check_account.php?account_name=" + nameReplaced);
        yield return webRequest.Send();
        int response = 0;

        if (webRequest.error != null)
        {
            response = 0;
            eventHandler_.Invoke(userName_, response);
            yield break;
        }
        else
        {
            response = 1;
        }

        string newUser = null;
        string[] stringSeparators = new string[] { "\n" };
        string allText = System.Text.Encoding.Default.GetString(webRequest.downloadHandler.data);
        string[] lines = allText.Split(stringSeparators, StringSplitOptions.RemoveEmptyEntries);
        for (int i = 0; i < lines.Length; i++)
        {
            if (lines[i].IndexOf("new_user=") >= 0)
            {
                newUser = lines[i];
                break;
            }
        }
        if (newUser == null)
        {
            eventHandler_.Invoke(userName_, response);
            yield break;
        }
        if (newUser.IndexOf("true") >= 0)
        {
            response = 2;
        }
        eventHandler_.Invoke(userName_, response);
    }

    IEnumerator CreateAccount(Action<int> eventHandler_)
    {
        string nameReplaced = Uri.EscapeDataString(GetUserName());

        string passReplaced = _pass;
        passReplaced = passReplaced.Replace("+", "%2B");
        passReplaced = passReplaced.Replace(" ", "%20");

        string dataReplaced = GetXmlFileData();
        dataReplaced = dataReplaced.Replace("+", "%2B");
        dataReplaced = dataReplaced.Replace(" ", "%20");

        UnityWebRequest webRequest = UnityWebRequest.Get("http://api.game-server.example/blocking/blocking_create_account.php?account_name=" + nameReplaced + "&password=" + passReplaced + "&user_data=" + dataReplaced);
        yield return webRequest.Send();
        int response = 0;

        if (webRequest.error != null)
        {
            response = 0;
            eventHandler_.Invoke(response);
            yield break;
        }
        else
        {
            response = 1;
        }

        string newUser = null;
        string[] stringSeparators = new string[] { "\n" };
        string allText = System.Text.Encoding.Default.GetString(webRequest.downloadHandler.data);
        string[] lines = allText.Split(stringSeparators, StringSplitOptions.RemoveEmptyEntries);
        for (int i = 0; i < lines.Length; i++)
        {
            if (lines[i].IndexOf("account_create=") >= 0)
            {
                newUser = lines[i];
                break;
            }
        }
        if (newUser == null)
        {
            eventHandler_.Invoke(response);
            yield break;
        }
        if (newUser.IndexOf("success") >= 0)
        {
            response = 2;
        }
        else if( newUser.IndexOf( "fail" ) >= 0 )
        {
            response = 1;
        }
        eventHandler_.Invoke(response);
    }

    IEnumerator Login(string userName_, Action<string, int> eventHandler_)
    {
        string nameReplaced = Uri.EscapeDataString(GetUserName());

        string passReplaced = _pass;
        passReplaced = passReplaced.Replace("+", "%2B");
        passReplaced = passReplaced.Replace(" ", "%20");

        UnityWebRequest webRequest = UnityWebRequest.Get("http://api.game-server.example/blocking/blocking_login.php?account_name=" + nameReplaced + "&password=" + passReplaced);
        yield return webRequest.Send();
        int response = 0;

        if (webRequest.error != null)
        {
            response = 0;
            eventHandler_.Invoke(userName_, response);
            yield break;
        }
        else
        {
            response = 1;
        }

        string newUser = null;
        string[] stringSeparators = new string[] { "\n" };
        string allText = System.Text.Encoding.Default.GetString(webRequest.downloadHandler.data);
        string[] lines = allText.Split(stringSeparators, StringSplitOptions.RemoveEmptyEntries);
        for (int i = 0; i < lines.Length; i++)
        {
            if (lines[i].IndexOf("login=") >= 0)
            {
                newUser = lines[i];
                break;
            }
        }
        if (newUser == null)
        {
            eventHandler_.Invoke(userName_, response);
            yield break;
        }
        if (newUser.IndexOf("success") >= 0)
        {
            response = 2;
        }
        eventHandler_.Invoke(userName_, response);
    }

    IEnumerator RecvUserData(Action<string> eventHandler_)
    {
        string nameReplaced = Uri.EscapeDataString(GetUserName());

        string passReplaced = _pass;
        passReplaced = passReplaced.Replace("+", "%2B");
        passReplaced = passReplaced.Replace(" ", "%20");

        UnityWebRequest webRequest = UnityWebRequest.Get("http://api.game-server.example/blocking/blocking_receive_user_data.php?account_name=" + nameReplaced + "&password=" + passReplaced);
        yield return webRequest.Send();
        if (webRequest.error != null)
        {
            eventHandler_.Invoke(null);
            yield break;
        }

        string[] stringSeparators = new string[] { "\n" };
        string allText = System.Text.Encoding.Default.GetString(webRequest.downloadHandler.data);
        string[] lines = allText.Split(stringSeparators, StringSplitOptions.RemoveEmptyEntries);

        char[] delimiters = new char[] { '&' };
        string[] parm = lines.Length < 2 ? new string[0] : lines[1].Split(delimiters, StringSplitOptions.RemoveEmptyEntries);
        if (parm.Length < 2)
        {
            eventHandler_.Invoke(null);
            yield break;
        }

        string reserved = "user_data=";
        int idx = parm[1].IndexOf(reserved) + reserved.Length;
        string userData = parm[1].Substring(idx, parm[1].Length - idx);

        eventHandler_.Invoke(userData);
    }

    IEnumerator SendUserData()
    {
        string nameReplaced = Uri.EscapeDataString(GetUserName());

        string passReplaced = _pass;
        passReplaced = passReplaced.Replace("+", "%2B");
        passReplaced = passReplaced.Replace(" ", "%20");

        string dataReplaced = GetXmlFileData();
        dataReplaced = dataReplaced.Replace("+", "%2B");
        dataReplaced = dataReplaced.Replace(" ", "%20");
        UnityWebRequest webRequest = UnityWebRequest.Get("http://api.game-server.example/blocking/blocking_send_user_data.php?account_name=" + nameReplaced + "&password=" + passReplaced + "&user_data=" + dataReplaced);
        yield return webRequest.Send();
        if (webRequest.error != null)
        {
        }
    }

    public void EventHandlerCheckAccount(string userName_, int response_)
    {
        if( response_ == 2 )
        {
            if (LoadXmlFile() == false)
            {
                DeleteXmlFile();
                CreateDefaultXmlFile();

                SetUserName(userName_);
                SaveXmlFile();
            }
            CreateAccountToServer();
        }
        else if( response_ == 1 )
        {

            if (LoadXmlFile() == false)
            {
                LoginToServer(userName_);
            }
            else
            {
                SetReadyState();
            }         
        }
        else
        {
            if (LoadXmlFile() == false)
            {
                DeleteXmlFile();
                CreateDefaultXmlFile();

                SetUserName(userName_);
                SaveXmlFile();
            }
            SetReadyState();
        }
    }
    public void EventHandlerCreateAccount(int response_)
    {
        if( response_ == 2 )
        {
        }
        else if( response_ == 1 )
        {
        }

        SetReadyState();
    }
    public void EventHandlerLogin(string userName_ , int response_ )
    {
        if (response_ == 2)
        {
            RecvUserDataFromServer();
        }
        else if( response_ == 1 )
        {
            DeleteXmlFile();
            CreateDefaultXmlFile();

            SetUserName( userName_ );
            SaveXmlFile();
            SetReadyState();
        }
        else
        {
            DeleteXmlFile();
            CreateDefaultXmlFile();

            SetUserName(userName_);
            SaveXmlFile();

            SetReadyState();
        }
    }
    public void EventHandlerReceiveUserData( string userData_ )
    {
        //load xml
        XmlDocument xmlDoc = new XmlDocument();
        var xmlDec = xmlDoc.CreateXmlDeclaration("1.0", "utf-8", "yes");
        xmlDoc.AppendChild(xmlDec);
        XmlNode root = xmlDoc.CreateNode(XmlNodeType.Element, "UserData", string.Empty);
        xmlDoc.AppendChild(root);
        root.InnerXml = userData_ ?? string.Empty;
        XmlWriterSettings settings = new XmlWriterSettings();
        settings.Indent = true;
        settings.IndentChars = ("    ");
        settings.NewLineChars = ("\r\n");
        settings.NewLineHandling = NewLineHandling.Replace;
        XmlWriter writer = XmlWriter.Create(_pathFileName, settings);
        xmlDoc.Save(writer);
        writer.Close();

        if (LoadXmlFile() == false)
        {
            string userName = GetUserName();
            DeleteXmlFile();
            CreateDefaultXmlFile();

            _userName = userName;
            SaveXmlFile();
        }

        SetReadyState();
    }
    private static string Encrypt(string toEncrypt, string key_)
    {
        byte[] keyArray = UTF8Encoding.UTF8.GetBytes(key_);
        byte[] toEncryptArray = UTF8Encoding.UTF8.GetBytes(toEncrypt);

        RijndaelManaged rDel = new RijndaelManaged();
        rDel.Key = keyArray;
        rDel.Mode = CipherMode.ECB;
        rDel.Padding = PaddingMode.PKCS7;

        ICryptoTransform cTransform = rDel.CreateEncryptor();
        byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);

        return Convert.ToBase64String(resultArray, 0, resultArray.Length);
    }

    private static string Decrypt(string toDecrypt, string key_)
    {
        byte[] keyArray = UTF8Encoding.UTF8.GetBytes(key_);
        byte[] toDecryptArray = Convert.FromBase64String(toDecrypt);

        RijndaelManaged rDel = new RijndaelManaged();
        rDel.Key = keyArray;
        rDel.Mode = CipherMode.ECB;
        rDel.Padding = PaddingMode.PKCS7;

        ICryptoTransform cTransform = rDel.CreateDecryptor();
        byte[] resultArray = cTransform.TransformFinalBlock(toDecryptArray, 0, toDecryptArray.Length);

        return UTF8Encoding.UTF8.GetString(resultArray);
    }
    public void GetLeaderboardHighScore()
    {
        string[] userIDs = { Social.localUser.id };
        ILeaderboard highScoreLeaderboard = Social.CreateLeaderboard();
        highScoreLeaderboard.id = _stage._leaderBoardID[5];
        highScoreLeaderboard.SetUserFilter(userIDs);
        highScoreLeaderboard.LoadScores(result => {
            if (result)
            {
                SetMaxScore((int)highScoreLeaderboard.localUserScore.value);
            }
            _stageInitReady = true;
        });
    }
}
