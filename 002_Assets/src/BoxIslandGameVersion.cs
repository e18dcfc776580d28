/*
 * Static constructor marks the running build as the Normal game edition.
 */
using UnityEngine;

public class BoxIslandGameVersion : MonoBehaviour
{
    static BoxIslandGameVersion()
    {
        GameController.GameEdition = GameEdition.Normal;
    }
}
