using System.Linq;
using Assets.Code;
using Radiant.Boxes.Action;
using Radiant.Boxes.Condition;
using SmartLocalization.Editor;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The level scenes (one per environment and the HourOfCode one) and the prefabs they use: the three token
/// prefabs of TokenPoolManager, the floating token counter, the death particles and the splashes, built as their
/// scene and prefab files would hold them. The board's tiles and objects come from Prefabs.
/// </summary>
static class SceneLevels
{
    private const float Width = 1024f;
    private const float Height = 768f;

    // Screen layout, left to right: the board view, the toolbox column under the trash bin, the code canvas. A
    // pointer left of the code canvas's left edge is the trash area.
    private const float BoardViewWidth = 540f;
    private const float ToolboxX = 600f;
    private const float CodeCanvasLeft = 670f;
    private const float CodeCanvasBottom = 20f;
    private const float CodeCanvasTop = 640f;
    private const float ColorPickerY = 540f;

    // Tokens: a block is TokenWidth by TokenHeight around its pivot (its centre); the block attached below another
    // sits one TokenHeight lower, at the pivot of the slot it hangs in. A branch's blocks are indented towards the
    // toolbox, so a block dragged from there nears the branch's slot before the slots of the blocks above it (which
    // would open and push the branch away).
    private const float TokenWidth = 200f;
    private const float TokenHeight = 60f;
    private const float BranchIndent = -40f;
    private const float BranchEndHeight = 40f;
    // The start block's centre: room on its left for two levels of branches.
    private const float StartX = CodeCanvasLeft + 60f + TokenWidth / 2;

    private static SimpleToken _simpleToken;
    private static TwoBranchToken _twoBranchToken;
    private static OnStartToken _onStartToken;
    private static FloatingTokenCounterText _floatingCounter;
    private static DeathTrapParticle _fallThroughParticles;
    private static DeathTrapParticle _collisionParticles;

    public static void Register()
    {
        using (Engine.PrefabScope())
        {
            _simpleToken = SimpleTokenPrefab();
            _twoBranchToken = TwoBranchTokenPrefab();
            _onStartToken = OnStartTokenPrefab();
            _floatingCounter = FloatingCounterPrefab();
            _fallThroughParticles = Particles("FallThroughParticles", false);
            _collisionParticles = Particles("CollisionParticles", false);
            PrefabRegistry.Register(InteractableWorldObjectType.InteractableWaterParticle, Particles("WaterSplash", true).gameObject);
            PrefabRegistry.Register(InteractableWorldObjectType.InteractableLavaParticle, Particles("LavaSplash", true).gameObject);
        }
        Engine.RegisterScene("OasisLevelScene", () => Level(EnvironmentType.Oasis, 1));
        Engine.RegisterScene("ForestLevelScene", () => Level(EnvironmentType.Forest, 4));
        Engine.RegisterScene("VolcanoLevelScene", () => Level(EnvironmentType.Volcano, 6));
        Engine.RegisterScene("HourOfCodeLevelScene", () => Level(EnvironmentType.Oasis, 1, true));
    }

    //==========================================
    // Token prefabs

    /// <summary>
    /// The parts every block has: the body image (the block's rect, what a tap hits), the label, the sounds, the top
    /// slot (hidden until the block lies loose on the canvas), the point held on the first drag, the trash cloud and
    /// the lock shown on preset blocks.
    /// </summary>
    private static T Token<T>(string name, float preferredHeight) where T : AToken
    {
        var go = Build.Ui(name, null, 0, 0, TokenWidth, TokenHeight);
        var body = go.Add<Image>();
        body.sprite = Art(name);
        go.Add<LayoutElement>().preferredHeight = preferredHeight;
        Label("Label", go, 0, 0, TokenWidth - 40, 40, null).gameObject.Add<LocalizedText>();

        var token = go.Add<T>();
        token.TokenTouchSound = go.Add<AudioSource>();
        token.TokenCombineSound = go.Add<AudioSource>();
        token.TokenDropSound = go.Add<AudioSource>();
        token.ColoredImages = new[] { body };

        Slot("TopPlacement", go, 0, TokenHeight, false, true).gameObject.SetActive(false);
        Build.Ui("GrapPoint", go, 0, 0, 10, 10);
        var cloud = Picture("TrashCloud", go, -TokenWidth / 2, 0, 60, 60);
        cloud.raycastTarget = false;
        // TrashCloud is internal to the game's assembly, so it is added by its type's name.
        cloud.gameObject.AddComponent(typeof(AToken).Assembly.GetType("TrashCloud"));
        cloud.transform.localScale = Vector3.zero;
        var lockImage = Picture("Lock", go, TokenWidth / 2 - 15, 0, 30, 30);
        lockImage.raycastTarget = false;
        lockImage.gameObject.SetActive(false);
        token.PreassembledLockImage = lockImage.rectTransform;
        return token;
    }

