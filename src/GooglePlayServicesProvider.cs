/*
 * Connects the game to Google Play Games for sign-in, leaderboard and achievements. Awake
 * activates the platform, sets the default leaderboard and loads a persisted flag for whether the
 * first sign-in is still pending. Start signs in automatically only while that flag is set, and
 * the callback clears and saves it after the first attempt. After that, sign-in happens only
 * through showLeaderboard. On success the local best is posted, and a higher leaderboard score is
 * fed back into the high-score service.
 */
using GooglePlayGames;
using UnityEngine;
using GooglePlayGames.BasicApi;
using UnityEngine.SocialPlatforms;
using Assets.Scripts.Framework.Services;

public class GooglePlayServicesProvider : GameService, Provider
{
    public static bool willShowLeaderboard = false;

    public GooglePlayServicesProvider()
    {
        
    }

    /// <summary>
    /// Static and true by default, but Awake replaces it with the stored value before Start reads
    /// it.
    /// </summary>
    public static bool initialAuth = true;

    static string INITIAL_AUTH = "GPGSInitialAuth";

    public void Start()
    {
        if (initialAuth)
        {
            authenticatePlayer (true);
        }
    }

    public void Awake()
    {
        PlayGamesPlatform.Activate();
        ((PlayGamesPlatform)Social.Active).SetDefaultLeaderboardForUI("LEADERBOARD_ID_PLACEHOLDER");
        // Defaults to true when nothing is stored, so a fresh install attempts sign-in once.
        initialAuth = ServiceLocator.GetDB().GetBool(INITIAL_AUTH,true);
    }

    public void Destroy()
    {
    }

    /// <summary>
    /// Does nothing if the player is already signed in. The outcome arrives in
    /// onPlayerAuthenticated.
    /// </summary>
    public void authenticatePlayer(bool forceLogin = true)
    {
        if (!Social.localUser.authenticated)
        {
            Social.localUser.Authenticate(onPlayerAuthenticated);
        }
    }

    /// <summary>
    /// Called for both success and failure of the sign-in attempt.
    /// </summary>
    void onPlayerAuthenticated(bool isAuthenticated)
    {
        if (isAuthenticated)
        {
            string accessToken = PlayGamesPlatform.Instance.GetToken();
            Debug.Log("Succesfully authenticated with GooglePlay! " + accessToken);

            //sync GPGS high score
            var hs = ServiceLocator.GetHighScore().GetHighScore();
            // The local best is posted first, so the leaderboard and achievements reflect it.
            postScore(hs);

            //check highscore
            PlayGamesPlatform.Instance.LoadScores("LEADERBOARD_ID_PLACEHOLDER",LeaderboardStart.PlayerCentered,1,LeaderboardCollection.Public,LeaderboardTimeSpan.AllTime,(data) =>
            {
                // Loads a single player-centred, all-time public entry. No entry counts as 0, and
                // 0 is never adopted.
                var myScore = data.PlayerScore == null ? 0 : data.PlayerScore.value;
                // For example, a leaderboard score of 12000 against a local 9000 calls
                // NewScore(12000).
                if (myScore != 0 && myScore > ServiceLocator.GetHighScore().GetHighScore())
                {
                    Debug.Log("GPGS top score ("+myScore+") is higher than default ("+ServiceLocator.GetHighScore().GetHighScore()+"), replacing...");
                    ServiceLocator.GetHighScore().NewScore(myScore);
                }
            });
        }
        else
        {
            Debug.Log("Could not authenticate with GooglePlay!");
        }
        // Runs whether or not sign-in succeeded, so a failed first attempt is not repeated at the
        // next Start.
        if (initialAuth)
        {
            initialAuth = false;
            ServiceLocator.GetDB().SetBool(INITIAL_AUTH, false, true);
        }
    }

    public void signOut()
    {
        ((PlayGamesPlatform)Social.Active).SignOut();
    }

    public void showLeaderboard()
    {
        // When signed out, a request starts sign-in instead of opening the UI, so the leaderboard
        // must be requested again afterwards.
        if (Social.localUser.authenticated)
        {
            Social.ShowLeaderboardUI();
        }
        else
        {
            authenticatePlayer(true);
        }
    }

    /// <summary>
    /// Nothing is sent or queued unless the player is signed in.
    /// </summary>
    public void postScore(long score)
    {
        if (Social.localUser.authenticated)
        {
            // The thresholds are independent checks, not else-if. A score of 6000 reports the 800,
            // 2000 and 5000 achievements, each at 100 percent, on every call.
            if (score >= 800)
            {
                Social.ReportProgress("ACHIEVEMENT_ID_PLACEHOLDER_1", 100d, (bool success) =>
                {
                    if (success)
                    {
                        Debug.Log("Succesfully unlocked achievement!");
                    }
                });
            }
            if (score >= 2000)
            {
                Social.ReportProgress("ACHIEVEMENT_ID_PLACEHOLDER_2", 100d, (bool success) =>
                {
                    if (success)
                    {
                        Debug.Log("Succesfully unlocked achievement!");
                    }
                });
            }
            if (score >= 5000)
            {
                Social.ReportProgress("ACHIEVEMENT_ID_PLACEHOLDER_3", 100d, (bool success) =>
                {
                    if (success)
                    {
                        Debug.Log("Succesfully unlocked achievement!");
                    }
                });
            }

            if (score >= 10000)
            {
                Social.ReportProgress("ACHIEVEMENT_ID_PLACEHOLDER_4", 100d, (bool success) =>
                {
                    if (success)
                    {
                        Debug.Log("Succesfully unlocked achievement!");
                    }
                });
            }

            if (score >= 18000)
            {
                Social.ReportProgress("ACHIEVEMENT_ID_PLACEHOLDER_5", 100d, (bool success) =>
                {
                    if (success)
                    {
                        Debug.Log("Succesfully unlocked achievement!");
                    }
                });
            }
            if (score >= 40000)
            {
                Social.ReportProgress("ACHIEVEMENT_ID_PLACEHOLDER_6", 100d, (bool success) =>
                {
                    if (success)
                    {
                        Debug.Log("Succesfully unlocked achievement!");
                    }
                });
            }
            if (score >= 100000)
            {
                Social.ReportProgress("ACHIEVEMENT_ID_PLACEHOLDER_7", 100d, (bool success) =>
                {
                    if (success)
                    {
                        Debug.Log("Succesfully unlocked achievement!");
                    }
                });
            }
            // The score goes to the leaderboard on every signed-in call, whatever thresholds it
            // passed.
            Social.ReportScore(score, "LEADERBOARD_ID_PLACEHOLDER", (bool succeeded) =>
            {
                Debug.Log("Score submmision completed?: " + succeeded);
            });
        }
    }
}
