/*
 * Loads four background scenes at Awake, hidden under this object, each with a GameSceneInfo that
 * mirrors or restores it; Select shows one by its 1-based number.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>The four background scenes; one is shown at a time.</summary>
public class GameSceneManager : MonoBehaviour
{
	public static GameSceneManager Instance;
	public List<GameObject> Scenes = new List<GameObject>();
	public int Current = 1;

	void Awake()
	{
		Instance = this;
		for (int i = 1; i <= 4; i++)
		{
			var go = Instantiate(Resources.Load("Scene/scene_" + i)) as GameObject;
			go.name = "scene_" + i;
			go.SetParent(gameObject);
			go.AddComponent<GameSceneInfo>();
			go.Hide();
			Scenes.Add(go);
		}
	}

	public void Select(int i)
	{
		// Hiding all first leaves exactly one shown.
		Scenes.ForEach(e => e.Hide());
		Current = i;
		GetCurrentGameScene().Show();
	}

	/// <summary>Puts the current scene back unmirrored.</summary>
	public void Reset()
	{
		GetCurrentGameScene().GetComponent<GameSceneInfo>().Positive();
	}

	public GameObject GetCurrentGameScene()
	{
		// Current counts from 1, so scene 1 is index 0.
		return Scenes[Current - 1];
	}
}

public class GameSceneInfo : MonoBehaviour
{
	public void Positive()
	{
		transform.localScale = Vector3.one;
	}

	public void Reverse()
	{
		// Negative x scale mirrors the scene left to right.
		transform.localScale = new Vector3(-1, 1, 1);
	}
}
