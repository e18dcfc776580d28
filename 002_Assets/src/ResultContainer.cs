using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The end-of-level panel: the stars earned and the optimal token count. Its object stays active
/// (UIController finds it by tag); Panel is what shows and hides.
/// </summary>
public class ResultContainer : MonoBehaviour
{
    public GameObject Panel;
    /// <summary>
    /// One per star, in order; the first numberOfStars are shown.
    /// </summary>
    public GameObject[] Stars;
    public Text OptimalTokenCountText;

    public bool IsShowing { get; private set; }

    public void ShowResults(int numberOfStars, int optimalTokenCount, int levelNumber)
    {
        for (int i = 0; i < Stars.Length; i++)
        {
            Stars[i].SetActive(i < numberOfStars);
        }
        OptimalTokenCountText.text = optimalTokenCount.ToString();
        Panel.SetActive(true);
        IsShowing = true;
        SoundManager.SetResultsVolume();
    }

    public void HideResult()
    {
        Panel.SetActive(false);
        IsShowing = false;
    }
}
