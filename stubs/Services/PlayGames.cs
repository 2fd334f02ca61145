// Stand-in of the Google Play Games plugin for Unity: activation as the social platform, achievement steps kept in memory.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        static readonly Dictionary<string, int> steps = new Dictionary<string, int>();

        public static PlayGamesPlatform Activate()
        {
            PlayGamesPlatform platform = new PlayGamesPlatform();
            Social.Active = platform;
            return platform;
        }

        public void IncrementAchievement(string id, int stepsToAdd, Action<bool> callback)
        {
            // Steps grow without any cap, even for an unknown id, and the callback always gets
            // true.
            steps[id] = GetSteps(id) + stepsToAdd;
            Console.WriteLine("PlayGames: achievement " + id + " at " + steps[id] + " steps");
            if (callback != null) callback(true);
        }

        public static int GetSteps(string id) { int n; return id != null && steps.TryGetValue(id, out n) ? n : 0; }

        internal static void Reset() { steps.Clear(); }
    }
}
