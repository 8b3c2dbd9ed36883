using UnityEngine;
using GooglePlayGames;

/// <summary>
/// Play Games sign-in, achievements and the star leaderboard, through the engine's Social API.
/// achievementId 0-7: last level of mode n cleared; 8-15: every level of mode n - 8 starred.
/// </summary>
public class GooglePlayManager : MonoBehaviour
{
    public string[] achievementId = new string[16];
    public string bestStarLeaderboardId;

    public void StartGooglePlayActivate()
    {
        PlayGamesPlatform.Activate();
        Social.localUser.Authenticate((bool success) => { });
    }

    public void AchievementCheck(int num)
    {
        Social.ReportProgress(achievementId[num], 100.0, (bool success) => { });
    }

    public void BestStarReport(int total)
    {
        Social.ReportScore(total, bestStarLeaderboardId, (bool success) => { });
    }
}
