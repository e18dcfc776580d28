/*
 * Static constructor marks the running build as the Hour of Code edition.
 */
using UnityEngine;

public class HourOfCodeGameVersion : MonoBehaviour
{
    static HourOfCodeGameVersion()
    {
        GameController.GameEdition = GameEdition.HourOfCode;
    }
}
