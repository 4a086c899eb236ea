using System.Collections.Generic;
using UnityEngine;
namespace NavMesh.NavMesh
{
    /// <summary>
    /// The baked navigation mesh: its triangles on the x/z plane.
    /// </summary>
    public class NavMeshData : ScriptableObject
    {
        public List<Triangle> triangles = new List<Triangle>();

        public List<Triangle> GetData()
        {
            return triangles;
        }
    }
}
