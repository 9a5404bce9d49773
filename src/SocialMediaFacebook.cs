/*
 * Runs Facebook account linking as a coroutine that steps myAuthProgress through initialization,
 * connection, token, server validation and verification, with a timeout on each wait.
 * startAuthenticate gates entry and starts the coroutine. The game server is asked to verify the
 * user ID and access token, and success is judged by whether the current account then holds a
 * facebookId. The outcome goes to SocialMediaManager or appears as an error popup. In the shown
 * code, initDone, loggedIn and tryStartInit return false.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Network.enums;
public sealed class SocialMediaFacebook : SocialBase{

	/// <summary>
	/// Progress of the linking flow; it is private, so only this class writes it.
	/// </summary>
	private SocialMediaManager.AuthenticateProgress myAuthProgress;

	[System.NonSerialized]
	public string userID = string.Empty;
	[System.NonSerialized]
	public string userExpirationTimestamp= string.Empty;
	[System.NonSerialized]
	public string userAccessToken= string.Empty;
	[System.NonSerialized]
	public string userPermissions= string.Empty;
	[System.NonSerialized]
	public string userEmail = string.Empty;
	[System.NonSerialized]
	public string userName= string.Empty;
	[System.NonSerialized]
	public string userGender= string.Empty;
	[System.NonSerialized]
	public int userAgeMin;
	string pictureID = string.Empty;

	string msgToShare;

	private FBResponse LastResponse;
	private string LastResponseData;

	private enum FBResponse
	{
		Null		=	0,
		Empty		=	1,
		Error		=	2,
		Cancelled	=	3,
		Success		=	4,
	}

	enum FBPrevRequest
	{
		NONE				=	0,
		LOGIN				=	1,
		LOGOUT				=	2,
		GET_PUBLISH_PERMISSION	= 3,
		GET_BASIC_INFO		=	4,
		GET_USER_INFO		=	5,
		GET_PROFILE_PICTURE	=	6,
		SHARE_LINK			= 7,
		SHARE_PICTURE		= 8,
	};

	FBPrevRequest previousRequest;
	FBPrevRequest interruptedRequest;


	public override bool initDone(){
		return false;
	}        
	public override bool loggedIn(){
			if(!initDone())
				return false;

			return false;
	}
	public override SocialMediaManager.AuthenticateProgress authProgress(){
		return myAuthProgress;
	}
	public void showPanel()
	{
	
	}
	public override void logOut(){
	
	}
	void Start(){
		tryStartInit();
	}
        public override void startAuthenticate(){
                // Skipped in the editor and whenever the network packet handler cannot send
                // packets.
                if(Application.isEditor) return;

                PacketHandlerEscape packetHandler = (PacketHandlerEscape)Network.NetworkClient.instance.packetHandler;
                if(!packetHandler.canSendPackets()){
                        return;
                }
		
		// Relies on enum order: any state at or above Authenticated counts as finished and is
		// reset, so a new attempt can start.
		if((int)myAuthProgress >= (int)SocialMediaManager.AuthenticateProgress.Authenticated)
			myAuthProgress = SocialMediaManager.AuthenticateProgress.NotStarted;
		
		// The coroutine starts only from NotStarted, so a run already in progress is not
		// duplicated.
		if(myAuthProgress != SocialMediaManager.AuthenticateProgress.NotStarted)
			return;

		StartCoroutine(authenticate());		   
	} 	
	public bool tryStartInit(){
		if(Application.isEditor)
			return false;

		return false;
	}

        IEnumerator authenticate()
        {
                tryStartInit();
		ProgressPanelsV2.instance.showLoadingView(true);

		float start = Time.time;
		if(!initDone()){
			tryStartInit();
		}
		// Each wait loop polls once per frame and gives up after 10 seconds with a timeout state.
		while (myAuthProgress == SocialMediaManager.AuthenticateProgress.Initializing) {
			float elapsed = Time.time - start;
			if (elapsed > 10) {
				myAuthProgress = SocialMediaManager.AuthenticateProgress.ErrorTimeout;
				break;
			}
			yield return null;
		}
		// A fresh or connecting flow is marked Connecting, and ignoreApplicationPause is set to 1;
		// a connection timeout sets it back to 0.
		if (myAuthProgress == SocialMediaManager.AuthenticateProgress.Connecting || myAuthProgress == SocialMediaManager.AuthenticateProgress.NotStarted) {
			myAuthProgress = SocialMediaManager.AuthenticateProgress.Connecting;
			ProgressPanelsV2.instance.ignoreApplicationPause = 1;
		}
		start = Time.time;
		while (myAuthProgress == SocialMediaManager.AuthenticateProgress.Connecting) {
			float elapsed = Time.time - start;
			if (elapsed > 10) {
				myAuthProgress = SocialMediaManager.AuthenticateProgress.ErrorTimeout;
				ProgressPanelsV2.instance.ignoreApplicationPause = 0;
				break;
			}
			yield return null;
		}
		start = Time.time;
		// Authenticated advances to AuthenticatedGotToken as soon as an access token is present.
		while (myAuthProgress == SocialMediaManager.AuthenticateProgress.Authenticated) {
			if (!string.IsNullOrEmpty(userAccessToken)) {
				myAuthProgress = SocialMediaManager.AuthenticateProgress.AuthenticatedGotToken;
			}
			float elapsed = Time.time - start;
			if (elapsed > 10) {
				myAuthProgress = SocialMediaManager.AuthenticateProgress.ErrorTimeoutToken;
				break;
			}
			yield return null;
		}
		PacketHandlerEscape packetHandler = (PacketHandlerEscape)Network.NetworkClient.instance.packetHandler;

		// The user ID from before linking is handed to the manager along with the linked network.
		long idBefore = Settings.instance.currentUserID;
		if (myAuthProgress == SocialMediaManager.AuthenticateProgress.AuthenticatedGotToken) {
			SendDataWaiter.WaitHandle wh = new SendDataWaiter.WaitHandle();
			// Waits for a ping to succeed before sending the user ID and token for verification; a
			// failed ping or send clears the account's facebookId.
			yield return PacketHandlerEscape.instance.waitForPingOK(wh);
			if (wh.sendState == SendDataWaiter.SendState.SendOK) {
				bool sendOk = packetHandler.someAuth(SoMeNetworks.Facebook, userID, userAccessToken);
				if (!sendOk) {
					myAuthProgress = SocialMediaManager.AuthenticateProgress.ErrorValidateFail;
					Settings.instance.currentAccount.facebookId = string.Empty;
				}
			} else {
				myAuthProgress = SocialMediaManager.AuthenticateProgress.ErrorValidateFail;
				Settings.instance.currentAccount.facebookId = string.Empty;
			}
		} else if (loggedIn()) {
			logOut();
		} else {
			myAuthProgress = SocialMediaManager.AuthenticateProgress.NotStarted;
		}
		// wait
		start = Time.time;
		// Waits up to 20 seconds for the server to finish registering this network.
		while (packetHandler.networkRegisteringTo == SoMeNetworks.Facebook) {
			float elapsed = Time.time - start;
			if (elapsed > 20) {
				myAuthProgress = SocialMediaManager.AuthenticateProgress.ErrorTimeoutValidating;
				break;
			}
			yield return null;
		}
		// Counts as verified only if a token was obtained and the account now holds a facebookId;
		// every other outcome except a validation timeout becomes ErrorValidateFail.
		if (myAuthProgress == SocialMediaManager.AuthenticateProgress.AuthenticatedGotToken && !string.IsNullOrEmpty(Settings.instance.currentAccount.facebookId)) {
			myAuthProgress = SocialMediaManager.AuthenticateProgress.AuthenticatedTokenVerified;

		} else if (myAuthProgress != SocialMediaManager.AuthenticateProgress.ErrorTimeoutValidating) {
			myAuthProgress = SocialMediaManager.AuthenticateProgress.ErrorValidateFail;
		}
		ProgressPanelsV2.instance.showLoadingView(false);
		if (myAuthProgress == SocialMediaManager.AuthenticateProgress.AuthenticatedTokenVerified) {
			SocialMediaManager.instance.socialMediaAccountLinked(SoMeNetworks.Facebook, idBefore);
		} else {
			// Only validation failures show the error popup; a remaining login session is then
			// logged out.
			if (myAuthProgress == SocialMediaManager.AuthenticateProgress.ErrorTimeoutValidating ||
				myAuthProgress == SocialMediaManager.AuthenticateProgress.ErrorValidateFail) {
				ProgressPanelsV2.instance.showPopup(PopupPanel.POPUPTYPE.ERROR, Loc.getString(Loc.ID.ui_text_facebook_failed), true);
			}
			if (loggedIn())
				logOut();
		}
        }
	
	public void CallFBLogin()
	{
	
	}
	
	public void CallFBLoginForPublish()
	{

	}
	
	private void OnInitComplete()
	{
		// Finishing initialization resets the flow to NotStarted.
		myAuthProgress = SocialMediaManager.AuthenticateProgress.NotStarted;
	}
	
	private void OnHideUnity(bool isGameShown)
	{
			
    }
    
    public void closeFacebookPanel()
    {

    }
	
	public void shareWithFriends(){
	
	}
	public void inviteFriends(){
	
	}
	public void shareScore(string shareText){
		
	}	
	
	/*---------------------PRIVATE STUFF-----------------------*/

	void sharePicture(){
		
	}

	IEnumerator TakeScreenshot()
	{
		yield return null;
		
	}
	
	void HandleResponse(){
		
	}
	
	void parseUserData(string response){

	}
}
