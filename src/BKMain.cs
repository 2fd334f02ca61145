using UnityEngine;
using Facebook.Unity;
using GooglePlayGames;

/// <summary>
/// The scene's start script: creates BKStage, initializes the managers, signs in and checks the
/// account, then hands the frames on to BKStage once the user data is ready.
/// </summary>
public class BKMain : MonoBehaviour
{
    private BKStage     _stage;
    private bool        _stageInitialized;

    private void Awake()
    {
        _stage = ScriptableObject.CreateInstance<BKStage>();
    }

    private void Start()
    {
        BKUserData _userData = FindObjectOfType<BKUserData>();

        FindObjectOfType<BKTable>().Initialize();
        _userData.Initialize();
        FindObjectOfType<BKUIManager>().Initialize();
        FindObjectOfType<BKUIHandler>().Initialize();

        PlayGamesPlatform.Activate();
        FB.Init();

        Social.localUser.Authenticate((bool success_) =>
        {
            _userData.CkeckAccountFromServer(Social.localUser.userName);
        });
    }

    private void Update()
    {
        if(!_stageInitialized && FindObjectOfType<BKUserData>().GetReadyState())
        {
            _stage.Initialize();
            _stageInitialized = true;
        }

        if(_stageInitialized)
        {
            _stage.Update();
        }
    }

    private void FixedUpdate()
    {
        if(_stageInitialized)
        {
            _stage.FixedUpdate();
        }
    }

    private void OnDestroy()
    {
        if(_stageInitialized)
        {
            _stage.CleanUp();
        }
    }
}
