using UnityEngine;

public static class GameObjectExtensions
{
	/// <summary>
	/// The first object named name below go, at any depth, active or not; null if none.
	/// </summary>
	public static GameObject FindChild(this GameObject go, string name)
	{
		foreach (Transform t in go.GetComponentsInChildren<Transform>(true))
			if (t.gameObject != go && t.name == name)
				return t.gameObject;
		return null;
	}

	public static GameObject FindChildFirstLevel(this GameObject go, string name)
	{
		for (int i = 0; i < go.transform.childCount; i++)
			if (go.transform.GetChild(i).name == name)
				return go.transform.GetChild(i).gameObject;
		return null;
	}

	public static void Hide(this GameObject go)
	{
		go.SetActive(false);
	}

	public static void Show(this GameObject go)
	{
		go.SetActive(true);
	}

	/// <summary>
	/// Puts go under parent with an identity local pose.
	/// </summary>
	public static void SetParent(this GameObject go, GameObject parent)
	{
		go.transform.parent = parent.transform;
		go.transform.localPosition = Vector3.zero;
		go.transform.localEulerAngles = Vector3.zero;
		go.transform.localScale = Vector3.one;
	}
}
