/*
 * Drives the sound and the exit of the closing story. The panel methods play assigned clips once
 * on ambience, song, voices or effects sources, and the first panel starts three clips at once.
 * ShowCredits marks the End part as seen, switches the SoundManager to the credits song and starts
 * the credits roll. The roll is given ChangeToMainMenu, which loads the main menu.
 */
using UnityEngine;

public class StoryEnd : MonoBehaviour
{
    // INSPECTOR FIELDS

    public CreditsRoll CreditsRoll;
    public AudioSource AmbienceSource;
    public AudioSource SongAudioSource;
    public AudioSource VoicesAudioSource;
    public AudioSource SFXAudioSource;

    public AudioClip PanelOneMusic;
    public AudioClip PanelOneBoxes;
    public AudioClip PanelOneVolcano;

    public AudioClip PanelTwoEnemies;
    public AudioClip PanelTwoBalloon;
    public AudioClip PanelTwoWater;

    public AudioClip PanelThreeMusic;
    public AudioClip PanelThreeHiro;
    public AudioClip PanelThreeWind;
    public AudioClip PanelThreeRope;
    public AudioClip PanelThreeZoom;
    public AudioClip PanelThreeBisHiro;
    public AudioClip PanelThreeBisWind;

    public AudioClip PanelFourEnd;
    public AudioClip PanelFourWind;

    // INSTANCE FIELDS

    private StoryPart _storyPart = StoryPart.End;

    // INSTANCE METHODS

    public void Start()
    {
        // Stops music from the previous scene and restores default volume before the panels play.
        SoundManager.StopSong();
        SoundManager.SetDefaultVolume();
    }

    public void PlayPanelOneSounds()
    {
        SongAudioSource.PlayOneShot(PanelOneMusic);
        VoicesAudioSource.PlayOneShot(PanelOneBoxes);
        AmbienceSource.PlayOneShot(PanelOneVolcano);
    }

    public void PlayPanelTwoWater()
    {
        AmbienceSource.PlayOneShot(PanelTwoWater);
    }

    public void PlayPanelTwoEnemies()
    {
        VoicesAudioSource.PlayOneShot(PanelTwoEnemies);
    }

    public void PlayPanelTwoBalloon()
    {
        SFXAudioSource.PlayOneShot(PanelTwoBalloon);
    }

    public void PlayPanelThreeMusic()
    {
        SongAudioSource.PlayOneShot(PanelThreeMusic);
    }

    public void PlayPanelThreeVoices()
    {
        VoicesAudioSource.PlayOneShot(PanelThreeHiro);
    }

    public void PlayPanelThreeWind()
    {
        AmbienceSource.PlayOneShot(PanelThreeWind);
    }

    public void PlayPanelThreeRope()
    {
        SFXAudioSource.PlayOneShot(PanelThreeRope);
    }

    public void PlayPanelThreeZoom()
    {
        SFXAudioSource.PlayOneShot(PanelThreeZoom);
    }

    public void PlayPanelThreeBisVoices()
    {
        VoicesAudioSource.PlayOneShot(PanelThreeBisHiro);
    }

    public void PlayPanelThreeBisWind()
    {
        AmbienceSource.PlayOneShot(PanelThreeBisWind);
    }

    public void PlayPanelFourWind()
    {
        AmbienceSource.PlayOneShot(PanelFourWind);
    }

    public void PlayPanelFourEnd()
    {
        SongAudioSource.PlayOneShot(PanelFourEnd);
    }

    public void ShowCredits()
    {
        StoryManager.SetUserSeenStory(_storyPart);
        SoundManager.PlaySong(SoundManager.Song.CREDITS);
        // The roll is activated, reset and then started, with ChangeToMainMenu passed as the
        // StartScroll callback.
        CreditsRoll.gameObject.SetActive(true);
        CreditsRoll.ResetCredits();
        CreditsRoll.StartScroll(ChangeToMainMenu);
    }

    public void ChangeToMainMenu()
    {
        SceneManager.LoadMainMenu();
    }
}
