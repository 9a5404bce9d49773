// Stand-in for Unity Ads (UnityEngine.Advertisements): written from Unity's documented API.
// The ad service never initializes and no ad is ever ready: Show answers ShowResult.Failed.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed = 0, Skipped = 1, Finished = 2 }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        public static bool isInitialized { get { return false; } }
        public static bool IsReady() { return false; }
        public static void Show(ShowOptions showOptions)
        {
            if (showOptions != null && showOptions.resultCallback != null) showOptions.resultCallback(ShowResult.Failed);
        }
    }
}
