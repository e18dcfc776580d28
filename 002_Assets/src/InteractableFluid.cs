using Assets.Code.Trapdoor.Paintable;
using UnityEngine;

/// <summary>
/// Will spawn fluid particles at the tap location on environment.
/// </summary>

public class InteractableFluid : MonoBehaviour, IInteractableWorldObject
{
    /// <summary>
    /// Forwards the raycast hit of the tap to the environment, which spawns the fluid there.
    /// </summary>
    public void Interact(RaycastHit hit)
    {
        EnvironmentController.SpawnFluidParticles(hit);
    }
}
