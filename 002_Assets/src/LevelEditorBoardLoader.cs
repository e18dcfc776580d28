/*
 * Fills the level editor's load panel with one toggle per level JSON found under
 * Resources/GeneratedLevels. Awake takes the ToggleGroup before Start finds the
 * LevelEditorController and builds the list. Ticking a toggle stores that file's deserialized
 * LevelInfo and name. LoadLevelButtonPressed then hands that level to the controller and closes
 * the panel.
 */
using Radiant.Boxes;
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;
using System.Linq;
using UnityEngine.Events;

/// <summary>
/// MonoBehaviour to actually load and display the list of boards in the level editor
/// </summary>
public class LevelEditorBoardLoader : MonoBehaviour {

    public RectTransform BoardList;
    public Toggle FileSelectorPrefab;
    private string _fileName;
    private LevelEditorController _levelEditor;
    private LevelInfo _selectedLevel;
    private ToggleGroup _toggleGroup;

    /// <summary>
    /// Delete all previously loaded boards from the board list and add a new list
    /// </summary>
    public void loadBoards ()
    {
        // First delete all previosly loaded boards
        foreach(Transform child in BoardList)
        {
            // Destroy is deferred until the end of the frame, so the old toggles are still
            // children while the new ones are being added.
            GameObject.Destroy(child.gameObject);
        }


        // A factory is used so that each toggle's listener captures the LevelInfo and file name of
        // its own loop iteration.
        System.Func<LevelInfo, string, UnityAction<bool>> MakeAction = (LevelInfo selectedLevel, string fileName) =>
         {
             return (bool togglePressed) =>
                 {
                     // Toggles in a group also fire with false when they are switched off, so only
                     // the switch-on updates the selection.
                     if (togglePressed)
                     {
                         _selectedLevel = selectedLevel;
                         _fileName = fileName;
                     }
                 };
         };

        // Load generated files
        var files = Resources.LoadAll<TextAsset>("GeneratedLevels/");
        foreach (var file in files)
        {
            Toggle toggle = null;
            try
            {
                var levelInfo = JsonConvert.DeserializeObject<LevelInfo>(file.text);
                toggle = Instantiate(FileSelectorPrefab);
                toggle.transform.SetParent(BoardList.transform);
                var label = toggle.GetComponentsInChildren<Text>(true).First();
                // The label shows the name and board size, for example "Level1 (8x6)".
                label.text = file.name + " (" + levelInfo.SavedGameBoard.Width + "x" + levelInfo.SavedGameBoard.Height + ")";
                toggle.isOn = false;
                toggle.group = _toggleGroup;
                toggle.onValueChanged.AddListener(MakeAction(levelInfo, file.name));
            }
            catch (System.Exception e)
            {
                // If deserialization or setup throws, any half-built toggle is removed. Failures
                // for files named GameLevelList or EnvironmentList are not logged.
                if(toggle) Destroy(toggle.gameObject);
                if (!"GameLevelList".Equals(file.name) && !"EnvironmentList".Equals(file.name))
                    Debug.LogError("Could not load a json file: '" + file.name + "'" +
                        System.Environment.NewLine + "content: " + file + System.Environment.NewLine + e);
            }

        }
    }

    public void LoadLevelButtonPressed()
    {
        // The chained assignment puts the selected file name into both the save panel's FileName
        // and its input field.
        _levelEditor.SavePanel.FileNameInput.text = _levelEditor.SavePanel.FileName = _fileName;
        _levelEditor.LoadLevel(_selectedLevel);
        _levelEditor.LoadPanel.gameObject.SetActive(false);
    }

    public void Refresh()
    {
        loadBoards();
    }

    private void Awake()
    {
        _toggleGroup = GetComponent<ToggleGroup>();
    }

    void Start()
    {
        _levelEditor = FindObjectOfType<LevelEditorController>();
        loadBoards();
    }
}
