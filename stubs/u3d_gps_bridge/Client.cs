// Stand-in for the Google Play Games plug-in bridge (com.beltelor.u3d_gps_bridge.Client). There is no
// game service here: supported is false off Android, and every call is only recorded in `calls`.
using System.Collections.Generic;
using UnityEngine;

namespace com.beltelor.u3d_gps_bridge {
  public class Client {
    // Stand-in: every call of every client, in order, e.g. "submitScore(LEADERBOARD_ID_1, 80)".
    public static readonly List<string> calls = new List<string>();

    public bool supported => Application.platform == RuntimePlatform.Android;

    public void connect() { calls.Add("connect()"); }
    public void submitScore(string leaderboardId, int score) { calls.Add($"submitScore({leaderboardId}, {score})"); }
    public void unlockAchievement(string achievementId) { calls.Add($"unlockAchievement({achievementId})"); }
    public void showLeaderboard(string leaderboardId) { calls.Add($"showLeaderboard({leaderboardId})"); }
    public void showAchievements() { calls.Add("showAchievements()"); }
  }
}
