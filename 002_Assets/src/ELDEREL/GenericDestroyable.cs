/*
 * Declares an empty MonoBehaviour with no fields or methods of its own.
 */
using UnityEngine;

namespace ELDEREL
{
    public class GenericDestroyable : MonoBehaviour
    {
    }
}
