/*
 * Moves this object along a path found on a triangle navigation mesh in the XZ plane. Assigning
 * navMeshData copies each triangle with CloneNavTriangle into a list, and Seek hands that list to
 * the shared Seeker before every search. SetDestination is throttled to once per 1/Frequency
 * seconds. It checks that the target lies inside some triangle and then stores the path. The
 * MainUpdate coroutine, started in Start, turns toward path[1] each frame, moves forward, and
 * drops waypoints as they are reached. Stop clears the path, which halts movement on the next
 * check.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using NavMesh.NavMesh;

public class DynamicNavMeshAgent : MonoBehaviour
{
    public float speed;
    public float stoppingDistance;
    public Color color = Color.blue;


    /// <summary>
    /// path[0] stands for the spot already reached and path[1] for the next goal, so movement needs
    /// at least two points.
    /// </summary>
    List<Vector3> path;
    Vector3 target;
    NavMeshData _navMeshData;
    List<NavTriangle> navTriangles;
    public bool IsShowPath;

    /// <summary>
    /// With 20, SetDestination accepts at most one call every 0.05 seconds.
    /// </summary>
    private float Frequency = 20f;
    private float lastFireTime;

    public bool IsSlowRotation;

    /// <summary>
    /// True when the last accepted target was outside the mesh or gave an empty path.
    /// </summary>
    public bool IsOut = true;
    public NavMeshData navMeshData
    {
        get
        {
            return _navMeshData;
        }
        set
        {
            // GetData is called on the new value, so assigning null here throws instead of
            // clearing the mesh.
            _navMeshData = value;
            List<NavTriangle> newNav = new List<NavTriangle>();
            List<NavMesh.NavMesh.Triangle> lstInternalTriangles = _navMeshData.GetData();
            foreach (var t in lstInternalTriangles)
            {
                NavTriangle ct = t.CloneNavTriangle();
                newNav.Add(ct);
            }
            navTriangles = newNav;
        }
    }
    bool isRun = false;
    public void Start()
    {
        // Stops any earlier loop, so calling Start again never leaves two MainUpdate loops moving
        // the agent.
        StopAllCoroutines();
        StartCoroutine(MainUpdate());
    }
    /// <summary>
    /// Checks only the XZ position against every triangle and returns on the first hit. navMeshData
    /// must already be assigned.
    /// </summary>
    bool isPointIn(Vector3 v)
    {
        Vector2 dv = new Vector2(v.x, v.z);
        for (int i = 0; i < navTriangles.Count; i++)
        {

            if (navTriangles[i].IsPointIn(dv))
            {
                return true;

            }
        }
        return false;

    }
    private IEnumerator MainUpdate()
    {
        while (true)
        {
            // The agent stays idle while it has fewer than two waypoints or while the game is
            // paused with a time scale of 0.
            if (path != null && path.Count > 1 && Time.timeScale != 0)
            {
                // This local hides the target field, so movement always aims at the next waypoint
                // and not at the final destination.
                Vector3 target = path[1];
                if (this.IsSlowRotation)
                {
                    //缓慢旋转
                    Vector3 oldAngle = this.transform.eulerAngles;
                    this.transform.LookAt(target);
                    Vector3 newAngle = this.transform.eulerAngles;
                    // Turns under 10 degrees, the short way round, snap. Larger ones blend over
                    // 200 frames at 0.005 per frame, not over time, and path is not rechecked
                    // during the turn.
                    if (Mathf.Abs(Mathf.DeltaAngle(oldAngle.y, newAngle.y)) < 10f)
                    {
                        this.transform.LookAt(target);
                        // Keeps only the yaw, so the agent stays upright even when the waypoint,
                        // which has y 0, is above or below it.
                        this.transform.eulerAngles = new Vector3(0, this.transform.eulerAngles.y, 0);
                    }
                    else
                    {
                        this.transform.eulerAngles = oldAngle;
                        float t = 0;
                        while (t < 1)
                        {
                            t += 0.005f;
                            this.transform.eulerAngles = new Vector3(0, Mathf.LerpAngle(oldAngle.y, newAngle.y, t), 0);
                            yield return null;
                        }
                        this.transform.eulerAngles = new Vector3(0, newAngle.y, 0);
                    }
                }
                else
                {
                    this.transform.LookAt(target);
                    this.transform.eulerAngles = new Vector3(0, this.transform.eulerAngles.y, 0);
                }
                // Near path[1] (or within stoppingDistance of the last one) that waypoint becomes
                // the current spot. Toward a further waypoint the agent steps one unit forward over
                // 1/speed seconds (speed 2 gives 0.5 s); at the last one it stops. A slow turn
                // yields, so Stop may have cleared the path meanwhile.
                if ((target - this.transform.position).magnitude < (path != null && path.Count == 2 ? Mathf.Max(stoppingDistance, 0.5f) : 0.5f))
                {
                    if (path != null)
                        path.RemoveAt(0);
                    // The step runs along the current facing for one unit and ends early if the
                    // path is cleared or shrinks below two points.
                    Vector3 start = this.transform.position;
                    Vector3 end = start + this.transform.forward;
                    float t = 0;
                    while (t < 1 && path != null && path.Count > 1 && Time.timeScale != 0)
                    {
                        // At speed 2 and 0.02 seconds per frame, t grows by 0.04 each frame, so
                        // the step takes 25 frames.
                        t += Time.deltaTime * speed;
                        this.transform.position = Vector3.Lerp(start, end, t);
                        yield return null;

                    }

                }
                else
                {
                    // When the waypoint is still far away, the agent moves speed units per second
                    // straight ahead.
                    this.transform.position += this.transform.forward * speed * Time.deltaTime;
                }
            }
            yield return null;
        }

    }
    public void Stop()
    {
        path = null;
    }
    /// <summary>
    /// SetDestination by target
    /// Set frequency as needed
    /// </summary>
    /// <param name="target"></param>
    public void SetDestination(Vector3 target)
    {
        // Calls inside the throttle window are dropped entirely. With lastFireTime 1.00, the next
        // call is accepted only once Time.time exceeds 1.05.
        if (Time.time > (lastFireTime + (1 / Frequency)))
        {
            if (!isPointIn(target))
            {
                path = null;
                IsOut = true;
            }
            else
            {
                path = this.Seek(this.transform.position, target);
                IsOut = path.Count() == 0;
            }

            this.target = target;
            lastFireTime = Time.time;
        }
    }

    /// <summary>
    /// Runs a full search without the inside-mesh check or the throttle, and stores nothing.
    /// </summary>
    public bool PointIsOut(Vector3 target)
    {
        List<Vector3> path = this.Seek(this.transform.position, target);
        if (path == null || path.Count() == 0)
        {
            return true;
        }
        return false;
    }

    public List<Vector3> Seek(Vector3 sPos, Vector3 ePos)
    {
        // A null result is separate from an empty list, so callers test for both.
        if (!navMeshData)
        {
            return null;
        }
        // The Seeker is a single shared instance, so its triangle set is reassigned on every call.
        // This makes each agent search its own mesh.
        NavMesh.NavMesh.Seeker.GetInstance().NavMeshData = navTriangles;

        List<Vector2> path2d;
        List<Vector3> path = new List<Vector3>();
        Vector2 s = new Vector2(sPos.x, sPos.z);
        Vector2 e = new Vector2(ePos.x, ePos.z);
        NavMesh.NavMesh.Seeker.GetInstance().Seek(s, e, out path2d, -1);
        for (int i = 0; i < path2d.Count; i++)
        {
            // Waypoints are placed at height 0 whatever the start and end heights were.
            path.Add(new Vector3(path2d[i].x, 0, path2d[i].y));
        }
        return path;
    }
    void OnDrawGizmos()
    {
        this.DrawPath();
    }
    private void DrawPath()
    {
        // Drawn only as editor gizmos, one line for each pair of consecutive waypoints.
        if (IsShowPath && path != null && path.Count > 1)
        {
            for (int i = 0; i < path.Count - 1; i++)
            {
                Gizmos.color = color;
                Gizmos.DrawLine(path[i], path[i + 1]);
            }
        }
    }
}
