/*
 * Builds the level editor scene in code: the camera, the environment with its three child objects,
 * and the editor controller, whose fields are then filled with the UI built under one 1024 by 768
 * canvas. The x and y given to the small builders at the end are centre points in canvas space, so
 * a child repeats or offsets its parent's coordinates. The tool prefabs are built inside a prefab
 * scope and wired per clone by path. The save and load panels are built whole, then switched off,
 * and the buttons reach them through the controller's fields.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The LevelEditor scene as its scene file would hold it: the editor camera, the controller with its tool prefabs,
/// the size picker, the environment toggles, the save and load panels (closed at start) and the board prefabs.
/// </summary>
static class SceneLevelEditor
{
    /// <summary>
    /// Width of every tool row, 10 less than the 180-wide Tools panel that holds the list;
    /// ToolHeight is one row's height, and the line-of-sight tool stacks its rows about this far
    /// apart.
    /// </summary>
    private const float ToolWidth = 170;
    private const float ToolHeight = 21;

    public static void Register()
    {
        Engine.RegisterScene("LevelEditor", BuildScene);
    }

    private static void BuildScene()
    {
        var camera = Build.Go("Main Camera", null, "MainCamera");
        camera.Add<Camera>();
        camera.Add<LevelEditorCamera>();
        camera.transform.position = new Vector3(1, 7, -3);
        camera.transform.eulerAngles = new Vector3(60, 0, 0);

        Build.Go("EventSystem").Add<EventSystem>();

        var environment = Build.Go("Environment");
        var environmentController = environment.Add<EnvironmentController>();
        // Starts as Oasis, the same environment whose toggle EnvironmentToggles switches on at
        // start.
        environmentController.Type = EnvironmentType.Oasis;
        environmentController.DeathSoundAudioSource = environment.Add<AudioSource>();
        var oasis = Build.Go("OasisEnvironment", environment);
        var forest = Build.Go("ForestEnvironment", environment);
        var volcano = Build.Go("VolcanoEnvironment", environment);

        var editor = Build.Go("LevelEditor");
        var controller = editor.Add<LevelEditorController>();
        controller.OasisEnvironment = oasis;
        controller.ForestEnvironment = forest;
        controller.VolcanoEnvironment = volcano;

        var canvas = Build.Ui("Canvas", null, 512, 384, 1024, 768);
        canvas.Add<Canvas>();
        canvas.Add<CanvasScaler>();
        canvas.Add<GraphicRaycaster>();

        var tools = Build.Ui("Tools", canvas, 95, 384, 180, 760);
        var list = Build.Ui("List", tools, 95, 384, ToolWidth, 740);
        controller.manipulatorPanel = list.Add<VerticalLayoutGroup>();
        list.Add<VerticalLayout>();

        // Objects built in this scope become the prefabs held by the controller fields they are
        // assigned to, not parts of the scene.
        using (Engine.PrefabScope())
        {
            controller.SeparatorPrefab = Separator();
            controller.TileManipulatorPrefab = ToolPrefab();
            controller.LOSEnemyPlacerPrefab = LineOfSightPlacerPrefab();
        }

        SizePicker(canvas);
        // Built after the controller exists, since each toggle's listener calls back into it.
        controller.EnvironmentButtons = EnvironmentToggles(canvas, controller);
        controller.SavePanel = SavePanel(canvas);
        controller.LoadPanel = LoadPanel(canvas);

        var buttons = Build.Ui("Buttons", canvas, 940, 90, 150, 100);
        // The lambdas read the controller's fields when clicked, so they open the panels assigned
        // just above.
        Button("OpenSavePanel", buttons, 940, 120, 140, 24, "Save level", () => controller.SavePanel.gameObject.SetActive(true));
        Button("OpenLoadPanel", buttons, 940, 90, 140, 24, "Load level", () => controller.LoadPanel.gameObject.SetActive(true));
        Button("ClearSession", buttons, 940, 60, 140, 24, "Clear session", controller.ClearSession);
    }

    private static GameObject Separator()
    {
        var go = Build.Ui("Separator", null, 0, 0, ToolWidth, ToolHeight);
        Label("Text", go, 0, 0, ToolWidth, ToolHeight, "");
        return go;
    }

    /// <summary>A tool: a toggle with its label; the controller sets it up and joins it to its toggle group.</summary>
    private static TileManipulator ToolPrefab()
    {
        var go = Build.Ui("TileManipulator", null, 0, 0, ToolWidth, ToolHeight);
        go.Add<Image>();
        go.Add<Toggle>();
        Label("Label", go, 0, 0, ToolWidth, ToolHeight, "");
        return go.Add<TileManipulator>();
    }

    /// <summary>
    /// The line-of-sight enemy tool: collapsed it shows its label row, checked it grows to show the direction
    /// toggles and the vision length slider.
    /// </summary>
    private static LevelEditorLineOfSigthtEnemyPlacer LineOfSightPlacerPrefab()
    {
        var go = Build.Ui("LOSEnemyPlacer", null, 0, 0, ToolWidth, ToolHeight);
        var rect = (RectTransform)go.transform;
        // A top pivot at the origin makes each y below an offset from the tool's top edge and lets
        // the rect grow downwards: the label row centres at -10, about half of ToolHeight down,
        // and the directions row at -31, one ToolHeight lower.
        rect.pivot = new Vector2(0.5f, 1);
        rect.position = Vector3.zero;
        go.Add<Image>();
        // The mask clips children to the rect, so while the layout keeps it at ToolHeight only the
        // label row shows, and the directions and slider below stay hidden.
        go.Add<Mask>();
        var toggle = go.Add<Toggle>();
        go.Add<LayoutElement>().preferredHeight = ToolHeight;
        Label("Label", go, 0, -10, ToolWidth, ToolHeight, "");
        var placer = go.Add<LevelEditorLineOfSigthtEnemyPlacer>();

        var directions = Build.Ui("Directions", go, 0, -31, ToolWidth, ToolHeight);
        var group = directions.Add<ToggleGroup>();
        var north = DirectionToggle("North", directions, -60, group);
        var east = DirectionToggle("East", directions, -20, group);
        var south = DirectionToggle("South", directions, 20, group);
        var west = DirectionToggle("West", directions, 60, group);
        // North starts on, and the group keeps at most one direction on at a time.
        north.isOn = true;

        // Whole numbers from 1 to 10 starting at 2, which is why the label's first text reads
        // Vision 2; later values reach the label through SetTextDynamic, with baseText as its
        // pattern.
        var slider = SliderUi("VisionLength", go, -30, -53, 100, 18, 1, 10, 2);
        var sliderLabel = Label("VisionLabel", go, 55, -53, 60, 18, "Vision 2");
        var dynamicText = sliderLabel.gameObject.Add<SetTextDynamic>();
        dynamicText.baseText = "Vision {0}";

        // The wiring runs on a clone and finds each part by its path, so the names Directions,
        // North, East, South, West, VisionLength and VisionLabel must stay as built above; the
        // listeners then point at the clone's own placer, not the prefab's.
        PrefabListeners.Add(go, "LOSEnemyPlacer", clone =>
        {
            var p = clone.GetComponent<LevelEditorLineOfSigthtEnemyPlacer>();
            clone.GetComponent<Toggle>().onValueChanged.AddListener(p.ToggleValueChanged);
            var t = clone.transform;
            t.Find("Directions/North").GetComponent<Toggle>().onValueChanged.AddListener(p.SetDirectionNorth);
            t.Find("Directions/East").GetComponent<Toggle>().onValueChanged.AddListener(p.SetDirectionEast);
            t.Find("Directions/South").GetComponent<Toggle>().onValueChanged.AddListener(p.SetDirectionSouth);
            t.Find("Directions/West").GetComponent<Toggle>().onValueChanged.AddListener(p.SetDirectionWest);
            var length = t.Find("VisionLength").GetComponent<Slider>().onValueChanged;
            // Both listeners get the same slider value: one stores it as the vision length, the
            // other updates the label.
            length.AddListener(v => p.VisionLength = v);
            length.AddListener(t.Find("VisionLabel").GetComponent<SetTextDynamic>().SetText);
        });
        return placer;
    }

    private static Toggle DirectionToggle(string name, GameObject parent, float x, ToggleGroup group)
    {
        // Taking the parent's y keeps the toggle and its label on the Directions row; x values of
        // -60, -20, 20 and 60 with a width of 38 leave 2 between neighbours.
        float y = parent.transform.position.y;
        var go = Build.Ui(name, parent, x, y, 38, 18);
        go.Add<Image>();
        var toggle = go.Add<Toggle>();
        toggle.group = group;
        // Shows only the first letter, for example N for North.
        Label("Label", go, x, y, 38, 18, name.Substring(0, 1));
        return toggle;
    }

    /// <summary>The size picker's sliders and labels, named as LevelEditorBoardSziePicker finds them.</summary>
    private static void SizePicker(GameObject canvas)
    {
        var picker = Build.Ui("SizePicker", canvas, 900, 720, 220, 60);
        picker.Add<LevelEditorBoardSziePicker>();
        // Rows 30 apart, height above width; both sliders run from 1 to 12 and start at the
        // controller's default board height, the width slider included.
        foreach (var (name, y) in new[] { ("height", 735f), ("width", 705f) })
        {
            var row = Build.Ui(name, picker, 900, y, 220, 24);
            SliderUi("slider", row, 860, y, 140, 20, 1, 12, LevelEditorController.DEFAULT_BOARD_HEIGHT);
            Label("label", row, 965, y, 80, 20, "");
        }
    }

    private static LevelEditorController.EnvironmentButton[] EnvironmentToggles(GameObject canvas, LevelEditorController controller)
    {
        var container = Build.Ui("Environments", canvas, 900, 650, 220, 30);
        var group = container.Add<ToggleGroup>();
        var types = new[] { EnvironmentType.Oasis, EnvironmentType.Forest, EnvironmentType.Volcano };
        var buttons = new LevelEditorController.EnvironmentButton[types.Length];
        for (int i = 0; i < types.Length; i++)
        {
            // Toggle x is 830, 900 and 970 for i from 0 to 2; being 66 wide, they leave 4 between
            // them, and the middle one is centred on the container.
            var go = Build.Ui(types[i].ToString(), container, 830 + i * 70, 650, 66, 24);
            go.Add<Image>();
            var toggle = go.Add<Toggle>();
            toggle.group = group;
            // Set before the listener is added, so switching Oasis on here does not call
            // EnvironmentChange while the scene is built.
            toggle.isOn = i == 0;
            Label("Label", go, 830 + i * 70, 650, 66, 24, types[i].ToString());
            toggle.onValueChanged.AddListener(isOn =>
            {
                // A switch within the group turns the old toggle off and the new one on; acting
                // only on the on event calls EnvironmentChange once per switch.
                if (isOn)
                {
                    controller.EnvironmentChange();
                }
            });
            // Each entry pairs a toggle with its environment type, in the same order as types.
            buttons[i] = new LevelEditorController.EnvironmentButton { Toggle = toggle, EnvironmentType = types[i] };
        }
        return buttons;
    }

    private static LevelEditorSavePanel SavePanel(GameObject canvas)
    {
        var go = Build.Ui("SavePanel", canvas, 560, 384, 640, 700);
        go.Add<Image>();
        var panel = go.Add<LevelEditorSavePanel>();

        Label("FileNameLabel", go, 330, 700, 120, 24, "File name");
        panel.FileNameInput = Input("FileName", go, 500, 700, 200, 24);
        // Keeps panel.FileName in step with each edit of the field.
        panel.FileNameInput.onValueChange.AddListener(text => panel.FileName = text);

        Label("ToolboxLabel", go, 360, 660, 180, 24, "Toolbox");
        var toolbox = Build.Ui("Toolbox", go, 360, 520, 260, 260);
        panel.ToolboxComponentPanel = toolbox.Add<VerticalLayoutGroup>();
        toolbox.Add<VerticalLayout>();

        Label("OptimalLabel", go, 640, 660, 160, 24, "Optimal tokens");
        panel.optimalTokenCountInput = Input("OptimalTokenCount", go, 780, 660, 80, 24);
        panel.optimalTokenCountInput.onValueChange.AddListener(panel.SetOptimalTokenCount);
        Label("SubOptimalLabel", go, 640, 630, 160, 24, "Sub-optimal tokens");
        panel.subOptimalTokenCountInput = Input("SubOptimalTokenCount", go, 780, 630, 80, 24);
        panel.subOptimalTokenCountInput.onValueChange.AddListener(panel.SetSubOptimalTokenCount);

        panel.WarningText = Label("Warning", go, 560, 370, 600, 24, "");
        panel.OutputJsonContent = Label("Json", go, 560, 210, 600, 280, "");

        Button("Save", go, 620, 50, 100, 30, "Save", panel.SaveButtonClicked);
        Button("Close", go, 740, 50, 100, 30, "Close", () => go.SetActive(false));

        // The option prefab (toggle, label and limit field) is built in a prefab scope, so it is
        // not part of the panel's own hierarchy.
        using (Engine.PrefabScope())
        {
            var option = Build.Ui("ToolboxOption", null, 0, 0, 260, 24);
            option.Add<Image>();
            option.Add<Toggle>();
            Label("Label", option, -40, 0, 170, 24, "");
            Input("Limit", option, 90, 0, 70, 24);
            panel.ToolboxOptionPrefab = option;
        }

        // Switched off only after every child and listener is in place; the Save level button
        // switches it back on.
        go.SetActive(false);
        return panel;
    }

    private static LevelEditorBoardLoader LoadPanel(GameObject canvas)
    {
        var go = Build.Ui("LoadPanel", canvas, 560, 384, 640, 700);
        go.Add<Image>();
        go.Add<ToggleGroup>();
        var loader = go.Add<LevelEditorBoardLoader>();

        var boardList = Build.Ui("BoardList", go, 560, 440, 600, 580);
        boardList.Add<VerticalLayoutGroup>();
        boardList.Add<VerticalLayout>();
        loader.BoardList = (RectTransform)boardList.transform;

        Button("Refresh", go, 500, 50, 100, 30, "Refresh", loader.Refresh);
        Button("Load", go, 620, 50, 100, 30, "Load", loader.LoadLevelButtonPressed);
        Button("Close", go, 740, 50, 100, 30, "Close", () => go.SetActive(false));

        using (Engine.PrefabScope())
        {
            var selector = Build.Ui("FileSelector", null, 0, 0, 600, 24);
            selector.Add<Image>();
            loader.FileSelectorPrefab = selector.Add<Toggle>();
            Label("Label", selector, 0, 0, 600, 24, "");
        }

        // Closed at start like the save panel; the Load level button reopens it.
        go.SetActive(false);
        return loader;
    }

    private static Text Label(string name, GameObject parent, float x, float y, float w, float h, string text)
    {
        var go = Build.Ui(name, parent, x, y, w, h);
        var label = go.Add<Text>();
        label.text = text;
        // Labels sit on top of buttons, toggles and fields; without this the text would catch the
        // pointer instead of the control under it.
        label.raycastTarget = false;
        return label;
    }

    private static Button Button(string name, GameObject parent, float x, float y, float w, float h, string text, Action onClick)
    {
        var go = Build.Ui(name, parent, x, y, w, h);
        go.Add<Image>();
        var button = go.Add<Button>();
        // Wrapped in a lambda because onClick takes a UnityAction, and an Action delegate does not
        // convert to one.
        button.onClick.AddListener(() => onClick());
        Label("Text", go, x, y, w, h, text);
        return button;
    }

    private static InputField Input(string name, GameObject parent, float x, float y, float w, float h)
    {
        var go = Build.Ui(name, parent, x, y, w, h);
        go.Add<Image>();
        var input = go.Add<InputField>();
        // The field shows its typed text through this child label.
        input.textComponent = Label("Text", go, x, y, w, h, "");
        return input;
    }

    private static Slider SliderUi(string name, GameObject parent, float x, float y, float w, float h, float min, float max, float value)
    {
        var go = Build.Ui(name, parent, x, y, w, h);
        go.Add<Image>();
        var slider = go.Add<Slider>();
        // The range is set before the value because Slider clamps value to its current range:
        // setting 2 first, against the default range of 0 to 1, would leave the value at 1.
        slider.minValue = min;
        slider.maxValue = max;
        slider.wholeNumbers = true;
        slider.value = value;
        return slider;
    }
}
