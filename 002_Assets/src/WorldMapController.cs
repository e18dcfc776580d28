/*
 * Runs a scrollable world map of level buttons and a player character that hops between them.
 * Start sorts every LevelButton in the scene by LevelNumber, puts the character on the last played
 * level and centers the view; on a first visit in the Normal edition it pans from the green box
 * character to the player with scrolling locked until FirstRunDone. Choosing a level sets
 * _moveFrom and _moveTo, then MoveOnCurrentPath moves one level per iTween tween and calls itself
 * on completion until the two match. Progress is read from and written to PlayerStoredData.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class WorldMapController : MonoBehaviour
{

    /// <summary>
    /// Pause before the character hops from the last played level to the newly unlocked one.
    /// </summary>
    private const float WAIT_BEFORE_ANIMATE_CHARACTER = 0.5f;
    /// <summary>
    /// Cap, in seconds, on a whole multi-level move; SetSelectedLevel speeds up each hop to stay
    /// under it.
    /// </summary>
    private const float CHARACTER_MOVE_MAX_TIME = 0.5f;

    private const float FIRST_RUN_SCROLL_TIME = 2.5f;
    private const float FIRST_RUN_SCROLL_TIME_DELAY = 2.0f;

    /// <summary>
    /// Duration of one hop at normal animator speed, also used as the scroll duration in CenterOn.
    /// </summary>
    private const float CHARACTER_JUMP_ANIM_TIME = 0.28f;

    /// <summary>
    /// This and VerticalBound set how far past the 0 to 1 normalized range
    /// EnforceSrcollRectBoundaries lets each axis go.
    /// </summary>
    [Range(0f, 500f)]
    public float HorizontalBound;

    [Range(0f, 1f)]
    public float VerticalBound;

    public Text PatchCount;

    public RectTransform PlayerCharacter;
    public GameObject PlayerIdle;
    public GameObject PlayerJump;
    public Button PlayButton;

    public RectTransform GreenBoxCharacter;

    private int _unlockedLevel;
    public int UnLockedLevel
    {
        get { return _unlockedLevel; }
    }

    private LevelButton _selectedLevel;
    public LevelButton SelectedLevel
    {
        get { return _selectedLevel; }
    }

    /// <summary>
    /// Sorted by LevelNumber in Start; code indexes it with a level number minus one, so level
    /// numbers are expected to run 1, 2, 3 without gaps.
    /// </summary>
    private LevelButton[] _levelButtons;


    public StoryButton StoryEndButton;

    /// <summary>
    /// Level numbers of the current hop start and the final target; equal when idle, and
    /// MoveOnCurrentPath advances _moveFrom by one per hop.
    /// </summary>
    private int _moveFrom;
    private int _moveTo;
    private Animator _playerJumpAnimator;
    private ScrollRect _worldMapScrollRect;
    /// <summary>
    /// True only during the wait before the unlock hop; it blocks SetSelectedLevel and PlayCurrent.
    /// </summary>
    private bool IsAnimatingCharacter;


    public static bool OpenHourOfCodeCertificateWindow { get; set; }

    private void Awake()
    {
        _worldMapScrollRect = GetComponent<ScrollRect>();
        _playerJumpAnimator = PlayerJump.GetComponent<Animator>();
        _unlockedLevel = PlayerStoredData.GetUnlockedLevel();
    }

    void Start()
    {
        SoundManager.PlaySong (SoundManager.Song.WORLD_MAP);
        SoundManager.SetDefaultVolume ();

        _levelButtons = FindObjectsOfType<LevelButton>().OrderBy(element => element.LevelNumber).ToArray();
        InitWorldMap();

        if (GameController.GameEdition == GameEdition.Normal &&
            PlayerStoredData.IsFirstLookAtWorldMap())
        {
            // Locks user scrolling so the intro pan cannot be dragged; FirstRunDone unlocks it.
            _worldMapScrollRect.vertical = false;
            _worldMapScrollRect.horizontal = false;

            PlayButton.gameObject.SetActive(false);

            Vector2 greenGuyNormalizedPosition = Utils.GetCenterVectorForItem(_worldMapScrollRect, GreenBoxCharacter);
            Vector2 playerNormalizedPosition = Utils.GetCenterVectorForItem(_worldMapScrollRect, PlayerCharacter);

            // Snaps to the green box character, waits FIRST_RUN_SCROLL_TIME_DELAY seconds, then
            // tweens to the player over FIRST_RUN_SCROLL_TIME, calling UpdateScrollRectPosition
            // each update and FirstRunDone at the end.
            UpdateScrollRectPosition(greenGuyNormalizedPosition.y);
            StartCoroutine(Utils.Wait(FIRST_RUN_SCROLL_TIME_DELAY, () =>
            {
                iTween.ValueTo(gameObject, iTween.Hash(
                    "from", greenGuyNormalizedPosition.y,
                    "to", playerNormalizedPosition.y,
                    "time", FIRST_RUN_SCROLL_TIME,
                    "onupdate", "UpdateScrollRectPosition",
                    "onupdatetarget", gameObject,
                    "oncomplete", "FirstRunDone",
                    "oncompletetarget", gameObject
                    ));
            }));
        }

        if (OpenHourOfCodeCertificateWindow)
        {
            FindObjectOfType<HourOfCodeCertificateWindow>().OpenWindow();
            OpenHourOfCodeCertificateWindow = false;
        }

        // we only show the final level once it's completed
        // otherwise we show the green box character instead
        bool completedFinalLevel =
            PlayerStoredData.GetStarsForLevel(LevelManager.LevelCount) > 0;
        if (StoryEndButton)
        {
            StoryEndButton.gameObject.SetActive(completedFinalLevel);
        }

        if (GreenBoxCharacter)
        {
            GreenBoxCharacter.gameObject.SetActive(!completedFinalLevel);
        }
    }

    /// <summary>
    /// Called by name as the intro pan's iTween oncomplete callback, so renaming it breaks that
    /// callback; it also marks the intro as seen.
    /// </summary>
    public void FirstRunDone()
    {
        _worldMapScrollRect.vertical = true;
        _worldMapScrollRect.horizontal = true;

        PlayerStoredData.SetIsFirstLookAtWorldMap(false);
        PlayButton.gameObject.SetActive(true);
    }

    private void InitWorldMap()
    {

        if (_levelButtons.Length == 0)
        {
            Debug.Log("Levels could not be found in scene.");
        }
        else
        {
            //select the lastLevelPlayed
            bool haveAnimated = PlayerStoredData.HasSeenUnlockAnim();
            // Stored level numbers are 1-based: last played 3 gives index 2 and nextLevel 3, which
            // is the index of level 4.
            int selectedLevelIndex = PlayerStoredData.GetLastPlayedLevel() - 1;
            int nextLevel = selectedLevelIndex + 1;
            // The unlock hop plays once, and only when a button exists after the last played
            // level.
            if (!haveAnimated && nextLevel < _levelButtons.Length)
            {
                _selectedLevel = _levelButtons[selectedLevelIndex];
                IsAnimatingCharacter = true;
                // IsAnimatingCharacter is cleared before SetSelectedLevel, which would otherwise
                // return at once; the stored last played level then becomes nextLevel + 1, the
                // number of the level just selected.
                StartCoroutine(Utils.Wait(WAIT_BEFORE_ANIMATE_CHARACTER,() =>
                {
                    IsAnimatingCharacter = false;
                    SetSelectedLevel(_levelButtons[nextLevel]);
                    PlayerStoredData.SetHasSeenUnlockAnim(true);

                    PlayerStoredData.SetLastPlayedLevel(nextLevel + 1);
                }));
            }
            else
            {
                _selectedLevel = _levelButtons[selectedLevelIndex];
            }
            PlayerCharacter.transform.position = _selectedLevel.CharacterAnchor.position;

            //set the level manager on each level button
            foreach (var levelButton in _levelButtons)
            {
                levelButton.SetLevelManager(this);
            }

            if (!PlayerStoredData.IsFirstLookAtWorldMap())
            {
                //center the scroll area over the current level
                Vector2 newNormalPosition = Utils.GetCenterVectorForItem(_worldMapScrollRect, _selectedLevel.RectTransform);
                UpdateScrollRectPosition(newNormalPosition.y);
            }
        }
    }

    /// <summary>
    /// Scrolls vertically from the current position to the value that centers centerOnRect, over
    /// one hop's duration.
    /// </summary>
    public void CenterOn(RectTransform centerOnRect)
    {
        iTween.ValueTo(
            gameObject, 
            iTween.Hash(
                "from", _worldMapScrollRect.verticalNormalizedPosition,
                "to", Utils.GetCenterVectorForItem(_worldMapScrollRect, centerOnRect).y,
                "time", CHARACTER_JUMP_ANIM_TIME,
                "easetype", iTween.EaseType.easeInQuad,
                "onupdate", "UpdateScrollRectPosition",
                "onupdatetarget", gameObject
                )
            );
    }

    //animation update function
    public void UpdateScrollRectPosition(float newPos)
    {
        _worldMapScrollRect.verticalNormalizedPosition = newPos;
    }


    public void SetSelectedLevel(LevelButton level)
    {
        // Ignores new choices while a move chain is running or the unlock hop is pending, because
        // _moveFrom and _moveTo drive that chain.
        if (_moveFrom != _moveTo || IsAnimatingCharacter)
            return;

        //do the animations
        PlayerIdle.SetActive(false);
        PlayerJump.SetActive(true);

        _moveFrom = _selectedLevel.LevelNumber;
        _moveTo = level.LevelNumber;

        _selectedLevel.SetCurrentState(LevelStateType.unlocked);
        _selectedLevel = level;
        level.SetCurrentState(LevelStateType.selected);

        // Example: level 1 to 5 gives distance 4 and 1.12 s total, above 0.5, so the multiplier is
        // 0.28 / (0.5 / 4) = 2.24 and each hop lasts 0.125 s; a one-level move of 0.28 s keeps
        // multiplier 1.
        float levelDistance = Mathf.Abs(_moveFrom - _moveTo);
        float totalAnimationTime = levelDistance * CHARACTER_JUMP_ANIM_TIME;

        float speedMultiplier = 1;
        if (totalAnimationTime > CHARACTER_MOVE_MAX_TIME)
        {
            speedMultiplier = CHARACTER_JUMP_ANIM_TIME / (CHARACTER_MOVE_MAX_TIME / levelDistance);
        }
        _playerJumpAnimator.speed = speedMultiplier;

        CenterOn(_selectedLevel.RectTransform);
        // Starts the hop chain; each hop's completion calls MoveOnCurrentPath again with the same
        // time.
        MoveOnCurrentPath(CHARACTER_JUMP_ANIM_TIME / speedMultiplier);
    }

    public void MoveOnCurrentPath(float time)
    {
        // Chain end: the target is reached, or the chosen level was already the current one.
        if (_moveFrom == _moveTo)
        {
            PlayerJumpEnd();
            return;
        }

        _playerJumpAnimator.SetTrigger("Reset");
        //switch to jump

        int levelToMoveTo = _moveFrom + 1;
        if (_moveTo < _moveFrom)
        {
            levelToMoveTo = _moveFrom - 1;
        }

        Vector3[] path = GetPathToLevel(_moveFrom, levelToMoveTo);

        // Advanced before the tween starts, so the completion call plans the following hop.
        _moveFrom = levelToMoveTo;
        
        // With fewer than two points there is no path to follow, so the character tweens straight
        // to the selected level's anchor.
        if (path.Length >  1)
        {
            iTween.MoveTo(PlayerCharacter.gameObject, iTween.Hash(
                "path", path,
                "movetopath", false,
                "time", time,
                "islocal", true,
                "easetype", iTween.EaseType.easeInQuad,
                "oncomplete", "MoveOnCurrentPath",
                "oncompleteparams", time,
                "oncompletetarget", gameObject
                ));
        }
        else //if this is the last level we move directly on the level path
        {
            iTween.MoveTo(PlayerCharacter.gameObject, iTween.Hash(
                "position", _selectedLevel.CharacterAnchor.localPosition + _selectedLevel.transform.localPosition,
                "time", time,
                "islocal", true,
                "easetype", iTween.EaseType.easeInQuad,
                "oncomplete", "MoveOnCurrentPath",
                "oncompleteparams", time,
                "oncompletetarget", gameObject
                ));
        }
    }

    public void PlayerJumpEnd()
    {
        PlayerJump.SetActive(false);
        PlayerIdle.SetActive(true);
    }


    /// <summary>
    /// Going up, each level after from adds its waypoints then its anchor, e.g. 2 to 3 gives anchor
    /// 2, waypoints of 3, anchor 3; going down, 3 to 2 gives anchor 3, waypoints of 3 reversed,
    /// anchor 2, so the same waypoints are walked backwards. Equal levels log an error and return
    /// an empty array.
    /// </summary>
    public Vector3[] GetPathToLevel(int from, int to)
    {
        var path = new System.Collections.Generic.List<Vector3>();

        if (from == to)
        {
            Debug.LogError("Re-Selecting and already selected level?! The level should start instead!");
        }
        else if (to > from)
        {
            //-1 to get the index in array
            for (int i = from - 1; i < to; i++)
            {
                var level = _levelButtons[i];
                if (i >= from) //we want to go through some waypoints
                {
                    var levelWaypoints = GetWaypoints(level);
                    path.AddRange(levelWaypoints);
                }
                path.Add(level.transform.localPosition + level.CharacterAnchor.transform.localPosition);
            }
        }
        else //to < from
        {
            for (int i = from - 1; i >= to - 1; i--)
            {
                var level = _levelButtons[i];
                path.Add(level.transform.localPosition + level.CharacterAnchor.transform.localPosition);
                if (i > to - 1) //we want to go through some waypoints
                {
                    var levelWaypoints = GetWaypoints(level);
                    path.AddRange(levelWaypoints.Reverse());
                }
            }
        }

        return path.ToArray();
    }

    /// <summary>
    /// Returns the button's child Waypoint positions ordered by WaypointNumber, each offset by the
    /// button position raised by the anchor's y offset only; LINQ evaluates the sequence lazily.
    /// </summary>
    private System.Collections.Generic.IEnumerable<Vector3> GetWaypoints(LevelButton button)
    {
        var buttonPos = button.transform.localPosition;
        buttonPos.y += button.CharacterAnchor.localPosition.y;
        return
            button.GetComponentsInChildren<Waypoint>()
                .OrderBy(wayPoint => wayPoint.WaypointNumber)
                .Select(wayPoint => wayPoint.transform.localPosition + buttonPos);
    }

    public int GetLevelStars(int levelNum)
    {
        return PlayerStoredData.GetStarsForLevel(levelNum);
    }

    public void PlayCurrent()
    {
        if (IsAnimatingCharacter)
        {
            return;
        }

        _selectedLevel.LoadLevel();
    }

    /// <summary>
    /// Clamps each axis separately to -bound through 1 + bound, writing only when out of range;
    /// with VerticalBound 0.1 a y of 1.25 becomes 1.1 and 0.5 is left alone.
    /// </summary>
    public void EnforceSrcollRectBoundaries(Vector2 position)
    {
        if (_worldMapScrollRect == null)
            return;

        if (position.y > 1 + VerticalBound)
        {
            _worldMapScrollRect.verticalNormalizedPosition = 1 + VerticalBound;
        }
        else if (position.y < -VerticalBound)
        {
            _worldMapScrollRect.verticalNormalizedPosition = -VerticalBound;
        }


        if (position.x > 1 + HorizontalBound)
        {
            _worldMapScrollRect.horizontalNormalizedPosition = 1 + HorizontalBound;
        }
        else if (position.x < -HorizontalBound)
        {
            _worldMapScrollRect.horizontalNormalizedPosition = -HorizontalBound;
        }
    }
}
