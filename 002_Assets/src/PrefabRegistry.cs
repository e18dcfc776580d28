using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Prefabs by key (a TileType, BoardObjectType or InteractableWorldObjectType). The scene fills it
/// before the board is built; registering a key again replaces its prefab.
/// </summary>
public static class PrefabRegistry
{
    // Boxed enum keys of different types never compare equal, so one dictionary holds them all.
    private static readonly Dictionary<object, GameObject> s_prefabs = new Dictionary<object, GameObject>();

    public static void Register<TKey>(TKey key, GameObject prefab)
    {
        s_prefabs[key] = prefab;
    }

    public static bool ExistsPrefab<TKey>(TKey key)
    {
        return s_prefabs.ContainsKey(key);
    }

    /// <summary>
    /// Instantiates the key's prefab and sets up its IPrefabInitializer components with the key.
    /// The returned component may be of a subclass of T. Throws when no prefab is registered.
    /// </summary>
    public static T Instantiate<TKey, T>(TKey key) where T : Component
    {
        var instance = Object.Instantiate(s_prefabs[key]);
        foreach (var initializer in instance.GetComponents<MonoBehaviour>().OfType<IPrefabInitializer<TKey>>())
        {
            initializer.Setup(key);
        }
        return instance.GetComponent<T>();
    }

    public static GameObject Instantiate(InteractableWorldObjectType key)
    {
        return Object.Instantiate(s_prefabs[key]);
    }
}