    /// <summary>
    /// A slot whose pivot is where the centre of the block it holds goes; closed it is a line, open it is as high
    /// as the tree that comes in.
    /// </summary>
    private static Placement Slot(string name, GameObject parent, float x, float y, bool alwaysOpen, bool top)
    {
        var go = Build.Ui(name, parent, x, y, TokenWidth, 0);
        var image = go.Add<Image>();
        image.sprite = Art("Placement");
        image.raycastTarget = false;
        go.Add<LayoutElement>().preferredHeight = 0;
        var placement = go.Add<Placement>();
        placement.IsAlwaysOpen = alwaysOpen;
        placement.IsTopPlacement = top;
        placement.EmptyPlacementIndicatorImage = Art("EmptyPlacement");
        return placement;
    }

    /// <summary>The move block: its arrow per move type, its selection glows and the slot below it.</summary>
    private static SimpleToken SimpleTokenPrefab()
    {
        var token = Token<SimpleToken>("SimpleToken", TokenHeight);
        SimpleParts(token);
        token.TokenColor = new Color(0.3f, 0.6f, 1f, 1f);
        token.TokenDesaturatedColor = new Color(0.6f, 0.7f, 0.8f, 1f);
        Slot("Placement", token.gameObject, 0, -TokenHeight, false, false);
        return token;
    }

    private static void SimpleParts(SimpleToken token)
    {
        var stretchable = Build.Ui("Stretchable", token.gameObject, 0, 0, TokenWidth, TokenHeight);
        Picture("Arrow", stretchable, -TokenWidth / 2 + 25, 0, 40, 40).raycastTarget = false;
        token.SelectionGlowImageBack = Glow("SelectionGlowBack", token.gameObject, 0, 0, TokenWidth + 10, TokenHeight + 10);
        token.SelectionGlowImageBottom = Glow("SelectionGlowBottom", token.gameObject, 0, -TokenHeight / 2, TokenWidth, 10);
        token.backgrounds = new[] { ActionType.MoveNorth, ActionType.MoveEast, ActionType.MoveSouth, ActionType.MoveWest }
            .Select(type => new SimpleToken.BackgroundImageInfo { ActionType = type, ArrowImage = Art("Arrow" + type) })
            .ToArray();
    }

    /// <summary>
    /// The If and RepeatUntil block: the header with its icon and colour picker, the indented inside slot (always
    /// open), the side bar the repeat scaler stretches, and the end bar with the outside slot below it.
    /// </summary>
    private static TwoBranchToken TwoBranchTokenPrefab()
    {
        var token = Token<TwoBranchToken>("TwoBranchToken", TokenHeight + BranchEndHeight);
        var go = token.gameObject;
        var icon = Picture("Icon", go, -TokenWidth / 2 + 25, 0, 40, 40);
        icon.sprite = Art("RepeatIcon");
        icon.raycastTarget = false;
        token.IfIcon = new TwoBranchToken.TokenIcon { IconComponent = icon, IconSprite = Art("IfIcon") };
        token.SelectionGlowBackgrounds = new[] { Glow("SelectionGlow", go, 0, 0, TokenWidth + 10, TokenHeight + 10) };
        token.IfTokenColor = new Color(1f, 0.6f, 0.2f, 1f);
        token.IfTokenDesaturatedColor = new Color(0.8f, 0.7f, 0.6f, 1f);
        token.RepeatTokenColor = new Color(0.6f, 0.3f, 0.9f, 1f);
        token.RepeatTokenDesaturatedColor = new Color(0.7f, 0.6f, 0.8f, 1f);

        var picker = Picture("ParameterPicker", go, TokenWidth / 2 - 35, 0, 50, 50).gameObject;
        picker.Add<Animator>();
        var parameter = picker.Add<TwoBranchTokenParameterPicker>();
        parameter.EmptyGlow = Art("EmptyGlow");
        var glow = Build.Ui("Glow", picker, TokenWidth / 2 - 35, 0, 60, 60);
        Glow("Clockwise", glow, TokenWidth / 2 - 35, 0, 60, 60);
        Glow("CounterClockwise", glow, TokenWidth / 2 - 35, 0, 60, 60);
        Glow("Background", glow, TokenWidth / 2 - 35, 0, 60, 60);
        var filler = Build.Ui("Filler", picker, TokenWidth / 2 - 35, 0, 40, 40);
        Glow("ColoredTileImage", filler, TokenWidth / 2 - 35, 0, 40, 40);

        var inner = Build.Ui("Token", go, 0, -TokenHeight, TokenWidth, TokenHeight);
        var branches = Build.Ui("BranchContainer", inner, 0, -TokenHeight, TokenWidth, TokenHeight);
        Slot("InsideBranchPlacement", branches, BranchIndent, -TokenHeight, true, false);
        var sideBar = Picture("SideBar", branches, TokenWidth / 2 + BranchIndent / 2, -TokenHeight, -BranchIndent, 80);
        sideBar.raycastTarget = false;
        branches.Add<RepeatScaler>().container = sideBar.rectTransform;
        float endY = -TokenHeight * 1.5f - BranchEndHeight / 2;
        var end = Picture("EndContainer", branches, 0, endY, TokenWidth, BranchEndHeight);
        end.raycastTarget = false;
        Slot("outsideBranchPlacement", end.gameObject, 0, endY - BranchEndHeight / 2 - TokenHeight / 2, false, false);
        return token;
    }

