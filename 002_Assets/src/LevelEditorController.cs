using Newtonsoft.Json;
using Radiant.Boxes;
using Radiant.Core;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Controls the lvel editor.
/// </summary>
public class LevelEditorController : MonoBehaviour
{
    public const int DEFAULT_BOARD_WIDTH = 3;
    public const int DEFAULT_BOARD_HEIGHT = 3;
    /// <summary>
    /// Gets or sets the layout group that contains all the tile manipulation tools.
    /// </summary>
    public LayoutGroup manipulatorPanel;
    /// <summary>
    /// Gets or sets a value indicating whether someone is currently in the level editor.
    /// </summary>
    public static bool IsInLevelEditor = false;
    /// <summary>
    /// Gets or sets the save panel to use for this level editor.
    /// </summary>
    public LevelEditorSavePanel SavePanel;
    /// <summary>
    /// Gets or sets the load panel to use for this level editor.
    /// </summary>
    public LevelEditorBoardLoader LoadPanel;
    /// <summary>
    /// Gets or sets the prefab to use for the line of sight enemy placer.
    /// </summary>
    public LevelEditorLineOfSigthtEnemyPlacer LOSEnemyPlacerPrefab;
    /// <summary>
    /// Gets or sets the prefab to use for places that section the sections of the level editor.
    /// </summary>
    public GameObject SeparatorPrefab;
    /// <summary>
    /// Gets or sets the tile manipulator (Part of the Tools panel) to use as a prefab for creating tile manipulators.
    /// </summary>
    public TileManipulator TileManipulatorPrefab;
    /// <summary>
    /// Gets or sets the list of environment selectors.
    /// </summary>
    public EnvironmentButton[] EnvironmentButtons;
    /// <summary>
    /// Gets or sets the reference to the oasis environment group.
    /// </summary>
    public GameObject OasisEnvironment;
    /// <summary>
    /// Gets or sets the reference to the forest environment group.
    /// </summary>
    public GameObject ForestEnvironment;
    /// <summary>
    /// Gets or sets the reference to the volcano environment group.
    /// </summary>
    public GameObject VolcanoEnvironment;

    private LevelEditorBoardSziePicker _sizePicker;
    private string _workingBoardSavePath;
    private ToggleGroup _toggleGroup;
    /// <summary>
    /// The history starts with an empty 0x0 board beneath the first real one, so Peek always has
    /// something and undoing the first change falls back to a blank board.
    /// </summary>
    private Stack<BoxesGameBoard> _boardHistory = new Stack<BoxesGameBoard>(new[] { new BoxesGameBoard(0, 0, false, false, null, null, null) });
    private readonly Stack<BoxesGameBoard> _boardRedoHistory = new Stack<BoxesGameBoard>();
    private Stack<LevelEditorOperation> _operationHistory = new Stack<LevelEditorOperation>();
    private readonly Stack<LevelEditorOperation> _operationRedoHistory = new Stack<LevelEditorOperation>();

    /// <summary>
    /// Gets a value indicating if mouse input is allowed.
    /// </summary>
    public bool AllowInteraction
    {
        get { return !SavePanel.gameObject.activeSelf && !LoadPanel.gameObject.activeSelf; }
    }

    /// <summary>
    /// Gets the height of the current board.
    /// </summary>
    public int Height
    {
        get { return CurrentBoard.BoardHeight; }
    }

    /// <summary>
    /// Gets the width of the current board.
    /// </summary>
    public int Width
    {
        get { return CurrentBoard.BoardWidth; }
    }

    /// <summary>
    /// Gets or sets the current board.
    /// </summary>
    public BoxesGameBoard CurrentBoard
    {
        // The current board is always the top of the history stack; every edit pushes a new board
        // rather than mutating this one.
        get { return _boardHistory.Peek(); }
        set
        {
            GameController.GameBoard = value;

            // Each board push is paired with one BoardChanged entry below, so undo and redo can
            // pop both stacks in step.
            _boardHistory.Push(value);
            MapToUnityBoard(value);

            _operationHistory.Push(LevelEditorOperation.BoardChanged);
            // A new edit discards any redo branch, matching the board redo stack cleared after the
            // save is queued.
            _operationRedoHistory.Clear();

            SaveSession();
            _boardRedoHistory.Clear();
        }
    }

    /// <summary>
    /// Gets or sets the current tile manipulator.
    /// </summary>
    public IManipulator CurrentManipulator { get; set; }

