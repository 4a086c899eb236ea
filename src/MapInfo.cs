/*
 * Holds a map's gold positions and a list of _T entries. Its editor context-menu commands set the
 * object's X scale to 1, or mirror it with -1.
 */
using System.Collections.Generic;
using UnityEngine;

public class MapInfo : MonoBehaviour
{
    public List<Vector3> Golds = new List<Vector3>();
    public List<_T> TS = new List<_T>();

    public bool Reverse = false;

    [ContextMenu("Positive")]
    public void Positive()
    {
        gameObject.transform.localScale = Vector3.one;
    }

    [ContextMenu("Reverse")]
    public void ReverseSelf()
    {
        gameObject.transform.localScale = new Vector3(-1, 1, 1);
    }
}