    /// <summary>
    /// The start block: a move block's parts with an always open slot below it, and the preset programs of the
    /// levels that have one (level 6 of the main game, level 2 of HourOfCode).
    /// </summary>
    private static OnStartToken OnStartTokenPrefab()
    {
        var token = Token<OnStartToken>("OnStartToken", TokenHeight);
        SimpleParts(token);
        token.TokenColor = new Color(0.3f, 0.8f, 0.3f, 1f);
        token.TokenDesaturatedColor = token.TokenColor;
        token.dragPointForTutorial = token.transform.Find("GrapPoint");
        Slot("Placement", token.gameObject, 0, -TokenHeight, true, false);
        token.PreassembledTokenTreesBoxIsland = new[]
        {
            new OnStartToken.TokenTreeInfo { Level = 6, ActionTreeCode = "MoveNorth" }
        };
        token.PreassembledTokenTreesHourOfCode = new[]
        {
            new OnStartToken.TokenTreeInfo { Level = 2, ActionTreeCode = "MoveWest MoveWest" }
        };
        return token;
    }

    /// <summary>The "+1" that floats up from the token count; its animation's event destroys it.</summary>
    private static FloatingTokenCounterText FloatingCounterPrefab()
    {
        var go = Build.Ui("FloatingTokenCounterText", null, 0, 0, 80, 40);
        go.Add<Animator>();
        ClipEvents.Add(go, new AnimationClip { name = "FloatingText", length = 1f }, null, false, (1f, "DoneFloating"));
        var text = Build.Ui("Text", go, 0, 0, 80, 40).Add<Text>();
        text.raycastTarget = false;
        return go.Add<FloatingTokenCounterText>();
    }

    /// <summary>
    /// A particle effect that switches itself off after one cycle; the splashes play as soon as they appear, the
    /// death particles when a trap fires.
    /// </summary>
    private static DeathTrapParticle Particles(string name, bool autoPlay)
    {
        var go = Build.Go(name);
        var particles = go.Add<DeathTrapParticle>();
        particles.TheParticleSystem = go.Add<ParticleSystem>();
        particles.ParticleSoundSource = go.Add<AudioSource>();
        particles.ParticleSoundSource.clip = Sound(name);
        particles.AutoPlay = autoPlay;
        return particles;
    }

    //==========================================
    // Level scene

    /// <summary>
    /// A level scene: the game controller (with the simulation), the token pool, the environment, the camera rig,
    /// the event system, the managers, and the canvas whose UIController keeps the layout of the form factor and
    /// finds the tagged parts in it. <paramref name="firstLevel"/> is the level the scene plays when opened
    /// directly (the inspector's levelSelected).
    /// </summary>
    private static void Level(EnvironmentType environment, int firstLevel, bool hourOfCode = false)
    {
        var controllerObject = Build.Go("GameController");
        var game = controllerObject.Add<GameController>();
        game.levelSelected = firstLevel;
        game.VictorySound = controllerObject.Add<AudioSource>();
        game.VictorySound.clip = Sound("VictorySound");
        var simulation = controllerObject.Add<SimulationController>();
        simulation.SimulationWaitTime = 0.5f;
        simulation.MoveTime = 0.5f;
        simulation.ConditionalWait = 0.3f;
        simulation.WaitOnLastTile = 0.5f;

        var pool = Build.Go("TokenPoolManager").Add<TokenPoolManager>();
        pool.SimpleTokenPrefab = _simpleToken;
        pool.TwoBranchTokenPrefab = _twoBranchToken;
        pool.OnStartTokenPrefab = _onStartToken;

        Environment(environment);
        CameraRig(environment);
        Build.Go("EventSystem").Add<EventSystem>();
        Object.Instantiate(Resources.Load("SceneManager")).name = "SceneManager";
        Object.Instantiate(Resources.Load("SoundManager")).name = "SoundManager";

        var canvas = Build.Ui("Canvas", null, Width / 2, Height / 2, Width, Height, "Canvas");
        canvas.Add<Canvas>();
        var ui = canvas.Add<UIController>();
        ui.SelectedFormFactor = FormFactor.Auto;
        var metric = canvas.Add<StarMetricController>();
        metric.SlideInAnimation = new AnimationClip { name = "ThreeStarSlideIn", length = 4f };
        metric.FloatingTextPrefab = _floatingCounter;

        ui.TabletUI = FormFactorUi("TabletUI", canvas, metric, false);
        ui.PhoneUI = FormFactorUi("PhoneUI", canvas, metric, true);
        ThreeStarSlideIn(canvas, metric);

        Tutorials(canvas, hourOfCode);
        // The settings menu is drawn over the panel that closes it when tapped outside it.
        Picture("TransparencyPanel", canvas, Width / 2, Height / 2, Width, Height).gameObject.Add<EventTrigger>().gameObject.SetActive(false);
        SettingsMenu(canvas);
    }

