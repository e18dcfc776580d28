using UnityEngine;
using System.Collections.Generic;

namespace ELDEREL
{
    public class GenericPoly
    {
        private const int vertexNumber = 9;

        public List<Vector3> vertexList = new List<Vector3>(vertexNumber);

        public GenericPoly(params Vector3[] vts)
        {
            vertexList.AddRange(vts);
        }

        /// <summary>
        /// Keeps the vertices for which plane.GetSide is false. Returns null when none are kept and
        /// the same instance when all are. The input must have at most vertexNumber (9) vertices to
        /// fit in frontVertex.
        /// </summary>
        public static GenericPoly ClipPoly(GenericPoly actualPoly, Plane plane)
        {
            bool[] frontVertex = new bool[vertexNumber];
            int howMany = 0;
            for (int i = 0; i < actualPoly.vertexList.Count; i++)
            {
                frontVertex[i] = !plane.GetSide(actualPoly.vertexList[i]);
                if (frontVertex[i]) howMany++;
            }
            // none of the vertexes are in the plane which means we don't need to clip this poly
            if (howMany == 0) return null;
            // all of the vertexes are in the plane which means the poly remains as it is
            if (howMany == actualPoly.vertexList.Count) return actualPoly;
            // here we do the poly clipping
            GenericPoly polyResult = new GenericPoly();
            for (int i = 0; i < actualPoly.vertexList.Count; i++)
            {
                int j = i + 1;
                // Wrapping to 0 makes the last edge close the polygon.
                j %= actualPoly.vertexList.Count;
                if (frontVertex[i])
                {
                    polyResult.vertexList.Add(actualPoly.vertexList[i]);
                }

                // An edge crosses the plane only when its ends lie on different sides. The
                // crossing point is added after the kept start vertex.
                if (frontVertex[i] == frontVertex[j]) continue;
                var v1 = actualPoly.vertexList[j];
                var v2 = actualPoly.vertexList[i];
                var vnew = BasicFunctions.LineCast(plane, v1, v2);
                polyResult.vertexList.Add(vnew);
            }
            return polyResult;
        }
    }
}
