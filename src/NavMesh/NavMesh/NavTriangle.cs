using System.Collections.Generic;
using UnityEngine;
namespace NavMesh.NavMesh
{
    /// <summary>
    /// A triangle as the seeker uses it: its neighbours across shared edges and its A* state.
    /// </summary>
    public class NavTriangle : Triangle
    {
        public Vector2 m_vecCenter;
        public List<NavTriangle> m_lstNeighbours = new List<NavTriangle>();

        // A* state, valid while m_iSessionID is the seeker's current search.
        public int m_iSessionID;
        public bool m_bClosed;
        public float m_fG;
        public float m_fF;
        public NavTriangle m_cParent;

        public NavTriangle(Vector2 a, Vector2 b, Vector2 c) : base(a, b, c)
        {
            m_vecCenter = (a + b + c) / 3f;
        }

        /// <summary>
        /// True inside the triangle or on its edges (x/z plane).
        /// </summary>
        public bool IsPointIn(Vector2 p)
        {
            bool neg = false, pos = false;
            for (int i = 0; i < 3; i++)
            {
                float c = NMath.Cross(m_vecPoints[i], m_vecPoints[(i + 1) % 3], p);
                if (c < -NMath.EPSILON) neg = true;
                if (c > NMath.EPSILON) pos = true;
            }
            return !(neg && pos);
        }
    }
}
