/*
 * Music player of the persistent menu hierarchy. Child 0 holds the music AudioSource, child 2 the
 * ambient loop that levels play when the music is off. Volumes are the device settings musicVol /
 * effectVol in dB (-80 = off), written to the exposed parameters of the music mixer.
 */
using UnityEngine;
using UnityEngine.Audio;

public class AudioLoading : MonoBehaviour
{
    public static AudioLoading instance;

    public AudioMixer musicMixer;
    public AudioClip menuMusic;

    [System.NonSerialized]
    public float effectVol;

    private AudioSource musicSource;

    void Awake()
    {
        instance = this;
        musicSource = transform.GetChild(0).GetComponent<AudioSource>();
    }

    public void updateMusicAndEffectVolume()
    {
        float musicVol = readVolume(DatabaseEscape.KeyValueDevice.musicVol);
        effectVol = readVolume(DatabaseEscape.KeyValueDevice.effectVol);
        if (musicMixer != null)
        {
            musicMixer.SetFloat("musicVol", musicVol);
            musicMixer.SetFloat("effectVol", effectVol);
            musicMixer.SetFloat("musicPitch", 1f);
        }
        if (musicVol < 0)
            changeMusicState(false);
    }

    // true: play the music of the current game state (if music is on); false: stop it
    public void changeMusicState(bool startOrDuck)
    {
        if (!startOrDuck || readVolume(DatabaseEscape.KeyValueDevice.musicVol) < 0)
        {
            musicSource.Stop();
            return;
        }
        AudioClip clip = getClipByGameState();
        if (clip != null && musicSource.clip != clip)
            musicSource.clip = clip;
        musicSource.loop = true;
        if (!musicSource.isPlaying)
            musicSource.Play();
        transform.GetChild(2).GetComponent<AudioSource>().Stop();
    }

    // the menu music in menu scenes, the theme music in a level
    public AudioClip getClipByGameState()
    {
        if (!GloFu.isMenuScene && Gval.levelController != null && Gval.levelController.myThemInfo != null)
            return Gval.levelController.myThemInfo.mainMusic;
        return menuMusic;
    }

    // loops another clip; restart plays it from the start even when it is the clip already playing
    public void changeClip(AudioClip clip, bool restart = false)
    {
        if (clip == null)
            return;
        if (musicSource.clip == clip && musicSource.isPlaying && !restart)
            return;
        musicSource.clip = clip;
        musicSource.loop = true;
        if (readVolume(DatabaseEscape.KeyValueDevice.musicVol) >= 0)
            musicSource.Play();
    }

    // stops the music; clearClip also forgets the clip, so the next start picks the game-state clip
    public void stopPlaying(bool clearClip = false)
    {
        musicSource.Stop();
        if (clearClip)
            musicSource.clip = null;
    }

    static float readVolume(DatabaseEscape.KeyValueDevice key)
    {
        float vol = 0;
        float.TryParse(Settings.getSettingDevice(key), out vol);
        return vol;
    }
}
