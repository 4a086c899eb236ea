using UnityEngine;

/// <summary>
/// The cube mode: gravity, a tap jumps when grounded, a ring allows one jump in the air and a pad
/// launches to a height. Its ground check runs in every mode, since CubeManager asks it whether
/// the player stands on an obstacle.
/// </summary>
public class SimulateGravity : GamePatternBase
{
	public float Gravity = 50;
	public float JumpSpeed = 16;
	bool twoJump;

	public override void Play()
	{
		base.Play();
		twoJump = false;
	}

	public override void Jump()
	{
		if (!isPlaying || !(grounded || twoJump))
			return;
		VY = JumpSpeed;
		grounded = twoJump = false;
	}

	public void SetTwoJump()
	{
		twoJump = true;
	}

	public void HighJump(float height)
	{
		VY = Mathf.Sqrt(2 * Gravity * height);
		grounded = false;
	}

	public void ResetCube()
	{
		VY = 0;
		twoJump = false;
		if (cube)
			cube.transform.localEulerAngles = Vector3.zero;
	}

	protected override void Move()
	{
		VY -= Gravity * Time.deltaTime;
		MoveY(VY * Time.deltaTime, false);
		if (grounded)
			twoJump = false;
	}

	public override void MainUpdate()
	{
		if (isEnable && isPlaying)
			Move();
		else
		{
			grounded = transform.position.y - 0.5f <= Ground(out groundedPart) + 0.01f;
			if (!grounded)
				groundedPart = null;
		}
	}
}
