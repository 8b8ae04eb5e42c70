// Stand-in for the Google Play Games plugin (GooglePlayGames): sign-in, leaderboards and achievements kept in a local file.
// The signed-in account is env PLAYGAMES_ACCOUNT (none: sign-in and every report fail). Scores and achievement
// progress go to the file env PLAYGAMES_STORE (default playgames.txt), one line each: account TAB kind TAB id TAB value,
// kind being score (the best reported), percent (the highest reported) or steps (the sum of the increments).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using GooglePlayGames.BasicApi;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        public static bool DebugLogEnabled;

        private static PlayGamesPlatform instance;
        private PlayGamesLocalUser user = new PlayGamesLocalUser();

        public static PlayGamesPlatform Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new PlayGamesPlatform();
                }
                return instance;
            }
        }

        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
            instance = new PlayGamesPlatform();
        }

        // Puts this platform behind UnityEngine.Social.
        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            return Instance;
        }

        public ILocalUser localUser
        {
            get { return user; }
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            Change("score", board, old => Math.Max(old, score), callback);
        }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            Change("percent", achievementID, old => Math.Max(old, progress), callback);
        }

        public void IncrementAchievement(string achievementID, int steps, Action<bool> callback)
        {
            Change("steps", achievementID, old => old + steps, callback);
        }

        public void LoadScores(string leaderboardId, LeaderboardStart start, int rowCount, LeaderboardCollection collection,
            LeaderboardTimeSpan timeSpan, Action<LeaderboardScoreData> callback)
        {
            // A failed load, or a player with no entry yet, gives invalid data with no player score.
            string[] row = user.authenticated ? Find(Load(), "score", leaderboardId) : null;
            PlayGamesScore score = row == null ? null : new PlayGamesScore(user.id, (long)Parse(row[3]));
            callback(new LeaderboardScoreData(leaderboardId, row != null, score));
        }

        public void ShowLeaderboardUI(string leaderboardId)
        {
            if (!user.authenticated)
            {
                Debug.Log("PlayGames: not signed in, leaderboard " + leaderboardId + " not shown");
                return;
            }
            var rows = Load().Where(r => r[1] == "score" && r[2] == leaderboardId).OrderByDescending(r => Parse(r[3]));
            Debug.Log("PlayGames leaderboard " + leaderboardId + ": " + string.Join(", ", rows.Select(r => r[0] + " " + r[3])));
        }

        public void ShowAchievementsUI()
        {
            if (!user.authenticated)
            {
                Debug.Log("PlayGames: not signed in, achievements not shown");
                return;
            }
            var rows = Load().Where(r => r[0] == user.id && r[1] != "score");
            Debug.Log("PlayGames achievements of " + user.id + ": " + string.Join(", ", rows.Select(r => r[2] + " " + r[3] + " " + r[1])));
        }

        // A report: fails when nobody is signed in, else stores change(stored value or 0) for the account.
        private void Change(string kind, string id, Func<double, double> change, Action<bool> callback)
        {
            if (!user.authenticated)
            {
                callback(false);
                return;
            }
            List<string[]> rows = Load();
            string[] row = Find(rows, kind, id);
            if (row == null)
            {
                row = new[] { user.id, kind, id, "0" };
                rows.Add(row);
            }
            row[3] = change(Parse(row[3])).ToString("R", CultureInfo.InvariantCulture);
            File.WriteAllLines(StorePath, rows.Select(r => string.Join("\t", r)));
            callback(true);
        }

        private string[] Find(List<string[]> rows, string kind, string id)
        {
            return rows.Find(r => r[0] == user.id && r[1] == kind && r[2] == id);
        }

        private static string StorePath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("PLAYGAMES_STORE");
                return string.IsNullOrEmpty(path) ? "playgames.txt" : path;
            }
        }

        // The lines of the store as account, kind, id, value.
        private static List<string[]> Load()
        {
            if (!File.Exists(StorePath))
            {
                return new List<string[]>();
            }
            return File.ReadAllLines(StorePath).Select(line => line.Split('\t')).ToList();
        }

        private static double Parse(string value)
        {
            return double.Parse(value, CultureInfo.InvariantCulture);
        }
    }

    // The account of env PLAYGAMES_ACCOUNT (id and name alike) once Authenticate has run.
    public class PlayGamesLocalUser : ILocalUser
    {
        private string account = string.Empty;

        public bool authenticated { get; private set; }

        public string id
        {
            get { return account; }
        }

        public string userName
        {
            get { return account; }
        }

        public void Authenticate(Action<bool> callback)
        {
            account = Environment.GetEnvironmentVariable("PLAYGAMES_ACCOUNT") ?? string.Empty;
            authenticated = account != string.Empty;
            callback(authenticated);
        }
    }

    public class PlayGamesScore : IScore
    {
        public PlayGamesScore(string userID, long value)
        {
            this.userID = userID;
            this.value = value;
        }

        public string userID { get; private set; }
        public long value { get; private set; }

        public string formattedValue
        {
            get { return value.ToString(); }
        }
    }
}
