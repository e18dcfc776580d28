/*
 * Plays a particle effect, and optionally a sound, on demand or automatically in Start, then
 * deactivates its own GameObject once the particle system's duration has elapsed. The sound comes
 * from an AudioClipRandomizer on the same object when there is one, and otherwise from the audio
 * source's own clip.
 */
using UnityEngine;

/// <summary>
/// A wrapper for playing particle system. This allows destroying the particle from outside by disabling the GameObject altogether.
/// </summary>
public class DeathTrapParticle : MonoBehaviour
{
    public AudioSource ParticleSoundSource;
    public ParticleSystem TheParticleSystem;
    public bool AutoPlay;
    private AudioClipRandomizer _randomizer;

    public float Duration
    {
        get
        {
            return TheParticleSystem.duration;
        }
    }

    public void Start()
    {
        _randomizer = GetComponent<AudioClipRandomizer>();
        if (AutoPlay)
        {
            PlayParticles();
        }
    }

    public void PlayParticles(Vector3 playPosition)
    {
        // The height is always forced to -0.1 and only X and Z are taken from the caller. For
        // example, (3, 5, 2) becomes (3, -0.1, 2) before the particles are placed.
        playPosition.y = -0.1f;
        TheParticleSystem.transform.position = playPosition;
        PlayParticles();
    }

    public void PlayParticles()
    {
        // Clear removes particles left from an earlier play, so a replay starts fresh instead of
        // adding to an effect still running.
        TheParticleSystem.Clear();
        TheParticleSystem.Play();
        // The duration is read at call time and handed to Utils.Wait with a callback that
        // deactivates the whole GameObject, including the particle system if it is a child.
        StartCoroutine(Utils.Wait(TheParticleSystem.duration, () => gameObject.SetActive(false)));
        if (ParticleSoundSource != null)
        {
            // With a randomizer, PlayOneShot plays the chosen clip alongside any sound already
            // playing. Without one, Play restarts the source's assigned clip.
            if (_randomizer != null)
            {
                ParticleSoundSource.PlayOneShot(_randomizer.GetClip());
            }
            else
            {
                ParticleSoundSource.Play();
            }
        }
    }
}