    /// <summary>
    /// The environment: its type, its death sounds and particles, and the water or lava around the board that a tap
    /// splashes (the forest has none). The fluid lies below the tiles, in front of the board (whose first row is
    /// at z 1.5 or more for boards of up to eight rows).
    /// </summary>
    private static void Environment(EnvironmentType type)
    {
        var go = Build.Go("Environment");
        var environment = go.Add<EnvironmentController>();
        environment.Type = type;
        environment.DeathSoundAudioSource = go.Add<AudioSource>();
        environment.HeroFall = Sound("HeroFall");
        environment.HeroCollide = Sound("HeroCollide");
        environment.EnemyFall = Sound("EnemyFall");
        environment.EnemyCollide = Sound("EnemyCollide");
        environment.MovableBoxFall = Sound("MovableBoxFall");
        environment.MovableBoxCollide = Sound("MovableBoxCollide");
        environment.HeroFallException = Sound("HeroFallException");
        environment.MovableBoxFallException = Sound("MovableBoxFallException");
        environment.EnemyFallException = Sound("EnemyFallException");
        environment.FallThroughParticles = _fallThroughParticles;
        environment.CollisionParticles = _collisionParticles;

        if (type == EnvironmentType.Forest)
        {
            return;
        }
        var fluid = Build.Go(type == EnvironmentType.Oasis ? "Water" : "Lava", go);
        fluid.transform.position = new Vector3(3.5f, -0.6f, 0.5f);
        fluid.Add<BoxCollider>().size = new Vector3(16f, 0.2f, 4f);
        fluid.Add<InteractableFluid>();
    }

    /// <summary>
    /// The camera rig the camera controller moves: the main camera, the high and low points it copies, and the
    /// per-environment presets of both (levels 49 and 50 have high presets of their own).
    /// </summary>
    private static void CameraRig(EnvironmentType environment)
    {
        var rig = Build.Go("CameraController", null, "CameraController");
        var controller = rig.Add<CameraController>();
        var high = Build.Go("HighPointEnvironentSettings", rig);
        var low = Build.Go("LowPointEnvironentSettings", rig);
        foreach (var type in Utils.EnumValues<EnvironmentType>())
        {
            Point(type.ToString(), high, HighPosition, HighAngles);
            Point(type.ToString(), low, LowPosition, LowAngles);
        }
        Point("49", high, HighPosition, HighAngles);
        Point("50", high, HighPosition, HighAngles);
        controller.HighPoint = Point("HighPoint", rig, HighPosition, HighAngles);
        controller.LowPoint = Point("LowPoint", rig, LowPosition, LowAngles);

        var camera = Point("Main Camera", rig, HighPosition, HighAngles).gameObject;
        camera.tag = "MainCamera";
        controller.Camera = camera.Add<Camera>();
    }

    // The camera looks down on the board from behind its first row and a little to the right of its middle (as far
    // as the controller's pan bounds let it rest), so the board shows left of the toolbox; in play it comes down
    // closer behind the hero.
    private static readonly Vector3 HighPosition = new Vector3(1f, 9f, -6f);
    private static readonly Vector3 HighAngles = new Vector3(50f, 0f, 0f);
    private static readonly Vector3 LowPosition = new Vector3(0.5f, 5f, -4f);
    private static readonly Vector3 LowAngles = new Vector3(40f, 0f, 0f);

    private static Transform Point(string name, GameObject parent, Vector3 position, Vector3 angles)
    {
        var go = Build.Go(name, parent);
        go.transform.localPosition = position;
        go.transform.localEulerAngles = angles;
        return go.transform;
    }

