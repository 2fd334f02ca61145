// Stand-in support: resets the state that the services' stand-ins keep, so that each test starts anew.
namespace UnityEngine
{
    internal static class ServiceStandIns
    {
        internal static void Reset()
        {
            Facebook.Unity.FB.Reset();
            Social.Reset();
            GooglePlayGames.PlayGamesPlatform.Reset();
            UnityEngine.Purchasing.UnityPurchasing.Reset();
        }
    }
}
