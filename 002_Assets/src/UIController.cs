/*
 * Acts as the scene's static hub for the coding UI. The first instance's Awake picks the aspect
 * ratio and form factor, keeps only the matching phone or tablet UI, and looks up scene objects by
 * tag or name into static properties. The static methods can then switch views, route canvas input
 * and start simulations without holding a reference. Canvas clicks go to OnCanvasClick subscribers
 * first and reach the environment only if none consumed them. Pressing play checks placements and
 * conditions before a simulation starts. OnDestroy of the registered instance clears most of the
 * statics.
 */
using Assets.Code.CanStoreToken;
using Assets.Code.Data;
using Assets.Code.Generics;
using Assets.Code.MetricToken;
using Assets.Code.OnStart;
using Assets.Code.Token;
using Assets.Code.Trapdoor.Paintable;
using Radiant.Boxes.Action;
using Radiant.Boxes.Condition;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIController : MonoBehaviour
{
    /// <summary>
    /// Diagonal threshold in inches. Smaller screens count as phones.
    /// </summary>
    private const int MAX_PHONE_SCREEN_SIZE = 7; // in inches, the screen WxH diagonal
    /// <summary>
    /// Every subscriber gets the same wasConsumed variable, and any one of them setting it true
    /// stops the click from reaching the environment.
    /// </summary>
    public delegate void OnCanvasClickCallback(ref bool wasConsumed);
    public static event OnCanvasClickCallback OnCanvasClick;

    private static UIController _instance = null;
    /// <summary>
    /// Phone tokens are drawn larger than tablet ones, and the dragging scales are 0.2 above the
    /// resting ones.
    /// </summary>
    private static readonly Dictionary<FormFactor, Vector3> TokenScales = new Dictionary<FormFactor, Vector3> { { FormFactor.Phone, new Vector3(1.2f, 1.2f, 1.2f) }, { FormFactor.Tablet, new Vector3(1f, 1f, 1f) } };
    private static readonly Dictionary<FormFactor, Vector3> TokenScalesWhileDragging = new Dictionary<FormFactor, Vector3> { { FormFactor.Phone, new Vector3(1.4f, 1.4f, 1.4f) }, { FormFactor.Tablet, new Vector3(1.2f, 1.2f, 1.2f) } };

    private static UIController Instance
    {
        get { return _instance; }
    }

    /// <summary>
    /// The setter is public and Awake fills this only while it is Unset, so a value set earlier
    /// stays across later Awake calls.
    /// </summary>
    public static FormFactor CurrentFormFactor { get; set; }
    public static AspectRatio AspectRatio { get; private set; }
    public static StarMetricController StarMetric { get; private set; }
    public static ToolBoxManager ToolBox { get; private set; }
    public static ResultContainer ResultContainer { get; private set; }
    public static OnStartToken OnStartToken { get; private set; }
    public static RectTransform CodeCanvas { get; private set; }
    public static DebugUIPanel DebugPanel { get; private set; }
    public static TrashBin TrashBin { get; private set; }
    public static IfTutorialManager ConditionalTutorial { get; private set; }
    public static RepeatTutorialManager RepeatTutorial { get; private set; }
    public static TutorialManager SimpleTutorialManager { get; set; }
    /// <summary>
    /// Only Phone and Tablet have entries, so CurrentFormFactor must be one of them for this
    /// lookup.
    /// </summary>
    public static Vector3 TokenScale { get { return TokenScales[CurrentFormFactor]; } }
	public static Vector3 TokenScaleWhileDragging { get { return TokenScalesWhileDragging[CurrentFormFactor]; } }
    public static ColorPicker ColorPicker { get; private set; }

    public static bool AllowCanvasClicks { get; set; }

    public static Rect CanvasScreenRect { get; private set; } // screen space rect of the canvas

    /// <summary>
    /// Collects level ids from the three tutorial managers that are present. The HashSet removes
    /// duplicates, and the result is empty if none is found.
    /// </summary>
    public static IEnumerable<int> TutorialLevelIds
    {
        get
        {
            var allTutorials = new HashSet<int>();
            if (SimpleTutorialManager != null)
            {
                foreach (TutorialInfo info in SimpleTutorialManager.TutorialInfos)
                {
                    allTutorials.Add(info.OnLevel);
                }
            }
            if (ConditionalTutorial != null)
            {
                allTutorials.Add(ConditionalTutorial.TutorialLevelId);
            }
            if (RepeatTutorial != null)
            {
                allTutorials.Add(RepeatTutorial.TutorialLevelId);
            }
            return allTutorials;
        }
    }

    public FormFactor SelectedFormFactor;
    public RectTransform TabletUI;
    public RectTransform PhoneUI;

    private static Animator _topRightCornerContainer;
    private static Animator _settingsButtonAnimator;
    private static Animator _codeViewAnimator;
    private static Animator _debugAnimator;
    private static Animator _playButtonAnimator;
    private static GameObject _canvasTouchInput;
    private static CameraController _cameraController;
    private static Animator _threeStarSlideInAnimator;

    void Awake()
    {
        // A second UIController returns here, leaving the first one registered. Its OnDestroy then
        // skips the cleanup.
        if (_instance != null)
        {
            return;
        }
        // For example, 1920x1080 has an aspect of about 1.78 and gives SixteenByNine, while
        // 1024x768 has 1.33 and gives FourToThree.
        AspectRatio = Camera.main.aspect >= 1.5f ? AspectRatio.SixteenByNine : AspectRatio.FourToThree;

        #region FormFactor management

        if (CurrentFormFactor == FormFactor.Unset) //If first time launching the app and ALWAYS
        {
            if (SelectedFormFactor == FormFactor.Auto) //Determine the form factor automatically unless user dictated something.
            {
                // The diagonal is in inches. For 1080x1920 at 480 dpi, sqrt(1166400 + 3686400) ≈
                // 2202.9 pixels, and 2202.9 / 480 ≈ 4.59, which is below 7, so Phone. If
                // Screen.dpi is 0 the float division gives infinity and the device counts as a
                // tablet.
                int w2 = Screen.width * Screen.width;
                int h2 = Screen.height * Screen.height;
                float diag = Mathf.Sqrt(w2 + h2) / Screen.dpi;
                CurrentFormFactor = diag < MAX_PHONE_SCREEN_SIZE ? FormFactor.Phone : FormFactor.Tablet;
            }
            else //or else use what user dictated
            {
                CurrentFormFactor = SelectedFormFactor;
            }
        }

        RectTransform selectedUi;
        if (CurrentFormFactor == FormFactor.Phone)
        {
            selectedUi = PhoneUI;
            Destroy(TabletUI.gameObject);
        }
        else
        {
            selectedUi = TabletUI;
            Destroy(PhoneUI.gameObject);
        }
        // The kept variant is activated, and CodeView is looked up under it specifically.
        selectedUi.gameObject.SetActive(true);

        #endregion FormFactor management

        _instance = this;
        AllowCanvasClicks = true;

        CodeCanvas = GameObject.FindWithTag("CodeCanvas").transform as RectTransform;
        _canvasTouchInput = GameObject.FindWithTag("CanvasTouchInput");
        _playButtonAnimator = GameObject.FindWithTag("PlayButton").GetComponent<Animator>();
        _topRightCornerContainer = GameObject.Find("TopRightCornerContainer").GetComponent<Animator>();
        _settingsButtonAnimator = GameObject.Find("SettingsContainer").GetComponent<Animator>();
        _codeViewAnimator = selectedUi.Find("CodeView").GetComponent<Animator>();
        _cameraController = GameObject.FindWithTag("CameraController").GetComponent<CameraController>();
        _threeStarSlideInAnimator = transform.Find("ThreeStarSlideInContainer").GetComponent<Animator>();

        // The canvas pixel rect is captured once here, not recomputed later.
        CanvasScreenRect = CodeCanvas.GetComponentInParent<Canvas>().pixelRect;

        StarMetric = GetComponent<StarMetricController>();
        
        ColorPicker = GameObject.FindWithTag("ColorPicker").GetComponent<ColorPicker>();
        DebugPanel = GameObject.FindWithTag("DebugUIPanel").GetComponent<DebugUIPanel>();
        _debugAnimator = DebugPanel.GetComponent<Animator>();
        ToolBox = GameObject.FindWithTag("ToolBoxManager").GetComponent<ToolBoxManager>();
        ResultContainer = GameObject.FindWithTag("ResultContainer").GetComponent<ResultContainer>();
        TrashBin = GameObject.FindWithTag("TrashBin").GetComponent<TrashBin>();
        ConditionalTutorial = FindObjectOfType<IfTutorialManager>();
        RepeatTutorial = FindObjectOfType<RepeatTutorialManager>();
        SimpleTutorialManager = FindObjectOfType<TutorialManager>();
    }

    void Start()
    {
        _cameraController.SetCanvasSize();
    }

    public static void ShowThreeStarSlideIn()
    {
        Instance.ShowThreeStarSlideInInternal();
    }

    /// <summary>
    /// The slide-in is shown only if the current level is not in TutorialLevelIds and is not the
    /// ForcedTutorialManager's level. Otherwise the container is destroyed at once. The container
    /// is cleared either by the first EventTrigger entry firing or when the slide-in animation's
    /// length has passed, whichever comes first. SetCanvasSize runs on every path.
    /// </summary>
    private void ShowThreeStarSlideInInternal()
    {
        //Don't show tutorials..
        if (!TutorialLevelIds.Contains(LevelManager.CurrentLevelId))
        {
            ForcedTutorialManager forceTutorial = FindObjectOfType<ForcedTutorialManager>();
            if (forceTutorial == null || !(forceTutorial.TutorialLevelId == LevelManager.CurrentLevelId))
            {
                _threeStarSlideInAnimator.SetTrigger("ShowInfo");
                var eventTrigger = _threeStarSlideInAnimator.GetComponentInChildren<EventTrigger>().triggers.First(); 
                eventTrigger.callback.AddListener(_ =>
                {
                    ClearOutStarMetricSlideInContainer();
                });
                StartCoroutine(Utils.Wait(StarMetric.SlideInAnimation.length, ClearOutStarMetricSlideInContainer));
            }
            else
            {
                Destroy(_threeStarSlideInAnimator.gameObject);
            }
        }
        else
        {
            Destroy(_threeStarSlideInAnimator.gameObject);
        }
        _cameraController.SetCanvasSize();
    }

    private void ClearOutStarMetricSlideInContainer()
    {
        Destroy(_threeStarSlideInAnimator.gameObject);
        // This stops every coroutine on this UIController, including the timed wait, so a click
        // does not leave a second clear pending.
        StopAllCoroutines();
    }

    /// <summary>
    /// With no subscribers the click goes straight to the environment.
    /// </summary>
    public static void CanvasClicked(PointerEventData eventData)
    {
        if (!AllowCanvasClicks)
        {
            return;
        }
        bool wasConsumed = false;
        if (OnCanvasClick != null)
        {
            OnCanvasClick(ref wasConsumed);
            if (!wasConsumed)
            {
                EnvironmentController.ClickInteraction(eventData);
            }
        }
        else
        {
            EnvironmentController.ClickInteraction(eventData);
        }
    }

    public static void CanvasDrag(PointerEventData eventData)
    {
        // The pointer delta is the screen-space movement since the previous drag event.
        _cameraController.TranslateCamera(eventData.delta);
    }

    public static void CanvasStopDrag()
    {
        _cameraController.StopDrag();
    }

    /// <summary>
    /// Reverses HideCodeView by resetting IsPlaying, the top-right corner flags and the settings
    /// button. It also stops debugging and turns canvas touch input back on.
    /// </summary>
    public static void DisplayCodeView()
    {
        _debugAnimator.SetTrigger("Show");
        _codeViewAnimator.SetBool("IsPlaying", false);
        ResultContainer.HideResult();
        _topRightCornerContainer.SetBool("UserWon", false);
        _topRightCornerContainer.SetBool("StopOnScreen", false);
        _settingsButtonAnimator.SetBool("OnScreen", true);
        DebugPanel.Disable();
        ShowPlayButton();
        DebugPanel.StopDebugging();
        _canvasTouchInput.SetActive(true);
    }

    public static void HideCodeView()
    {
        _codeViewAnimator.SetBool("IsPlaying", true);
        _canvasTouchInput.SetActive(false);
        _topRightCornerContainer.SetBool("StopOnScreen", true); 
        _settingsButtonAnimator.SetBool("OnScreen", false);
        HidePlayButton();
    }

    public static void PlaceOnStartOnCodeCanvas()
    {
        // The OnStart token is taken from the pool only once and then reused by later calls.
        if (OnStartToken == null)
        {
            OnStartToken = TokenPoolManager.GetToken<OnStartToken>(ActionType.OnStart);
            OnStartToken.gameObject.SetActive(true);
        }
        var onStartPositionTransform = CodeCanvas.Find("OnStartPosition");
        OnStartToken.transform.position = onStartPositionTransform.position;
        // Passing true keeps the world position just assigned while re-parenting under
        // OnStartPosition. The scale is then reset to the form-factor scale.
        OnStartToken.transform.SetParent(onStartPositionTransform, true);
        OnStartToken.transform.localScale = TokenScale;
        ShowPlayButton();
    }

    public static void ShowPlayButton()
    {
        _playButtonAnimator.SetBool("OnScreen", true);
    }

    public static void HidePlayButton()
    {
        _playButtonAnimator.SetBool("OnScreen", false);
    }

    /// <summary>
    /// Three checks come before a simulation. Nothing happens while any token is being dragged. The
    /// first empty always-open placement under OnStart is flagged and stops the call. Any
    /// two-branch token with an Unset condition sends the player to the color picker.
    /// </summary>
    public static void PlayButtonPressed()
    {
        // if any pivot is being dragged return here
        if (TokenPoolManager.AllTokens.Any(i => i.BeingDragged))
        {
            return;
        }
        Placement p =
            OnStartToken.GetComponentsInChildren<Placement>()
            .Where(placement => placement.IsAlwaysOpen && placement.TokenInPlacement == null)
            .FirstOrDefault();
        if (p != null)
        {
            p.IndicateEmpty();
            return;
        }
        // The query is deferred, so it is evaluated by Any and again when the color picker
        // enumerates it.
        var tokensMissingColorCondition =
            from a in OnStartToken.GetAllChildTokens()
                .Select(token => new { token, twoBranchToken = token as TwoBranchToken }) //Anonymous object of all tokens that are also TwoBranchToken
            where a.twoBranchToken != null && a.twoBranchToken.ConditionType == ConditionType.Unset
            select a.twoBranchToken;

        // If there are tokens missing a condition, handle those first
        if (tokensMissingColorCondition.Any())
        {
            FillMissingColorConditions(tokensMissingColorCondition);
        }
        else //Start simulation normally
        {
            GameController.StartSimulation(OnStartToken.GetActionTree());
        }
    }

    public static void ShowResults(int numberOfStars, int optimalTokenCount, int levelNumber)
    {
        DebugPanel.StopDebugging();
        // Show is reset before Hide is set so that a pending Show trigger cannot replay the panel
        // after it hides.
        _debugAnimator.ResetTrigger("Show");
        _debugAnimator.SetTrigger("Hide");
        ResultContainer.ShowResults(numberOfStars, optimalTokenCount, levelNumber);
        _topRightCornerContainer.SetBool("UserWon", true);
    }

    public static void StartDebug(SimulationController sim)
    {
        DebugPanel.SetupDebug(OnStartToken, sim);
    }

    public static void FillMissingColorConditions(IEnumerable<TwoBranchToken> tokensMissingColorCondition)
    {
        ColorPicker.FillMissingColorConditions(tokensMissingColorCondition);
    }

    public static void ShowColorPickerFor(IConditionalToken token)
    {
        // The previously selected token's glow is hidden before the new token replaces it.
        if (ColorPicker.SelectedToken != null)
        {
            ColorPicker.SelectedToken.HideGlow();
        }
        ColorPicker.Show();
        HidePlayButton();
        ColorPicker.SelectedToken = token;
    }

    public static void HideColorPicker()
    {
        // ColorPicker is null after OnDestroy, so this can be called safely from other objects'
        // teardown.
        if (ColorPicker != null)
        {
            ColorPicker.Hide();
        }
    }

    public static void SetupToolbox(Dictionary<ActionType, int> toolboxInfo)
    {
        ToolBox.Setup(toolboxInfo);
    }

    void OnDestroy()
    {
        // Only the registered instance clears the statics. A duplicate's destruction leaves them
        // pointing at the live UI.
        if (this != _instance)
        {
            return;
        }
        CodeCanvas = null;
        _playButtonAnimator = null;
        _topRightCornerContainer = null;
        _codeViewAnimator = null;
        _debugAnimator = null;
        _cameraController = null;
        ColorPicker = null;
        DebugPanel = null;
        ToolBox = null;
        ResultContainer = null;
        _instance = null;
    }
}