    // Use this for initialization
    void Start()
    {
        IsInLevelEditor = true;

        _toggleGroup = gameObject.AddComponent<ToggleGroup>();
        _sizePicker = FindObjectOfType<LevelEditorBoardSziePicker>();
        _workingBoardSavePath = Application.persistentDataPath + "/LevelEditor/WorkingBoard.json";

        LevelEditorSessionInfo loadInfo = LoadBoardFromLastSession();
        if (loadInfo != null)
        {
            // Stack enumeration yields newest first, so the saved list is reversed before
            // rebuilding; without it the oldest board would end up on top.
            _boardHistory = new Stack<BoxesGameBoard>((loadInfo.BoardHistory.Select(i => i.ToGameBoard())).Reverse());
            // The setter is bypassed here so restoring a session does not push an extra history
            // entry or save again.
            GameController.GameBoard = CurrentBoard;
            MapToUnityBoard(CurrentBoard);

            // Reversed for the same reason as the board history, keeping operations aligned with
            // their boards.
            _operationHistory = new Stack<LevelEditorOperation>(loadInfo.OperationHistory.Reverse());
            Camera.main.transform.position = loadInfo.CameraPosition;
        }
        else
        {
            // Going through the setter pushes the default board above the initial empty one and
            // writes a first session file.
            CurrentBoard = new BoxesGameBoard(DEFAULT_BOARD_WIDTH, DEFAULT_BOARD_HEIGHT, false, false, null, null, null);
        }

        // Runs after the board is set because it redraws CurrentBoard for the chosen environment.
        EnvironmentChange();

        StartCoroutine(LoadTools());
    }

    private IEnumerator LoadTools()
    {
        GameObject separator = Instantiate(SeparatorPrefab);
        separator.transform.SetParent(manipulatorPanel.transform);
        separator.GetComponentInChildren<Text>().text = "Tiles:";

        // Yielding a frame per entry spreads the instantiation of tool buttons across frames.
        yield return null;

        foreach (TileType tileType in Utils.EnumValues<TileType>())
        {
            // Obstructed tiles are never offered as a paint tool.
            if (tileType == TileType.Obstructed) continue;
            if (PrefabRegistry.ExistsPrefab(tileType))
            {
                TileManipulator manipulator = Instantiate(TileManipulatorPrefab);

                AddManipulator(manipulator);
                manipulator.Setup(tileType);
                if (tileType == TileType.WhiteTile)
                {
                    // WhiteTile tiles become the default tool, though its toggle stays off because
                    // AddManipulator clears it.
                    CurrentManipulator = manipulator;
                }
            }

            yield return null;
        }

        separator = Instantiate(SeparatorPrefab);
        separator.transform.SetParent(manipulatorPanel.transform);
        separator.GetComponentInChildren<Text>().text = "Board Objects:";

        foreach (BoardObjectType boardObjType in Utils.EnumValues<BoardObjectType>())
        {
            // None is kept even without a prefab so the designer has a tool that removes a board
            // object.
            if (PrefabRegistry.ExistsPrefab(boardObjType) || boardObjType == BoardObjectType.None)
            {
                if (boardObjType == BoardObjectType.LineOfSightEnemy)
                {
                    LevelEditorLineOfSigthtEnemyPlacer LOSPlacer = Instantiate(LOSEnemyPlacerPrefab);
                    AddManipulator(LOSPlacer);
                    LOSPlacer.Setup(boardObjType);
                }
                else
                {
                    TileManipulator manipulator = Instantiate(TileManipulatorPrefab);

                    AddManipulator(manipulator);
                    manipulator.Setup(boardObjType);
                }
            }

            yield return null;
        }
    }

    /// <summary>
    /// Loads the level represended by the given info into the level editor board.
    /// </summary>
    /// <param name="selectedLevel">The level to load into the editor.</param>
    public void LoadLevel(LevelInfo selectedLevel)
    {
        CurrentBoard = selectedLevel.GetGameBoard();
        SavePanel.SetLevel(selectedLevel);
    }

    /// <summary>
    /// Adds the specified manipulator to the list.
    /// </summary>
    /// <param name="manipulator"></param>
    public void AddManipulator(TileManipulator manipulator)
    {
        manipulator.transform.SetParent(manipulatorPanel.transform);

        Toggle toggle = manipulator.GetComponentInChildren<Toggle>();
        toggle.group = _toggleGroup;
        // Toggles start off; only a user check calls ManipulatorSelected, and unchecking is
        // ignored.
        toggle.isOn = false;
        toggle.onValueChanged.AddListener(delegate (bool isChecked)
        {
            if (isChecked)
                ManipulatorSelected(manipulator);
        });
    }

