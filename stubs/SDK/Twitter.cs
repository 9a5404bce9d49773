// Stand-in for the Twitter sign-in plugin (namespace Twitter: API, RequestTokenResponse, AccessTokenResponse):
// written from the game's calls. There is no network: every token request fails, so no token is ever granted.
// The callback delegates (RequestTokenCallback, AccessTokenCallback) are the game's own, in src/Twitter.
using System;
using System.Collections;
using UnityEngine;

namespace Twitter
{
    public class RequestTokenResponse
    {
        public string Token;
        public string TokenSecret;
    }

    public class AccessTokenResponse
    {
        public string Token;
        public string TokenSecret;
        public string UserId;
        public string ScreenName;
    }

    public static class API
    {
        // Coroutines: after a frame, the callback (bool success, response) gets false and no response.
        public static IEnumerator GetRequestToken(string consumerKey, string consumerSecret, Delegate callback)
        {
            yield return null;
            callback.DynamicInvoke(false, null);
        }

        public static IEnumerator GetAccessToken(string consumerKey, string consumerSecret, string requestToken, string pin, Delegate callback)
        {
            yield return null;
            callback.DynamicInvoke(false, null);
        }

        public static void OpenAuthorizationPage(string requestToken)
        {
            Application.OpenURL("https://api.twitter.com/oauth/authorize?oauth_token=" + requestToken);
        }
    }
}
