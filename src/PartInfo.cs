/*
 * Flags that mark a map piece as an obstacle, floor or top floor.
 */
using UnityEngine;

public class PartInfo : MonoBehaviour
{
    public bool IsObstacle;
    public bool IsFloor;
    public bool IsTopFloor;
}
