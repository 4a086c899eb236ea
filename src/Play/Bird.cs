using UnityEngine;

/// <summary>A tap flaps up, then it falls.</summary>
public class Bird : GamePatternBase
{
	public float Flap = 9;
	public float Gravity = 30;

	public override void Jump()
	{
		if (isPlaying)
			VY = Flap;
	}

	protected override void Move()
	{
		VY -= Gravity * Time.deltaTime;
		MoveY(VY * Time.deltaTime, true);
	}
}
