/*
 * Pairs a tutorial with its priority, level, action type and token prefab to spawn, in a struct
 * Unity can serialize.
 */
using UnityEngine;
using Radiant.Boxes;
using Game = Radiant.Boxes.Game;

[System.Serializable]
public struct TutorialInfo
{
    public int PriorityOrder;
    public int OnLevel;
    public Radiant.Boxes.Action.ActionType TokenType;
    public ATutorial Tutorial;
    public AToken TokenPrefabToSpawn;
}
