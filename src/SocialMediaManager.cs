/*
 * Facade over the social services (SocialBase components: Google Play, Facebook, Game Center):
 * holds them, reports achievements and the multiplayer score to the platform when signed in, and
 * refreshes the menu when a social login switched the device to another user.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using Network.enums;

public class SocialMediaManager : MonoBehaviour
{
    // attempts start only from NotStarted; values from Authenticated on end an attempt
    public enum AuthenticateProgress
    {
        NotStarted = 0,
        Initializing,
        Connecting,
        Authenticated,
        AuthenticatedGotToken,
        AuthenticatedTokenVerified,
        ErrorTimeout,
        ErrorTimeoutToken,
        ErrorTimeoutValidating,
        ErrorValidateFail,
    }

    // iOS Game Center through Unity's Social API
    public class GameCenter
    {
        // Game Center features can be used once the local player is signed in
        public bool checkGameCenterFeatures()
        {
            return Social.localUser.authenticated;
        }
    }

    public static SocialMediaManager instance;

    public SocialMediaGooglePlay gplay;
    public SocialMediaFacebook facebook;
    public GameCenter gameCenter = new GameCenter();

    public string multiplayerLeaderboardId = "multiplayer_medals";

    void Awake()
    {
        instance = this;
        if (gplay == null)
            gplay = GetComponentInChildren<SocialMediaGooglePlay>();
        if (facebook == null)
            facebook = GetComponentInChildren<SocialMediaFacebook>();
    }

    bool platformSignedIn()
    {
        return (gplay != null && gplay.loggedIn()) || gameCenter.checkGameCenterFeatures();
    }

    // an achievement grade was claimed: unlock it on the platform
    public void achievementCompleted(Gval.CHALLENGETYPE achievement, int level)
    {
        if (!platformSignedIn())
            return;
        Social.ReportProgress(achievement + "_" + level, 100.0, success => { });
    }

    public void update_user_multiplayer_score(int medals)
    {
        if (!platformSignedIn())
            return;
        Social.ReportScore(medals, multiplayerLeaderboardId, success => { });
    }

    // a social account was verified; when it belongs to another user the device switched to that user
    public void socialMediaAccountLinked(SoMeNetworks network, long previousUserID)
    {
        if (Settings.instance.currentUserID == previousUserID || ProgressPanelsV2.instance == null)
            return;
        ProgressPanelsV2.instance.updateCoinValue();
        ProgressPanelsV2.instance.updateDiamondValue();
        ProgressPanelsV2.instance.updateEnergyValue();
    }
}
