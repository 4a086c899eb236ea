/*
 * Holds a Circle value type and NavEditArea. NavEditArea keeps an ordered list of scene objects
 * whose XZ positions form the corners of a closed polygon being edited. Points can be appended,
 * inserted after an index, or destroyed and removed. CheckLineCross tests every pair of
 * non-adjacent edges with NMath.CheckCross, including the closing edge from the last point back to
 * the first. Destroy removes every point object and empties the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
namespace NavMesh.NavMesh
{
    public struct Circle
    {
        public Vector2 center;
        public float radius;
        public Circle(Vector2 cen, float r){
			center = cen;
			radius = r;
		}
    }
     public class NavEditArea
    {
        public List<GameObject> m_lstPoints = new List<GameObject>();
        public void Add(GameObject obj)
        {
            Debug.Log(obj.name);
            m_lstPoints.Add(obj);
            Debug.Log(obj.name);
        }

        public void Insert(GameObject obj, int index)
        {
            // Any index at or past the last position appends. On an empty list this is any index
            // of -1 or more.
            if (index >= m_lstPoints.Count - 1)
            {
                m_lstPoints.Add(obj);
            }
            else if (index >= 0 && index < m_lstPoints.Count)
            {
                // The object goes after the given index. With 4 points and index 1, it lands at
                // position 2. A negative index adds nothing.
                m_lstPoints.Insert(index + 1, obj);
            }
        }

        public bool RemoveAt(int index)
        {
            if (index >= 0 && index < m_lstPoints.Count)
            {
                // The scene object is destroyed at once, before its slot is removed.
                GameObject.DestroyImmediate(m_lstPoints[index]);
                m_lstPoints.RemoveAt(index);
                return true;
            }
            return false;
        }

        /// <summary>
        /// 检测是否自相交,不相交为true
        /// </summary>
        /// <returns></returns>
        public bool CheckLineCross()
        {
            Vector2 p1,p2,p3, p4 ;
            int cnt = m_lstPoints.Count;
            // Two or fewer points form no pair of non-adjacent edges, so they always pass.
            if (cnt <= 2)
                return true;

            for (int i = 0; i < cnt - 2; i++)
            {
                p1.x = m_lstPoints[i].transform.position.x;
                p1.y = m_lstPoints[i].transform.position.z;
                p2.x = m_lstPoints[i + 1].transform.position.x;
                p2.y = m_lstPoints[i + 1].transform.position.z;

                // Starting at i + 2 skips edge i + 1, which shares a corner with edge i.
                for (int j = i + 2; j < cnt; j++)
                {
                    if (j != cnt - 1)
                    {
                        p3.x = m_lstPoints[j].transform.position.x;
                        p3.y = m_lstPoints[j].transform.position.z;
                        p4.x = m_lstPoints[j + 1].transform.position.x;
                        p4.y = m_lstPoints[j + 1].transform.position.z;
                    }
                    else
                    {
                        p3.x = m_lstPoints[j].transform.position.x;
                        p3.y = m_lstPoints[j].transform.position.z;
                        p4.x = m_lstPoints[0].transform.position.x;
                        p4.y = m_lstPoints[0].transform.position.z;

                        // The closing edge touches point 0, just like edge 0. With 4 points, only
                        // edges 0–1 with 2–3 and 1–2 with 3–0 are tested.
                        if (i == 0)
                        {
                            continue;
                        }
                    }

                    if (NMath.CheckCross(p1, p2, p3, p4))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        public void Destroy()
        {
            foreach (GameObject obj in m_lstPoints)
            {
                GameObject.DestroyImmediate(obj);
            }
            m_lstPoints.Clear();
        }
    }
}
