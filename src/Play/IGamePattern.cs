using UnityEngine;

/// <summary>
/// A movement mode of the player object. CubeManager runs MainUpdate of every mode each frame;
/// only the enabled and playing one moves the player.
/// </summary>
public interface IGamePattern
{
	void SetP1(GameObject go);
	void SetP2(GameObject go);
	void SetCore(GameObject go);
	void SetCube(GameObject go);
	void SetEnable(bool enable);
	void Play();
	void Stop();
	void Jump();
	void MainUpdate();
	bool IsGrounded();
	GameObject GetGroundedPart();
}

/// <summary>
/// What the four modes share: the player's parts, vertical speed, and the vertical move that
/// stops on the top of blocks below (found by rays down from p1 and p2 on layer Block) and, for
/// the flying modes, under blocks above.
/// </summary>
public abstract class GamePatternBase : MonoBehaviour, IGamePattern
{
	protected GameObject p1;
	protected GameObject p2;
	protected GameObject core;
	protected GameObject cube;
	protected bool isEnable;
	protected bool isPlaying;
	protected bool grounded;
	protected GameObject groundedPart;
	public float VY;

	public void SetP1(GameObject go) { p1 = go; }
	public void SetP2(GameObject go) { p2 = go; }
	public void SetCore(GameObject go) { core = go; }
	public void SetCube(GameObject go) { cube = go; }
	public void SetEnable(bool enable) { isEnable = enable; }
	public virtual void Play() { isPlaying = true; }
	public void Stop() { isPlaying = false; VY = 0; }
	public virtual void Jump() { }
	public bool IsGrounded() { return grounded; }
	public GameObject GetGroundedPart() { return groundedPart; }

	public virtual void MainUpdate()
	{
		if (isEnable && isPlaying)
			Move();
	}

	protected abstract void Move();

	/// <summary>
	/// The highest block top under p1 or p2, below the player's centre.
	/// </summary>
	protected float Ground(out GameObject part)
	{
		float y = float.MinValue;
		part = null;
		foreach (var p in new[] { p1, p2 })
		{
			RaycastHit hit;
			var from = new Vector3(p.transform.position.x, transform.position.y, p.transform.position.z);
			if (Physics.Raycast(from, Vector3.down, out hit, 100, 1 << LayerMask.NameToLayer("Block")) && hit.point.y > y)
			{
				y = hit.point.y;
				part = hit.transform.gameObject;
			}
		}
		return y;
	}

	/// <summary>
	/// Moves the player up by dy, landing on the ground below, and under a ceiling when
	/// stopAtCeiling. Updates IsGrounded and GetGroundedPart.
	/// </summary>
	protected void MoveY(float dy, bool stopAtCeiling)
	{
		GameObject part;
		float ground = Ground(out part);
		var pos = transform.position;
		float y = pos.y + dy;
		if (stopAtCeiling && dy > 0)
		{
			RaycastHit hit;
			if (Physics.Raycast(pos, Vector3.up, out hit, 100, 1 << LayerMask.NameToLayer("Block")) && y + 0.5f > hit.point.y)
			{
				y = hit.point.y - 0.5f;
				VY = 0;
			}
		}
		grounded = dy <= 0 && y - 0.5f <= ground;
		groundedPart = grounded ? part : null;
		if (grounded)
		{
			y = ground + 0.5f;
			VY = 0;
		}
		transform.position = new Vector3(pos.x, y, pos.z);
	}
}
