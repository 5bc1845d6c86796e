// Stand-in for Google Play Games (GooglePlayGames) and UnityEngine.Social: local sign-in, achievement progress kept in memory and printed.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        static PlayGamesPlatform _instance;
        public static PlayGamesPlatform Instance => _instance ??= new PlayGamesPlatform();
        public static bool DebugLogEnabled { get; set; }
        public LocalUser localUser { get; } = new LocalUser();

        public static void InitializeInstance(BasicApi.PlayGamesClientConfiguration configuration) => _instance ??= new PlayGamesPlatform();
        public static void Activate() => Social.Active = Instance;

        /// <summary>
        /// Sign-in always succeeds, silent or not, calling back inside the call; the real plugin
        /// signs in asynchronously and can fail.
        /// </summary>
        public void Authenticate(Action<bool> callback, bool silent)
        {
            localUser.authenticated = true;
            callback(true);
        }

        internal static void Reset() { _instance = null; DebugLogEnabled = false; }
    }
}

namespace GooglePlayGames.BasicApi
{
    public class PlayGamesClientConfiguration
    {
        public class Builder { public PlayGamesClientConfiguration Build() => new PlayGamesClientConfiguration(); }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public class LocalUser { public bool authenticated { get; internal set; } }
}

namespace UnityEngine
{
    public static class Social
    {
        static readonly Dictionary<string, double> _progress = new Dictionary<string, double>();
        internal static GooglePlayGames.PlayGamesPlatform Active;

        public static LocalUser localUser => Active != null ? Active.localUser : new LocalUser();

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            _progress[achievementID] = progress;
            callback(true);
        }

        public static void ShowAchievementsUI()
        {
            // Logs each stored progress; the real call opens the platform's achievements screen.
            foreach (var kv in _progress) Debug.Log(kv.Key + ": " + kv.Value.ToString("0.##", CultureInfo.InvariantCulture) + "%");
        }

        internal static void Reset() { _progress.Clear(); Active = null; }
    }
}
