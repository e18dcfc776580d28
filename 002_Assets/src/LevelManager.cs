using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Radiant.Boxes;
using Radiant.Boxes.Parser;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Level names and environments are loaded from Resources under a folder chosen by the game
/// edition.
/// </summary>
public static class LevelManager
{
    public const string GENERATED_BOARDS_RESOURCE_PATH = "GeneratedLevels/";
    public const string GAME_LEVEL_LIST_FILE = "GameLevelList";
    public const string ENVIRONMENT_LIST_FILE = "EnvironmentList";
    public const int MAX_ENVIRONMENT_BOARD_WIDTH = 7;
    public const int MAX_ENVIRONMENT_BOARD_HEIGHT = 10;
    
    private static string[] _levelsNames;
    private static IEnumerable<LevelEnvironment> _levelEnvironments;
    /// <summary>
    /// This field is initialised before the static constructor body runs, so LoadLevelInfoFromFile
    /// can use it.
    /// </summary>
    private static string _boardsFolderPath = GENERATED_BOARDS_RESOURCE_PATH + GameController.GameEdition + "/";

    static LevelManager()
    {
        LoadLevelInfoFromFile();
    }

    /// <summary>
    /// Returns the Current Selected Level
    /// </summary>
    public static int CurrentLevelId
    {
        get;
        private set;
    }

    /// <summary>
    /// Set by SetLevel()
    /// </summary>
    public static LevelInfo CurrentLevelInfo { get; private set; }

    public static int LevelCount { get { return _levelsNames.Length; } }
    public static IEnumerable<LevelEnvironment> LevelEnvironments {
        get {
            if (_levelEnvironments == null) {
                var path = _boardsFolderPath + ENVIRONMENT_LIST_FILE;
                var jsonAsset = Resources.Load(path) as TextAsset;

                _levelEnvironments = JsonConvert.DeserializeObject<IEnumerable<LevelEnvironment>>(jsonAsset.text);
                // Sorted by descending StartLevel so GetEnvironmentForLevel can take the first
                // match.
                _levelEnvironments = _levelEnvironments.OrderByDescending(env => env.StartLevel).ToList();
            }

            return _levelEnvironments;
        }
    }

    public static IEnumerable<string> LevelsNames { get { return _levelsNames; } }

    private static void LoadLevelInfoFromFile()
    {
        var path = _boardsFolderPath + GAME_LEVEL_LIST_FILE;
        var jsonAsset = Resources.Load(path) as TextAsset;

        _levelsNames = JsonConvert.DeserializeObject<string[]>(jsonAsset.text);
    }

    /// <summary>
    /// The result is the environment with the highest StartLevel not above levelID; for StartLevels
    /// 1, 10 and 20, level 12 gives the one starting at 10. First throws if no environment starts
    /// at or below levelID.
    /// </summary>
    public static EnvironmentType GetEnvironmentForLevel(int levelID) {
        return LevelEnvironments
            .Where(env => env.StartLevel <= levelID)
            .Select(env => env.Environment)
            .First();
    }

    /// <summary>
    /// Get LevelInfo by <paramref name="levelID"/> without parsing.
    /// </summary>
    /// <param name="levelID">1 Based level ID</param>
    public static LevelInfo GetLevelInfo(int levelID)
    {
        // levelID is 1-based, so valid values run from 1 to LevelCount.
        if (levelID > LevelCount || levelID <= 0)
        {
            throw new ArgumentOutOfRangeException("levelID", levelID, "Level " + levelID + " does not exists.");
        }

        return GetLevelInfo(_levelsNames[levelID - 1]);
    }

    public static LevelInfo GetLevelInfo(string levelName)
    {
        return GetLevelInfoWithPath(_boardsFolderPath + levelName);
    }

