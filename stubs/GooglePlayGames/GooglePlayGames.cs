// Stand-in for the Google Play Games plugin (GooglePlayGames): sign-in succeeds at once and each leaderboard keeps its best score in memory.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GooglePlayGames {
    public class PlayGamesPlatform {
        private static PlayGamesPlatform instance;

        private readonly Dictionary<string, long> bestScores = new Dictionary<string, long>();

        public PlayGamesLocalUser localUser { get; } = new PlayGamesLocalUser();

        static PlayGamesPlatform() {
            World.NewProcess += () => instance = null;
        }

        private PlayGamesPlatform() {
        }

        public static PlayGamesPlatform Instance {
            get {
                if (instance == null) {
                    instance = new PlayGamesPlatform();
                }
                return instance;
            }
        }

        // The real one makes Play Games the active Social platform; there is no Social API here.
        public static void Activate() {
        }

        public void ReportScore(long score, string leaderboardId, Action<bool> callback) {
            // The service refuses scores from a player who has not signed in.
            if (!localUser.authenticated) {
                callback(false);
                return;
            }
            long best;
            if (!bestScores.TryGetValue(leaderboardId, out best) || score > best) {
                bestScores[leaderboardId] = score;
            }
            callback(true);
        }

        public void ShowLeaderboardUI(string leaderboardId) {
            long best;
            if (bestScores.TryGetValue(leaderboardId, out best)) {
                Debug.Log("Leaderboard " + leaderboardId + ": best " + best);
            } else {
                Debug.Log("Leaderboard " + leaderboardId + ": no scores yet");
            }
        }
    }

    public class PlayGamesLocalUser {
        public bool authenticated { get; private set; }

        internal PlayGamesLocalUser() {
        }

        public void Authenticate(Action<bool> callback) {
            authenticated = true;
            Debug.Log("Google Play Games: signed in");
            callback(true);
        }
    }
}
