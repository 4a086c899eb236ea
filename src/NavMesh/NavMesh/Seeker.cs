using System.Collections.Generic;
using UnityEngine;
namespace NavMesh.NavMesh
{
    /// <summary>
    /// Finds paths on the installed triangles: A* across triangles that share an edge, then the
    /// string pulled tight through the shared edges (the funnel), so it turns only at mesh corners.
    /// </summary>
    public class Seeker
    {
        static Seeker s_cInstance;
        List<NavTriangle> m_lstTriangles;
        int m_iSessionID;

        public static Seeker GetInstance()
        {
            if (s_cInstance == null) s_cInstance = new Seeker();
            return s_cInstance;
        }

        /// <summary>
        /// The triangles to search. Installing them links each pair that shares an edge.
        /// </summary>
        public List<NavTriangle> NavMeshData
        {
            get { return m_lstTriangles; }
            set
            {
                m_lstTriangles = value;
                Vector2 a, b;
                foreach (NavTriangle t in value) t.m_lstNeighbours.Clear();
                for (int i = 0; i < value.Count; i++)
                    for (int j = i + 1; j < value.Count; j++)
                        if (SharedEdge(value[i], value[j], out a, out b))
                        {
                            value[i].m_lstNeighbours.Add(value[j]);
                            value[j].m_lstNeighbours.Add(value[i]);
                        }
            }
        }

        /// <summary>
        /// path runs from start to end; it is empty when either point is off the mesh or no route
        /// joins them. offset is the distance kept from corners; the only caller passes -1 (none),
        /// so corners are kept exactly.
        /// </summary>
        public NavResCode Seek(Vector2 start, Vector2 end, out List<Vector2> path, int offset)
        {
            path = new List<Vector2>();
            NavTriangle from = Find(start);
            NavTriangle to = Find(end);
            if (from == null || to == null)
                return NavResCode.Failed;

            m_iSessionID++;
            List<NavTriangle> open = new List<NavTriangle>();
            Open(from, null, 0, end);
            open.Add(from);
            while (open.Count > 0)
            {
                NavTriangle cur = open[0];
                foreach (NavTriangle t in open)
                    if (t.m_fF < cur.m_fF) cur = t;
                if (cur == to) break;
                open.Remove(cur);
                cur.m_bClosed = true;
                foreach (NavTriangle n in cur.m_lstNeighbours)
                {
                    float g = cur.m_fG + Vector2.Distance(cur.m_vecCenter, n.m_vecCenter);
                    if (n.m_iSessionID != m_iSessionID)
                    {
                        Open(n, cur, g, end);
                        open.Add(n);
                    }
                    else if (!n.m_bClosed && g < n.m_fG)
                    {
                        Open(n, cur, g, end);
                    }
                }
            }
            if (to.m_iSessionID != m_iSessionID)
                return NavResCode.Failed;

            // Portals from start to end: the shared edges as (left, right) seen walking along.
            List<NavTriangle> chain = new List<NavTriangle>();
            for (NavTriangle t = to; t != null; t = t.m_cParent) chain.Insert(0, t);
            List<Vector2> lefts = new List<Vector2>();
            List<Vector2> rights = new List<Vector2>();
            lefts.Add(start);
            rights.Add(start);
            for (int i = 0; i + 1 < chain.Count; i++)
            {
                Vector2 a, b;
                SharedEdge(chain[i], chain[i + 1], out a, out b);
                bool bLeft = NMath.Cross(chain[i].m_vecCenter, a, b) > 0;
                lefts.Add(bLeft ? b : a);
                rights.Add(bLeft ? a : b);
            }
            lefts.Add(end);
            rights.Add(end);

            StringPull(lefts, rights, path);
            return NavResCode.Success;
        }

        void Open(NavTriangle t, NavTriangle parent, float g, Vector2 end)
        {
            t.m_iSessionID = m_iSessionID;
            t.m_bClosed = false;
            t.m_cParent = parent;
            t.m_fG = g;
            t.m_fF = g + Vector2.Distance(t.m_vecCenter, end);
        }

        NavTriangle Find(Vector2 p)
        {
            foreach (NavTriangle t in m_lstTriangles)
                if (t.IsPointIn(p)) return t;
            return null;
        }

        static bool SharedEdge(Triangle t1, Triangle t2, out Vector2 a, out Vector2 b)
        {
            a = b = Vector2.zero;
            int n = 0;
            foreach (Vector2 p in t1.m_vecPoints)
                foreach (Vector2 q in t2.m_vecPoints)
                    if (Same(p, q))
                    {
                        if (n++ == 0) a = p; else b = p;
                    }
            return n == 2;
        }

        static bool Same(Vector2 a, Vector2 b)
        {
            return (a - b).sqrMagnitude < NMath.EPSILON * NMath.EPSILON;
        }

        /// <summary>
        /// The funnel: the apex moves to a portal corner whenever one side of the funnel would
        /// cross the other.
        /// </summary>
        static void StringPull(List<Vector2> lefts, List<Vector2> rights, List<Vector2> path)
        {
            Vector2 apex = lefts[0], left = lefts[0], right = rights[0];
            int apexIndex = 0, leftIndex = 0, rightIndex = 0;
            path.Add(apex);
            for (int i = 1; i < lefts.Count; i++)
            {
                if (NMath.Cross(apex, right, rights[i]) >= 0)
                {
                    if (Same(apex, right) || NMath.Cross(apex, left, rights[i]) < 0)
                    {
                        right = rights[i];
                        rightIndex = i;
                    }
                    else
                    {
                        // The right side crosses the left: the left corner is a turn.
                        apex = left;
                        apexIndex = leftIndex;
                        AddPoint(path, apex);
                        left = right = apex;
                        leftIndex = rightIndex = i = apexIndex;
                        continue;
                    }
                }
                if (NMath.Cross(apex, left, lefts[i]) <= 0)
                {
                    if (Same(apex, left) || NMath.Cross(apex, right, lefts[i]) > 0)
                    {
                        left = lefts[i];
                        leftIndex = i;
                    }
                    else
                    {
                        apex = right;
                        apexIndex = rightIndex;
                        AddPoint(path, apex);
                        left = right = apex;
                        leftIndex = rightIndex = i = apexIndex;
                        continue;
                    }
                }
            }
            AddPoint(path, lefts[lefts.Count - 1]);
        }

        static void AddPoint(List<Vector2> path, Vector2 p)
        {
            if (!Same(path[path.Count - 1], p)) path.Add(p);
        }
    }
}
