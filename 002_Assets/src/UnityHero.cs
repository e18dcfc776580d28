/*
 * Plays the hero's moves, pushes and deaths on screen. The base class routes each move to one of
 * three overrides. Each override reparents the hero to the target tile and calls
 * PlayAnimationAndMove. That method scales the animator so the clip fits moveTime, then tweens the
 * position within a window given by per-animation StartTime and Duration fractions. The tween's
 * completion calls JumpEnd, which plays landing effects only if the move raised their flags. Each
 * death path ends the simulation with false after a fixed delay.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Radiant.Boxes;
using Radiant.Core;
using UnityEngine;
using Direction = Radiant.Boxes.Direction;

public class UnityHero : AMovableObject<BoxesHero>
{
    /// <summary>
    /// The Crash variants are used when the hero moves into another movable object; the Jump
    /// variants are used otherwise.
    /// </summary>
    private enum JumpType { JumpForward, JumpBackward, JumpLeft, JumpRight, CrashForward, CrashBackward, CrashLeft, CrashRight }

    /// <summary>
    /// StartTime and Duration are fractions of moveTime. For example, moveTime 0.5 with StartTime
    /// 0.2 delays the tween by 0.1 s.
    /// </summary>
    private readonly Dictionary<JumpType, AnimationTimeInfo> _animationTimesDictionary = new Dictionary<JumpType, AnimationTimeInfo>
    {
        { JumpType.JumpForward, new AnimationTimeInfo(3f/26, 9f/26) },
        { JumpType.JumpBackward, new AnimationTimeInfo(3f/26, 9f/26) },
        { JumpType.JumpLeft, new AnimationTimeInfo(6f/26, 12f/26) },
        { JumpType.JumpRight, new AnimationTimeInfo(6f/26, 12f/26) },
        { JumpType.CrashForward, new AnimationTimeInfo(1f/6.5f, 2.75f/6.5f) },
        { JumpType.CrashBackward, new AnimationTimeInfo(1f/6.5f, 2.75f/6.5f) },
        { JumpType.CrashLeft, new AnimationTimeInfo(1f/6.5f, 2.75f/6.5f) },
        { JumpType.CrashRight, new AnimationTimeInfo(1f/6.5f, 2.75f/6.5f)}
    };

    /// <summary>
    /// KillHero also uses this as the delay before the hero starts shrinking.
    /// </summary>
    private const float VICTORY_ANIMATION_LENGTH = 3f / 4;
    private const float VICTORY_ANIMATION_DELAY = 3f / 10;

    private Animator _characterAnimator;

    /// <summary>
    /// JumpEnd reads and then clears these flags, so landing effects play at most once per raised
    /// flag.
    /// </summary>
    private bool _shouldPlayJumpEndParticle;
    private bool _shouldPlayJumpEndSound;
    public bool HasBeenSeenByEnemy { get; internal set;}

    /// <summary>
    /// Clips are found by a case-insensitive match on the JumpType name; First throws if no clip
    /// matches.
    /// </summary>
    public AnimationClip[] heroAnimationClips;
    public AudioSource JumpAudioSource;
    public AudioSource LandAudioSource;
    public AudioSource PickupAudioSource;
    public AudioSource PushAudioSource;

    public ParticleSystem ShockWaveParticles;
    public ParticleSystem DisintegrateParticles;
    public ParticleSystem FlashParticles;
    public ParticleSystem VictoryParticles;

    private void Awake()
    {
        _characterAnimator = gameObject.GetComponentInChildren<Animator>();
        HasBeenSeenByEnemy = false;
        // The hero grows in from zero scale over 1.5 s when it spawns.
        iTween.ScaleFrom(this.gameObject, iTween.Hash("scale", Vector3.zero, "time", 1.5f, "islocal", false));
    }

    public void Disintegrate(float flashDelay)
    {
        DisintegrateParticles.gameObject.SetActive(true);
        DisintegrateParticles.Clear();
        DisintegrateParticles.Play();

        FlashParticles.gameObject.SetActive(true);
        StartCoroutine(Utils.Wait(flashDelay, () =>
        {
            FlashParticles.Clear();
            FlashParticles.Play();
        }));

        // Calls the inherited ShrinkAndDestroy with 0 and the flash delay plus the flash system's
        // duration.
        ShrinkAndDestroy(0, flashDelay + FlashParticles.duration);
    }

    private void PlayMoveAnimation(JumpType animType, float moveTime)
    {
        var animationClip = heroAnimationClips.First(i => i.name.Equals(animType.ToString(), StringComparison.OrdinalIgnoreCase));
        // Scales the clip to fill moveTime: a 0.8 s clip with moveTime 0.4 plays at speed 2.
        _characterAnimator.speed = animationClip.length / moveTime;
        _characterAnimator.SetTrigger(animType.ToString());
    }

    /// <summary>
    /// Removes the colliders, the rigidbody and this script before shrinking. Unity defers Destroy
    /// to the end of the frame, so the ScaleTo call below still runs.
    /// </summary>
    public void ScaleDown(float time)
    {
        foreach (var boxCollider in GetComponentsInChildren<BoxCollider>())
        {
            Destroy(boxCollider);
        }
        Destroy(GetComponentInChildren<Rigidbody>());
        Destroy(GetComponent<UnityHero>());
        iTween.ScaleTo(this.gameObject, Vector3.zero, time);
    }

    public void PlayVictoryAnimation(BalloonPatch patch)
    {
        _characterAnimator.speed = 14f/10;
        _characterAnimator.SetTrigger("Victory");

        // The jump sound plays after 0.3 s; the pickup sound and victory particles follow at 0.75
        // s.
        StartCoroutine(Utils.Wait(VICTORY_ANIMATION_DELAY, () => JumpAudioSource.Play()));

        VictoryParticles.gameObject.SetActive(true);
        StartCoroutine(Utils.Wait(VICTORY_ANIMATION_LENGTH, () =>
        {
            PickupAudioSource.Play();
            VictoryParticles.Clear();
            VictoryParticles.Play();            
        }));
    }

    protected override void MoveIntoEmpty(Location moveTo, Direction direction, float moveTime)
    {
        // Both flags are raised, so the landing plays the shockwave and the land sound.
        _shouldPlayJumpEndParticle = true;
        _shouldPlayJumpEndSound = true;

        var movesToTile = UnityBoard.AllTiles[moveTo];
        var animType = GetAnimationInfo(direction, false);

        // The tween runs in world space toward the new parent tile's position.
        transform.SetParent(movesToTile.transform);

        PlayAnimationAndMove(movesToTile, animType, moveTime);
    }

    protected override void MoveIntoAnotherMovableObject(IMovableObject movableObject, Location moveTo, Direction direction, float moveTime)
    {
        // Read the location before SetParent, because afterwards GetComponentInParent would return
        // the target tile.
        var heroLocation = GetComponentInParent<Tile>().Location;
        var movesToTile = UnityBoard.AllTiles[moveTo];
        var animType = GetAnimationInfo(direction, true);

        transform.SetParent(movesToTile.transform);

        if (movableObject.KillsHero)
        {                        
            // A killer that is not an IUnityEnemy makes this cast yield null.
            var enemy = movableObject as IUnityEnemy;
            enemy.KillHeroPhysical(this);

            var balloonPatch = movesToTile.GetComponentInChildren<BalloonPatch>();
            if (balloonPatch)
            {
                balloonPatch.EnemyIsKillingHeroUnderPatch(enemy);
            }

            KillHero(movesToTile, animType);
        }
        else
        {
            // Only the shockwave flag is raised here; the push sound plays instead of the landing
            // sound.
            _shouldPlayJumpEndParticle = true;
            var bumpTheObjectTo = PushingToLocation(heroLocation, moveTo);

            // corutine start with delay ... 
            StartCoroutine(Utils.Wait(0.02f, () =>
            {
                movableObject.MoveToTile(bumpTheObjectTo, direction, moveTime);
                PushAudioSource.Play();
            }));

            PlayAnimationAndMove(movesToTile, animType, moveTime);
        }       
    }

    private void KillHero(Tile movesToTile, JumpType animType)
    {
        // The crash move's moveTime is set to the clip length, so the animator runs at speed 1.
        var animationToUse = heroAnimationClips.First(i => i.name.Equals(animType.ToString(), StringComparison.OrdinalIgnoreCase));

        // corutine start with delay ... 
        StartCoroutine(Utils.Wait(0.2f, () => PlayAnimationAndMove(movesToTile, animType, animationToUse.length)));
 
        // Physics is removed at once. The hero shrinks from 0.75 s over one second, and the
        // simulation ends as a loss at 1.5 s.
        Destroy(GetComponentInChildren<Rigidbody>());

        foreach (var boxCollider in GetComponentsInChildren<BoxCollider>())
        {
            Destroy(boxCollider);
        }

        StartCoroutine(Utils.Wait(VICTORY_ANIMATION_LENGTH, () => iTween.ScaleTo(this.gameObject, Vector3.zero, 1f)));

        StartCoroutine(Utils.Wait(1.5f, () => GameController.SimulationController.EndSimulation(false)));
    }

    protected override void MoveIntoDeathTrap(Location moveTo, Direction direction, float moveTime)
    {
        // The base call runs first, then the hero is reparented to the trap tile.
        base.MoveIntoDeathTrap(moveTo, direction, moveTime);

        var movesToTile = UnityBoard.AllTiles[moveTo];
        transform.SetParent(movesToTile.transform);

        var animType = GetAnimationInfo(direction, false);
        
        // Turning kinematic off hands the hero to the physics engine. Neither landing flag is
        // raised on this path.
        GetComponentInChildren<Rigidbody>().isKinematic = false;
        
        StartCoroutine(Utils.Wait(1.10f, () => GameController.SimulationController.EndSimulation(false)));

        PlayAnimationAndMove(movesToTile, animType, moveTime);
    }

    private void PlayAnimationAndMove(Tile movesToTile, JumpType animType, float moveTime) 
    {
        var timeInfo = _animationTimesDictionary[animType];

        PlayMoveAnimation(animType, moveTime);
        // Stops every iTween running on the hero, not only earlier moves, before the new MoveTo
        // starts.
        iTween.Stop(gameObject);
               
        JumpAudioSource.Play();

        // iTween calls JumpEnd by name on this GameObject, so renaming the method breaks the
        // callback.
        iTween.MoveTo(gameObject, iTween.Hash("position", movesToTile.transform.position,
                                              "time", moveTime * timeInfo.Duration,
                                              "delay", moveTime * timeInfo.StartTime,
                                              "islocal", false,
                                              "easetype", iTween.EaseType.linear,
                                              "oncomplete", "JumpEnd",
                                              "oncompletetarget", this.gameObject));
    }

    private void JumpEnd()
    {
        if (_shouldPlayJumpEndParticle)
        {
            ShockWaveParticles.gameObject.SetActive(true);
            ShockWaveParticles.Clear();
            ShockWaveParticles.Play();
            _shouldPlayJumpEndParticle = false;
        }

        if (_shouldPlayJumpEndSound)
        {
            LandAudioSource.Play();
            _shouldPlayJumpEndSound = false;
        }
    }

    private JumpType GetAnimationInfo(Direction direction, bool crashInto)
    {
        switch (direction)
        {
            case Direction.Up:
                return crashInto ? JumpType.CrashForward : JumpType.JumpForward;
            case Direction.Down:
                return crashInto ? JumpType.CrashBackward : JumpType.JumpBackward;
            case Direction.Right:
                return crashInto ? JumpType.CrashRight : JumpType.JumpRight;
            case Direction.Left:
                return crashInto ? JumpType.CrashLeft : JumpType.JumpLeft;
        }
        // Reached for any Direction outside the four handled cases.
        throw new ArgumentException("Direction was not defined.", "direction");
    }

    /// <summary>
    /// Both values are fixed here rather than forwarded from the model.
    /// </summary>
    public override BoardObjectType Type
    {
        get { return BoardObjectType.PlayerCharacter; }
    }

    public override bool IsMovable
    {
        get { return true; }
    }
}
