using System;
using UnityEngine;
namespace NavMesh.NavMesh
{
    /// <summary>
    /// One triangle of the mesh. A point's y is the world z.
    /// </summary>
    [Serializable]
    public class Triangle
    {
        public Vector2[] m_vecPoints;

        public Triangle(Vector2 a, Vector2 b, Vector2 c)
        {
            m_vecPoints = new Vector2[] { a, b, c };
        }

        /// <summary>
        /// A copy of its own for one agent: the seeker keeps links and search state on it.
        /// </summary>
        public NavTriangle CloneNavTriangle()
        {
            return new NavTriangle(m_vecPoints[0], m_vecPoints[1], m_vecPoints[2]);
        }
    }
}
