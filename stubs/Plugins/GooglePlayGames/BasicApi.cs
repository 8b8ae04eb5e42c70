// Stand-in for the Google Play Games plugin (GooglePlayGames.BasicApi): the configuration and leaderboard types.
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames.BasicApi
{
    public class PlayGamesClientConfiguration
    {
        public class Builder
        {
            public PlayGamesClientConfiguration Build()
            {
                return new PlayGamesClientConfiguration();
            }
        }
    }

    public enum LeaderboardStart
    {
        PlayerCentered
    }

    public enum LeaderboardCollection
    {
        Public
    }

    public enum LeaderboardTimeSpan
    {
        AllTime
    }

    public class LeaderboardScoreData
    {
        /// <summary>
        /// Only the player's score here; the real class also holds score rows and page tokens.
        /// </summary>
        internal LeaderboardScoreData(string id, bool valid, IScore playerScore)
        {
            Id = id;
            Valid = valid;
            PlayerScore = playerScore;
        }

        public string Id { get; private set; }
        public bool Valid { get; private set; }
        public IScore PlayerScore { get; private set; }
    }
}
