/*
 * Links a Twitter account by PIN sign-in and keeps the result in PlayerPrefs. TwitterInit restores
 * a saved sign-in and turns off the login controls when all four saved fields are present. login
 * starts a coroutine that asks for a request token; its callback stores that token and opens the
 * authorisation page. submitPin sends the stored token with the typed PIN, and its callback keeps
 * the access token response and saves four of its fields. This means login must succeed before
 * submitPin is called.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Handles twitter authentication
/// </summary>

public class TwitterHandler : MonoBehaviour
{
    /// <summary>
    /// LoadTwitterUserInfo reads these four keys and OnAccessTokenCallback writes them, so renaming
    /// any one of them would lose a saved sign-in.
    /// </summary>
    private const string playerPrefsTwitterUserID = "TwitterUserID";
    private const string playerPrefsTwitterUserScreenName = "TwitterUserScreenName";
    private const string playerPrefsTwitterUserToken = "TwitterUserToken";
    private const string playerPrefsTwitterUserTokenSecret = "TwitterUserTokenSecret";

    /// <summary>
    /// PIN input field
    /// </summary>
    public InputField pinInput;

    /// <summary>
    /// Login button
    /// </summary>
    public Button loginButton;

    /// <summary>
    /// Submit PIN button
    /// </summary>
    public Button submitPinButton;

    /// <summary>
    /// Twitter consumer key : NOTE - USE YOUR OWN KEYS, DON'T USE PROJECTRUNNER KEYS
    /// </summary>
    public string consumerKey;

    /// <summary>
    /// Twitter consumer secret : NOTE - USE YOUR OWN KEYS, DON'T USE PROJECTRUNNER KEYS
    /// </summary>
    public string consumerSecret;

    /// <summary>
    /// Request token response
    /// </summary>
    private Twitter.RequestTokenResponse _requestTokenResponse;

    /// <summary>
    /// Access token response (i.e. user info)
    /// </summary>
    private Twitter.AccessTokenResponse _accessTokenResponse;

    #region MONOBEHAVIOUR FUNCTIONS
    void Awake()
    {
   
    }

	void Start () {

	}

    #endregion

    /// <summary>
    /// This can disable loginButton, pinInput and submitPinButton, so those references must be
    /// assigned before it is called.
    /// </summary>
    public void TwitterInit()
    {
        //load user info
        LoadTwitterUserInfo();

    }

    /// <summary>
    /// The result arrives later in OnRequestTokenCallback, which does nothing when the request
    /// fails.
    /// </summary>
    public void login()
    {
        StartCoroutine(Twitter.API.GetRequestToken(
            consumerKey, 
            consumerSecret, 
            new Twitter.RequestTokenCallback(this.OnRequestTokenCallback)));
    }

    /// <summary>
    /// This reads _requestTokenResponse, which only a successful OnRequestTokenCallback sets. The
    /// PIN is taken from the input field at the moment of the call.
    /// </summary>
    public void submitPin()
    {
        StartCoroutine(Twitter.API.GetAccessToken(
            consumerKey, 
            consumerSecret, 
            _requestTokenResponse.Token, 
            this.pinInput.text,
            new Twitter.AccessTokenCallback(this.OnAccessTokenCallback)));
    }

    #region PLAYERPREFS
    /// <summary>
    /// Load Twitter user data from player prefs
    /// </summary>
    private void LoadTwitterUserInfo()
    {
        // A new object replaces any earlier response. Keys that were never saved give no value, so
        // the check below fails and the controls stay usable.
        _accessTokenResponse = new Twitter.AccessTokenResponse();

        _accessTokenResponse.UserId = PlayerPrefs.GetString(playerPrefsTwitterUserID);
        _accessTokenResponse.ScreenName = PlayerPrefs.GetString(playerPrefsTwitterUserScreenName);
        _accessTokenResponse.Token = PlayerPrefs.GetString(playerPrefsTwitterUserToken);
        _accessTokenResponse.TokenSecret = PlayerPrefs.GetString(playerPrefsTwitterUserTokenSecret);

        // All four fields must be non-empty. A partial record leaves the controls enabled,
        // although _accessTokenResponse still holds the partial values.
        if (!string.IsNullOrEmpty(_accessTokenResponse.UserId) && !string.IsNullOrEmpty(_accessTokenResponse.ScreenName) && !string.IsNullOrEmpty(_accessTokenResponse.Token) && !string.IsNullOrEmpty(_accessTokenResponse.TokenSecret))
        {
            //turn off buttons if someone already logged
            loginButton.GetComponentInChildren<LocalizationUIElement>().text = "LOGGED";
            loginButton.interactable = false;
            pinInput.interactable = false;
            submitPinButton.interactable = false;


        }
    }
    #endregion

    #region CALLBACKS
    /// <summary>
    /// Raises the request token callback event
    /// </summary>
    /// <param name="success">If set to <c>true</c> success.</param>
    /// <param name="response">Response.</param>
    private void OnRequestTokenCallback(bool success, Twitter.RequestTokenResponse response)
    {
        // On failure nothing is stored and the UI is left unchanged.
        if (success)
        {
            //set res
            _requestTokenResponse = response;

            //automatically open twitter auth page
            Twitter.API.OpenAuthorizationPage(response.Token);

            loginButton.GetComponentInChildren<LocalizationUIElement>().text = "LOGGED";
            loginButton.interactable = false;
            pinInput.interactable = true;
            submitPinButton.interactable = true;
        }
    }

    private void OnAccessTokenCallback(bool success, Twitter.AccessTokenResponse response)
    {
        if (success)
        {
            // This replaces the object that was loaded from PlayerPrefs. The four values saved
            // below are the same ones LoadTwitterUserInfo checks, so the next TwitterInit shows
            // the account as logged in.
            _accessTokenResponse = response;

            //save user data , well, we only need, user id, screen name, token and token secret
            PlayerPrefs.SetString(playerPrefsTwitterUserID, response.UserId);
            PlayerPrefs.SetString(playerPrefsTwitterUserScreenName, response.ScreenName);
            PlayerPrefs.SetString(playerPrefsTwitterUserToken, response.Token);
            PlayerPrefs.SetString(playerPrefsTwitterUserTokenSecret, response.TokenSecret);
        }
    }
    #endregion
    /// <summary>
    /// This only deactivates the panel's GameObject. The stored responses stay on the component.
    /// </summary>
    public void closeTwitterPanel() {
        this.gameObject.SetActive(false);
    }
}
