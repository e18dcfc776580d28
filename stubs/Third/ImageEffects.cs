// Stand-in for the UnityStandardAssets.ImageEffects engine asset: BlurOptimized is a plain component that blurs nothing.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class BlurOptimized : MonoBehaviour
    {
    }
}
