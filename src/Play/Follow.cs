using UnityEngine;

/// <summary>On the player: between Begin and Stop the main camera keeps pace with it.</summary>
public class Follow : MonoBehaviour
{
	public Vector3 Offset = new Vector3(0, 1.5f, 3);
	bool following;

	public void Begin()
	{
		following = true;
	}

	public void Stop()
	{
		following = false;
	}

	void LateUpdate()
	{
		if (!following || !Camera.main)
			return;
		var cam = Camera.main.transform;
		cam.position = new Vector3(cam.position.x, transform.position.y + Offset.y, transform.position.z + Offset.z);
	}
}