    /// <summary>
    /// One form factor's layout, inactive until UIController keeps it: the board's touch area, the code view
    /// (toolbox, trash bin, code canvas), the play and stop buttons with the token count, the colour picker, the
    /// debug panel, the results and the code field.
    /// </summary>
    private static RectTransform FormFactorUi(string name, GameObject canvas, StarMetricController metric, bool phone)
    {
        var root = Build.Ui(name, canvas, Width / 2, Height / 2, Width, Height);

        // Behind the rest of the layout and as large as the screen: taps and drags that no other part takes reach the
        // board.
        var touch = Picture("CanvasTouchInput", root, Width / 2, Height / 2, Width, Height);
        touch.gameObject.tag = "CanvasTouchInput";
        touch.color = new Color(0, 0, 0, 0);
        touch.gameObject.Add<CanvasTouchInput>();

        CodeView(root);

        var corner = Build.Ui("TopRightCornerContainer", root, 880, 710, 288, 100);
        corner.Add<Animator>();
        var count = Label("TokenCountText", corner, 770, 710, 80, 60, null);
        if (phone)
        {
            metric.PhoneTokenCountText = count;
        }
        else
        {
            metric.TabletTokenCountText = count;
        }
        var stop = Clickable("StopButton", corner, 870, 710, 90, 90, null, GameController.StopSimulation);
        stop.gameObject.Add<Animator>();
        var play = Clickable("PlayButton", corner, 970, 710, 90, 90, null, UIController.PlayButtonPressed);
        play.gameObject.tag = "PlayButton";
        play.gameObject.Add<Animator>();

        ColorPickerPanel(root);
        DebugPanel(root);
        Results(root);

        var field = Picture("CodeInput", root, 180, 30, 320, 44).gameObject.Add<InputField>();
        var fieldText = Build.Ui("Text", field.gameObject, 180, 30, 300, 40).Add<Text>();
        fieldText.raycastTarget = false;
        field.textComponent = fieldText;
        Clickable("RunCodeButton", root, 400, 30, 90, 44, "Play", () => GameController.StartSimulationWithCode(field));

        root.SetActive(false);
        return (RectTransform)root.transform;
    }

    /// <summary>
    /// The code view: the trash bin over the toolbox column, a spawner per block type, and the code canvas whose left
    /// edge is its position, with the start block's position near its top.
    /// </summary>
    private static void CodeView(GameObject root)
    {
        var view = Build.Ui("CodeView", root, (ToolboxX - 70 + Width) / 2, 330, Width - ToolboxX + 70, 640);
        view.Add<Animator>();

        var codeCanvas = Build.Ui("CodeCanvas", view, 0, 0, Width - CodeCanvasLeft, CodeCanvasTop - CodeCanvasBottom, "CodeCanvas");
        var codeRect = (RectTransform)codeCanvas.transform;
        codeRect.pivot = new Vector2(0f, 0.5f);
        codeRect.position = new Vector3(CodeCanvasLeft, (CodeCanvasTop + CodeCanvasBottom) / 2, 0);
        Picture("CodeArea", codeCanvas, (CodeCanvasLeft + Width) / 2, (CodeCanvasTop + CodeCanvasBottom) / 2,
            Width - CodeCanvasLeft, CodeCanvasTop - CodeCanvasBottom).raycastTarget = false;
        Build.Ui("OnStartPosition", codeCanvas, StartX, CodeCanvasTop - 50, 10, 10);

        var trash = Picture("TrashBin", view, ToolboxX, 330, 140, 640);
        trash.gameObject.tag = "TrashBin";
        trash.raycastTarget = false;
        trash.gameObject.Add<AudioSource>().clip = Sound("TrashSound");
        trash.gameObject.Add<TrashBin>();
        var bin = Build.Ui("Bin", trash.gameObject, ToolboxX, 80, 100, 120);
        Picture("Lid", bin, ToolboxX, 130, 100, 20).raycastTarget = false;
        Picture("Base", bin, ToolboxX, 70, 90, 100).raycastTarget = false;

        // The spawners sit low, below most of the program, so a block dragged up from them reaches the slots below
        // its target first, and those open without pushing the target away.
        var toolbox = Build.Ui("ToolBox", view, ToolboxX, 185, 120, 350, "ToolBoxManager");
        toolbox.Add<ToolBoxManager>();
        var types = new[] { ActionType.MoveWest, ActionType.MoveNorth, ActionType.MoveSouth, ActionType.MoveEast, ActionType.If, ActionType.RepeatUntil };
        for (int i = 0; i < types.Length; i++)
        {
            Spawner(toolbox, types[i], 330 - i * 58);
        }
    }

    /// <summary>A toolbox entry: its button, glow, label and the counter of blocks left.</summary>
    private static void Spawner(GameObject toolbox, ActionType type, float y)
    {
        var go = Picture(type + "Spawner", toolbox, ToolboxX, y, 110, 54).gameObject;
        go.Add<Button>();
        go.Add<AudioSource>().clip = Sound("SpawnerSound");
        var glow = Picture("Background", go, ToolboxX, y, 120, 64);
        glow.raycastTarget = false;
        glow.enabled = false;
        Label("Label", go, ToolboxX, y + 8, 100, 30, "Token" + type + "Text");
        Label("CounterText", go, ToolboxX + 40, y - 16, 30, 20, null);
        go.Add<ATokenSpawner>().TokenType = type;
    }

