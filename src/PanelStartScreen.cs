/*
 * Keeps the start screen's Google Play Games buttons in step with the login state. init gives all
 * three button images one shared grayscale material and disables the achievement and leaderboard
 * click handlers. Update then re-checks the login every 30 frames through activateGPGSButtons:
 * when logged in, the grayscale is cleared and both handlers are enabled, and when logged out this
 * is reversed.
 */
using UnityEngine;

public class PanelStartScreen : MenuPanelBase
{
    public RectTransform GPGSButton;
    public RectTransform GPGSAchievementButton;
    public RectTransform GPGSLeaderButton;

    private int frames;
    public override void init()
    {
        // A single copy is assigned to all three images, so later SetFloat calls on any of them
        // change the same instance and leave the source material untouched.
        Material grayscaleGPButton = new Material(ProgressPanelsV2.instance.grayscaleMaterial);
        grayscaleGPButton.SetFloat("_grayscale", 1.0f);

        GPGSButton.GetChild(0).GetComponent<UnityEngine.UI.Image>().material = grayscaleGPButton;
        GPGSAchievementButton.GetComponent<UnityEngine.UI.Image>().material = grayscaleGPButton;
        // GPGSButton's own handler is never switched off here or in activateGPGSButtons; only its
        // child image is grayed.
        GPGSAchievementButton.GetComponent<MouseDownMethodCall>().enabled = false;
        GPGSLeaderButton.GetComponent<UnityEngine.UI.Image>().material = grayscaleGPButton;
        GPGSLeaderButton.GetComponent<MouseDownMethodCall>().enabled = false;

        if (SocialMediaManager.instance.gplay.loggedIn())
        {
            activateGPGSButtons(true);
        }
    }

    public override void show()
    {
    }

    protected override void closeMe()
    {
        transform.GetChild(0).gameObject.SetActive(false);
        animatedMenuElement.hideAnimated();

        callClearUnusedAssets = true;
    }

    void Update()
    {
        // Polls about every 30 rendered frames rather than each frame, so the buttons can lag a
        // login change by up to 30 frames.
        frames++;
        if (frames >= 30)
        {
            activateGPGSButtons();
            frames = 0;
        }
    }

    public void activateGPGSButtons()
    {
        if (SocialMediaManager.instance.gplay.loggedIn())
        {
            activateGPGSButtons(true);
        }
        else
        {
            activateGPGSButtons(false);
        }
    }

    public void activateGPGSButtons(bool activate)
    {
        if (activate)
        {
            GPGSButton.GetChild(0).GetComponent<UnityEngine.UI.Image>().material.SetFloat("_grayscale", 0.0f);

            GPGSAchievementButton.GetComponent<UnityEngine.UI.Image>().material.SetFloat("_grayscale", 0.0f);
            GPGSAchievementButton.GetComponent<MouseDownMethodCall>().enabled = true;

            GPGSLeaderButton.GetComponent<UnityEngine.UI.Image>().material.SetFloat("_grayscale", 0.0f);
            GPGSLeaderButton.GetComponent<MouseDownMethodCall>().enabled = true;
        }
        else
        {
            GPGSButton.GetChild(0).GetComponent<UnityEngine.UI.Image>().material.SetFloat("_grayscale", 1.0f);

            GPGSAchievementButton.GetComponent<UnityEngine.UI.Image>().material.SetFloat("_grayscale", 1.0f);
            GPGSAchievementButton.GetComponent<MouseDownMethodCall>().enabled = false;

            GPGSLeaderButton.GetComponent<UnityEngine.UI.Image>().material.SetFloat("_grayscale", 1.0f);
            GPGSLeaderButton.GetComponent<MouseDownMethodCall>().enabled = false;
        }
    }

    protected override void destroyed()
    {

    }

    protected override void setupInfo(string arg)
    {
        
    }

    public void updateTexts()
    {
        // Expects the panel's seventh child to carry a LocalizationUIElement on its first child.
        Transform trans = myTransform.GetChild(6);

        LocalizationUIElement obj = trans.GetChild(0).GetComponent<LocalizationUIElement>();
        obj.refresh();
    }
}
