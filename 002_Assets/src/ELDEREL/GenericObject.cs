/*
 * Adds one static integer, starting at zero, shared across instances.
 */
using UnityEngine;

namespace ELDEREL
{
    public class GenericObject : GenericDestroyable {

        public static int actualFolderIndex = 0;
    }
}
