/*
 * Callback signatures reporting success of token requests, with their response, and of posting a
 * tweet.
 */
using UnityEngine;

namespace Twitter
{
	public delegate void AccessTokenCallback(bool success, AccessTokenResponse response);
	public delegate void RequestTokenCallback(bool success, RequestTokenResponse response);
	public delegate void PostTweetCallback(bool success);
}
