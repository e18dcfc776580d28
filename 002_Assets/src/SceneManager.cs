using System.Collections;
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.CrashLog;

public class SceneManager : MonoBehaviour
{
    public const float LOADING_PANEL_ANIM_TIME = 0.6f;

    private Animator _leafAnimator;
    private Image    _raycastBlocker;

    public  bool     IsLoadingScene { get; private set; }

    private AsyncOperation _levelLoadOperation;

    //==========================================
    #region Singleton
    private static SceneManager s_instance = null;
    private static SceneManager Instance
    {
        get
        {
            if (s_instance == null)
            {
                GameObject temp = Instantiate(Resources.Load("SceneManager")) as GameObject;
                temp.name = "SceneManager";

                s_instance = temp.GetComponent<SceneManager>();
            }
            return s_instance;
        }
    }
    #endregion
    //==========================================

    //==========================================
    #region Unity Callbacks
    private void Awake()
    {
        if (s_instance == null)
        {
            s_instance = this;
            DontDestroyOnLoad(this);

            LanguageManager.Instance.ChangeLanguage(PlayerStoredData.GetLanguageCode(PlayerStoredData.GetLanguage()));

            #if !UNITY_EDITOR && (UNITY_ANDROID || UNITY_IPHONE)
            CrashReporting.Init(Application.cloudProjectId, string.Empty, string.Empty);
            #endif

            Screen.sleepTimeout = SleepTimeout.NeverSleep;
            Application.targetFrameRate = 30;
        }
        else if (this != s_instance)
        {
            Destroy(gameObject);
            return;
        }

        _leafAnimator = GetComponentInChildren<Animator>();
        _raycastBlocker = GetComponent<Image>();
        _raycastBlocker.enabled = false;
    }
    #endregion
    //==========================================

    //==========================================
    // Static wrappers
    public static void LoadMainMenu()
    {
        SoundManager.PlaySong(SoundManager.Song.MENU);
        Instance.LoadMainMenuImplementation();
    }
    public static void LoadStoryBeginning()
    {
        Instance.LoadStoryBeginningImplementation();
    }
    public static void LoadStoryEnd()
    {
        Instance.LoadStoryEndImplementation();
    }
    public static void LoadWorldMap()
    {
        if (GameController.GameEdition == GameEdition.HourOfCode)
        {
            if (LevelManager.CurrentLevelId == LevelManager.LevelCount &&
                GameController.SimulatedAndWonLevel &&
                Application.loadedLevelName.EndsWith("LevelScene") &&
                PlayerStoredData.GetStarsForLevel(LevelManager.LevelCount) > 0)
            {
                WorldMapController.OpenHourOfCodeCertificateWindow = true;
            }
            Instance.LoadWorldMapImplementation();
            return;
        }

        bool finishedLastLevel = PlayerStoredData.GetUnlockedLevel() == LevelManager.LevelCount + 1;

        if (!StoryManager.HasSeenStoryBeginning)
        {
            Instance.LoadStoryBeginningImplementation();
        }
        else if (finishedLastLevel && !StoryManager.HasSeenStoryEnd)
        {
            Instance.LoadStoryEndImplementation();
        }
        else
        {
            Instance.LoadWorldMapImplementation();
        }
    }
    public static void LoadEnvironment(EnvironmentType environment)
    {
        if (GameController.GameEdition == GameEdition.HourOfCode)
        {
            Instance.LoadHourOfCodeSceneImplementation();
        }
        else
        {
            Instance.LoadEnvironmentImplementation(environment);
        }            
    }

    //==========================================
    // Loader implementions
    private void LoadMainMenuImplementation()
    {
        if(GameController.GameEdition == GameEdition.HourOfCode)
        {
            StartCoroutine(_LoadLevelAsync("HourOfCodeMainMenu"));
        }
        else
        {
            StartCoroutine(_LoadLevelAsync("MainMenu"));
        }
    }
    private void LoadWorldMapImplementation()
    {
        if (GameController.GameEdition == GameEdition.HourOfCode)
        {
            StartCoroutine(_LoadLevelAsync("HourOfCodeWorldMap"));
        }
        else
        {
            StartCoroutine(_LoadLevelAsync("WorldMap"));
        }
    }
    private void LoadStoryBeginningImplementation()
    {
        StartCoroutine(_LoadLevelAsync("StoryBeginning"));
    }
    private void LoadStoryEndImplementation()
    {
        StartCoroutine(_LoadLevelAsync("StoryEnd"));
    }
    private void LoadEnvironmentImplementation(EnvironmentType environment)
    {
        StartCoroutine(_LoadLevelAsync(environment + "LevelScene"));
    }
    private void LoadHourOfCodeSceneImplementation()
    {
        StartCoroutine(_LoadLevelAsync("HourOfCodeLevelScene"));
    }

    //==========================================
    // Load Async code
    private IEnumerator _LoadLevelAsync(string sceneName)
    {
        if (IsLoadingScene)
        {
            yield break;
        }
        
        IsLoadingScene = true;
        ShowLoadingPanel();

        yield return new WaitForSeconds(LOADING_PANEL_ANIM_TIME);

        _levelLoadOperation = Application.LoadLevelAsync("Empty");

        // Let the scene activate as soon as it is loaded
        _levelLoadOperation.allowSceneActivation = true;

        // Wait for operation to complete
        yield return _levelLoadOperation;

        // Load the actual level
        _levelLoadOperation = Application.LoadLevelAsync(sceneName);
        _levelLoadOperation.allowSceneActivation = true;
        yield return _levelLoadOperation;

        // Ensure the language is corrct
        LanguageManager.Instance.ChangeLanguage(PlayerStoredData.GetLanguageCode(PlayerStoredData.GetLanguage()));

        yield return null;

        HideLoadingPanel();
        IsLoadingScene = false;
    }

    //==========================================
    // Controls to manually manage the loading screen
    public void ShowLoadingPanel()
    {
        _raycastBlocker.enabled = true;
        _leafAnimator.SetBool("ShowPanel", true);
    }
    public void HideLoadingPanel()
    {
        _raycastBlocker.enabled = false;
        _leafAnimator.SetBool("ShowPanel", false);
    }
}
