/*
 * Runs one level scene. Awake registers the static instance and picks the level number. Start
 * loads the board (a named custom level or a numbered one), sets up tokens, stars and tutorials,
 * frames the camera on the hero and broadcasts the board. Static methods let the UI parse typed
 * code, start or stop the simulation, reset the level or leave. The completion callback passed to
 * SimulationController scores stars, saves progress and shows results on a win, and resets the
 * level otherwise. OnGameBoardChanged carries the start board and every simulation step's board to
 * any views listening.
 */
using System;
using System.Linq;
using Radiant.Boxes;
using Radiant.Boxes.Action;
using Radiant.Boxes.Parser;
using Radiant.Core;
using Radiant.Core.ActionTree;
using UnityEngine;
using UnityEngine.UI;

public class GameController : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and read through Instance.
    /// </summary>
    private static GameController s_instance;

    /// <summary>
    /// -1 means no choice from the level screen; 0 or above overrides levelSelected from the
    /// inspector.
    /// </summary>
    public static int LevelSelectedFromLevelScreen = -1;

    [Tooltip("Check to use custom level")]
    public bool useCustomLevel = false;

    /// <summary>
    /// True once a simulation in this scene ends in a win; Awake resets it.
    /// </summary>
    public static bool SimulatedAndWonLevel = false;

    [TextArea]
    public string customLevelName = string.Empty;

    public int levelSelected = 1;

    public AudioSource VictorySound;

    /// <summary>
    /// Fires with the start board, with each simulated step's board, and again on reset.
    /// </summary>
    public static event Action<BoxesGameBoard> OnGameBoardChanged;
    public static event Action OnSimulationStart;
    public static event Action OnSimulationEnds;

    #region Properties
    /// <summary>
    /// Logs an error, but still returns null, when used before Awake has run.
    /// </summary>
    private static GameController Instance
    {
        get
        {
            if (s_instance == null)
            {
                Debug.LogError("GameController called but not instantiated yet!");
            }
            return s_instance;
        }
    }

    /// <summary>
    /// Set by the static constructors of the edition marker classes.
    /// </summary>
    public static GameEdition GameEdition { get; set; }

    public static SimulationController SimulationController { get; private set; }

    public static BoxesGameBoard GameBoard { get; set; }

    public static bool IsCorrectSolution { get; set; }

    public static bool HasInstance { get; private set; }
    #endregion

    #region MonoBehavior methods

    void Awake()
    {
        if (s_instance != null)
        {
            Debug.LogError("Two GameControllers active at the same time?!");
        }

        s_instance = this;
        HasInstance = true;
        SimulatedAndWonLevel = false;

        SoundManager.SetDefaultVolume();

        // Applied in Awake so that Start loads the chosen level.
        if (LevelSelectedFromLevelScreen >= 0)
        {
            levelSelected = LevelSelectedFromLevelScreen;
        }

        // Expects a SimulationController on this same object; the static property keeps it for the
        // static API.
        SimulationController = GetComponent<SimulationController>();
    }

    void Start()
    {
        UIController.PlaceOnStartOnCodeCanvas();

        // A custom level skips analytics, the star setup and tutorials; only the numbered path
        // sets those up.
        if (useCustomLevel)
        {
            GameBoard = LevelManager.LoadLevel(customLevelName);
        }
        else
        {
            GameBoard = LevelManager.LoadLevel(levelSelected);

            EventManager.LevelStarts(levelSelected);
            // The token count needed for three stars comes from the token setup and is fed to the
            // star meter.
            int threeStarsPoints = UIController.OnStartToken.SetupForLevel(levelSelected);

            UIController.StarMetric.Setup(threeStarsPoints);
            var simpleTutorial = UIController.SimpleTutorialManager;
            // If a simple tutorial exists for this level, forced tutorials are set up only when it
            // calls back; otherwise they are set up straight away.
            if(simpleTutorial != null && simpleTutorial.TutorialInfos.Any(i => i.OnLevel == levelSelected))
            {
                simpleTutorial.SetupForLevel(levelSelected,SetupForceTutorials);
            }
            else
            {
                SetupForceTutorials();
            }
            UIController.ShowThreeStarSlideIn();
        }

        // Requires an object tagged CameraController. The camera is framed only after the board is
        // loaded, because it reads tile positions.
        CameraController cameraController = GameObject.FindWithTag("CameraController").GetComponent<CameraController>();

        UnityHero unityBoardHero = UnityBoard.AllTiles[GameBoard.HeroLocation].GetComponentInChildren<UnityHero>();

        cameraController.SetupBoardSize(GameBoard.BoardHeight, GameBoard.BoardWidth, unityBoardHero.transform.position);

        if (OnGameBoardChanged != null)
        {
            OnGameBoardChanged(GameBoard);
        }
    }

    /// <summary>
    /// Each tutorial sets itself up only when its level id matches the current level.
    /// </summary>
    private static void SetupForceTutorials()
    {
        var conditionalTutorial = UIController.ConditionalTutorial;
        if (conditionalTutorial != null)
        {
            bool tutorialIsLevel = conditionalTutorial.TutorialLevelId == LevelManager.CurrentLevelId;
            if (tutorialIsLevel)
            {
                conditionalTutorial.SetupForLevel();
            }
        }

        var repeatTutorial = UIController.RepeatTutorial;
        if (repeatTutorial != null)
        {
            bool tutorialIsLevel = repeatTutorial.TutorialLevelId == LevelManager.CurrentLevelId;
            if (tutorialIsLevel)
            {
                repeatTutorial.SetupForLevel();
            }
        }
    }

    /// <summary>
    /// Pausing the app ends the level for analytics, and resuming starts it again.
    /// </summary>
    public void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            EventManager.LevelEnds();
        }
        else
        {
            EventManager.LevelStarts(levelSelected);
        }
    }

    /// <summary>
    /// Tints the input field green when the text parses and starts the simulation, or tints it red
    /// and does nothing else.
    /// </summary>
    public static void StartSimulationWithCode(InputField textfield)
    {
        IActionTreeNode<BoxesGameBoard, ABoxesAction> parsedCode;
        if (BoxesParser.TryParseTree(textfield.text, out parsedCode))
        {
            textfield.GetComponent<Image>().color = Color.green;
            var actions = new BoxesActionTree<AToken>(parsedCode);
            StartSimulation(actions);
        }
        else
        {
            textfield.GetComponent<Image>().color = Color.red;
        }
    }

    /// <summary>
    /// Switches to simulation volume and the debug panel before handing off to the instance.
    /// </summary>
    public static void StartSimulation(BoxesActionTree<AToken> tree)
    {
        SoundManager.SetSimulationVolume();
        UIController.DebugPanel.Enable();
        Instance.StartSimulationImplementation(tree);
    }

    private void StartSimulationImplementation(BoxesActionTree<AToken> tree)
    {
        // A second start while one is running is ignored.
        if (SimulationController.IsSimulating)
        {
            Debug.LogWarning("Simulation Already started");
            return;
        }

        // Each step's board goes to the listeners of that moment. Removed first, so it is held once
        // however often the level is played.
        SimulationController.OnSimulationStepBoard -= SimulationStepBoard;
        SimulationController.OnSimulationStepBoard += SimulationStepBoard;

        // The lambda runs when the simulation finishes, whether by win, loss or interruption.
        SimulationController.StartSimulation(tree, GameBoard, () =>
        {
            EventManager.LevelEnds();

            // The score counts the size of the action tree, not the steps executed.
            int turns = tree.Size;
            int starsEarned = 0;
            if (IsCorrectSolution && !SimulationController.UserInterrupted)
            {
                VictorySound.Play();
                SimulatedAndWonLevel = true;
                var levelInfo = LevelManager.CurrentLevelInfo;

                // Example with optimal 5 and sub-optimal 7: a size of 5 gives 3 stars, 6 gives 2,
                // and 9 gives 1. A win always earns at least 1 star.
                starsEarned = 1;
                if (turns <= levelInfo.OptimalTokenCount)
                {
                    starsEarned = 3;
                }
                else if (turns <= levelInfo.SubOptimalTokenCount)
                {
                    starsEarned = 2;
                }

                // True when this level is not yet below the highest unlocked one, meaning it had
                // not been beaten before.
                var isFirstCompletion = PlayerStoredData.GetUnlockedLevel() <= levelSelected;
                if (isFirstCompletion)
                {
                    EventManager.LevelUnlocked(levelSelected, starsEarned, turns);
                }
                // Checked before SaveProgression writes the new stars, so the event fires only the
                // first time three stars are reached.
                if(starsEarned == 3 && PlayerStoredData.GetStarsForLevel(levelSelected) != 3)
                {
                    EventManager.ThreeStars(levelSelected, isFirstCompletion);
                }
                LevelManager.SaveProgression(starsEarned);

                UIController.ShowResults(starsEarned, levelInfo.OptimalTokenCount, levelSelected);
            }
            else
            {
                // A loss or user stop returns the board to its start state and reopens the code
                // view.
                ResetLevel();
                UIController.DisplayCodeView();
                UIController.PlaceOnStartOnCodeCanvas();
            }

            // Logged for both outcomes; a loss logs 0 stars.
            EventManager.LogSimulation(starsEarned, turns, levelSelected, SimulationController.UserInterrupted);
            if (OnSimulationEnds != null)
            {
                OnSimulationEnds();
            }
        });

        if (OnSimulationStart != null)
        {
            OnSimulationStart();
        }
        UIController.StartDebug(SimulationController);
        UIController.HideCodeView();
    }

    /// <summary>
    /// Forwards each step's board to the current OnGameBoardChanged listeners.
    /// </summary>
    private static void SimulationStepBoard(BoxesGameBoard board)
    {
        if (OnGameBoardChanged != null)
        {
            OnGameBoardChanged(board);
        }
    }

    public static void StopSimulation()
    {
        UIController.DebugPanel.Disable();
        SimulationController.EndSimulation(true); //A fim de desabilitar retorno ao veredicto(vitória/derrota)
        UIController.DisplayCodeView();
    }

    /// <summary>
    /// Broadcasts the stored start board, then rebuilds the Unity board from it, undoing what the
    /// simulation changed on screen.
    /// </summary>
    public static void ResetLevel()
    {
        EventManager.LevelStarts(Instance.levelSelected);
        SoundManager.SetDefaultVolume();

        if (OnGameBoardChanged != null)
        {
            OnGameBoardChanged(GameBoard);
        }
        UnityBoard.MapOntoUnityBoard(GameBoard);
        UIController.DisplayCodeView();
        UIController.PlaceOnStartOnCodeCanvas();
    }

    public static void ReplayLevel()
    {
        ResetLevel();
    }

    public static void BackToWorldMap()
    {
        EventManager.LevelEnds();
        SceneManager.LoadWorldMap();
    }

    public static void BackToMainMenu()
    {
        SceneManager.LoadMainMenu();
    }

    /// <summary>
    /// Ends the level for analytics and clears the board and its listeners, so the next scene
    /// starts with none.
    /// </summary>
    void OnDestroy()
    {
        EventManager.LevelEnds();
        GameBoard = null;
        OnGameBoardChanged = null;
        HasInstance = false;
    }

    #endregion MonoBehavior methods
}
