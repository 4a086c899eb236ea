using UnityEngine;

/// <summary>
/// Builds what the game's Unity scene would hold, for the host and the tests alike: an inactive
/// root, the game world and the UI under it, then the root activated so every Awake runs after
/// every component exists.
/// </summary>
public static partial class SceneBuilder
{
	public static GameObject Root;

	public static GameObject Build()
	{
		Engine.Clear();
		Root = new GameObject("Scene");
		Root.SetActive(false);
		BuildWorld(Root.transform);
		BuildUI(Root.transform);
		Root.SetActive(true);
		return Root;
	}

	/// <summary>The camera, the player and the game-world managers (SceneBuilder.World.cs).</summary>
	static partial void BuildWorld(Transform root);

	/// <summary>The UI root with its UIPanel and ViewPresenter (SceneBuilder.UI.cs).</summary>
	static partial void BuildUI(Transform root);
}