    /// <summary>
    /// The sliding settings menu in the top left corner: the gear, and below it the sound effects, music and exit
    /// buttons (the exit goes to the world map from a level).
    /// </summary>
    private static void SettingsMenu(GameObject root)
    {
        var settings = Build.Ui("SettingsContainer", root, 60, 708, 100, 100);
        settings.Add<Animator>();
        settings.Add<AudioSource>().clip = Sound("ClickSound");
        var gear = Picture("SettingsButton", settings, 60, 708, 100, 100).gameObject;
        var mask = Build.Ui("Mask", gear, 60, 450, 100, 420);
        var layout = Build.Ui("SettingsButtonLayout", mask, 60, 450, 100, 420);

        var menu = settings.Add<SlidingButtonContainer>();
        menu.ButtonContainer = layout.transform;
        menu.ImageAnimator = gear.Add<Animator>();
        menu.ButtonAnimator = layout.Add<Animator>();

        SoundToggle("SoundEffectsButton", layout, 600, SoundButtonType.soundEffectsVolume);
        SoundToggle("MusicButton", layout, 505, SoundButtonType.musicVolume);
        Picture("ExitButton", layout, 60, 410, 80, 80).gameObject.Add<Button>();
    }

    private static void SoundToggle(string name, GameObject layout, float y, SoundButtonType type)
    {
        var go = Picture(name, layout, 60, y, 80, 80).gameObject;
        // As a button it takes the press itself, so the click is not lost to the menu's press handler above it.
        go.Add<Button>();
        var sound = go.Add<SoundButton>();
        sound.SoundButtonType = type;
        string art = type == SoundButtonType.musicVolume ? "Music" : "SoundEffects";
        sound.soundSprite = Art(art + "On");
        sound.mutedSoundSprite = Art(art + "Muted");
    }

    /// <summary>The colour picker over the top of the board view: a button per condition colour.</summary>
    private static void ColorPickerPanel(GameObject root)
    {
        var panel = Picture("ColorPicker", root, BoardViewWidth / 2, ColorPickerY, 440, 100);
        panel.gameObject.tag = "ColorPicker";
        panel.raycastTarget = false;
        panel.gameObject.Add<Animator>();
        var picker = panel.gameObject.Add<ColorPicker>();
        picker.YellowButton = ColorChoice("YellowButton", panel.gameObject, 120, ConditionType.OnYellowTile);
        picker.RedButton = ColorChoice("RedButton", panel.gameObject, 220, ConditionType.OnRedTile);
        picker.GreenButton = ColorChoice("GreenButton", panel.gameObject, 320, ConditionType.OnGreenTile);
        picker.BlueButton = ColorChoice("BlueButton", panel.gameObject, 420, ConditionType.OnBlueTile);
        var colours = new[] { ConditionType.OnYellowTile, ConditionType.OnRedTile, ConditionType.OnGreenTile, ConditionType.OnBlueTile };
        picker.ColorSprites = Utils.EnumValues<EnvironmentType>()
            .SelectMany(environment => colours.Select(colour => new ColorPicker.EnvironmentSprites
            {
                ColorType = colour,
                Environment = environment,
                ButtonBackground = Art(environment + colour.ToString() + "Button"),
                ConditionalTokenImage = Art(environment + colour.ToString() + "Tile")
            }))
            .ToArray();
    }

    private static ColorButton ColorChoice(string name, GameObject panel, float x, ConditionType condition)
    {
        var go = Picture(name, panel, x, ColorPickerY, 80, 80).gameObject;
        go.Add<Button>();
        var button = go.Add<ColorButton>();
        button.conditionType = condition;
        return button;
    }

    /// <summary>
    /// The debug panel over the code view: hidden until a run starts, when the start block moves into its code area
    /// and the pointer and the true and false marks follow the run.
    /// </summary>
    private static void DebugPanel(GameObject root)
    {
        float x = (CodeCanvasLeft + Width) / 2;
        float w = Width - CodeCanvasLeft;
        var panel = Build.Ui("DebugUIPanel", root, x, 330, w, 620, "DebugUIPanel");
        panel.Add<Animator>();
        var debug = panel.Add<DebugUIPanel>();

        var container = Build.Ui("DebugContainer", panel, x, 330, w, 620);
        var view = Picture("DebugCodeView", container, x, 330, w, 620);
        view.raycastTarget = false;
        var scroll = view.gameObject.Add<ScrollRect>();
        view.gameObject.Add<ScrollRectEnsureVisible>();
        scroll.viewport = view.rectTransform;
        scroll.horizontal = false;
        // The content hangs from the view's top edge, so it grows downwards with the code shown in it.
        var content = Build.Ui("Content", view.gameObject, x, 330, w, 620);
        var contentRect = (RectTransform)content.transform;
        contentRect.pivot = new Vector2(0.5f, 1f);
        contentRect.position = new Vector3(x, 640, 0);
        scroll.content = contentRect;
        var codeArea = Build.Ui("CodeArea", content, x + 20, 330, w - 40, 620);
        Build.Ui("OnStartPosition", codeArea, StartX, CodeCanvasTop - 50, 10, 10);
        var pointer = Picture("Pointer", content, CodeCanvasLeft + 10, CodeCanvasTop - 50, 20, 20);
        pointer.raycastTarget = false;
        debug.TrueIndicator = Picture("TrueIndicator", container, x, 330, 40, 40);
        debug.TrueIndicator.raycastTarget = false;
        debug.FalseIndicator = Picture("FalseIndicator", container, x, 330, 40, 40);
        debug.FalseIndicator.raycastTarget = false;
        container.SetActive(false);
    }

