using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using UnityEngine;

/// <summary>
/// Save data: one repository (a list of records) per model type, kept in PlayerPrefs as JSON
/// under the type's name.
/// </summary>
public static class ActiveStore
{
	public static JsonSerializerOptions Json = new JsonSerializerOptions { IncludeFields = true };

	static Dictionary<Type, object> repositories = new Dictionary<Type, object> ();

	/// <summary>
	/// Drops the loaded repositories, so the next use reads them again from PlayerPrefs.
	/// </summary>
	public static void Reload ()
	{
		repositories.Clear ();
	}

	public class ASModel<T> where T : ASModel<T>
	{
		public static List<T> Repository {
			get {
				object r;
				if (!repositories.TryGetValue (typeof(T), out r)) {
					string s = PlayerPrefs.GetString (typeof(T).Name, "");
					r = s == "" ? new List<T> () : JsonSerializer.Deserialize<List<T>> (s, Json);
					repositories [typeof(T)] = r;
				}
				return (List<T>)r;
			}
		}

		/// <summary>Adds the record if it is new and writes the whole repository.</summary>
		public void Save ()
		{
			if (!Repository.Contains ((T)this)) {
				Repository.Add ((T)this);
			}
			PlayerPrefs.SetString (typeof(T).Name, JsonSerializer.Serialize (Repository, Json));
			PlayerPrefs.Save ();
		}
	}
}

/// <summary>One record per level, same index as LevelInfo (0 is the tutorial).</summary>
public class LevelModel : ActiveStore.ASModel<LevelModel>
{
	/// <summary>Best progress, 0..1.</summary>
	public float NormalProgress;
	public bool FirstPlay;
	public bool FirstComplete;
	public bool PracticeFirstComplete;
}

/// <summary>One record per cube, same order as CubeInfo.</summary>
public class CubeModel : ActiveStore.ASModel<CubeModel>
{
	public string ID;
	public bool Bought;

	public static bool Have (string id)
	{
		return Repository.Any (e => e.ID == id && e.Bought);
	}
}

public class AchModel : ActiveStore.ASModel<AchModel>
{
	public string ID;
	public bool Completed;
}

public class MoneyModel : ActiveStore.ASModel<MoneyModel>
{
	public int Golds;

	public static MoneyModel Instance {
		get {
			if (Repository.Count == 0) {
				Repository.Add (new MoneyModel ());
			}
			return Repository [0];
		}
	}
}
