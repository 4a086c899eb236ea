// Stands in for the NGUI widget library's UIStretch: it holds the style and the relative size that
// the views set and read. Nothing is drawn, so applying resizes nothing; a runOnlyOnce stretch
// switches itself off after its first applying frame, as NGUI's does.
using UnityEngine;

public class UIStretch : MonoBehaviour
{
	public enum Style { None, Horizontal, Vertical, Both, BasedOnHeight, FillKeepingRatio, FitInternalKeepingRatio }

	public Style style = Style.None;
	public GameObject container;
	public Vector2 relativeSize = Vector2.one;
	public bool runOnlyOnce = true;
	public int framesNum;

	void Update()
	{
		framesNum++;
		if (runOnlyOnce)
			enabled = false;
	}
}
