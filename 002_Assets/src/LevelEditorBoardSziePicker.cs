/*
 * Connects the level editor's height and width sliders, found by child path, to their labels and
 * to the LevelEditorController. A user drag updates the label and sets the board size on the
 * controller. DisplaySize moves the sliders from code without the controller being called.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelEditorBoardSziePicker : MonoBehaviour
{
    public Text heightText { get; private set; }
    public Text widthText { get; private set; }
    public Slider heightSlider { get; private set; }
    public Slider widthSlider { get; private set; }

    private LevelEditorController _controller;

    void Awake()
    {
        _controller = FindObjectOfType<LevelEditorController>();
        heightSlider = transform.Find("height/slider").GetComponent<Slider>();
        heightText = transform.Find("height/label").GetComponent<Text>();
        // Each label is filled from the slider's starting value before any listener is attached,
        // so this first update does not reach the controller.
        sliderHeightChanged(heightSlider.value);
        widthSlider = transform.Find("width/slider").GetComponent<Slider>();
        widthText = transform.Find("width/label").GetComponent<Text>();
        sliderWidthChanged(widthSlider.value);

        heightSlider.onValueChanged.AddListener(f =>
           {
               sliderHeightChanged(f);
           });
        heightSlider.onValueChanged.AddListener(f =>
           {
               _controller.SetBoardHeight(f);
           });

        widthSlider.onValueChanged.AddListener(f =>
           {
               sliderWidthChanged(f);
           });
        widthSlider.onValueChanged.AddListener(f =>
           {
               _controller.SetBoardWidth(f);
           });
    }

    public void sliderHeightChanged(float value)
    {
        // The cast truncates, so 7.9 shows as "Height 7".
        heightText.text = "Height " + (int)value;
    }

    public void sliderWidthChanged(float value)
    {
        widthText.text = "Width " + (int)value;
    }

    internal void DisplaySize(int width, int height)
    {
        // Listeners are removed before the value is set so the assignment does not call
        // SetBoardHeight back. The same two listeners as in Awake are then attached again.
        heightSlider.onValueChanged.RemoveAllListeners();
        heightSlider.value = height;
        sliderHeightChanged(height);
        heightSlider.onValueChanged.AddListener(f =>
        {
            sliderHeightChanged(f);
        });
        heightSlider.onValueChanged.AddListener(f =>
        {
            _controller.SetBoardHeight(f);
        });


        widthSlider.onValueChanged.RemoveAllListeners();
        widthSlider.value = width;
        sliderWidthChanged(width);
        widthSlider.onValueChanged.AddListener(f =>
        {
            sliderWidthChanged(f);
        });
        widthSlider.onValueChanged.AddListener(f =>
        {
            _controller.SetBoardWidth(f);
        });
    }
}
