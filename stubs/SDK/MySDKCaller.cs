// Stand-in for the MySDK billing/features SDK (namespace MySDKCaller, component MySDKListener): written from
// the game's calls. The SDK is not present: no feature is offered, billing knows no prices, and a purchase or
// exit request is answered on the named object with a failure ("failed" / "cancel"), never with a payment.
using UnityEngine;

namespace MySDKCaller
{
    public class Features
    {
        public static Features Instance { get; } = new Features();

        public bool IsMySDKReady() { return false; }
        public bool IsUpdateAvailable() { return false; }
        public string GetNewVersionSize() { return ""; }
        public void StartUpdateActivity() { }
        public bool IsTelecomDisclaimerVisible() { return false; }
        public bool IsMoreGamesButtonVisible() { return false; }
    }

    public class Billing
    {
        public static Billing Instance { get; } = new Billing();

        public void InitializeApp() { }
        public int GetAmountForBillingIndex(string billingIndex) { return 0; }
        public string GetPriceForBillingIndex(string billingIndex) { return ""; }
        public bool IsShowLogoutButton() { return false; }

        // The purchase is never made: the callback method on the named object gets "failed".
        public void DoBilling(string billingIndex, string gameObjectName, string callbackMethod) { Answer(gameObjectName, callbackMethod, "failed"); }

        // No exit dialog is shown: the callback gets "cancel".
        public void Exit(string gameObjectName, string callbackMethod) { Answer(gameObjectName, callbackMethod, "cancel"); }

        static void Answer(string gameObjectName, string callbackMethod, string result)
        {
            GameObject go = GameObject.Find(gameObjectName);
            if (go != null) go.SendMessage(callbackMethod, result, SendMessageOptions.DontRequireReceiver);
        }
    }
}

// The SDK's receiver component on the SDK's object.
public class MySDKListener : MonoBehaviour { }
