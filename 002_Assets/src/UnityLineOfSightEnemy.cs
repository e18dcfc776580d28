/*
 * Animates an enemy that carries a line-of-sight vision child. Setup asks the board which tiles
 * the enemy covers, passes their count to the vision, and rotates the model to its
 * LookInDirection. Each push goes through MoveToLocation, which picks a move animation relative to
 * the facing, reparents and tweens the enemy, then notifies the vision. Pushing another object
 * moves that object after CASCADE_DELAY. Kills are played either as a jump kill or as a
 * ranged-kill trigger. OnDestroy marks the vision as destroyed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Radiant.Boxes;
using Radiant.Core;
using UnityEngine;
using Direction = Radiant.Boxes.Direction;

public class UnityLineOfSightEnemy : UnityEnemy<LineOfSightEnemy>
{
    private enum AnimationType { MoveForward, MoveBackward, MoveLeft, MoveRight, JumpKill, RangedKill }

    /// <summary>
    /// The delay between this enemy moving and the object it pushes starting to move, so a chain of
    /// pushes ripples.
    /// </summary>
    private const float CASCADE_DELAY = 0.08f;

    /// <summary>
    /// This trigger is set together with every action trigger in this class.
    /// </summary>
    private const string EXIT_IDLE_TRIGGER = "ExitIdle";

    public AudioSource LaserAudioSource;
    public AudioSource PushedAudioSource;
    public AudioSource KillAudioSource;

    public AudioClip JumpKillClip;
    public AudioClip RangeKillClip;

    /// <summary>
    /// Only the four move types have timings. JumpKill and RangedKill are used solely as trigger
    /// and clip names.
    /// </summary>
    private readonly Dictionary<AnimationType, AnimationTimeInfo> _animationTimesDictionary = new Dictionary<AnimationType, AnimationTimeInfo>
    {
        { AnimationType.MoveForward, new AnimationTimeInfo(1f / 3, 1f / 4.2f) },
        { AnimationType.MoveBackward, new AnimationTimeInfo(1f / 3, 1f / 4.2f) },
        { AnimationType.MoveLeft, new AnimationTimeInfo(1f / 3, 1.1f / 4.2f) },
        { AnimationType.MoveRight, new AnimationTimeInfo(1f / 3, 1.1f / 4.2f) }
    };
    
    protected void Start()
    {
        // The laser sound starts here and stops only in MoveIntoDeathTrap.
        LaserAudioSource.Play();
    }

    /// <summary>
    /// Reads the parent tile on each call, so the value changes once MoveToLocation reparents the
    /// enemy.
    /// </summary>
    public Location Location
    {
        get { return  GetComponentInParent<Tile>().Location; }
    }

    /// <summary>
    /// Assigned in Setup and null before then.
    /// </summary>
    public LOSEnemyVision Vision { get; private set; }

    public override void KillHeroPhysical(UnityHero hero)
    {
        var jumpKillClip = animationClips.First(i => i.name.Equals(AnimationType.JumpKill.ToString(), StringComparison.OrdinalIgnoreCase));

        // The dying hero is handed to the vision before the kill animation starts.
        Vision.DyingHero = hero;

        characterAnimator.speed = 1;
        characterAnimator.SetTrigger(AnimationType.JumpKill.ToString());
        characterAnimator.SetTrigger(EXIT_IDLE_TRIGGER);

        // Physics is frozen and collision disabled for the length of the JumpKill clip, then both
        // are restored.
        GetComponentInChildren<Rigidbody>().isKinematic = true;
        GetComponentInChildren<Collider>().enabled = false;

        StartCoroutine(Utils.Wait(jumpKillClip.length, () =>
        {
            GetComponentInChildren<Rigidbody>().isKinematic = false;
            GetComponentInChildren<Collider>().enabled = true;
        }));
    }

    internal void HeroSteppedIntoVision()
    {
        characterAnimator.speed = 1;
        characterAnimator.SetTrigger(AnimationType.RangedKill.ToString());
        characterAnimator.SetTrigger(EXIT_IDLE_TRIGGER);
    }

    public override void Setup(LineOfSightEnemy enemy)
    {
        base.Setup(enemy);

        Location at = GetComponentInParent<Tile>().Location;
        BoxesGameBoard gameBoard = GameController.GameBoard;
        // Only the count of the covered tiles is passed on to the vision.
        HashSet<Location> coveredTiles = gameBoard.AllEnemyCoveredTiles(BoardObject, at);

        Vision = GetComponentInChildren<LOSEnemyVision>();

        Vision.Setup(coveredTiles.Count, this);

        // Down needs no rotation, so the model faces Down (-z) by default, and -90 about y turns it
        // Right (+x); other Direction values leave it unrotated too.
        switch (enemy.LookInDirection)
        {
            case Direction.Up:
                this.transform.Rotate(0,180,0);
                break;
            case Direction.Right:
                this.transform.Rotate(0, -90, 0);
                break;
            case Direction.Left:
                this.transform.Rotate(0, 90, 0);
                break;
        }

    }

    void OnDestroy()
    {
        // Vision is still null if the enemy is destroyed before Setup runs.
        if (Vision != null)
        {
            Vision.IsDestroyed = true;
        }
    }

    protected override void MoveIntoAnotherMovableObject(IMovableObject movableObject, Location location, Direction direction, float moveTime)
    {
        // Captured before MoveToLocation reparents the enemy. The push target is derived from the
        // previous location and the new one.
        var prevLocation = GetComponentInParent<Tile>().Location;
        MoveToLocation(location, direction, moveTime);

        // corutine start with delay ... 
        StartCoroutine(Utils.Wait(CASCADE_DELAY, () => movableObject.MoveToTile(PushingToLocation(prevLocation, location), direction, moveTime)));
    }

    protected override void MoveIntoDeathTrap(Location location, Direction direction, float moveTime)
    {
        base.MoveIntoDeathTrap(location, direction, moveTime);

        // After the base call, the vision is hidden and the laser stopped before the move into the
        // trap.
        Vision.gameObject.SetActive(false);
        LaserAudioSource.Stop();

        MoveToLocation(location, direction, moveTime);
    }

    protected override void MoveIntoEmpty(Location location, Direction direction, float moveTime)
    {
        MoveToLocation(location, direction, moveTime);
    }

    private void MoveToLocation(Location location, Direction moveDirection, float moveTime)
    {
        PushedAudioSource.Play();
        // The animation depends on the push direction relative to the fixed facing: a Right push
        // on an enemy facing Up plays MoveLeft.
        var animType = GetAnimationInfo(moveDirection, BoardObject.LookInDirection);

        var timeInfo = _animationTimesDictionary[animType];
        PlayMoveAnimation(animType.ToString(), moveTime);

        var movesToTile = UnityBoard.AllTiles[location];           
        transform.SetParent(movesToTile.transform);
        // The delay and duration are fractions of moveTime, as for the hero.
        iTween.MoveTo(gameObject, iTween.Hash("position", movesToTile.transform.position, "time", moveTime * timeInfo.Duration, "delay", moveTime * timeInfo.StartTime, "islocal", false, "easetype", iTween.EaseType.linear));

        // The vision is told only after the reparent and tween have started.
        Vision.ParentIsMoving();
    }

    protected override void PlayMoveAnimation(string animationName, float moveTime)
    {
        base.PlayMoveAnimation(animationName, moveTime);
        // Adds the idle-exit trigger to every move animation.
        characterAnimator.SetTrigger(EXIT_IDLE_TRIGGER);
    }

    /// <summary>
    /// Maps push direction relative to facing to a move animation; a Down push mirrors an Up push,
    /// as Left mirrors Right. Throws for any other direction.
    /// </summary>
    private AnimationType GetAnimationInfo(Direction pushDirection, Direction FacingDirection)
    {

        switch (pushDirection)
        {
            case Direction.Up:
                switch (FacingDirection)
                {
                    case Direction.Up:
                        return AnimationType.MoveForward;
                    case Direction.Down:
                        return AnimationType.MoveBackward;
                    case Direction.Right:
                        return AnimationType.MoveRight;
                    case Direction.Left:
                        return AnimationType.MoveLeft;
                }
                break;
            case Direction.Down:
                switch (FacingDirection)
                {
                    case Direction.Up:
                        return AnimationType.MoveBackward;
                    case Direction.Down:
                        return AnimationType.MoveForward;
                    case Direction.Right:
                        return AnimationType.MoveLeft;
                    case Direction.Left:
                        return AnimationType.MoveRight;
                }
                break;
            case Direction.Right:
                switch (FacingDirection)
                {
                    case Direction.Up:
                        return AnimationType.MoveLeft;
                    case Direction.Down:
                        return AnimationType.MoveRight;
                    case Direction.Right:
                        return AnimationType.MoveForward;
                    case Direction.Left:
                        return AnimationType.MoveBackward;              
                }
                break;
            case Direction.Left:
                switch (FacingDirection)
                {
                    case Direction.Up:
                        return AnimationType.MoveRight;
                    case Direction.Down:
                        return AnimationType.MoveLeft;
                    case Direction.Right:
                        return AnimationType.MoveBackward;
                    case Direction.Left:
                        return AnimationType.MoveForward;
                }
                break;
        }
        // Also reached when the facing is unhandled, because each inner switch breaks out to this
        // point.
        throw new ArgumentException("Direction was not defined.", "pushDirection");
    }
}
