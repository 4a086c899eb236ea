using UnityEngine;

/// <summary>Builds the current level's map from Map.json, and its coins.</summary>
public class LevelManager : MonoBehaviour
{
	public static LevelManager Instance;
	public GameObject Golds;

	void Awake()
	{
		Instance = this;
	}

	public void GenLevel()
	{
		Gen(GameContext.Instance.GetLevelIndex());
	}

	public void GenTutLevel()
	{
		Gen(GameContext.Instance.GetTutLevelIndex());
	}

	void Gen(int index)
	{
		MapManager.Instance.Maps = StaticStore<Map>.Load().Infos[index].data;
		MapManager.Instance.Scene = CubeManager.Instance.GetGameSceneId(StaticStore<LevelInfo>.Load().Infos[index].scene);
		MapManager.Instance.Gen();
		GenGolds();
	}

	/// <summary>A coin at each of the map's coin positions, replacing any left.</summary>
	public void GenGolds()
	{
		ClearGolds();
		Golds = new GameObject("_Golds");
		var prefab = Resources.Load("Part/gold");
		foreach (var p in MapManager.Instance.Current.GetComponent<MapInfo>().Golds)
		{
			var go = Instantiate(prefab) as GameObject;
			go.transform.parent = Golds.transform;
			go.transform.position = p;
		}
	}

	public void ClearGolds()
	{
		if (Golds)
			DestroyImmediate(Golds);
	}
}
