using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

/// <summary>
/// The account sync against the account server's stand-in, which the game reaches through
/// HTTP_PROXY; each test starts its own server.
/// </summary>
public class ServerTests : GameTest
{
    readonly Process _server;
    readonly string _proxy;

    public ServerTests()
    {
        TcpListener free = new TcpListener(IPAddress.Loopback, 0);
        free.Start();
        int port = ((IPEndPoint)free.LocalEndpoint).Port;
        free.Stop();
        ProcessStartInfo start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "GameServer.dll") + " " + port);
        start.RedirectStandardOutput = true;
        _server = Process.Start(start);
        Assert.StartsWith("listening", _server.StandardOutput.ReadLine());
        _proxy = "http://127.0.0.1:" + port;
        Environment.SetEnvironmentVariable("HTTP_PROXY", _proxy);
    }

    public override void Dispose()
    {
        _server.Kill();
        _server.WaitForExit();
        base.Dispose();
    }

    // A request straight to the server, as another device would send it.
    string Ask(string query_)
    {
        HttpClientHandler handler = new HttpClientHandler { Proxy = new WebProxy(_proxy), UseProxy = true };
        using (HttpClient client = new HttpClient(handler))
            return client.GetStringAsync("http://api.game-server.example/blocking/" + query_).Result;
    }

    // A fresh device: an empty data folder, the same signed-in player.
    void NewDevice()
    {
        Engine.Reset();
        string path = Path.Combine(_dataPath, "device-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(path);
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", path);
    }

    [Fact]
    public void Job25_AccountSyncCreatesLogsInReceivesAndSendsData()
    {
        StartGame();
        Assert.Contains("new_user=false", Ask("blocking_check_account.php?account_name=Player"));

        // A purchase sends the data; a new device logs in and receives it.
        UnityPurchasing.SetNextPurchasePaid();
        Host.Press("OnBuyCoinPackageClick", "0");
        Host.RunFrames(2);
        NewDevice();
        StartGame();
        Assert.Equal("230", UI._currentCoin.text);

        // The best score comes from the leaderboard when signed in.
        NewDevice();
        Social.ReportScore(500, "PLAY_GAMES_ID_5", null);
        StartGame();
        Assert.Equal("500", UI._scoreText[(int)BKStageScore.BKStageScore_HighScore].text);

        // Received data that reads as nothing gives default data; so does a receive that fails.
        Ask("blocking_send_user_data.php?account_name=Player&password=YOUR_ACCOUNT_PASSWORD&user_data=");
        NewDevice();
        StartGame();
        Assert.True(UserData.GetReadyState());
        Assert.Equal(1000001, UserData.GetSelectDefender());
        Environment.SetEnvironmentVariable("HTTP_PROXY", null);
        UserData.AddCurrentCoin(40);
        UserData.RecvUserDataFromServer();
        Host.RunFrames(1);
        Assert.Equal(0, UserData.GetCurrentCoin());
        Assert.DoesNotContain(Engine.Errors, e => !(e is SocketException));
    }

    [Fact]
    public void Job26_NetworkManagerAccountCallsAndDataFile()
    {
        StartGame();
        BKNetworkManager network = UnityEngine.Object.FindObjectOfType<BKNetworkManager>();
        int response = -1;
        network.CkeckAccountFromServer("Alice", (name_, response_) => response = response_);
        Host.RunFrames(2);
        Assert.Equal(2, response);

        // A new account is created with the data file, then logged in and its data received.
        network.EventHandlerCheckAccount("Alice", 2);
        Host.RunFrames(6);
        Assert.Contains("login=success", Ask("blocking_login.php?account_name=Alice&password=12345678901234567890123456789012"));
        Assert.Contains("Recv UserData from Server Success", UI._logText.text);
        Assert.DoesNotContain(Engine.Errors, e => !(e is SocketException));

        // Without a data file the account is still created.
        File.Delete(Path.Combine(_dataPath, "BKUserData.xml"));
        network.EventHandlerCheckAccount("Bob", 2);
        Host.RunFrames(6);
        Assert.Contains("login=success", Ask("blocking_login.php?account_name=Bob&password=12345678901234567890123456789012"));

        File.WriteAllText(Path.Combine(_dataPath, "Plain.xml"), "<UserData><Money>5</Money></UserData>");
        Assert.Equal("<Money>5</Money>", network.GetUserDataFromXmlFile("Plain.xml"));
        string encrypted = network.GetUserDataFromXmlFile("Plain.xml", true);
        File.WriteAllText(Path.Combine(_dataPath, "Encrypted.xml"), "<UserData>" + encrypted + "</UserData>");
        Assert.Equal(encrypted, network.GetUserDataFromEncryptedXmlFile("Encrypted.xml", true));
        Assert.Equal("<Money>5</Money>", network.GetUserDataFromEncryptedXmlFile("Encrypted.xml"));
        Assert.Null(network.GetUserDataFromXmlFile("Missing.xml"));

        // Offline, each account call answers its caller with a failure, and a receive stops.
        Environment.SetEnvironmentVariable("HTTP_PROXY", null);
        int created = -1, loggedIn = -1;
        response = -1;
        network.CkeckAccountFromServer("Carol", (name_, response_) => response = response_);
        network.CreateAccountToServer("Carol", "p", "x", false, (name_, response_) => created = response_);
        network.LoginToServer("Carol", "p", (name_, password_, response_) => loggedIn = response_);
        network.RecvUserDataFromServer("Carol", "p", (name_, password_, data_) => { });
        Host.RunFrames(2);
        Assert.Equal(new[] { 0, 0, 0 }, new[] { response, created, loggedIn });
        Assert.DoesNotContain(Engine.Errors, e => !(e is SocketException));
    }

    [Fact]
    public void FailedLoginOnANewDeviceStartsWithDefaultData()
    {
        Ask("blocking_create_account.php?account_name=Player&password=another&user_data=x");
        StartGame();
        Assert.True(UserData.GetReadyState());
        Assert.Equal("0", UI._currentCoin.text);
        Assert.Equal("Player", UserData.GetUserName());
        Assert.True(File.Exists(Path.Combine(_dataPath, "BKUserData.xml")));
    }

    [Fact]
    public void ExistingAccountWithLocalDataKeepsTheLocalData()
    {
        StartGame();
        UserData.AddCurrentCoin(40);
        UserData.SaveXmlFile();
        Engine.Reset();
        StartGame();
        Assert.Equal("40", UI._currentCoin.text);
    }
}
