/*
 * Declares three environment kinds and an interface for world objects that act on a raycast hit.
 */
using UnityEngine;
using Boxes = Radiant.Boxes;
using Core = Radiant.Core;
using Radiant.Boxes.Parser;
using Radiant.Boxes;

public enum EnvironmentType
{
    Oasis,
    Forest,
    Volcano,
}

public interface IInteractableWorldObject
{
    void Interact(RaycastHit hit);
}
