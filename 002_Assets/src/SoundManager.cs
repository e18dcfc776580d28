/*
 * Plays music and switches mixer state through a single persistent object. Instance creates the
 * "SoundManager" prefab from Resources when none exists, and Awake keeps the first instance across
 * scene loads and destroys any duplicate. The static methods play songs through one AudioSource
 * that is routed to a mixer group per song, switch the effects and music snapshots in pairs, and
 * mute by setting exposed mixer parameters. Mute choices are saved through PlayerStoredData and
 * applied again in Start.
 */
using UnityEngine;
using UnityEngine.Audio;

public class SoundManager : MonoBehaviour {

    /// <summary>
    /// PlaySong maps each value here to its clip and mixer group. OASIS and WORLD_MAP share
    /// StageMixerGroup.
    /// </summary>
    public enum Song
    {
        MENU,
        OASIS,
        WORLD_MAP,
        CREDITS
    }

    public AudioMixerGroup MenuMixerGroup;
    public AudioClip MenuSong;

    public AudioClip WorldMapSong;

    public AudioMixerGroup StageMixerGroup;
    public AudioClip OasisSong;

    public AudioMixerGroup CreditsMixerGroup;
    public AudioClip CreditsSong;

    /// <summary>
    /// There is one effects snapshot and one music snapshot for each game state; the volume methods
    /// always apply them together.
    /// </summary>
    public AudioMixerSnapshot EffectsDefaultSnapshot;
    public AudioMixerSnapshot EffectsSimulatingSnapshot;
    public AudioMixerSnapshot EffectsResultsSnapshot;
    public AudioMixerSnapshot EffectsPausedSnapshot;

    public AudioMixerSnapshot MusicDefaultSnapshot;
    public AudioMixerSnapshot MusicSimulatingSnapshot;
    public AudioMixerSnapshot MusicResultsSnapshot;
    public AudioMixerSnapshot MusicPausedSnapshot;

    public AudioMixer MainMixer;


    private AudioSource _audioSource;

    private static SoundManager _instance = null;
    public static SoundManager Instance { 
        get {
            // Creates the prefab on first access if Awake has not yet registered an instance.
            if (_instance == null)
            {
                GameObject temp = Instantiate(Resources.Load("SoundManager")) as GameObject;
                temp.name = "SoundManager";

                _instance = temp.GetComponent<SoundManager>();
            }
            return _instance;
        }
    }

    void Awake()
    {
        _audioSource = GetComponent<AudioSource>();
        if (_instance == null)
        {
            _instance = this;
            DontDestroyOnLoad(this);
        }
        else if (this != _instance)
        {
            // A second copy, for example one placed in a newly loaded scene, destroys itself and
            // leaves the first in place.
            Destroy(this.gameObject);
        }
    }

    void Start()
    {
        // Applies the saved mute state. The setters also write the same value back to storage.
        SetMuteMusic(PlayerStoredData.GetMusicMuted());
        SetMuteSFX(PlayerStoredData.GetSFXMuted());
    }

    public static void StopSong()
    {
        Instance._audioSource.Stop();
        // Clearing the clip lets the next PlaySong restart even the same song, because PlayClip
        // compares clips.
        Instance._audioSource.clip = null;
    }

    public static void PlaySong(Song type)
    {
        switch (type)
        {
            case Song.MENU:
                Instance.PlayClip(Instance.MenuSong, Instance.MenuMixerGroup);
                break;
            case Song.OASIS:
                Instance.PlayClip(Instance.OasisSong, Instance.StageMixerGroup);
                break;
            case Song.WORLD_MAP:
                Instance.PlayClip(Instance.WorldMapSong, Instance.StageMixerGroup);
                break;
            case Song.CREDITS:
                Instance.PlayClip(Instance.CreditsSong, Instance.CreditsMixerGroup);
                break;
        }
    }

    public static void SetDefaultVolume()
    {
        Instance.SetSnapshotNow(Instance.EffectsDefaultSnapshot);
        Instance.SetSnapshotNow(Instance.MusicDefaultSnapshot);
    }
    public static void SetSimulationVolume()
    {
        Instance.SetSnapshotNow(Instance.EffectsSimulatingSnapshot);
        Instance.SetSnapshotNow(Instance.MusicSimulatingSnapshot);
    }
    public static void SetResultsVolume()
    {
        Instance.SetSnapshotNow(Instance.EffectsResultsSnapshot);
        Instance.SetSnapshotNow(Instance.MusicResultsSnapshot);
    }
    public static void SetPausedVolume()
    {
        Instance.SetSnapshotNow(Instance.EffectsPausedSnapshot);
        Instance.SetSnapshotNow(Instance.MusicPausedSnapshot);
    }

    private void PlayClip(AudioClip clip, AudioMixerGroup group)
    {
        // If the same clip is already assigned, PlaySong does not restart it; for example, calling
        // PlaySong(MENU) twice keeps the song running.
        if (_audioSource.clip == clip)
        {
            return;
        }
        _audioSource.Stop();
        _audioSource.clip = clip;
        _audioSource.outputAudioMixerGroup = group;
        _audioSource.Play();
    }

    public static void SetMuteSFX(bool muted)
    {
        // -80 dB is the bottom of the Unity mixer volume range and silences the group, while 0 dB
        // leaves the level unchanged. The parameter name must match one exposed on MainMixer.
        float mutedValue = muted ? -80.0f : 0.0f;
        Instance.MainMixer.SetFloat("soundEffectsVolume", mutedValue);
        PlayerStoredData.SetSFXMuted(muted);
    }
    public static void SetMuteMusic(bool muted)
    {
        float mutedValue = muted ? -80.0f : 0.0f;
        Instance.MainMixer.SetFloat("musicVolume", mutedValue);
        PlayerStoredData.SetMusicMuted(muted);
    }
    public static bool IsMusicMuted {
        get
        {
            // Reads the stored preference rather than the mixer's current value.
            return PlayerStoredData.GetMusicMuted();
        } 
    }
    public static bool IsSFXMuted {
        get 
        { 
            return PlayerStoredData.GetSFXMuted();
        } 
    }

    private void SetSnapshotNow(AudioMixerSnapshot snap)
    {
        // Gives a single snapshot a weight of 1 with a transition time of 0, so the switch is
        // immediate on that snapshot's own mixer.
        snap.audioMixer.TransitionToSnapshots(new AudioMixerSnapshot[] { snap }, new[] { 1.0f }, 0.0f);
    }
}
