using UnityEngine;

/// <summary>
/// On the main camera: watches the run from the side, from the other side for a mirrored map.
/// </summary>
public class CameraManager : MonoBehaviour
{
	public static CameraManager Instance;
	public float Distance = 10;

	void Awake()
	{
		Instance = this;
	}

	public void Positive()
	{
		Side(1);
	}

	public void Reverse()
	{
		Side(-1);
	}

	void Side(float s)
	{
		transform.position = new Vector3(Distance * s, transform.position.y, transform.position.z);
		transform.eulerAngles = new Vector3(0, -90 * s, 0);
	}
}
