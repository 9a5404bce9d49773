/*
 * Defines the contract each social login provider implements: start authentication, report
 * progress, initialization and login state, and log out.
 */
using UnityEngine;

public abstract class SocialBase : MonoBehaviour {
	public abstract void startAuthenticate();
	public abstract SocialMediaManager.AuthenticateProgress authProgress();
	public abstract bool initDone();
	public abstract bool loggedIn();
	public abstract void logOut();
}
