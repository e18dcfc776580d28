/*
 * Base class for enemy views. It caches the child Animator in Awake and plays move animations
 * whose speed is stretched so the clip lasts exactly the given move time.
 */
using System;
using System.Linq;
using Radiant.Boxes;
using UnityEngine;
using Object = UnityEngine.Object;

public abstract class UnityEnemy<TEnemy> : AMovableObject<TEnemy>, IUnityEnemy where TEnemy : Enemy
{
    public AnimationClip[] animationClips;

    protected Animator characterAnimator;

    public override bool KillsHero
    {
        get
        {
            return true;
        }
    }

    protected virtual void Awake()
    {
        characterAnimator = gameObject.GetComponentInChildren<Animator>();
    }

    protected virtual void PlayMoveAnimation(string animationName, float moveTime)
    {
        // Names are compared ignoring case; First throws if no clip in animationClips matches.
        var animationClip = animationClips.First(i => i.name.Equals(animationName, StringComparison.OrdinalIgnoreCase));
        // Stretches the clip to fit the move, for example a 1 s clip over a 0.5 s move plays at
        // speed 2.
        characterAnimator.speed = animationClip.length / moveTime;
        characterAnimator.SetTrigger(animationName);
        // Speed goes back to normal once the move time has passed, so later animations play
        // unscaled.
        StartCoroutine(Utils.Wait(moveTime, () =>
            {
                characterAnimator.speed = 1.0f;
            }));
    }

    public abstract void KillHeroPhysical(UnityHero hero);
}
