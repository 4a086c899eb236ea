/*
 * Adds the world half of the scene under the inactive root that SceneBuilder.Build passes in, so
 * every component is attached before Unity runs any Awake on activation. Child makes and parents
 * each named object, and the camera, player and managers sit side by side under root.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game world of the scene: the camera, the player and the managers of play.
/// </summary>
public static partial class SceneBuilder
{
	static partial void BuildWorld(Transform root)
	{
		var cam = Child(root, "Main Camera");
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>();
		cam.AddComponent<CameraManager>();
		// From x=10 and turned -90 degrees about y, the camera faces -x toward the player, so its
		// run along z crosses the view.
		cam.transform.position = new Vector3(10, 2, 3);
		cam.transform.eulerAngles = new Vector3(0, -90, 0);

		// The player: 1 unit, feet p1 (front) and p2 (back), runs 8 units a second.
		var player = Child(root, "Player");
		// The box collider's default size of 1 at y=0.5 puts its bottom, and the feet at local
		// y=-0.5, on y=0.
		player.transform.position = Vector3.up * 0.5f;
		player.AddComponent<BoxCollider>();
		player.AddComponent<Rigidbody>();
		player.AddComponent<SimulateGravity>();
		player.AddComponent<UFO>();
		player.AddComponent<Bird>();
		player.AddComponent<Arrow>();
		player.AddComponent<Follow>();
		player.AddComponent<CubeManager>().ZSpeed = 8;
		Child(player.transform, "p1").transform.localPosition = new Vector3(0, -0.5f, 0.5f);
		Child(player.transform, "p2").transform.localPosition = new Vector3(0, -0.5f, -0.5f);
		Child(player.transform, "core");
		Child(player.transform, "propeller").AddComponent<Animation>();
		Child(player.transform, "smoke");
		Child(player.transform, "arrow");

		var maps = Child(root, "MapManager").AddComponent<MapManager>();
		maps.Parts = new List<Part>();
		maps.Golds = new List<Part>();
		maps.goldsPos = new List<Vector3>();
		// The pool as the editor bakes it.
		Child(root, "__MapCache").AddComponent<MapCacheManager>().GenList();
		Child(root, "LevelManager").AddComponent<LevelManager>();
		Child(root, "GameSceneManager").AddComponent<GameSceneManager>();
		Child(root, "SoundManager").AddComponent<SoundManager>();
		Child(root, "GameFailTimer").AddComponent<GameFailTimer>();
		var arrows = Child(root, "ArrowManager");
		arrows.AddComponent<ArrowManager>();
		Child(arrows.transform, "arrow").SetActive(false);
	}

	/// <summary>
	/// The new object starts at the world origin and keeps that world position when parented, so
	/// callers set localPosition afterwards.
	/// </summary>
	static GameObject Child(Transform parent, string name)
	{
		var go = new GameObject(name);
		go.transform.parent = parent;
		return go;
	}
}
