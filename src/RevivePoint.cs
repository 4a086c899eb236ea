/*
 * Pairs a checkpoint object with the pattern to restore; Gen instantiates the Effect/RevivePoint
 * prefab at a position under a parent.
 */
using UnityEngine;

public class RevivePoint
{
    public GameObject Point;
    public GamePattern GP;
    /// <summary>
    /// Shared counter never reset here, giving names RevivePoint_0, RevivePoint_1 and onward.
    /// </summary>
    public static int i = 0;

    public static RevivePoint Gen(GamePattern gp, Vector3 pos, GameObject parent)
    {
        RevivePoint rp = new RevivePoint();
        rp.GP = gp;
        GameObject prefab = Resources.Load("Effect/RevivePoint") as GameObject;
        GameObject go = Object.Instantiate(prefab) as GameObject;
        go.transform.position = pos;
        go.transform.parent = parent.transform;
        go.name = "RevivePoint_" + RevivePoint.i;
        RevivePoint.i++;
        rp.Point = go;
        return rp;
    }
}
