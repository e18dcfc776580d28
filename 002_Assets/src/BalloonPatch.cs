using System;
using System.Linq;
using Radiant.Boxes;
using UnityEngine;

/// <summary>
/// A goal patch that rises over an occupant and is collected when the hero finishes a correct
/// solution.
/// </summary>
public sealed class BalloonPatch : UnityBoardObject
{
    /// <summary>
    /// Sets the elevation time in seconds
    /// </summary>
    private const float ELEVATION_TIME = 1.7f;
    /// <summary>
    /// Sets the height of the elevation if the balloon patch is empty
    /// </summary>
    private const float ELEVATION_HEIGHT_ABOVE_GROUND = .0f;
    /// <summary>
    /// Sets the height of the elevation if the balloon patch is occupied
    /// </summary>
    private const float ELEVATION_HEIGHT_ABOVE_OBJECT = .65f;
    /// <summary>
    /// Sets the height of the elevation if the balloon patch is occupied and a LOS enemy is about to jump
    /// </summary>
    private const float ELEVATION_HEIGHT_WHEN_LOS_ENEMY_JUMPS = 1.9f;
    /// <summary>
    /// Sets the height of the elevation if the balloon patch is occupied and a static enemy is about to jump
    /// </summary>
    private const float ELEVATION_HEIGHT_WHEN_STATIC_ENEMY_JUMPS = 1.4f;

    
    private Transform _transform;
    private Animator _balloonPatchAnimator;
    private BoxesGameBoard _currentBoard;

    public bool AboutToBeCaptured { get; private set; }

    public override bool IsMovable
    {
        get
        {
            return false;
        }
    }

    public override bool KillsHero
    {
        get
        {
            return false;
        }
    }

    public override BoardObjectType Type
    {
        get
        {
            return BoardObjectType.Victory;
        }
    }

    private void Awake()
    {
	    if (GameController.GameEdition == GameEdition.Normal)
	    {
		    transform.Find("Patch").gameObject.SetActive(true);
	    }
	    else
	    {
		    transform.Find("Clock").gameObject.SetActive(true);
	    }
        
        _transform = transform;
        _balloonPatchAnimator = GetComponentInChildren<Animator>();
    }
	
	private void Start ()
    {
	    GameController.OnGameBoardChanged += GameController_OnGameBoardChanged;
	    CheckIfOccupied(GameController.GameBoard);
	}

	private void OnDestroy()
	{
        _currentBoard = null;
        GameController.OnGameBoardChanged -= GameController_OnGameBoardChanged;
	}

	private void GameController_OnGameBoardChanged(BoxesGameBoard board)
	{
        // Once capture has started, board changes must not move the patch again.
        if (AboutToBeCaptured) { return; }

        _currentBoard = board;
        CheckIfOccupied(board);
	}

    private void CheckIfOccupied(BoxesGameBoard board)
    {
        var boardHasAnObjectOnBalloonPatchTile = board.BoardObjects.Contains(board.VictoryLocation);
        if (boardHasAnObjectOnBalloonPatchTile)
        {
            SetElevation(ELEVATION_HEIGHT_ABOVE_OBJECT);
        }
        else
        {
            SetElevation(ELEVATION_HEIGHT_ABOVE_GROUND);
        }
    }

    private void SetElevation(float elevation)
    {
        var patchPosition = _transform.position;
        // A tween is started only when the height differs, so repeated board changes at the same
        // height start no new tween.
        if (patchPosition.y != elevation)
        {
            iTween.MoveTo(gameObject, new Vector3(patchPosition.x, elevation, patchPosition.z), ELEVATION_TIME);
        }
    }
    
    public void ObjectMovingUnderPatch(UnityBoardObject movingObject){
        var hero = movingObject as UnityHero;
		
        if(GameController.IsCorrectSolution && hero != null && SimulationController.IsLastStep)
        {
            var enemyCoveredTiles = _currentBoard.AllEnemyCoveredTiles();
            if (enemyCoveredTiles.Contains(_currentBoard.VictoryLocation)) { return; }

            AboutToBeCaptured = true;
            _currentBoard = null;
            GameController.OnGameBoardChanged -= GameController_OnGameBoardChanged;
            // After a 0.3 s wait the collect trigger fires, the victory animation plays, and the
            // patch is destroyed 1.5 s later.
            StartCoroutine(Utils.Wait(0.3f, () =>
            {
                _balloonPatchAnimator.SetTrigger("Collect");
                Destroy(gameObject, 1.5f);
                if (hero != null) {
                    hero.PlayVictoryAnimation(this);
                }
            }));
        }
        else
        {
            SetElevation(ELEVATION_HEIGHT_ABOVE_OBJECT);
        }
    }

    public void EnemyIsKillingHeroUnderPatch(IUnityEnemy enemy)
    {
        switch (enemy.Type)
        {
            case BoardObjectType.StaticEnemy:
                SetElevation(ELEVATION_HEIGHT_WHEN_STATIC_ENEMY_JUMPS);
                break;
            case BoardObjectType.LineOfSightEnemy:
                SetElevation(ELEVATION_HEIGHT_WHEN_LOS_ENEMY_JUMPS);
                break;
        }
    }
}
