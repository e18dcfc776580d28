/*
 * Plays the sound of the opening story. Each public method plays one assigned clip once on one of
 * four audio sources, so music, ambience, voices and effects can layer on their own channels.
 * Start stops any song the SoundManager was playing and restores default volume, and
 * PlayWorldMapMusic hands music back to the SoundManager. ChangeToLevelScene records the story
 * part as seen and then loads the world map.
 */
using UnityEngine;

public class StoryBeginning : MonoBehaviour
{
    // INSPECTOR FIELDS

    public AudioSource SongSource;
    public AudioSource AmbientSource;
    public AudioSource VoicesSource;
    public AudioSource FXSource;

    public AudioClip PanelOneSong;
    public AudioClip PanelOneAmbienceSound;
    public AudioClip BalloonVoicesSound;

    public AudioClip PanelTwoSong;
    public AudioClip SeagullAttackSound;
    public AudioClip BalloonSound;
    public AudioClip BalloonCrashSound;

    public AudioClip GreenBoxFallSound;
    public AudioClip PanelFourAmbienceSound;
    public AudioClip GreenBoxCrashSound;
    public AudioClip EnemyVoicesSound;

    public AudioClip PanelFourSong;

    public AudioClip PanelFiveAmbienceSound;
    public AudioClip PanelFiveSong;
    public AudioClip PanelFiveVoicesSound;
    public AudioClip PanelFiveSecondVoiceSound;

    public AudioClip PanelSixSnareSound;
    public AudioClip PanelSixJumpSound;

    // INSTANCE FIELDS

    private StoryPart _storyPart;
    public int SelectedLevel = 1;

    // INSTANCE METHODS

    public void Start()
    {
        // Clears music carried over from the previous scene so the panel clips play alone.
        SoundManager.StopSong();
        SoundManager.SetDefaultVolume();
    }

    public void ChangeToLevelScene()
    {
        // The seen flag is written before the scene change starts.
        StoryManager.SetUserSeenStory(_storyPart);
        SceneManager.LoadWorldMap();
    }



    public void PlayPanelOneSong()
    {
        // PlayOneShot does not stop clips already playing on the same source, so repeated or
        // nearby calls overlap.
        SongSource.PlayOneShot(PanelOneSong);
    }

    public void PlayPanelOneVoices()
    {
        VoicesSource.PlayOneShot(BalloonVoicesSound);
    }

    public void PlayPanelOneAmbience()
    {
        AmbientSource.PlayOneShot(PanelOneAmbienceSound);
    }



    public void PlayPanelTwoSong()
    {
        SongSource.PlayOneShot(PanelTwoSong);
    }

    public void PlaySeagullAttack()
    {
        FXSource.PlayOneShot(SeagullAttackSound);
    }

    public void PlayBalloon()
    {
        FXSource.PlayOneShot(BalloonSound);
    }

    public void PlayGreenBoxFall()
    {
        VoicesSource.PlayOneShot(GreenBoxFallSound);
    }

    public void PlayBalloonCrash()
    {
        FXSource.PlayOneShot(BalloonCrashSound);
    }



    public void PlayPanelFourVoices()
    {
        VoicesSource.PlayOneShot(EnemyVoicesSound);
    }

    public void PlayPanelFourAmbience()
    {
        AmbientSource.PlayOneShot(PanelFourAmbienceSound);
    }

    public void PlayGreenBoxCrash()
    {
        VoicesSource.PlayOneShot(GreenBoxCrashSound);
    }

    public void PlayPanelFourSong()
    {
        SongSource.PlayOneShot(PanelFourSong);
    }



    public void PlayPanelFiveSong()
    {
        SongSource.PlayOneShot(PanelFiveSong);
    }

    public void PlayPanelFiveVoices()
    {
        VoicesSource.PlayOneShot(PanelFiveVoicesSound);
    }

    public void PlayPanelFiveSecondVoice()
    {
        VoicesSource.PlayOneShot(PanelFiveSecondVoiceSound);
    }

    public void PlayPanelFiveAmbience()
    {
        AmbientSource.PlayOneShot(PanelFiveAmbienceSound);
    }



    public void PlayPanelSixSnare()
    {
        SongSource.PlayOneShot(PanelSixSnareSound);
    }

    public void PlayPanelSixJump()
    {
        FXSource.PlayOneShot(PanelSixJumpSound);
    }

    public void PlayWorldMapMusic()
    {
        // Stopping the song source ends its one-shot clips so they do not play over the world map
        // song.
        SongSource.Stop();
        SoundManager.PlaySong(SoundManager.Song.WORLD_MAP);
    }

}
