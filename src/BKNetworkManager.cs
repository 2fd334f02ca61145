/*
 * Wraps an account and user-data web service. Each public entry point starts a coroutine that
 * sends one HTTP GET, logs the outcome through _BKLog, scans the newline-separated body for a key
 * line and passes an integer or string result to a callback. The EventHandler methods chain these
 * steps: check the account, create it or log in, then fetch the user data and decrypt it into an
 * XML document. User data crosses the wire as Base64 text from Encrypt and is read back by Decrypt
 * with the same fixed key. The XML file helpers read that data from the persistent data folder in
 * plain or encrypted form.
 */
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using UnityEngine;
using UnityEngine.Networking;

public class BKNetworkManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and used by Start and every request coroutine. If the scene has no BKLog, the
    /// field stays null and the first AddLog call throws, so one must exist before Start or any
    /// request.
    /// </summary>
    private BKLog _BKLog;
    /// <summary>
    /// Written only in Start and used there just for logging.
    /// </summary>
    private IPAddress[] _ip;

	private void Awake ()
	{
        _BKLog = FindObjectOfType<BKLog>();
    }

    private void Start ()
    {
        // Dns.GetHostAddresses blocks until the name resolves and throws if it cannot, so Start
        // waits on this lookup.
        _ip = Dns.GetHostAddresses("game-server.example");
        _BKLog.AddLog("IPcount:"+ _ip.Length);
        for (int i = 0; i < _ip.Length; i++)
        {
            _BKLog.AddLog("AddressFamily:" + _ip[i].AddressFamily);
            _BKLog.AddLog("IP:" + Encoding.Default.GetString(_ip[i].GetAddressBytes()));
        }
	}

    public void CkeckAccountFromServer(string accountName_, Action<string, int> eventHandler_)
    {
        StartCoroutine(CheckAccount(accountName_, eventHandler_));
    }

    public void CreateAccountToServer(string accountName_, string password_, string userData_, bool encryptedUserData_, Action<string, int> eventHandler_)
    {
        StartCoroutine(CreateAccount(accountName_, password_, userData_, encryptedUserData_, eventHandler_));
    }

    public void LoginToServer(string accountName_, string password_, Action<string, string, int> eventHandler_)
    {
        StartCoroutine(Login(accountName_, password_, eventHandler_));
    }

    public void RecvUserDataFromServer(string accountName_, string password_, Action<string, string, string> eventHandler_)
    {
        StartCoroutine(RecvUserData(accountName_, password_, eventHandler_));
    }

    /// <summary>
    /// encrypted_ says whether userData_ is already Base64 ciphertext from Encrypt. If it is false,
    /// the text is treated as plain and encrypted first. Neither path reports back to the caller.
    /// </summary>
    public void SendUserDataToServer(string accountName_, string password_, string userData_, bool encrypted_ = false)
    {
        if (encrypted_)
        {
            StartCoroutine(SendEncryptedUserData(accountName_, password_, userData_));
        }
        else
        {
            StartCoroutine(SendUserData(accountName_, password_, userData_));
        }
    }

    /// <summary>
    /// Reports 0 when the request fails. It reports 1 when the request succeeds but no line holds
    /// "new_user=" or that line lacks "true". It reports 2 when the first such line contains "true"
    /// anywhere, so "new_user=true" gives 2 and "new_user=false" gives 1.
    /// </summary>
    private IEnumerator CheckAccount(string accountName_, Action<string, int> eventHandler_)
    {
        UnityWebRequest webRequest = UnityWebRequest.Get("http://game-server.example/blocking/blocking_check_account.php" 
            + "?account_name=" + accountName_);

        _BKLog.AddLog("Check Account from Server Req");

        // Execution resumes here once the request completes; only webRequest.error decides
        // success, and the HTTP status code is not read.
        yield return webRequest.Send();

        int response = 0;
        if (webRequest.error == null)
        {
            response = 1;
            _BKLog.AddLog("Check Account from Server Success");
        }
        else
        {
            response = 0;
            _BKLog.AddLog("Check Account from Server Fail, err: " + webRequest.error); 
            eventHandler_(accountName_, response);
            yield break;
        }

        string newUser = null;
        string[] stringSeparators = new string[] { "\n"};
        string allText = Encoding.Default.GetString (webRequest.downloadHandler.data);
        // Splitting on "\n" with empty entries removed drops blank lines, so "a\n\nb" yields two
        // lines. A trailing "\r" stays on each line, which the substring checks below tolerate.
        string[] lines = allText.Split (stringSeparators, StringSplitOptions.RemoveEmptyEntries);

        // Only the first line containing the key is used, and later duplicates are ignored.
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
            eventHandler_(accountName_, response);
            yield break;
        }

        if (newUser.IndexOf("true") >= 0)
        {
            response = 2;
        }
        eventHandler_(accountName_, response);
    }

    /// <summary>
    /// Reports 0 on request failure and 2 when the first "account_create=" line contains "success".
    /// Otherwise it reports 1, which covers both a missing line and one containing "faile".
    /// "success" is tested first, so a line holding both words gives 2.
    /// </summary>
    private IEnumerator CreateAccount(string accountName_, string password_, string userData_, bool encryptedUserData, Action<string, int> eventHandler_)
    {
        string encryptedData;
        // Data flagged as encrypted is sent unchanged, while plain data is encrypted here. A null
        // value becomes an empty string that is encrypted even when flagged encrypted, which is
        // what happens when GetUserDataFromXmlFile finds no file.
        if (!encryptedUserData || userData_ == null)
        {
            encryptedData = Encrypt(userData_ ?? string.Empty, "12345678901234567890123456789012");
        }
        else
        {
            encryptedData = userData_;
        }
        // Base64 can contain "+", which a query-string parser reads as a space, so it is escaped
        // to "%2B"; "/" and "=" are left as they are.
        string plusReplaced = encryptedData.Replace("+", "%2B");

        UnityWebRequest webRequest = UnityWebRequest.Get("http://game-server.example/blocking/blocking_create_account.php"
            + "?account_name=" + accountName_
            + "&password=" + password_
            + "&user_data=" + plusReplaced);

        _BKLog.AddLog("Create Account to Server Req");

        yield return webRequest.Send();

        int response = 0;
        if (webRequest.error == null)
        {
            response = 1;
            _BKLog.AddLog("Create Account from Server Success");
        }
        else
        {
            response = 0;
            _BKLog.AddLog("Create Account from Server Fail, err: " + webRequest.error);
            eventHandler_(accountName_, response);
            yield break;
        }

        string newUser = null;
        string[] stringSeparators = new string[] { "\n" };
        string allText = Encoding.Default.GetString(webRequest.downloadHandler.data);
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
            eventHandler_(accountName_, response);
            yield break;
        }

        if (newUser.IndexOf("success") >= 0)
        {
            response = 2;
        }
        else if (newUser.IndexOf("faile") >= 0)
        {
            response = 1;
        }

        eventHandler_(accountName_, response);
    }

    /// <summary>
    /// Reports 0 on request failure, 2 when the first "login=" line contains "success", and 1
    /// otherwise. The password is handed back so the next step can reuse it.
    /// </summary>
    private IEnumerator Login(string accountName_, string password_, Action<string, string, int> eventHandler_)
    {
        UnityWebRequest webRequest = UnityWebRequest.Get("http://game-server.example/blocking/blocking_login.php"
            + "?account_name=" + accountName_
            + "&password=" + password_);

        _BKLog.AddLog("Login to Server Req");

        yield return webRequest.Send();

        int response = 0;
        if (webRequest.error == null)
        {
            response = 1;
            _BKLog.AddLog("Login to Server Success");
        }
        else
        {
            response = 0;
            _BKLog.AddLog("Login to Server Fail, err: " + webRequest.error);
            eventHandler_(accountName_, password_, response);
            yield break;
        }

        string newUser = null;
        string[] stringSeparators = new string[] { "\n" };
        string allText = Encoding.Default.GetString(webRequest.downloadHandler.data);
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
            eventHandler_(accountName_, password_, response);
            yield break;
        }

        if (newUser.IndexOf("success") >= 0)
        {
            response = 2;
        }
        eventHandler_(accountName_, password_, response);
    }

    /// <summary>
    /// This request never calls the handler on failure or on a body it cannot parse, so callers get
    /// no result in those cases.
    /// </summary>
    private IEnumerator RecvUserData(string accountName_, string password_, Action<string, string, string> eventHandler_)
    {
        UnityWebRequest webRequest = UnityWebRequest.Get("http://game-server.example/blocking/blocking_receive_user_data.php"
            + "?account_name=" + accountName_
            + "&password=" + password_);

        _BKLog.AddLog("Recv UserData from Server Req");

        yield return webRequest.Send();

        if (webRequest.error == null)
        {
            _BKLog.AddLog("Recv UserData from Server Success");
        }
        else
        {
            _BKLog.AddLog("Recv UserData from Server Fail, err: " + webRequest.error);
            yield break;
        }
        string[] stringSeparators = new string[] { "\n" };
        string allText = Encoding.Default.GetString(webRequest.downloadHandler.data);
        string[] lines = allText.Split(stringSeparators, StringSplitOptions.RemoveEmptyEntries);

        char[] delimiters = new char[] { '&' };
        // The data is expected on the second non-empty line, as &-separated fields with user_data=
        // in the second field. Fewer than two lines or two fields ends the coroutine silently.
        string[] parm = lines.Length < 2 ? new string[0] : lines[1].Split(delimiters, StringSplitOptions.RemoveEmptyEntries);
        if (parm.Length < 2)
        {
            yield break;
        }

        string reserved = "user_data=";
        // Takes everything after the marker: "id=7&user_data=QUJD" gives parm[1] "user_data=QUJD",
        // idx 0 + 10 = 10 and userData "QUJD".
        int idx = parm[1].IndexOf(reserved) + reserved.Length;
        string userData = parm[1].Substring(idx, parm[1].Length - idx);

        eventHandler_(accountName_, password_, userData);
    }

    // Encrypted User Data가 아닐 경우 이 함수 사용
    private IEnumerator SendUserData(string accountName_, string password_, string userData_)
    {
        // Always encrypts with the fixed key, so userData_ must be plain text here;
        // already-encrypted data would be encrypted a second time.
        string encryptedData = Encrypt(userData_, "12345678901234567890123456789012");

        string plusReplaced = encryptedData.Replace("+", "%2B");

        UnityWebRequest webRequest = UnityWebRequest.Get("http://game-server.example/blocking/blocking_send_user_data.php"
            + "?account_name=" + accountName_
            + "&password=" + password_
            + "&user_data=" + plusReplaced);

        _BKLog.AddLog("Send UserData to Server Req");

        yield return webRequest.Send();

        // The result is only logged, and no callback tells the caller whether the upload
        // succeeded.
        if (webRequest.error == null)
        {
            _BKLog.AddLog("Send UserData to Server Success");
        }
        else
        {
            _BKLog.AddLog("Send UserData to Server Fail, err: " + webRequest.error);
        }
    }

    // UserData가 Encrypted되어 있을 경우 이 함수 사용
    private IEnumerator SendEncryptedUserData(string accountName_, string password_, string userData_)
    {
        // userData_ must already be Base64 produced by Encrypt, and a null value throws here.
        string plusReplaced = userData_.Replace("+", "%2B");

        UnityWebRequest webRequest = UnityWebRequest.Get("http://game-server.example/blocking/blocking_send_user_data.php"
            + "?account_name=" + accountName_
            + "&password=" + password_
            + "&user_data=" + plusReplaced);

        _BKLog.AddLog("Send UserData to Server Req");

        yield return webRequest.Send();

        if (webRequest.error == null)
        {
            _BKLog.AddLog("Send UserData to Server Success");
        }
        else
        {
            _BKLog.AddLog("Send UserData to Server Fail, err: " + webRequest.error);
        }
    }

    /// <summary>
    /// Rijndael uses its default 128-bit block in ECB mode with PKCS7 padding, so the output is
    /// always whole 16-byte blocks. For example, 5 UTF-8 bytes pad to 16 and encode to 24 Base64
    /// characters, while exactly 16 bytes gain a full pad block, giving 32 bytes and 44 characters.
    /// The key is the UTF-8 bytes of key_, so its length must be a valid Rijndael key size or
    /// setting Key throws.
    /// </summary>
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

    /// <summary>
    /// The inverse of Encrypt, so it needs the same key. Text that is not valid Base64 throws
    /// FormatException, and ciphertext that is not a whole number of blocks or fails the padding
    /// check throws CryptographicException.
    /// </summary>
    private static string Decrypt(string toDecrypt, string key_)
    {
        byte[] keyArray = UTF8Encoding.UTF8.GetBytes(key_);
        byte[] toEncryptArray = Convert.FromBase64String(toDecrypt);

        RijndaelManaged rDel = new RijndaelManaged();
        rDel.Key = keyArray;
        rDel.Mode = CipherMode.ECB;
        rDel.Padding = PaddingMode.PKCS7;

        ICryptoTransform cTransform = rDel.CreateDecryptor();
        byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);

        return UTF8Encoding.UTF8.GetString(resultArray);
    }

    /// <summary>
    /// 2 means the server reported a new user, so an account is created with the fixed key string
    /// as its password and the encrypted contents of BKUserData.xml. 1 means the check succeeded
    /// without a new-user result, so login starts. 0 stops the chain.
    /// </summary>
    public void EventHandlerCheckAccount(string accountName_, int response_)
    {
        if (response_ == 2)
        {
            // The true argument tells CreateAccount the data is already encrypted. If the file is
            // missing, null arrives and an empty string is encrypted instead.
            StartCoroutine(CreateAccount(accountName_, "12345678901234567890123456789012", GetUserDataFromXmlFile("BKUserData.xml", true), true, EventHandlerCreateAccount));
        }
        else if (response_ == 1)
        {
            StartCoroutine(Login(accountName_, "12345678901234567890123456789012", EventHandlerLogin));
        }
    }

    /// <summary>
    /// Only a "success" result continues to login; 0 and 1 end the chain.
    /// </summary>
    public void EventHandlerCreateAccount(string accountName_, int response_)
    {
        if (response_ == 2)
        {
            StartCoroutine(Login(accountName_, "12345678901234567890123456789012", EventHandlerLogin));
        }
    }

    public void EventHandlerLogin(string accountName_, string password_, int response_)
    {
        if (response_ == 2)
        {
            StartCoroutine(RecvUserData(accountName_, password_, EventHandlerReceiveUserData));
        }
    }

    /// <summary>
    /// Decrypts the received Base64 text and places it as child markup under a new UserData root in
    /// a document local to this method. Decrypted text that is not well-formed XML makes the
    /// InnerXml assignment throw XmlException.
    /// </summary>
    public void EventHandlerReceiveUserData(string accountName_, string password_, string userData_)
    {
        string decryptedData = Decrypt(userData_, "12345678901234567890123456789012");
        XmlDocument xmlDoc = new XmlDocument();
        // A null resolver stops the document from fetching external entities or DTDs while
        // parsing.
        xmlDoc.XmlResolver = null;
        XmlNode docNode = xmlDoc.CreateXmlDeclaration("1.0", "utf-8", "yes");
        xmlDoc.AppendChild(docNode);

        XmlNode curNode = xmlDoc.CreateNode(XmlNodeType.Element, "UserData", string.Empty);
        xmlDoc.AppendChild(curNode);

        XmlElement UserDataRoot = xmlDoc.DocumentElement;
        UserDataRoot.InnerXml = decryptedData;
    }

    /// <summary>
    /// Returns the root element's inner markup without the root tag, so
    /// &lt;UserData&gt;&lt;A&gt;5&lt;/A&gt;&lt;/UserData&gt; yields "&lt;A&gt;5&lt;/A&gt;". It
    /// returns null when the file is missing and encrypts the markup when encryptedResult_ is true.
    /// Malformed XML makes Load throw.
    /// </summary>
    public string GetUserDataFromXmlFile(string fileName, bool encryptedResult_ = false)
    {
        string filePath = Application.persistentDataPath + "/" + fileName;
        if (!File.Exists(filePath))
        {
            return null;
        }

        XmlDocument doc = new XmlDocument();
        doc.XmlResolver = null;
        doc.Load(filePath);

        XmlElement xmlRoot = doc.DocumentElement;

        string userData;
        if (encryptedResult_)
        {
            userData = Encrypt(xmlRoot.InnerXml, "12345678901234567890123456789012");
        }
        else
        {
            userData = xmlRoot.InnerXml;
        }
        return userData;
    }

    /// <summary>
    /// Reads files whose root holds Base64 ciphertext from Encrypt. If encryptedResult_ is true,
    /// that text is returned unchanged; if false, it is decrypted to plain markup. A missing file
    /// gives null.
    /// </summary>
    public string GetUserDataFromEncryptedXmlFile(string fileName, bool encryptedResult_ = false)
    {
        string filePath = Application.persistentDataPath + "/" + fileName;
        if (!File.Exists(filePath))
        {
            return null;
        }

        XmlDocument doc = new XmlDocument();
        doc.XmlResolver = null;
        doc.Load(filePath);

        XmlElement xmlRoot = doc.DocumentElement;

        string userData;
        if (encryptedResult_)
        {
            userData = xmlRoot.InnerXml;
        }
        else
        {
            userData = Decrypt(xmlRoot.InnerXml, "12345678901234567890123456789012");
        }
        return userData;
    }
}
