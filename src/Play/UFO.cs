/*
 * Holding the button lifts the player, releasing lets it fall, at up to MaxSpeed, stopping under
 * ceilings.
 */
using UnityEngine;

/// <summary>Hold to rise, release to fall.</summary>
public class UFO : GamePatternBase
{
	public float Lift = 40;
	public float Gravity = 30;
	public float MaxSpeed = 8;

	protected override void Move()
	{
		VY = Mathf.Clamp(VY + (Input.GetMouseButton(0) ? Lift : -Gravity) * Time.deltaTime, -MaxSpeed, MaxSpeed);
		MoveY(VY * Time.deltaTime, true);
	}
}
