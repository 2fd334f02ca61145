// Stand-in of Unity's Social API (UnityEngine.Social, UnityEngine.SocialPlatforms): one local user, scores kept in memory.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface ISocialPlatform { }

    public interface ILocalUser
    {
        void Authenticate(Action<bool> callback);
        bool authenticated { get; }
        string id { get; }
        string userName { get; }
    }

    public interface IScore { long value { get; } }

    public interface ILeaderboard
    {
        string id { get; set; }
        void SetUserFilter(string[] userIDs);
        void LoadScores(Action<bool> callback);
        IScore localUserScore { get; }
    }
}

namespace UnityEngine
{
    public static class Social
    {
        class LocalUser : ILocalUser
        {
            public bool authenticated { get; set; }
            public string id { get { return "local-user-1"; } }
            public string userName { get { return "Player"; } }
            public void Authenticate(Action<bool> callback)
            {
                // Sign-in always succeeds at once, with a fixed id and name.
                authenticated = true;
                Console.WriteLine("Social: " + userName + " signed in");
                if (callback != null) callback(true);
            }
        }

        class Score : IScore { public long value { get; set; } }

        class Leaderboard : ILeaderboard
        {
            public string id { get; set; }
            public IScore localUserScore { get; private set; }
            /// <summary>
            /// The filter is ignored, and only the local user's best score is ever loaded.
            /// </summary>
            public void SetUserFilter(string[] userIDs) { }
            public void LoadScores(Action<bool> callback)
            {
                long best = 0;
                bool found = id != null && bestScores.TryGetValue(id, out best);
                localUserScore = found ? new Score { value = best } : null;
                if (callback != null) callback(found);
            }
        }

        static LocalUser user = new LocalUser();
        static readonly Dictionary<string, long> bestScores = new Dictionary<string, long>();

        public static ILocalUser localUser { get { return user; } }
        public static ISocialPlatform Active { get; set; }

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            long best;
            // Only the highest score per board is kept, and the callback always gets true.
            if (!bestScores.TryGetValue(board, out best) || score > best) bestScores[board] = score;
            Console.WriteLine("Social: score " + score + " reported to " + board);
            if (callback != null) callback(true);
        }

        public static ILeaderboard CreateLeaderboard() { return new Leaderboard(); }
        public static void ShowAchievementsUI() { Console.WriteLine("Social: achievements screen opens"); }
        public static void ShowLeaderboardUI() { Console.WriteLine("Social: leaderboard screen opens"); }

        internal static void Reset() { user = new LocalUser(); bestScores.Clear(); Active = null; }
    }
}
