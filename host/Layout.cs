// Stands in for the engine's layout pass of a VerticalLayoutGroup (the stand-in's layout groups lay out nothing):
// each frame the active children are stacked from the top of the group's rect, each as tall as its
// LayoutElement.preferredHeight (else its own height), centred on the group, without spacing.
using UnityEngine;
using UnityEngine.UI;

class VerticalLayout : MonoBehaviour
{
    void LateUpdate()
    {
        var group = (RectTransform)transform;
        float top = group.position.y + (1 - group.pivot.y) * group.sizeDelta.y;
        for (int i = 0; i < group.childCount; i++)
        {
            var child = group.GetChild(i) as RectTransform;
            if (child == null || !child.gameObject.activeSelf)
            {
                continue;
            }
            var element = child.GetComponent<LayoutElement>();
            float height = element != null && element.preferredHeight > 0 ? element.preferredHeight : child.sizeDelta.y;
            child.sizeDelta = new Vector2(child.sizeDelta.x, height);
            child.position = new Vector3(group.position.x, top - (1 - child.pivot.y) * height, group.position.z);
            top -= height;
        }
    }
}
