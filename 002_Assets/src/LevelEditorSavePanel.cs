/*
 * Builds the level editor's save panel. The panel has one toggle and one count field for each
 * toolbox action, plus fields for the token counts. Any change rebuilds a LevelInfo from the
 * current board and these settings. The LevelInfo is shown as indented JSON and can be written to
 * a file. SetLevel fills the panel from an existing level.
 */
using Newtonsoft.Json;
using Radiant.Boxes;
using Radiant.Boxes.Action;
using Radiant.Core;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class LevelEditorSavePanel : MonoBehaviour
{
    /// <summary>
    /// Records whether each action's toggle is on; only actions set to true are saved.
    /// </summary>
    private readonly Dictionary<ActionType, bool> _activeActions = new Dictionary<ActionType, bool>();

    /// <summary>
    /// Holds the maximum use count for each action, where -1 means unlimited.
    /// </summary>
    private readonly Dictionary<ActionType, int> _toolBoxSetup = new Dictionary<ActionType, int>();

    public InputField optimalTokenCountInput;

    public InputField subOptimalTokenCountInput;

    public LayoutGroup ToolboxComponentPanel;

    public InputField FileNameInput;

    public Text WarningText;

    public Text OutputJsonContent;

    public GameObject ToolboxOptionPrefab;

    private LevelEditorController _levelEditor;

    /// <summary>
    /// Stops Start from wiping a list that SetLevel has already built.
    /// </summary>
    private bool _hasMadeToolboxList;

    public int OptimalTokenCount { get; set; }

    public int SubOptimalTokenCount { get; set; }

    public string FileName { get; set; }

    // Use this for initialization
    private void Start()
    {
        _levelEditor = FindObjectOfType<LevelEditorController>();

        if (!_hasMadeToolboxList)
        {
            FileName = string.Empty;
            MakeToolboxList(new Dictionary<ActionType, int>());
        }
    }

    private void OnEnable()
    {
        _levelEditor = FindObjectOfType<LevelEditorController>();

        // The warning is refreshed each time the panel is shown.
        if (_levelEditor.CurrentBoard.VictoryLocation == null)
        {
            WarningText.text = "There is no Victory Location Set.";
        }
        else
        {
            WarningText.text = string.Empty;
        }
        UpdateJsonOutput();
    }

    /// <summary>
    /// Rebuilds the toggle list. An action is on when it appears in selected, and its count comes
    /// from selected or falls back to -1.
    /// </summary>
    private void MakeToolboxList(Dictionary<ActionType, int> selected)
    {
        _hasMadeToolboxList = true;
        var templateItem = Instantiate(ToolboxOptionPrefab);

        // DestroyImmediate removes the child at once, so childCount goes down and the loop ends.
        while (ToolboxComponentPanel.transform.childCount > 0)
        {
            DestroyImmediate(ToolboxComponentPanel.transform.GetChild(0).gameObject);
        }

        _activeActions.Clear();

        UnityEngine.Events.UnityAction<bool> delegateCallback(ActionType actionType)
        {
            return isTogglePressed =>
            {
                _activeActions[actionType] = isTogglePressed;
                UpdateJsonOutput();
            };
        }

        UnityEngine.Events.UnityAction<string> delegateIntCallback(ActionType actionType)
        {
            return inputText =>
            {
                // Text that does not parse, including an empty field, is read as unlimited.
                if (int.TryParse(inputText, out var maxActionCount))
                {
                    _toolBoxSetup[actionType] = maxActionCount;
                }
                else
                {
                    _toolBoxSetup[actionType] = -1; // this means infinite number of actions
                }
                UpdateJsonOutput();
            };
        }

        // MOVE is never offered as a toolbox option.
        foreach (ActionType actionType in Utils.EnumValues<ActionType>())
        {
            if (actionType == ActionType.MOVE)
            {
                continue;
            }

            _toolBoxSetup[actionType] = selected.ContainsKey(actionType) ? selected[actionType] : -1;

            var togglebutton = Instantiate(templateItem).GetComponent<Toggle>();
            togglebutton.transform.SetParent(ToolboxComponentPanel.transform);
            togglebutton.GetComponentsInChildren<Text>(true).First().text = actionType.ToString();
            // The toggle state is set before its listener is added, so this assignment does not
            // run that listener.
            togglebutton.isOn = _activeActions[actionType] = selected.ContainsKey(actionType);

            var inputField = togglebutton.GetComponentsInChildren<InputField>(true).First();
            inputField.onValueChange.AddListener(delegateIntCallback(actionType));
            inputField.text = _toolBoxSetup[actionType].ToString();
            togglebutton.onValueChanged.AddListener(delegateCallback(actionType));
        }
        // The template was only copied from, so it leaves the scene.
        Destroy(templateItem);
    }

    /// <summary>
    /// Non-numeric input is ignored and the previous count is kept.
    /// </summary>
    public void SetOptimalTokenCount(string input)
    {
        var result = 0;
        if (int.TryParse(input, out result))
        {
            OptimalTokenCount = result;
            UpdateJsonOutput();
        }
    }

    public void SetSubOptimalTokenCount(string input)
    {
        var result = 0;
        if (int.TryParse(input, out result))
        {
            SubOptimalTokenCount = result;
            UpdateJsonOutput();
        }
    }

    private void UpdateJsonOutput()
    {
        OutputJsonContent.text = JsonConvert.SerializeObject(CreateLevelInfo(), Formatting.Indented);
    }

    private LevelInfo CreateLevelInfo()
    {
        // Only actions whose toggle is on are paired with their counts. For example, if JUMP is on
        // with count 3 and PUSH is off, the result is {JUMP: 3}.
        return new LevelInfo(
            _levelEditor.CurrentBoard,
            (from action in _activeActions where action.Value from setup in _toolBoxSetup where setup.Key == action.Key select setup).ToDictionary(i => i.Key, i => i.Value),
            OptimalTokenCount,
            SubOptimalTokenCount);
    }

    public void SaveButtonClicked()
    {
        var jsonContent = JsonConvert.SerializeObject(CreateLevelInfo(), Formatting.Indented);

        // Levels are written under the project's data path in Resources/GeneratedLevels, and the
        // folder is created if needed.
        var directory = Application.dataPath + "/GameAssets/Resources/GeneratedLevels";
        if (!Directory.Exists(directory))
        {
            Directory.CreateDirectory(directory);
        }

        var path = directory + "/" + FileName + ".json";
        // File.CreateText overwrites any existing file with the same name.
        using (var generatedLevelFile = File.CreateText(path))
        {
            generatedLevelFile.Write(jsonContent);
        }
        Debug.Log("Saved " + FileName + " to " + path);
    }

    /// <summary>
    /// Use this to load an existing level into the panel.
    /// </summary>
    public void SetLevel(LevelInfo selectedLevel)
    {
        // A level can be loaded before this panel was ever opened, when Start and OnEnable have not run.
        _levelEditor = FindObjectOfType<LevelEditorController>();
        MakeToolboxList(selectedLevel.ToolBoxSetup);
        // Each token count is set on the property and shown in its input field in one step.
        optimalTokenCountInput.text = (OptimalTokenCount = selectedLevel.OptimalTokenCount).ToString();
        subOptimalTokenCountInput.text = (SubOptimalTokenCount = selectedLevel.SubOptimalTokenCount).ToString();
    }
}
