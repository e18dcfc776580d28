using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Sits on a ScrollRect and scrolls it to an item of its content.
/// </summary>
public class ScrollRectEnsureVisible : MonoBehaviour
{
    public void CenterOnItem(RectTransform item)
    {
        var scrollRect = GetComponent<ScrollRect>();
        var target = scrollRect.GetCenterVectorForItem(item);
        scrollRect.horizontalNormalizedPosition = target.x;
        scrollRect.verticalNormalizedPosition = target.y;
    }
}
