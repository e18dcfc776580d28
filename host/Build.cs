using UnityEngine;

/// <summary>
/// Small helpers the scene builders use to lay out objects as a scene file would hold them.
/// </summary>
static class Build
{
    /// <summary>A world object, optionally under a parent and tagged.</summary>
    public static GameObject Go(string name, GameObject parent = null, string tag = null)
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent.transform, false);
        if (tag != null) go.tag = tag;
        return go;
    }

    /// <summary>A UI object with a RectTransform whose centre is at screen point (x, y) and whose size is w by h.</summary>
    public static GameObject Ui(string name, GameObject parent, float x, float y, float w, float h, string tag = null)
    {
        var go = new GameObject(name, typeof(RectTransform));
        if (parent != null) go.transform.SetParent(parent.transform, false);
        var rect = (RectTransform)go.transform;
        rect.position = new Vector3(x, y, 0);
        rect.sizeDelta = new Vector2(w, h);
        if (tag != null) go.tag = tag;
        return go;
    }

    /// <summary>Adds a component and returns it, so fields can be set in one expression.</summary>
    public static T Add<T>(this GameObject go) where T : Component
    {
        return go.AddComponent<T>();
    }
}