    /// <summary>
    /// The results: an always active holder whose panel shows the stars, the optimal count and the buttons (below the
    /// block a carrying lesson hand holds, which goes on looping over the results and would take their taps).
    /// </summary>
    private static void Results(GameObject root)
    {
        var holder = Build.Ui("ResultContainer", root, Width / 2, Height / 2, 600, 420, "ResultContainer");
        var results = holder.Add<ResultContainer>();
        var panel = Picture("Panel", holder, Width / 2, Height / 2, 600, 420).gameObject;
        results.Panel = panel;
        results.Stars = new[]
        {
            Picture("Star1", panel, Width / 2 - 120, 480, 100, 100).gameObject,
            Picture("Star2", panel, Width / 2, 500, 100, 100).gameObject,
            Picture("Star3", panel, Width / 2 + 120, 480, 100, 100).gameObject
        };
        results.OptimalTokenCountText = Label("OptimalTokenCountText", panel, Width / 2, 400, 200, 50, null);
        Clickable("ReplayButton", panel, Width / 2 - 160, 220, 140, 70, "Replay", GameController.ReplayLevel);
        Clickable("MapButton", panel, Width / 2, 220, 140, 70, "WorldMap", GameController.BackToWorldMap);
        Clickable("MenuButton", panel, Width / 2 + 160, 220, 140, 70, "Menu", GameController.BackToMainMenu);
        panel.SetActive(false);
    }

    /// <summary>
    /// The hint that slides in at the start of a level without a lesson: the optimal block count for three stars; a
    /// tap on it or the end of its animation takes it away.
    /// </summary>
    private static void ThreeStarSlideIn(GameObject canvas, StarMetricController metric)
    {
        var container = Build.Ui("ThreeStarSlideInContainer", canvas, BoardViewWidth / 2, 650, 400, 100);
        container.Add<Animator>();
        var info = Picture("Info", container, BoardViewWidth / 2, 650, 400, 100).gameObject;
        var tap = new EventTrigger.Entry { eventID = EventTriggerType.PointerClick };
        info.Add<EventTrigger>().triggers.Add(tap);
        metric.ThreeStarTexts = new[] { Label("ThreeStarCountText", info, BoardViewWidth / 2 + 120, 650, 80, 60, null) };
    }

    //==========================================
    // Tutorials

    /// <summary>
    /// The lessons: the simple tutorial on level 1 (the hero overlay, the hand dragging a MoveWest block, the hand
    /// pointing at play), the hand pointing at the MoveNorth entry on level 2 of the main game (HourOfCode's level 2
    /// has no MoveNorth), and the Repeat and If lessons on levels 3 and 5 of the main game and 3 and 4 of HourOfCode.
    /// The hands are inactive until their lesson shows them; the overlay hides itself when it wakes.
    /// </summary>
    private static void Tutorials(GameObject canvas, bool hourOfCode)
    {
        var simple = Build.Ui("TutorialManager", canvas, Width / 2, Height / 2, Width, Height);
        var manager = simple.Add<TutorialManager>();
        var hero = Picture("HeroTutorial", simple, Width / 2, Height / 2, Width, Height).gameObject;
        hero.Add<Animator>();
        var dragger = Dragger("TokenDraggerHand", simple);
        var play = Pointer<TutorialPlayButtonPointer>("PlayButtonHand", simple);
        manager.TutorialInfos = new[]
        {
            new TutorialInfo { PriorityOrder = 0, OnLevel = 1, TokenType = ActionType.MoveWest, Tutorial = hero.Add<HeroTutorial>() },
            new TutorialInfo { PriorityOrder = 1, OnLevel = 1, TokenType = ActionType.MoveWest, Tutorial = dragger },
            new TutorialInfo { PriorityOrder = 2, OnLevel = 1, TokenType = ActionType.MoveWest, Tutorial = play }
        };
        if (!hourOfCode)
        {
            var pointer = Pointer<TutorialHandPointer>("TokenPointerHand", simple);
            manager.TutorialInfos = manager.TutorialInfos.Append(new TutorialInfo
                { PriorityOrder = 0, OnLevel = 2, TokenType = ActionType.MoveNorth, Tutorial = pointer }).ToArray();
        }

        Forced<IfTutorialManager>("IfTutorialManager", canvas, 5, 4);
        Forced<RepeatTutorialManager>("RepeatTutorialManager", canvas, 3, 3);
    }

