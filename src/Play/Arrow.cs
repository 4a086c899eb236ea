using UnityEngine;

/// <summary>Hold to rise diagonally, release to fall diagonally, at the forward speed.</summary>
public class Arrow : GamePatternBase
{
	protected override void Move()
	{
		VY = GetComponent<CubeManager>().ZSpeed * (Input.GetMouseButton(0) ? 1 : -1);
		MoveY(VY * Time.deltaTime, false);
	}
}
