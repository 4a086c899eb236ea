using UnityEngine;

/// <summary>
/// A checkpoint: the mode to restore and the marker object.
/// </summary>
public class RevicePoint
{
    public GameObject Point;
    public GamePattern GP;
    /// <summary>
    /// Shared counter that gives markers distinct names. It is never reset.
    /// </summary>
    public static int i = 0;

    public static RevicePoint Gen(GamePattern gp, Vector3 pos, GameObject parent)
    {
        RevicePoint rp = new RevicePoint();
        rp.GP = gp;
        GameObject prefab = Resources.Load("Effect/RevivePoint") as GameObject;
        GameObject go = Object.Instantiate(prefab) as GameObject;
        go.transform.position = pos;
        go.transform.parent = parent.transform;
        go.name = "RevivePoint_" + RevicePoint.i;
        RevicePoint.i++;
        rp.Point = go;
        return rp;
    }
}
