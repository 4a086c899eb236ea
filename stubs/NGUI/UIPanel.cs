// Stands in for the NGUI widget library's UIPanel: the marker of a UI root that views look up.
using UnityEngine;

public class UIPanel : MonoBehaviour
{
}
