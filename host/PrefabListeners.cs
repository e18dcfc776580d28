// Stands in for the persistent listeners a prefab file holds: a prefab built in code cannot carry listeners that
// point into its own copy (a copy gets fresh events), so each copy wires its events in Awake through the wiring
// registered under its key, as the engine would when deserializing it.
using System;
using System.Collections.Generic;
using UnityEngine;

class PrefabListeners : MonoBehaviour
{
    private static readonly Dictionary<string, Action<GameObject>> s_wiring = new Dictionary<string, Action<GameObject>>();

    public string Key;

    /// <summary>Adds the component to a prefab; each copy of the prefab runs the wiring on itself in Awake.</summary>
    public static void Add(GameObject prefab, string key, Action<GameObject> wire)
    {
        s_wiring[key] = wire;
        prefab.AddComponent<PrefabListeners>().Key = key;
    }

    void Awake()
    {
        s_wiring[Key](gameObject);
    }
}