    /// <summary>
    /// Invoked when the mouse clicks on a tile.
    /// </summary>
    /// <param name="tile">The tile that was clicked on.</param>
    public void TileClick(Tile tile)
    {
        if (CurrentManipulator == null)
            return;

        TileChanges changes = CurrentManipulator.Manipulate(tile);

        // Copies are edited and a fresh board is built at the end, so earlier boards in the
        // history stay unchanged for undo.
        var boardObjects = CurrentBoard.BoardObjects.ToDictionary();
        var tiles = CurrentBoard.Tiles.ToDictionary();
        Location victoryLoc = null;
        if (changes.PlacingBoardObject)
        {
            // Only one hero may exist: placing it elsewhere removes the old hero first.
            if (changes.PlacingHero && CurrentBoard.ContainsHero &&
                CurrentBoard.HeroLocation != tile.Location)
            {
                boardObjects.Remove(CurrentBoard.HeroLocation);
            }
            // The goal moves only onto an in-bounds, non-death tile that differs from the current
            // goal; otherwise the old goal location is kept.
            if (changes.PlacingVictoryObject && CurrentBoard.VictoryLocation != tile.Location
                && CurrentBoard.WithinBoardBounds(tile.Location) && !BoxesGameBoard.IsDeathTile(tile.Type))
            {
                victoryLoc = tile.Location;
            }

            if (changes.BoardObject == null)
            {
                boardObjects.Remove(tile.Location);
            }
            else
            {
                // Objects are never placed on death tiles; returning here also skips the history
                // push, so the click leaves no undo entry.
                if (BoxesGameBoard.IsDeathTile(tile.Type))
                    return;

                boardObjects[tile.Location] = changes.BoardObject;

            }
        }
        else
        {
            tiles[tile.Location] = changes.TileType;
        }

        // Every click creates a history entry and a session save, even when nothing actually
        // changed.
        CurrentBoard = new BoxesGameBoard(Width, Height, false, false, victoryLoc ?? CurrentBoard.VictoryLocation, boardObjects, tiles);
    }

    /// <summary>
    /// Invoked when the enviroment changed.
    /// </summary>
    public void EnvironmentChange()
    {
        EnvironmentType type = EnvironmentButtons
            .Where(button => button.Toggle.isOn)
            .Select(button => button.EnvironmentType)
            .First();

        // All groups are hidden first so exactly one environment is shown.
        OasisEnvironment.SetActive(false);
        ForestEnvironment.SetActive(false);
        VolcanoEnvironment.SetActive(false);
        switch (type)
        {
            case EnvironmentType.Oasis:
                OasisEnvironment.SetActive(true);
                break;
            case EnvironmentType.Forest:
                ForestEnvironment.SetActive(true);
                break;
            case EnvironmentType.Volcano:
                VolcanoEnvironment.SetActive(true);
                break;
        }

        FindObjectOfType<EnvironmentController>().Type = type;

        MapToUnityBoard(CurrentBoard);
    }

    private void MapToUnityBoard(BoxesGameBoard state)
    {
        _sizePicker.DisplaySize(Width, Height);
        // Trails from earlier play are removed so they do not linger over the redrawn board.
        foreach (var heroTrail in FindObjectsOfType<HeroTrail>())
        {
            Destroy(heroTrail.gameObject);
        }

        UnityBoard.MapOntoUnityBoard(state);
    }

    public void SetBoardHeight(float height)
    {
        // The slider value is truncated, for example 4.7 becomes 4; tiles and objects are passed
        // through unchanged for the board to handle.
        CurrentBoard = new BoxesGameBoard(Width, (int)height, false, false, CurrentBoard.VictoryLocation, CurrentBoard.BoardObjects, CurrentBoard.Tiles);   
    }

    public void SetBoardWidth(float width)
    {
        CurrentBoard = new BoxesGameBoard((int)width, Height, false, false, CurrentBoard.VictoryLocation, CurrentBoard.BoardObjects, CurrentBoard.Tiles);    
    }

    public void ManipulatorSelected(IManipulator manipulator)
    {
        CurrentManipulator = manipulator;
    }