    private static void Forced<T>(string name, GameObject canvas, int boxIslandLevel, int hourOfCodeLevel) where T : ForcedTutorialManager
    {
        var go = Build.Ui(name, canvas, Width / 2, Height / 2, Width, Height);
        var manager = go.Add<T>();
        manager.BoxIslandLevelId = boxIslandLevel;
        manager.HourOfCodeLevelId = hourOfCodeLevel;
        manager.TwoBranchTokenDragger = Dragger("TwoBranchTokenDragger", go);
        manager.ColorPickerButtonPointer = Pointer<TutorialHandPointer>("ColorPickerButtonPointer", go);
        manager.SimpleTokenDragger = Dragger("SimpleTokenDragger", go);
        manager.PlayButtonPointer = Pointer<TutorialPlayButtonPointer>("PlayButtonPointer", go);
    }

    /// <summary>
    /// The hand that carries a block from the toolbox to the code canvas; the block rides on its pointer. While its
    /// animator plays, the carry clip spawns the block at its start and takes it away at its end, loop after loop.
    /// </summary>
    private static TutorialHandTokenDragger Dragger(string name, GameObject parent)
    {
        var go = Build.Ui(name, parent, ToolboxX, 250, 120, 120);
        go.Add<CanvasGroup>();
        go.Add<Animator>();
        ClipEvents.Add(go, new AnimationClip { name = "Carry", length = 2f }, "Playing", true, (0f, "SpawnToken"),
            (2f, "DestroyToken"));
        var carrier = Build.Ui("TutorialTokenDragger", go, ToolboxX, 250, 120, 120);
        Picture("Hand", carrier, ToolboxX, 250, 120, 120).raycastTarget = false;
        Build.Ui("pointer", carrier, ToolboxX - 40, 290, 10, 10);
        var hand = go.Add<TutorialHandTokenDragger>();
        hand.pressAnimation = new AnimationClip { name = "Press", length = 0.5f };
        go.SetActive(false);
        return hand;
    }

    /// <summary>A hand whose fingertip ("pointer") presses on what it points at.</summary>
    private static T Pointer<T>(string name, GameObject parent) where T : TutorialHandPointer
    {
        var go = Build.Ui(name, parent, Width / 2, Height / 2, 120, 120);
        go.Add<CanvasGroup>();
        var image = Picture("Hand", go, Width / 2, Height / 2, 120, 120);
        image.raycastTarget = false;
        image.gameObject.Add<Animator>();
        Build.Ui("pointer", go, Width / 2 - 40, Height / 2 + 50, 10, 10);
        var hand = go.Add<T>();
        hand.pressAnimation = new AnimationClip { name = "Press", length = 0.5f };
        hand.scaleInTime = 0.3f;
        hand.fingerPressTime = 0.3f;
        go.SetActive(false);
        return hand;
    }

    //==========================================
    // Small builders

    private static Image Picture(string name, GameObject parent, float x, float y, float w, float h)
    {
        var image = Build.Ui(name, parent, x, y, w, h).Add<Image>();
        image.sprite = Art(name);
        return image;
    }

    /// <summary>An image that is off until a selection or glow turns it on.</summary>
    private static Image Glow(string name, GameObject parent, float x, float y, float w, float h)
    {
        var image = Picture(name, parent, x, y, w, h);
        image.raycastTarget = false;
        image.enabled = false;
        return image;
    }

    /// <summary>A text that taps pass through; it shows the language file's value of <paramref name="key"/> when given.</summary>
    private static Text Label(string name, GameObject parent, float x, float y, float w, float h, string key)
    {
        var go = Build.Ui(name, parent, x, y, w, h);
        var text = go.Add<Text>();
        text.raycastTarget = false;
        if (key != null)
        {
            go.Add<LocalizedText>().localizedKey = key;
        }
        return text;
    }

    /// <summary>A button calling <paramref name="onClick"/>, labelled with the text of <paramref name="key"/> when given.</summary>
    private static Button Clickable(string name, GameObject parent, float x, float y, float w, float h, string key, UnityEngine.Events.UnityAction onClick)
    {
        var go = Picture(name, parent, x, y, w, h).gameObject;
        var button = go.Add<Button>();
        button.onClick.AddListener(onClick);
        if (key != null)
        {
            Label("Text", go, x, y, w, h, key);
        }
        return button;
    }

    private static Sprite Art(string name)
    {
        return new Sprite { name = name };
    }

    private static AudioClip Sound(string name)
    {
        return new AudioClip { name = name };
    }
}
