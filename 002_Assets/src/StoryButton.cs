using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// World map button that replays the story's ending.
/// </summary>
public class StoryButton : MonoBehaviour, IPointerClickHandler
{
    public void OnPointerClick(PointerEventData eventData)
    {
        SceneManager.LoadStoryEnd();
    }
}