    /// <summary>
    /// A missing asset is logged and returns null, while a parse error is logged and rethrown.
    /// </summary>
    private static LevelInfo GetLevelInfoWithPath(string path)
    {
        try
        {
            TextAsset jsonAsset = Resources.Load<TextAsset>(path);
            if (jsonAsset != null)
            {
                return JsonConvert.DeserializeObject<LevelInfo>(jsonAsset.text);
            }

            Debug.LogError("Cannot load level from file " + path);
            return null;
        }
        catch (Exception ex)
        {
            Debug.LogErrorFormat("Cannot load level from file {0}{1}{2}", path, Environment.NewLine, ex);
            throw;
        }
    }

    /// <summary>
    /// Load levelInfo and parse the gameboard of level [levelName]
    /// <remarks>It also sets <see cref="CurrentLevelId"/> to -1 automatically</remarks>
    /// </summary>
    public static BoxesGameBoard LoadLevel(string levelName)
    {
        LevelInfo levelInfo = GetLevelInfo(levelName);
        // -1 marks a level loaded by name, which has no place in the numbered progression.
        CurrentLevelId = -1;
        return SetLevel(levelInfo);
    }

    /// <summary>
    /// Load levelInfo and parse the gameboard of level [levelID]
    /// <remarks>It also sets <see cref="CurrentLevelId"/> to [levelID] automatically</remarks>
    /// </summary>
    public static BoxesGameBoard LoadLevel(int levelID)
    {
        LevelInfo levelInfo = GetLevelInfo(levelID);
        CurrentLevelId = levelID;

        // The last played level is recorded only for numbered levels.
        PlayerStoredData.SetLastPlayedLevel(CurrentLevelId);
        return SetLevel(levelInfo);
    }

    /// <summary>
    /// Set the passed level info to the manager and return the final parsed gameboard
    /// </summary>
    private static BoxesGameBoard SetLevel(LevelInfo levelInfo)
    {
        // The order matters: the board must be stored on GameController before the view is mapped
        // and the toolbox and token pool are set up.
        CurrentLevelInfo = levelInfo;

        var board = levelInfo.GetGameBoard();
        GameController.GameBoard = board;

        var boardRoot = UnityBoard.MapOntoUnityBoard(board);
        MoveBoardToCenter(boardRoot, board.BoardHeight, board.BoardWidth);
        TokenPoolManager.SetupPool(levelInfo.ToolBoxSetup);
        UIController.SetupToolbox(levelInfo.ToolBoxSetup);

        return board;
    }

    /// <summary>
    /// The board is centred in a 7-wide area, so a width of 5 gives an x offset of 1. Outside
    /// Forest the depth offset uses a height of 10, so a height of 6 gives 2.
    /// </summary>
    private static void MoveBoardToCenter(GameObject boardRoot, int boardHeight, int boardWidth) {
        var environmentStart = 0f;

        if (GameController.GameEdition == GameEdition.HourOfCode) {
            environmentStart = 1;
        } else if (EnvironmentController.CurrentEnvironment != EnvironmentType.Forest) {
            environmentStart = (MAX_ENVIRONMENT_BOARD_HEIGHT - boardHeight) / 2f;
        }
        
        boardRoot.transform.position = new Vector3((MAX_ENVIRONMENT_BOARD_WIDTH - boardWidth) / 2f, boardRoot.transform.position.y, environmentStart);
    }

    /// <summary>
    /// Call this method when you want to save the progress of the current level.
    /// </summary>
    /// <param name="numberOfStars">The number of stars gotten.</param>
    public static void SaveProgression(int numberOfStars)
    {
        // The stored stars only ever rise; replaying a level with fewer stars keeps the best
        // result.
        int previouslyGottenStars = PlayerStoredData.GetStarsForLevel(CurrentLevelId);
        
        if (previouslyGottenStars < numberOfStars)
        {
            PlayerStoredData.SetStars(CurrentLevelId, numberOfStars);
        }

        // The next level is unlocked only on the first completion, and only in the Normal edition.
        if (previouslyGottenStars == 0 && GameController.GameEdition == GameEdition.Normal)
        {
            PlayerStoredData.SetUnlockedLevel(CurrentLevelId + 1);   
        }

        PlayerStoredData.SetHasSeenUnlockAnim(false);
    }
}

