/*
 * Plays back a run of an action tree that is computed in full before playback starts.
 * StartSimulation performs the tree on the board, records whether the final state wins, and starts
 * the Continue coroutine. Each move step sends the hero to a tile, and the next step waits until
 * OnTileEnter is called; a non-move step chains straight into the next Continue after
 * ConditionalWait. Each step raises the board and token events and changes which token is marked
 * as executing. StepNext and StepPrevious walk the same step list by index and redraw the board.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Radiant.Core.Actions;
using Radiant.Core.ActionTree;
using Radiant.Boxes;
using Radiant.Boxes.Action;
using Radiant.Core;
using UnityEngine;
using System.Linq;

public class SimulationController : MonoBehaviour
{
    public event Action<BoxesGameBoard> OnSimulationStepBoard;
    public event Action<AToken> OnSimulationStepToken;

    /// <summary>
    /// This is the pause before each step, and it is also added to the wait once no moves remain.
    /// </summary>
    [Range(0.2f, 2f)]
    public float SimulationWaitTime = 0.5f;
    [Range(0.1f, 2f)]
    public float MoveTime = 0.5f;
    /// <summary>
    /// Time to wait while a conditional decides
    /// </summary>
    [Range(0f, 2f)]
    public float ConditionalWait;
    /// <summary>
    /// Time to wait on the last tile visited
    /// </summary>
    [Range(0f, 2f)]
    public float WaitOnLastTile;

    /// <summary>
    /// This becomes true only when EndSimulation runs with wasInterrupted set; StartSimulation
    /// clears it.
    /// </summary>
    public bool UserInterrupted { get; private set; }
    public bool PauseSimulation { get; set; }
    public bool IsSimulating { get; internal set; }
    /// <summary>
    /// Static, so it is shared by every instance. It is set once a single move remains.
    /// </summary>
    public static bool IsLastStep { get; private set; }

    /// <summary>
    /// Holds every board state and action pair, computed before playback starts.
    /// </summary>
    private List<ActionTree<BoxesGameBoard, ABoxesAction>.StateActionPair> _executionSteps;
    private UnityHero _hero;
    /// <summary>
    /// Index of the next step Continue will take, so _stepIndex - 1 is the step just shown.
    /// </summary>
    private int _stepIndex;
    /// <summary>
    /// Counts moves not yet played; the run ends when it reaches zero.
    /// </summary>
    private int _moveStepsCount;
    private BoxesActionTree<AToken> _tree;
    private CameraController _cameraController;
    private Action _onDoneCallback;
    private AToken _currentToken;

    private void Awake()
    {
        _cameraController = FindObjectOfType<CameraController>();
    }

    public IEnumerator Continue(bool pauseInbetween = true)
    {
        // For a run with 3 moves, the count reaches 1 after two moves, which flags the last step.
        // After the third move it is 0, and the next Continue ends the run even if non-move steps
        // are left.
        if (_moveStepsCount == 1)
            IsLastStep = true;
        else if (_moveStepsCount == 0)
        {
            yield return new WaitForSeconds(WaitOnLastTile + SimulationWaitTime);
            EndSimulation(false);
            yield break;
        }

        if (pauseInbetween)
        {
            yield return new WaitForSeconds(SimulationWaitTime);
        }

        // Polls once per frame while paused.
        while (PauseSimulation)
        {
            yield return new WaitForEndOfFrame();
        }

        // Stops if EndSimulation ran during one of the waits above.
        if (!IsSimulating)
        {
            yield break;
        }

        // Ends the previous token's execution before the next step begins.
        if (_currentToken != null)
        {
            _currentToken.ExecutionEnds();
        }

// ReSharper disable InconsistentNaming
        if (_stepIndex == _executionSteps.Count)
        {
            // All steps are used, so wait on the last tile and then end normally.
            yield return new WaitForSeconds(WaitOnLastTile);
            EndSimulation(false);
            yield break;
        }
        // Post-increment takes this step first and then advances the index; CheckCurrentCondition
        // relies on this.
        var next = _executionSteps[_stepIndex++]; //step to next move

        // Copies the event to a local variable, so a handler removed after the null check is not
        // invoked as null.
        var boardCallback = OnSimulationStepBoard;
        if (boardCallback != null)
            boardCallback(next.GameBoard);

        // An action with no token in the map leaves _currentToken unchanged and raises no token
        // event.
        if (_tree.ActionToTokenMap.ContainsKey(next.Action))
        {
            _currentToken = _tree.ActionToTokenMap[next.Action];
            _currentToken.ExecutionStarts();

            var tokenCallback = OnSimulationStepToken;
            if (tokenCallback != null)
                tokenCallback(_currentToken);
        }

        //if move action, move hero
        if (next.Action is MoveAction)
        {
            // After this move, the next Continue starts from OnTileEnter rather than from here.
            _moveStepsCount--;
            Direction _direction = ActionTypeToDirection(next.Action.Type);
            Location _newLocation = next.GameBoard.HeroLocation;
            _hero.MoveToTile(_newLocation, _direction, MoveTime); // MoveTime can be changed in the editor
        }
        else
        {
            //if not, continue simulation as soon as possible.
            yield return new WaitForSeconds(ConditionalWait);
            // Passes false so that only ConditionalWait separates this step from the next.
            StartCoroutine(Continue(false));
        }
// ReSharper restore InconsistentNaming
    }

    /// <summary>
    /// Has no effect once UserInterrupted is true. The done callback runs while IsSimulating is
    /// still true.
    /// </summary>
    public void EndSimulation(bool wasInterrupted)
    {
        if (!UserInterrupted)
        {
            if (_currentToken != null)
            {
                _currentToken.ExecutionEnds();
            }
            UserInterrupted = wasInterrupted;
            if (_cameraController)
            {
                _cameraController.StopPlayMode();
            }
            var doneCallback = _onDoneCallback;
            if (doneCallback != null)
                doneCallback();
            IsSimulating = false;
        }
    }

    public void OnTileEnter()
    {
        // Tile entries outside a run do not advance any step.
        if (IsSimulating)
        {
            StartCoroutine(Continue());
        }
    }

    public void StartSimulation(BoxesActionTree<AToken> actionTree, BoxesGameBoard board, Action onDoneCallback)
    {
        // Both checks throw before any state is changed.
        if (board == null)
        {
            throw new ArgumentNullException("board");
        }
        if (actionTree == null)
        {
            throw new ArgumentNullException("actionTree");
        }

        IsSimulating = true;
        _tree = actionTree;

        _executionSteps = actionTree.Perform(board).ToList(); //perform actionTree on board
        // Counts only MoveAction steps, because Continue uses moves to decide when the run ends.
        _moveStepsCount = _executionSteps.Count(i => i.Action is MoveAction);
        _stepIndex = 0;
        _onDoneCallback = onDoneCallback;

        // An empty step list makes Last throw InvalidOperationException.
        var lastBoardState = _executionSteps.Last().GameBoard;
        IsLastStep = false;
        //Set win condition in the game controller.
        GameController.IsCorrectSolution = BoxesActionTree.InVictoryState(lastBoardState);

        // The trail is cleared and starts again at the hero's starting tile.
        UnityBoard.ClearTrail();

        var tile = UnityBoard.AllTiles[board.HeroLocation];
        tile.SpawnTrail();

        _hero = tile.GetComponentInChildren<UnityHero>();
        //Zoom into the hero
        if (_cameraController)
        {
            _cameraController.StartPlayMode(_hero.transform);
        }

        StartCoroutine(Continue());
        UserInterrupted = false;
    }

    /// <summary>
    /// The mapping is rotated by a quarter turn; for example, MoveWest gives North. Other action
    /// types log a message and give Stop.
    /// </summary>
    private static Direction ActionTypeToDirection(ActionType moveAction)
    {
        switch (moveAction)
        {
            case ActionType.MoveWest:
                return Direction.North;
            case ActionType.MoveNorth:
                return Direction.East;
            case ActionType.MoveEast:
                return Direction.South;
            case ActionType.MoveSouth:
                return Direction.West;
            default:
                Debug.Log("Could not convert move action to direction.");
                return Direction.Stop;
        }
    }

    public bool CheckCurrentCondition()
    {
        // Reads the step most recently taken by Continue. Its action must be conditional, or the
        // cast gives null.
        ActionTree<BoxesGameBoard, ABoxesAction>.StateActionPair currentBoardState = _executionSteps[_stepIndex - 1];
        var cond = currentBoardState.Action as IConditionalAction<BoxesGameBoard, BoxesConditional>;
        return cond.Condition.CheckCondition(currentBoardState.GameBoard);
    }

    public AToken StepNext()
    {
        // Advances before reading, so the board shown is the one after the step at the old index.
        _stepIndex++;
        ActionTree<BoxesGameBoard, ABoxesAction>.StateActionPair currentBoardState = _executionSteps[_stepIndex];
        UnityBoard.MapOntoUnityBoard(currentBoardState.GameBoard);
        return _tree.ActionToTokenMap[currentBoardState.Action];
    }

    public AToken StepPrevious()
    {
        _stepIndex--;
        ActionTree<BoxesGameBoard, ABoxesAction>.StateActionPair currentBoardState = _executionSteps[_stepIndex];
        UnityBoard.MapOntoUnityBoard(currentBoardState.GameBoard);
        return _tree.ActionToTokenMap[currentBoardState.Action];
    }
}
