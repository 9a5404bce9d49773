/*
 * Settings facade and settings screen. The static API reads and writes the user and device
 * key/values kept by DatabaseEscape (settingsUser / settingsDevice) and saves them through its job
 * queue; the component on the settings screen holds the feature flags, the current account and the
 * quality / language selectors, and refreshes them when the screen opens.
 */
using UnityEngine;
using System;
using System.Globalization;
using TMPro;

/// <summary>
/// Reads and writes user and device settings as strings in the two key/value stores of
/// DatabaseEscape.instance, and drives the settings screen. The static get and set methods change
/// only the in-memory store; a separate save call turns the changed entries into database jobs, run
/// either at once or asynchronously. Each screen button follows the same order: write the new
/// device value, apply it (quality, language or audio), save asynchronously, then call refresh,
/// which reads the stored values back and rewrites the selector labels. A negative volume level
/// means off.
/// </summary>
public class Settings : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; the static methods do not use it.
    /// </summary>
    public static Settings instance;

    public FeatureOnOff features;

    public Transform qualitySelect;
    public Transform languageSelect;
    public Transform musicSelect;
    public Transform effectsSelect;
    public Transform cameraShakeSelect;

    [NonSerialized]
    public DatabaseEscape.Account currentAccount;

    [NonSerialized]
    public int qualitySetting;

    [NonSerialized]
    public bool musicwasenabled;

    /// <summary>
    /// 0 while no account is set.
    /// </summary>
    public long currentUserID
    {
        get { return currentAccount != null ? currentAccount.userID : 0; }
    }

    /// <summary>
    /// Only a stored "0" turns shaking off; a missing value, or null from an unloaded store, counts
    /// as on.
    /// </summary>
    public bool cameraShakeEnabled
    {
        get { return getSettingDevice(DatabaseEscape.KeyValueDevice.screenShake) != "0"; }
    }

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// While DatabaseEscape or its store is not loaded, the getters return null and the setters do
    /// nothing; a set only changes memory until one of the save methods runs.
    /// </summary>
    public static string getSettingUser(DatabaseEscape.KeyValueUser key)
    {
        if (DatabaseEscape.instance == null || DatabaseEscape.instance.settingsUser == null)
            return null;
        return DatabaseEscape.instance.settingsUser.get((int)key);
    }

    public static void setSettingUser(DatabaseEscape.KeyValueUser key, string value)
    {
        if (DatabaseEscape.instance == null || DatabaseEscape.instance.settingsUser == null)
            return;
        DatabaseEscape.instance.settingsUser.set((int)key, value);
    }

    public static string getSettingDevice(DatabaseEscape.KeyValueDevice key)
    {
        if (DatabaseEscape.instance == null || DatabaseEscape.instance.settingsDevice == null)
            return null;
        return DatabaseEscape.instance.settingsDevice.get((int)key);
    }

    public static void setSettingDevice(DatabaseEscape.KeyValueDevice key, string value)
    {
        if (DatabaseEscape.instance == null || DatabaseEscape.instance.settingsDevice == null)
            return;
        DatabaseEscape.instance.settingsDevice.set((int)key, value);
    }

    public static void saveSettingsUserAsync()
    {
        save(DatabaseEscape.instance != null ? DatabaseEscape.instance.settingsUser : null, false);
    }

    public static void saveSettingsUserBlocking()
    {
        save(DatabaseEscape.instance != null ? DatabaseEscape.instance.settingsUser : null, true);
    }

    public static void saveSettingsDeviceAsync()
    {
        save(DatabaseEscape.instance != null ? DatabaseEscape.instance.settingsDevice : null, false);
    }

    public static void saveSettingsDeviceBlocking()
    {
        save(DatabaseEscape.instance != null ? DatabaseEscape.instance.settingsDevice : null, true);
    }

    /// <summary>
    /// settings is non-null only when DatabaseEscape.instance exists, so the execute calls have a
    /// receiver; nothing is queued when no entry has changed.
    /// </summary>
    static void save(DatabaseEscape.SettingSave settings, bool blocking)
    {
        if (settings == null || settings.numChanged == 0)
            return;
        Database.Job[] jobs = settings.saveChanged(null);
        if (blocking)
            DatabaseEscape.instance.execute(jobs);
        else
            DatabaseEscape.instance.executeAsync(jobs);
    }

    // "x,y,z" with invariant culture; Vector3.zero when it cannot be read
    public static Vector3 Vector3FromString(string s)
    {
        if (string.IsNullOrEmpty(s))
            return Vector3.zero;
        string[] parts = s.Split(',');
        float x, y, z;
        // Exactly three parts are needed, so "1,2" and "1,2,3,4" both give Vector3.zero.
        if (parts.Length != 3
            || !float.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x)
            || !float.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out y)
            || !float.TryParse(parts[2], NumberStyles.Float, CultureInfo.InvariantCulture, out z))
            return Vector3.zero;
        return new Vector3(x, y, z);
    }

    // font asset of the language, e.g. Resources/Fonts/ChineseSimplified; the current one stays if there is none
    public void loadFontAsset(string languageName)
    {
        TMP_FontAsset font = Resources.Load<TMP_FontAsset>("Fonts/" + languageName);
        if (font != null)
            ResLoad.instance.defaultFontAsset = font;
    }

    public bool GiveMusicEnabled()
    {
        // A missing or unreadable value leaves musicVol at 0, so music counts as on; only a
        // negative stored level counts as off.
        float musicVol = 0;
        float.TryParse(getSettingDevice(DatabaseEscape.KeyValueDevice.musicVol), out musicVol);
        return musicVol >= 0;
    }

    public void increaseAntiAliasing()
    {
        // Steps 0 -> 2 -> 4 -> 8 and stays at 8; any other value below 4 goes to 2.
        int aa = QualitySettings.antiAliasing;
        setAntiAliasing(aa >= 4 ? 8 : (aa == 2 ? 4 : 2));
    }

    public void decreaseAntiAliasing()
    {
        // Steps 8 -> 4 -> 2 -> 0 and stays at 0; values above 8 go to 4, and any other value
        // except 4 goes to 0.
        int aa = QualitySettings.antiAliasing;
        setAntiAliasing(aa >= 8 ? 4 : (aa == 4 ? 2 : 0));
    }

    /// <summary>
    /// Applies the level at once and keeps it in the device settings through an async save.
    /// </summary>
    void setAntiAliasing(int aa)
    {
        QualitySettings.antiAliasing = aa;
        setSettingDevice(DatabaseEscape.KeyValueDevice.antialiasing, DataUtils.intToString(aa));
        saveSettingsDeviceAsync();
    }

    // settings screen opened: show the stored values
    public void refresh()
    {
        int quality;
        // qualitySetting is replaced only when the stored value parses; otherwise the previous
        // value stays.
        if (int.TryParse(getSettingDevice(DatabaseEscape.KeyValueDevice.quality), out quality))
            qualitySetting = quality;

        if (qualitySelect != null)
        {
            LocalizationUIElement label = qualitySelect.GetComponentInChildren<LocalizationUIElement>(true);
            if (label != null)
                label.text = ((Gval.Quality)qualitySetting).ToString();
        }
        if (languageSelect != null && Loc.instance != null)
        {
            LocalizationUIElement label = languageSelect.GetComponentInChildren<LocalizationUIElement>(true);
            if (label != null)
                label.text = Loc.instance.getLanguageNativeName(Loc.instance.loadedLang);
        }
        setOnOffLabel(musicSelect, GiveMusicEnabled());
        // As with music, a missing effects level counts as on.
        float effectVol;
        float.TryParse(getSettingDevice(DatabaseEscape.KeyValueDevice.effectVol), out effectVol);
        setOnOffLabel(effectsSelect, effectVol >= 0);
        setOnOffLabel(cameraShakeSelect, cameraShakeEnabled);
    }

    static void setOnOffLabel(Transform select, bool on)
    {
        LocalizationUIElement label = select != null ? select.GetComponentInChildren<LocalizationUIElement>(true) : null;
        if (label != null)
            label.text = Loc.getString(on ? Loc.ID.ui_on : Loc.ID.ui_off);
    }

    // the settings screen's buttons: each change is applied and kept in the device settings

    // Low -> Med -> High -> Low
    public void changeQuality()
    {
        // s % (int)High + 1 moves each value below High to the next one and wraps High back to 1;
        // qualitySetting itself is not set here, so the refresh at the end is what reads the new
        // value back into it.
        setSettingDevice(DatabaseEscape.KeyValueDevice.quality, DataUtils.intToString(qualitySetting % (int)Gval.Quality.High + 1));
        MainMenu.instance.loadQualitySettings();
        saveSettingsDeviceAsync();
        refresh();
    }

    // the next language of the translations; the texts shown switch to it
    public void changeLanguage()
    {
        // Languages are numbered 1..Count: with 3 languages, 1 -> 2 and 3 -> 1.
        int lang = Loc.instance.loadedLang % Loc.instance.listLanguages.Count + 1;
        Loc.instance.loadLang(lang);
        loadFontAsset(Loc.instance.getLangName(lang));
        setSettingDevice(DatabaseEscape.KeyValueDevice.lang, Loc.instance.getLangName(lang));
        saveSettingsDeviceAsync();
        // Every localized element already in the scene rewrites its text in the new language.
        foreach (LocalizationUIElement element in FindObjectsOfType<LocalizationUIElement>())
            element.refresh();
        refresh();
    }

    // music or effects: on (0 dB) or off (-80 dB)
    public void toggleVolume(DatabaseEscape.KeyValueDevice key)
    {
        float vol;
        float.TryParse(getSettingDevice(key), out vol);
        // A negative level becomes 0 (on), and any other becomes -80 (off); an unreadable value
        // parses as 0 and is turned off.
        setSettingDevice(key, vol < 0 ? "0" : "-80");
        saveSettingsDeviceAsync();
        AudioLoading.instance.updateMusicAndEffectVolume();
        // Only when music was off (negative level) before this press is its state switched back
        // on.
        if (key == DatabaseEscape.KeyValueDevice.musicVol && vol < 0)
            AudioLoading.instance.changeMusicState(true);
        refresh();
    }

    public void toggleCameraShake()
    {
        // The current state is read before writing, so each press flips between "1" and "0".
        setSettingDevice(DatabaseEscape.KeyValueDevice.screenShake, cameraShakeEnabled ? "0" : "1");
        saveSettingsDeviceAsync();
        refresh();
    }
}