    public void SaveSession()
    {
        // Saving is deferred one frame; the closure reads the stacks at that time, so it captures
        // any changes made in between.
        StartCoroutine(Utils.WaitSingleFrame(() =>
        {
            LevelEditorSessionInfo savedInfo = new LevelEditorSessionInfo()
            {
                BoardHistory = _boardHistory.Select(board => new SavedGameBoard(board)),
                OperationHistory = _operationHistory,
                ToolBoxSelection = new Dictionary<ToolboxComponentType, IEnumerable<Radiant.Boxes.Action.ActionType>>(),
                CameraPosition = Camera.main.transform.position
            };

            string jsonString = JsonConvert.SerializeObject(savedInfo);

            // Ensures the LevelEditor folder exists; everything before the last slash is the
            // directory.
            Directory.CreateDirectory(_workingBoardSavePath.Substring(0, _workingBoardSavePath.LastIndexOf("/")));
            using (StreamWriter outputFile = File.CreateText(_workingBoardSavePath))
            {
                outputFile.Write(jsonString);
            }
        }));
    }

    public LevelEditorSessionInfo LoadBoardFromLastSession()
    {
        try
        {
            if (File.Exists(_workingBoardSavePath))
            {
                string fileContents = File.ReadAllText(_workingBoardSavePath, Encoding.UTF8);
                return JsonConvert.DeserializeObject<LevelEditorSessionInfo>(fileContents);
            }
            else
            {
                return null;
            }
        }
        catch (Exception exception)
        {
            Debug.LogError(exception.ToString());
            // A missing or unreadable session file yields null, and Start then begins with a
            // default board.
            return null;
        }
    }

    private void Update()
    {
        // Keyboard and mouse edits are blocked while the save or load panel is open.
        if (!AllowInteraction)
            return;

        if (Input.GetKey(KeyCode.LeftControl))
        {
            if (Input.GetKeyUp(KeyCode.Z))
            {
                UndoAction();
            }
            if (Input.GetKeyUp(KeyCode.Y))
            {
                RedoAction();
            }
        }

        if (Input.GetMouseButtonDown(0))
        {
            Vector3 pos = Input.mousePosition;
            Ray ray = Camera.main.ScreenPointToRay(pos);
            RaycastHit hit;
            // The return value is ignored; hit stays default on a miss, so the collider check
            // covers it.
            Physics.Raycast(ray, out hit);
            if (hit.collider)
            {
                Tile tile;
                if (tile = hit.collider.GetComponent<Tile>())
                {
                    TileClick(tile);
                }
            }
        }
    }

    public void UndoAction()
    {
        // Undo can pop down to the initial 0x0 board, but the empty board itself is never removed
        // since it has no matching operation.
        if (_operationHistory.Count > 0)
        {
            LevelEditorOperation operation = _operationHistory.Pop();
            _operationRedoHistory.Push(operation);

            switch (operation)
            {
                case LevelEditorOperation.BoardChanged:
                    _boardRedoHistory.Push(_boardHistory.Pop());
                    // Undo and redo do not save the session or update GameController.GameBoard,
                    // unlike the setter.
                    MapToUnityBoard(CurrentBoard);
                    break;
                default:
                    break;
            }
        }
    }

    public void RedoAction()
    {
        if (_operationRedoHistory.Count > 0)
        {
            LevelEditorOperation operation = _operationRedoHistory.Pop();
            _operationHistory.Push(operation);

            switch (operation)
            {
                case LevelEditorOperation.BoardChanged:
                    _boardHistory.Push(_boardRedoHistory.Pop());
                    MapToUnityBoard(CurrentBoard);
                    break;
                default:
                    break;
            }
        }
    }

    public void ClearSession()
    {
        _boardHistory.Clear();
        _boardRedoHistory.Clear();
        _operationHistory.Clear();
        _operationRedoHistory.Clear();

        // Re-seeds the empty base board so the history invariant from the field initializer holds
        // again.
        _boardHistory.Push(new BoxesGameBoard(0, 0, false, false, null, null, null));
        CurrentBoard = new BoxesGameBoard(DEFAULT_BOARD_WIDTH, DEFAULT_BOARD_HEIGHT, false, false, null, null, null);
        MapToUnityBoard(CurrentBoard);
        SaveSession();
    }

    [Serializable]
    public struct EnvironmentButton
    {
        public Toggle Toggle;
        public EnvironmentType EnvironmentType;
    }
}
