/*
 * Tracks Google Play sign-in state and the current account's Google Play link. The account's
 * googlePlayId doubles as a logged-out marker: markAccountAsLoggedOut prefixes it with
 * loggedOutPrefix, and alreadyRegistered treats an empty or prefixed ID as unregistered. Both
 * token callbacks accept an ID token longer than five characters and move myAuthProgress to
 * AuthenticatedGotToken, otherwise to ErrorTimeoutToken.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.GameCenter;
using Network.enums;

public class SocialMediaGooglePlay  : SocialBase {

	private SocialMediaManager.AuthenticateProgress myAuthProgress;
	public static readonly string loggedOutPrefix= "loggedOut_";

	[System.NonSerialized]
	public string idToken;
	[System.NonSerialized]
	public string myID;
    [System.NonSerialized]
    public bool authenticationCoroutineRunning;

	/// <summary>
	/// Static, so init and login state are shared by every instance.
	/// </summary>
	private static bool _initOK;
	private static bool _loggedIn;

	public override SocialMediaManager.AuthenticateProgress authProgress(){
		return myAuthProgress;
	}

	public override bool initDone()
        {
                        return _initOK;
        }
        public override bool loggedIn()
        {
                        if(!initDone()) return false;
                        return _loggedIn;
        }

	// Use this for initialization
	void Start () {

	}

	public override void logOut(){
		if(Application.isEditor)
			return;
	}

	public override void startAuthenticate(){
		if(Application.isEditor) 	
			return;
		
		// Acts as a toggle: when already logged in, the call logs out instead.
		if(loggedIn()){
			logOut();
			return;
		}

        PacketHandlerEscape packetHandler = (PacketHandlerEscape)Network.NetworkClient.instance.packetHandler;
        bool hasInternet = true;
		if(!packetHandler.versionCheckOK){
            hasInternet = false;
		}
		// If the version check has not passed, only an already registered account may continue;
		// otherwise the no-internet guide message is shown.
		if(!hasInternet &&  !alreadyRegistered()){
			if(!hasInternet)
				foxGuide.instance.foxGuideEventReceived(Loc.ID.ui_text_nointernetconnection, string.Empty);
			return;
		}
		// States at or above Authenticated are reset to NotStarted, relying on enum order.
		if((int)myAuthProgress >= (int)SocialMediaManager.AuthenticateProgress.Authenticated)
			myAuthProgress = SocialMediaManager.AuthenticateProgress.NotStarted;
		
		if(myAuthProgress != SocialMediaManager.AuthenticateProgress.NotStarted)
			return;

		return;
	}

	public bool alreadyRegistered(){
		if(string.IsNullOrEmpty(Settings.instance.currentAccount.googlePlayId)){
			return false;
		}
		if(Settings.instance.currentAccount.googlePlayId.StartsWith(loggedOutPrefix)){
			return false;
		}
		return true;
	}

	public void markAccountAsLoggedOut(bool asyncExecute){
		bool saveChanges = false;
		if(!string.IsNullOrEmpty(Settings.instance.currentAccount.googlePlayId)){
			if(!Settings.instance.currentAccount.googlePlayId.StartsWith(loggedOutPrefix)){
				// Adds the prefix once: "abc" becomes "loggedOut_abc", and a second call changes
				// nothing. An empty ID becomes the bare prefix.
				Settings.instance.currentAccount.googlePlayId = loggedOutPrefix + Settings.instance.currentAccount.googlePlayId;
				saveChanges = true;
			}
		} else {
			Settings.instance.currentAccount.googlePlayId= loggedOutPrefix;
			saveChanges = true;
		}
		// Writes the account to the database only when the ID changed, synchronously or
		// asynchronously as requested.
		if(saveChanges){
			Database.Job job = DatabaseEscape.instance.updateAccount(Settings.instance.currentAccount.userID,Settings.instance.currentAccount);
			if(asyncExecute)
				DatabaseEscape.instance.executeAsync(job);
			else
				DatabaseEscape.instance.execute(job);
		}
	}

	public void getIdTokenCallback(string s){
		if(!string.IsNullOrEmpty(s) && s.Length > 5){
			idToken = s;
			myAuthProgress = SocialMediaManager.AuthenticateProgress.AuthenticatedGotToken;
		} else {
			myAuthProgress = SocialMediaManager.AuthenticateProgress.ErrorTimeoutToken;
		}
	}

	public void callbackFetchRaw(int rc, string accessToken, string idToken, string email)
	{
		// Sets ignoreApplicationPause to 0 before the token is checked.
		ProgressPanelsV2.instance.ignoreApplicationPause = 0;
		if(!string.IsNullOrEmpty(idToken) && idToken.Length > 5)
		{
			this.idToken = idToken;
			myAuthProgress = SocialMediaManager.AuthenticateProgress.AuthenticatedGotToken;
		} else {
			myAuthProgress = SocialMediaManager.AuthenticateProgress.ErrorTimeoutToken;
		}
	}
	
	public void checkAchievementsClaimedOnGooglePlay(){	
		if(!loggedIn())
			return;
        // Runs the achievement check once per player ID, and never while another check is running.
        if(lastAchCheckID == myID)
            return;
        if(checkingAchievements)
            return;
		lastAchCheckID = myID;
		StartCoroutine(checkGoogleAch());
	}
	string lastAchCheckID;
	bool checkingAchievements;
	IEnumerator checkGoogleAch(){
        yield return null;
	}

	bool loadingAchievements = false;
	bool waitingForAchievementReportDone = false;
	IAchievement[] arrIAchievement = null;


}
