/*
 * Asset of feature switches that a build reads. The fields split into features that can be turned
 * off, test-only options and network settings. setFeatures_release and setFeature_debug set the
 * same permanent features; release also turns notifications on, while debug leaves them unchanged.
 * Both presets then apply network settings and turn the testing options off. Release keeps billing
 * on and the development server off, and debug does the reverse. Neither preset touches
 * slotmachine, settings_view_mode, freeUpgradeCount, force_language or the server host field.
 */
using UnityEngine;


[System.Serializable]
public class FeatureOnOff : ScriptableObject
{
    //stuff that can be shut down at will
    public bool slotmachine=false;
    public bool unlimitedEnergy = false;
    public bool unlimitedMPEnergy = false;
    public bool notifications = false;

    [Tooltip("Use LAN development server instead of production one")]
    public bool developmentServer = false;
    public bool MultiPlayerEnabled = false;

    [Tooltip("Enable unlimited energy and disable Startscreen and cartoon before")]
    [Header("")]
    [Header("_TEST STUFF BELOW_")]
    public bool automaticTesting = false;

    [Tooltip("Set up a routine in AutomaticRoutineClicker first")]
    public bool AutomaticRoutineTesting = false;
    public bool forceDebugJoystic = false;
    public bool forceMaximumLevel_Debug = false;
    public bool giveMaxKoinsAndDiamonds = false;
    [Tooltip("Unlocks to level ( value + 1). Need to skip one goal first to get this working. TODO")]
    public int unlockLevelValue;

    [Tooltip("Force some amount of free upgrades")]
    public int freeUpgradeCount;
    
    public bool test_slomoOnKill =false;

    //stuff that can be enabled permanently
    public bool accessorys = true;
    public bool settings_quality = true;
    public bool settings_antialiasing = true;
    public bool settings_language = true;
    public bool settings_screenShake = true;
    public bool settings_view_mode = true;
    public bool worldmap_chest = true;
    public bool startScreen = true;
    public bool exitGameButton = true;
    public bool cartoon = true;
    public bool mapCameraXRotation = true;

    //network
    [Header("Network related stuff")]
    public bool network = true;
    public bool inAppBilling = true;
    public string developmentServerDNS = "192.168.1.241";
    
    public bool autoLinkGooglePlay = true;
    public bool socialMedia = true;

    [Tooltip("Set correct string id from Translation google docs to force specific language")]
    public string force_language = "";

    public void setFeatures_release()
    {
        accessorys                  = true;
        settings_quality            = true;
        settings_antialiasing       = true;
        settings_language           = true;
        settings_screenShake        = true;
        notifications               = true;
        unlimitedEnergy             = false;
        unlimitedMPEnergy           = false;
        worldmap_chest              = false;
        startScreen                 = true;
        exitGameButton              = false;
        cartoon                     = true;
        notifications               = true;
        mapCameraXRotation          = true;
        
        // Release also sets notifications here, in addition to the two settings above.
        setFeatures_network(true);
        setTestingFeatures(false);
    }


    public void setFeature_debug()
    {
        accessorys                  = true;
        settings_quality            = true;
        settings_antialiasing       = true;
        settings_language           = true;
        settings_screenShake        = true;
        unlimitedEnergy             = false;
        unlimitedMPEnergy           = false;
        worldmap_chest              = false;
        startScreen                 = true;
        exitGameButton              = false;
        cartoon                     = true;
        mapCameraXRotation          = true;
        
        setFeatures_network(false);
        setTestingFeatures(false);	
    }

    private void setFeatures_network(bool release)
    {
        if (release)
        {
            network = true;
            inAppBilling = true;
            developmentServer = false;
            MultiPlayerEnabled = true;
            autoLinkGooglePlay = true;
            socialMedia = true;

            notifications = true;
        }
        else
        {
            network = true;
            // The debug preset disables billing and points at the development server, but leaves
            // notifications as they were.
            inAppBilling = false;
            developmentServer = true;
            MultiPlayerEnabled = true;
            autoLinkGooglePlay = true;
            socialMedia = true;
        }
    }

    private void setTestingFeatures(bool enabled)
    {
        // Only these five flags follow the enabled argument.
        automaticTesting = enabled;
        AutomaticRoutineTesting = enabled;
        forceDebugJoystic = enabled;
        forceMaximumLevel_Debug = enabled;
        giveMaxKoinsAndDiamonds = enabled;
        // unlockLevelValue and test_slomoOnKill are cleared whatever enabled is.
        unlockLevelValue = 0;
        test_slomoOnKill = false;
    }
}
