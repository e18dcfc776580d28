/*
 * Sizes a line-of-sight enemy's vision effect to the number of tiles it covers and detects heroes
 * that walk into it. Setup must run first: it stores the parent enemy and its animator and
 * subscribes to board changes. Each board change recounts the covered tiles and the obscured
 * state, then resizes the vision at once, tweens it, or flags a deferred resize that a later
 * trigger from a board object carries out. After a resize, VisionResized feeds the length and
 * obscured state into the parent's idle animation. After game over, a hero touching the vision is
 * recorded as DyingHero, and the kill-particle methods later disintegrate it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Radiant.Boxes;
using Radiant.Core;
using UnityEngine;

public class LOSEnemyVision : MonoBehaviour
{
    private const float JUMP_KILL_DISINTEGRATE_DELAY = 0.5f;

    private const float RANGE_KILL_DISINTEGRATE_DELAY = 0.4f;
    
    private BoxesGameBoard _currentBoard;

    /// <summary>
    /// Set when the tile count or the obscured state changes without an immediate resize;
    /// ResizeVision clears it.
    /// </summary>
    private bool _needToResizeVision;

    /// <summary>
    /// reference to the Unity Enemy sharing this eyes
    /// </summary>
    private UnityLineOfSightEnemy _parent;

    private Animator _parentAnimator;

    /// <summary>
    /// keeps track of the last known vision length to prevent repeated animations
    /// </summary>
    private int _visionLength;

    /// <summary>
    /// try to determine if there is any peice that obscures the vision of the character
    /// (a peice that is on the path of the character)
    /// </summary>
    private bool _visionObscured;

    /// <summary>
    /// Found in Awake from fixed child paths; Awake throws if either path is missing.
    /// </summary>
    private GameObject _staticVision;

    private GameObject _killVision;
    public bool Showing { get; private set; }

    public bool IsDestroyed { get; set; }

    /// <summary>
    /// Object types that IsVisionObscured does not treat as blocking when they stand on a covered
    /// tile.
    /// </summary>
    private readonly IEnumerable<BoardObjectType> _nonObscuringObjects = 
        new[] { BoardObjectType.PlayerTrail };

    private Vector3 VisionScale { get { return transform.localScale; } set { transform.localScale = value; } }

    /// <summary>
    /// Keeps track of a hero that was seen by the enemy before the player completed the solution (a fail case). 
    /// This reference was added to support the death sequence that eliminates heroes who try to walk into the vision
    /// without resetting the board.
    /// </summary>
    public UnityHero DyingHero { get; set; }

    private void Awake()
    {
        _staticVision = transform.Find("LOS_EyeEffect/StaticEffect").gameObject;
        _killVision = transform.Find("LOS_EyeEffect/KillEffect").gameObject;
        _killVision.SetActive(false);
    }

    public void ParentIsMoving()
    {
        // Uses _currentBoard, so the board handler must have run, as it does in Setup. Only a
        // change in the tile count flags a resize, so a move that keeps the same count does
        // nothing.
        var visibleTiles = _currentBoard.AllEnemyCoveredTiles(_parent.BoardObject, _parent.Location);
        if(_visionLength != visibleTiles.Count)
        {
            _visionLength = visibleTiles.Count;
            _needToResizeVision = true;
        }
    }

    //This is being called by LineOfSightEnemy class
    public void Setup(int visionlength, UnityLineOfSightEnemy parent)
    {
        // The handler is subscribed before it is called once with the current board. That call
        // overwrites visionlength with the real count and sets the obscured state before the final
        // snapped resize.
        Showing = true;
        _parent = parent;
        _parentAnimator = parent.GetComponentInChildren<Animator>();
        _visionLength = visionlength;
        GameController.OnGameBoardChanged += OnGameStateChanged;
        OnGameStateChanged(GameController.GameBoard);
        ResizeVision(true);
    }

    public void Hide()
    {
        Showing = false;
        _staticVision.SetActive(false);
        // Disabling the collider stops the hidden vision from raising trigger events; Show turns
        // it back on.
        _staticVision.GetComponent<Collider>().enabled = false;
    }

    public void InAirBurstVisionHide()
    {
        _staticVision.SetActive(false);
        _killVision.SetActive(false);
    }

    public void InAirBurstVisionShow()
    {
        _staticVision.SetActive(true);
        _killVision.SetActive(true);
    }

    public void KillVisionHide()
    {
        _killVision.SetActive(false);
    }

    public void KillVisionShow()
    {
        _killVision.SetActive(true);
    }

    public void RangeKillStartParticles() {
        _parent.KillAudioSource.PlayOneShot(_parent.RangeKillClip);

        // If no hero has been recorded, only the kill sound plays.
        if (DyingHero != null) {
            DyingHero.Disintegrate(RANGE_KILL_DISINTEGRATE_DELAY);
        }
    }

    public void JumpKillStartParticles() {
        _parent.KillAudioSource.PlayOneShot(_parent.JumpKillClip);

        if (DyingHero != null) {
            DyingHero.Disintegrate(JUMP_KILL_DISINTEGRATE_DELAY);
        }
    }

    public void Show()
    {
        Showing = true;
        _staticVision.SetActive(true);
        _staticVision.GetComponent<Collider>().enabled = true;
    }

    private bool IsVisionObscured(HashSet<Radiant.Core.Location> tilesCovered, BoxesGameBoard board)
    {
        var enemy = _parent.BoardObject;
        // Covering fewer tiles than the enemy's full VisionLength counts as obscured, for example
        // 3 of 5. With the full length, any covered tile holding an object whose type is not in
        // _nonObscuringObjects also obscures it.
        if (tilesCovered.Count != enemy.VisionLength)
        {
            return true;
        }

        var boardObjects = board.BoardObjects;
        foreach (var tileCovered in tilesCovered)
        {
            if (boardObjects.Contains(tileCovered))
            {
                var objectOnTile = boardObjects[tileCovered];
                bool doesObscure = !_nonObscuringObjects.Contains(objectOnTile.Type);
                if (doesObscure)
                {
                    return true;
                }
            }
        }
        return false;
    }

    private void OnDestroy()
    {
        GameController.OnGameBoardChanged -= OnGameStateChanged;
    }

    private void OnGameStateChanged(BoxesGameBoard updatedBoard)
    {
        // Once flagged as destroyed, board changes are ignored entirely.
        if (IsDestroyed) return;

        _currentBoard = updatedBoard;
        var tilesCovered = updatedBoard.AllEnemyCoveredTiles(_parent.BoardObject, _parent.Location);
        
        // The live board snaps the vision at once. For any other board, a change of exactly one
        // tile while already obscured tweens immediately, for example 4 to 3. A larger change, for
        // example 5 to 2, or any change while clear, only flags a deferred resize.
        if (updatedBoard.Equals(GameController.GameBoard))
        {
            _visionLength = tilesCovered.Count;
            _visionObscured = IsVisionObscured(tilesCovered, updatedBoard);
            ResizeVision(true);
        }
        else if (_visionLength != tilesCovered.Count)
        {
            var diff = Math.Abs(tilesCovered.Count - _visionLength);
            bool isSmallDiff = diff == 1;

            _visionLength = tilesCovered.Count;
            if (_visionObscured && isSmallDiff)
            {
                ResizeVision(false);
                // Returning here skips the obscured recheck below, so _visionObscured keeps its
                // old value for this board.
                return;
            }
            else
            {
                _needToResizeVision = true;
            }
        }

        // After the live-board path the recheck gives the value just computed, so it never flags a
        // resize there.
        var wasVisionObscured = _visionObscured;
        _visionObscured = IsVisionObscured(tilesCovered, updatedBoard);
        if (wasVisionObscured != _visionObscured)
        {
            _needToResizeVision = true;
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        OnVisionTrigger(other);
    }

    private void OnTriggerExit(Collider other)
    {
        OnVisionTrigger(other);
    }

    private void OnVisionTrigger(Collider other)
    {
        // The hero may be above or below the collider that touched the vision, so both directions
        // are searched.
        var hero = other.GetComponentInParent<UnityHero>() ?? other.GetComponentInChildren<UnityHero>();

        // A non-hero board object crossing the vision edge applies a pending resize, snapped, and
        // skips the hero check.
        if (hero == null && _needToResizeVision && other.GetComponentInParent<UnityBoardObject>())
        {
            ResizeVision(true);
            return;
        }

        // On either enter or exit after game over, a hero is recorded at most once.
        // HasBeenSeenByEnemy stops later crossings from restarting the kill.
        bool isGameOver = _currentBoard != null && _currentBoard.IsGameOver;
        if (isGameOver && hero && !hero.HasBeenSeenByEnemy)
        {
            hero.HasBeenSeenByEnemy = true;
            DyingHero = hero;
            _parent.HeroSteppedIntoVision();
        }
    }

    private void ResizeVision(bool snap)
    {
        if (snap)
        {
            // Z scale equals the tile count, for example 4 tiles gives z 4, while x and y are
            // kept.
            transform.localScale = new Vector3(transform.localScale.x, transform.localScale.y, _visionLength);
            VisionResized();
        }
        else
        {
            // Tweens the local z scale over 0.5 s. iTween calls VisionResized on this game object
            // when the tween completes.
            iTween.ScaleTo(gameObject, iTween.Hash(
                "local", true,
                "z", _visionLength,
                "time", 0.5f,
                "oncomplete", "VisionResized", 
                "oncompletetarget", gameObject,
                "easetype", iTween.EaseType.easeInOutCubic));
        }
        // Cleared at once, even while a tween is still running.
        _needToResizeVision = false;
    }

    public void VisionResized()
    {
        // Maps vision lengths 1 to 7 to IdleBlend. Short obscured vision blends higher than short
        // clear vision, for example length 1 gives 0.55 when obscured and 0.2 when clear. Any
        // other length, including 0, keeps 1.
        const float begin = 1f;
        float visionBlend = begin;
        if (_visionObscured)
        {
            switch (_visionLength)
            {
                case 1:
                    visionBlend = 0.55f;
                    break;
                case 2:
                    visionBlend = 0.8f;
                    break;
                case 3:
                    visionBlend = 0.88f;
                    break;
                case 4:
                    visionBlend = 0.92f;
                    break;
                case 5:
                    visionBlend = 0.95f;
                    break;
                case 6:
                    visionBlend = 0.98f;
                    break;
                case 7:
                    visionBlend = 1f;
                    break;
            }
        }
        else
        {
            switch (_visionLength)
            {
                case 1:
                    visionBlend = 0.2f;
                    break;
                case 2:
                    visionBlend = 0.68f;
                    break;
                case 3:
                    visionBlend = 0.9f;
                    break;
                case 4:
                    visionBlend = 0.93f;
                    break;
                case 5:
                    visionBlend = 0.95f;
                    break;
                case 6:
                    visionBlend = 0.98f;
                    break;
                case 7:
                    visionBlend = 1f;
                    break;
            }
        }
        _parentAnimator.SetFloat("IdleBlend", visionBlend);
        // The enemy looks at a tile only while its vision is clear.
        _parentAnimator.SetBool("IdleLookAtTile", !_visionObscured);
    }
}