/// <summary>
/// Implementation of a board object that is also movable.
/// 
/// This class is similar to that of <see cref="UnityBoardObject{TBoardObject}"/> but it exposes additional methods that can enable the
/// management of movable objects, like proper ways of handling collisions, bumps, movements, etc.
/// </summary>
/// <typeparam name="TBoardObject">The underlying model object that is represented by the view. This type
///     has to be a subclass of <see cref="ABoxesBoardObject"/></typeparam>
public abstract class AMovableObject<TBoardObject> : UnityBoardObject<TBoardObject>, IMovableObject
    where TBoardObject : ABoxesBoardObject
{
    public override bool IsMovable
    {
        get
        {
            return true;
        }
    }

    /// <summary>
    /// The entry point to how to move an object to a certain position and with a certain direction within the game board.
    /// You can pass movetime = 0 if you want instantaneous movements. The signature of this method is deliberately generic 
    /// since it exposes a way to call subclasses' method with different signatures.
    /// </summary>
    public void MoveToTile(Radiant.Core.Location location, Direction direction, float moveTime = 0)
    {
        var tile = UnityBoard.AllTiles[location];
        if (BoxesGameBoard.IsDeathTile(tile.Type))
        {
            MoveIntoDeathTrap(location, direction, moveTime);
            return;
        }
        
        var balloonPatch = tile.GetComponentInChildren<BalloonPatch>();
        if(balloonPatch)
        {
            balloonPatch.ObjectMovingUnderPatch(this);
        }

        var collidedObject = tile.OccupyingBoardObject();
        if (collidedObject)
        {
            if (collidedObject.IsMovable)
            {
                MoveIntoAnotherMovableObject(collidedObject as IMovableObject, location, direction, moveTime);
                return;
            }

            // After this warning the move still falls through to MoveIntoEmpty.
            Debug.LogWarning("Bumping into object that is not movable is not currently supported.");
        }

        MoveIntoEmpty(location, direction, moveTime);
    }

    /// <summary>
    /// To implement this method, colid movable objects with other movable objects on the board, for example heroes
    /// and enemies
    /// </summary>
    protected abstract void MoveIntoAnotherMovableObject(IMovableObject obj, Radiant.Core.Location location, Direction direction, float time);

	/// <summary>
	/// To implement with handling of moving object into empty space on board
	/// </summary>
    protected abstract void MoveIntoEmpty(Radiant.Core.Location location, Direction direction, float time);

    protected virtual void MoveIntoDeathTrap(Radiant.Core.Location location, Direction direction, float time)
    {
        EnvironmentController.DyingObject = this;
    }

    /// <summary>
    /// This returns the tile one step beyond B along the line from A to B; A at (1,1) and B at
    /// (2,1) gives (3,1).
    /// </summary>
    protected Radiant.Core.Location PushingToLocation(Radiant.Core.Location objACurrentLocation, Radiant.Core.Location objBCurrentLocation)
    {
        var xDiff = objBCurrentLocation.X - objACurrentLocation.X;
        var yDiff = objBCurrentLocation.Y - objACurrentLocation.Y;

        return new Radiant.Core.Location(objBCurrentLocation.X + xDiff, objBCurrentLocation.Y + yDiff);
    }

    /// <summary>
    /// Scales to zero after the delay, then calls DestroyBoardObject on this object through
    /// iTween's oncomplete.
    /// </summary>
    public void ShrinkAndDestroy(float startDelay, float duration) {
        iTween.ScaleTo(gameObject, iTween.Hash("x", 0, "y", 0, "z", 0,
            "time", duration, "delay", startDelay,
            "oncomplete", "DestroyBoardObject", "oncompletetarget", gameObject));
    }

    public void DestroyBoardObject() {
        Destroy(gameObject);
    }
}
