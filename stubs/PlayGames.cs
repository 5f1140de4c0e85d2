// Stand-in for the sign-in and leaderboard service: Unity's Social API and the Google Play Games
// platform behind it. The local user signs in as a local stand-in player; reported scores are kept
// in memory, a list a board, and printed.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        void Authenticate(Action<bool> callback);
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportScore(long score, string board, Action<bool> callback);
    }
}

namespace UnityEngine
{
    public static class Social
    {
        /// <summary>
        /// Null until PlayGamesPlatform.Activate, so Social calls fail before it. Unity's
        /// Social.Active starts with a default platform.
        /// </summary>
        public static ISocialPlatform Active;
        public static ILocalUser localUser => Active.localUser;
        public static void ReportScore(long score, string board, Action<bool> callback) => Active.ReportScore(score, board, callback);
    }
}

namespace GooglePlayGames
{
    public class PlayGamesUserProfile
    {
        public string userName, id, AvatarURL;
        protected PlayGamesUserProfile(string displayName, string playerId, string avatarUrl)
        {
            userName = displayName;
            id = playerId;
            AvatarURL = avatarUrl;
        }
    }

    public class PlayGamesLocalUser : PlayGamesUserProfile, ILocalUser
    {
        public PlayGamesLocalUser() : base("Local player", "local", "") { }
        /// <summary>
        /// Always succeeds at once; the real sign-in can fail and report false.
        /// </summary>
        public void Authenticate(Action<bool> callback) => callback(true);
    }

    public class PlayGamesPlatform : ISocialPlatform
    {
        public static readonly PlayGamesPlatform Instance = new PlayGamesPlatform();
        public readonly Dictionary<string, List<long>> Boards = new Dictionary<string, List<long>>();
        public ILocalUser localUser { get; } = new PlayGamesLocalUser();

        public static void Activate() => UnityEngine.Social.Active = Instance;

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            if (!Boards.ContainsKey(board)) Boards[board] = new List<long>();
            Boards[board].Add(score);
            UnityEngine.Debug.Log("Score " + score + " reported to " + board);
            // Always reports success.
            callback(true);
        }

        public void ShowLeaderboardUI(string board)
        {
            UnityEngine.Debug.Log("Leaderboard " + board + ": " + string.Join(", ", Boards.GetValueOrDefault(board, new List<long>())));
        }
    }
}

namespace GooglePlayGames.BasicApi
{
    // Successes are positive; failures zero or negative.
    public enum ResponseStatus
    {
        Success = 1,
        SuccessWithStale = 2,
        InternalError = 0,
        NotAuthorized = -1,
        Timeout = -2,
    }
}
