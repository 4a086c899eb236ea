// Stands in for the NGUI widget library's UIAnchor: it holds the side and the relative offset that
// the views set and read. Nothing is drawn, so applying moves nothing; a runOnlyOnce anchor
// switches itself off after its first applying frame, as NGUI's does.
using UnityEngine;

public class UIAnchor : MonoBehaviour
{
	public enum Side { BottomLeft, Left, TopLeft, Top, TopRight, Right, BottomRight, Bottom, Center }

	public Side side = Side.Center;
	public GameObject container;
	public Vector2 relativeOffset = Vector2.zero;
	public bool runOnlyOnce = true;
	public int framesNum;

	void Update()
	{
		framesNum++;
		if (runOnlyOnce)
			enabled = false;
	}
}
