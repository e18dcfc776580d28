/*
 * Animates a sleeping enemy. It runs a random breathing loop, plays a kicked animation chosen by
 * absolute push direction, and performs a scripted hop for its kill. Pushes cascade to the next
 * object after CASCADE_DELAY, as with the line-of-sight enemy. Falling into a death trap clears
 * the flag that keeps the breathing loop alive.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Radiant.Boxes;
using Radiant.Core;
using UnityEngine;
using Direction = Radiant.Boxes.Direction;

public class UnityStaticEnemy : UnityEnemy<StaticEnemy>
{
    private enum AnimationType { KickedForward, KickedBackward, KickedLeft, KickedRight, Kill }

    /// <summary>
    /// Inhale and Exhale check this flag; clearing it ends the loop at the next scheduled breath.
    /// </summary>
    private bool _canPlaySnoreSound = true; 

	private const float CASCADE_DELAY = 0.08f;
    private const float WAIT_IN_AIR = 1f/30;
    private const float BREATH_MIN = 2f;
    /// <summary>
    /// Each breath waits a random 2 to 10 seconds.
    /// </summary>
    private const float BREATH_MAX = BREATH_MIN + 8f;

    public AudioSource BreathAudioSource;
    public AudioSource PushedAudioSource;
    public AudioSource KillAudioSource;

    public AudioClip InhaleClip;
    public AudioClip ExhaleClip;
    public AudioClip JumpClip;
    public AudioClip LandClip;

    /// <summary>
    /// This offset is added to the current position to get the top of the kill hop.
    /// </summary>
    public Vector3 jumpKillHeight = new Vector3(0, 2.5f, 0);
    public ParticleSystem LandingKillParticles;

    /// <summary>
    /// The Kill entry is scaled by the kill clip's length, not by moveTime.
    /// </summary>
    private readonly Dictionary<AnimationType, AnimationTimeInfo> _animationTimesDictionary = new Dictionary<AnimationType, AnimationTimeInfo>
    {
        { AnimationType.KickedForward, new AnimationTimeInfo(1f / 3, 1f / 4.2f) },
        { AnimationType.KickedBackward, new AnimationTimeInfo(1f / 3, 1f / 4.2f) },
        { AnimationType.KickedLeft, new AnimationTimeInfo(1f / 3, 1.1f / 4.2f) },
        { AnimationType.KickedRight, new AnimationTimeInfo(1f / 3, 1.1f / 4.2f) },
        { AnimationType.Kill, new AnimationTimeInfo(2f/15, 1.1f/12) }
    };

    protected override void Awake()
    {
        _canPlaySnoreSound = true;
        base.Awake();
    }

    protected void Start()
    {
        // Only the first breath is scheduled here; after that, Inhale and Exhale schedule each
        // other.
        StartCoroutine(Utils.Wait(UnityEngine.Random.Range(BREATH_MIN, BREATH_MAX), () => Inhale()));
    }

    protected override void MoveIntoAnotherMovableObject(IMovableObject movableObject,
        Location location, Direction direction, float moveTime)
    {

        // Captured before MoveToLocation reparents the enemy, because the push target depends on
        // it.
        var prevLocation = GetComponentInParent<Tile>().Location;
        MoveToLocation(location, direction, moveTime);

		// corutine start with delay ... 
        StartCoroutine(Utils.Wait(CASCADE_DELAY, () => movableObject.MoveToTile(PushingToLocation(prevLocation, location), direction, moveTime)));
		
    }

    protected override void MoveIntoDeathTrap(Location location, Direction direction, float moveTime)
    {
        base.MoveIntoDeathTrap(location, direction, moveTime);

        _canPlaySnoreSound = false;
        MoveToLocation(location, direction, moveTime);
    }

    protected override void MoveIntoEmpty(Location location, Direction direction, float moveTime)
    {
        MoveToLocation(location, direction, moveTime);
    }

    public override void KillHeroPhysical(UnityHero hero)
    {
        var killClip = animationClips.First(i => i.name.Equals(AnimationType.Kill.ToString(), StringComparison.OrdinalIgnoreCase));
        characterAnimator.speed = 1;
        characterAnimator.SetTrigger(AnimationType.Kill.ToString());

        GetComponentInChildren<Rigidbody>().isKinematic = true;
        var timeInfo = _animationTimesDictionary[AnimationType.Kill];

        // Example: a 1.5 s clip with StartTime 0.2 and Duration 0.1 rises from 0.3 to 0.45 s,
        // waits 1/30 s, then falls until about 0.633 s.
        var startTime = killClip.length * timeInfo.StartTime; // all following anim and actions rely on this time
        var jumpHeightTime = killClip.length * timeInfo.Duration;

        iTween.MoveTo(gameObject, iTween.Hash("position", transform.position + jumpKillHeight, "time", jumpHeightTime, "delay", startTime, "islocal", false, "easetype", iTween.EaseType.linear));
        // Both tweens are queued now, and this one captures the current position, so the hop
        // returns to its start.
        iTween.MoveTo(gameObject, iTween.Hash("position", transform.position, "time", jumpHeightTime, "delay", startTime + jumpHeightTime + WAIT_IN_AIR, "islocal", false, "easetype", iTween.EaseType.linear));
        StartCoroutine(Utils.Wait(startTime, () =>
        {
            KillAudioSource.PlayOneShot(JumpClip);
        }));
        LandingKillParticles.gameObject.SetActive(true);
        // Fires when the downward tween ends: start time plus two legs plus the hang time.
        StartCoroutine(Utils.Wait(startTime + (jumpHeightTime * 2) + WAIT_IN_AIR, () =>
        {
            KillAudioSource.PlayOneShot(LandClip);
            LandingKillParticles.Clear();
            LandingKillParticles.Play();
        }));
        // The rigidbody stays kinematic until the kill clip has finished.
        StartCoroutine(Utils.Wait(killClip.length, () => GetComponentInChildren<Rigidbody>().isKinematic = false));
    }

    private void MoveToLocation(Location location, Direction moveDirection, float moveTime)
    {
        PushedAudioSource.Play();
        // Unlike the line-of-sight enemy, the animation follows the absolute push direction.
        var animType = GetAnimationInfo(moveDirection);

        var timeInfo = _animationTimesDictionary[animType];
        PlayMoveAnimation(animType.ToString(), moveTime);

        var movesToTile = UnityBoard.AllTiles[location];       
        transform.SetParent(movesToTile.transform);
        iTween.MoveTo(gameObject, iTween.Hash("position", movesToTile.transform.position, "time", moveTime * timeInfo.Duration, "delay", moveTime * timeInfo.StartTime, "islocal", false, "easetype", iTween.EaseType.linear));
    }

    private AnimationType GetAnimationInfo(Direction direction)
    {
        switch (direction)
        {
            case Direction.Up:
                return AnimationType.KickedForward;
            case Direction.Down:
                return AnimationType.KickedBackward;
            case Direction.Right:
                return AnimationType.KickedRight;
            case Direction.Left:
                return AnimationType.KickedLeft;
        }
        throw new ArgumentException("Direction was not defined.", "direction");
    }
		

    public void Inhale()
    {
        if (!_canPlaySnoreSound)
        {
            return;
        }

        // The next Exhale is scheduled before this clip plays; once the flag is cleared, nothing
        // further is scheduled.
        StartCoroutine(Utils.Wait(UnityEngine.Random.Range(BREATH_MIN, BREATH_MAX), () => Exhale()));
        BreathAudioSource.PlayOneShot(InhaleClip);
    }

    public void Exhale()
    {
        if (!_canPlaySnoreSound)
        {
            return;
        }

        StartCoroutine(Utils.Wait(UnityEngine.Random.Range(BREATH_MIN, BREATH_MAX), () => Inhale()));
        BreathAudioSource.PlayOneShot(ExhaleClip);
    }
}
