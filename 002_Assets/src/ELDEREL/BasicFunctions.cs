using UnityEngine;

namespace ELDEREL
{
    public static class BasicFunctions
    {
        /// <summary>
        /// The point where the segment a-b crosses the plane; a and b must lie on different sides.
        /// </summary>
        public static Vector3 LineCast(Plane plane, Vector3 a, Vector3 b)
        {
            var distanceA = plane.GetDistanceToPoint(a);
            var distanceB = plane.GetDistanceToPoint(b);
            return a + (b - a) * (distanceA / (distanceA - distanceB));
        }
    }
}
