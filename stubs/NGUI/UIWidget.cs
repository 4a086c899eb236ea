// Stands in for the NGUI widget library's UIWidget, UILabel and UISprite: nothing is drawn, the
// widgets only hold what the game sets and reads (text, sprite name, alpha, depth, pivot).
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

	public Pivot pivot = Pivot.Center;
	public int depth;
	public float alpha = 1f;
	public bool autoResizeBoxCollider;

	/// <summary>NGUI fits the BoxCollider to the drawn widget; nothing is drawn here, so it keeps its size.</summary>
	public void ResizeCollider()
	{
	}
}

public class UILabel : UIWidget
{
	public string text = "";
}

public class UISprite : UIWidget
{
	public string spriteName = "";
}
