// Stand-in for Unity's Social API and the Google Play Games plugin: Social, ISocialPlatform, ILocalUser, a local platform and PlayGamesPlatform; sign-in succeeds, scores and achievements are kept in memory.
using System;
using System.Collections.Generic;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void Authenticate(ILocalUser user, Action<bool> callback);
        void ReportScore(long score, string board, Action<bool> callback);
        void ReportProgress(string achievementID, double progress, Action<bool> callback);
        void ShowLeaderboardUI();
        void ShowAchievementsUI();
    }

    /// <summary>The local user of a platform; signing in goes through its platform.</summary>
    public class LocalUser : ILocalUser
    {
        private readonly ISocialPlatform m_platform;

        public LocalUser(ISocialPlatform platform)
        {
            m_platform = platform;
        }

        public bool authenticated { get; internal set; }

        public void Authenticate(Action<bool> callback)
        {
            m_platform.Authenticate(this, callback);
        }
    }

    /// <summary>
    /// The local platform: sign-in succeeds; each board keeps its best score and each achievement
    /// its highest progress, in memory (readable through Scores and Progress).
    /// </summary>
    public class Local : ISocialPlatform
    {
        private readonly string m_name;
        private readonly LocalUser m_user;

        public readonly Dictionary<string, long> Scores = new Dictionary<string, long>();
        public readonly Dictionary<string, double> Progress = new Dictionary<string, double>();

        public Local() : this("Local")
        {
        }

        protected Local(string name)
        {
            m_name = name;
            m_user = new LocalUser(this);
        }

        public ILocalUser localUser { get { return m_user; } }

        public void Authenticate(ILocalUser user, Action<bool> callback)
        {
            LocalUser local_user = user as LocalUser;
            if (local_user != null)
            {
                local_user.authenticated = true;
            }
            Debug.Log(string.Format("Social ({0}): user signed in", m_name));
            if (callback != null)
            {
                callback(true);
            }
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            long best;
            if (!Scores.TryGetValue(board, out best) || score > best)
            {
                Scores[board] = score;
            }
            Debug.Log(string.Format("Social ({0}): score {1} reported to leaderboard {2}", m_name, score, board));
            if (callback != null)
            {
                callback(true);
            }
        }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            double kept;
            if (!Progress.TryGetValue(achievementID, out kept) || progress > kept)
            {
                Progress[achievementID] = progress;
            }
            Debug.Log(string.Format("Social ({0}): achievement {1} progress {2}", m_name, achievementID, progress));
            if (callback != null)
            {
                callback(true);
            }
        }

        public void ShowLeaderboardUI()
        {
            Debug.Log(string.Format("Social ({0}): showing leaderboards ({1} kept)", m_name, Scores.Count));
            foreach (KeyValuePair<string, long> entry in Scores)
            {
                Debug.Log(string.Format("Leaderboard {0}: {1}", entry.Key, entry.Value));
            }
        }

        public void ShowAchievementsUI()
        {
            Debug.Log(string.Format("Social ({0}): showing achievements ({1} kept)", m_name, Progress.Count));
            foreach (KeyValuePair<string, double> entry in Progress)
            {
                Debug.Log(string.Format("Achievement {0}: {1}%", entry.Key, entry.Value));
            }
        }
    }
}

namespace UnityEngine
{
    using UnityEngine.SocialPlatforms;

    /// <summary>The active social platform (a fresh local one at the start and after Reset).</summary>
    public static class Social
    {
        private static ISocialPlatform s_active = new Local();

        public static ISocialPlatform Active
        {
            get { return s_active; }
            set { s_active = value ?? new Local(); }
        }

        public static ILocalUser localUser { get { return Active.localUser; } }

        /// <summary>Puts back a fresh local platform (signed out, nothing kept).</summary>
        public static void Reset()
        {
            s_active = new Local();
        }

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            Active.ReportScore(score, board, callback);
        }

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            Active.ReportProgress(achievementID, progress, callback);
        }

        public static void ShowLeaderboardUI()
        {
            Active.ShowLeaderboardUI();
        }

        public static void ShowAchievementsUI()
        {
            Active.ShowAchievementsUI();
        }
    }
}

namespace GooglePlayGames
{
    using UnityEngine.SocialPlatforms;

    /// <summary>Google Play Games: behaves like the local platform, under its own name.</summary>
    public class PlayGamesPlatform : Local, ISocialPlatform
    {
        private PlayGamesPlatform() : base("Google Play Games")
        {
        }

        /// <summary>Makes Play Games the active platform (keeping it if already active) and returns it.</summary>
        public static PlayGamesPlatform Activate()
        {
            PlayGamesPlatform platform = UnityEngine.Social.Active as PlayGamesPlatform;
            if (platform == null)
            {
                platform = new PlayGamesPlatform();
                UnityEngine.Social.Active = platform;
                UnityEngine.Debug.Log("Social: Google Play Games is now the active platform");
            }
            return platform;
        }
    }
}
