using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

/// <summary>
/// Static game data: Resources/StaticData/&lt;T&gt;.json read once and kept.
/// </summary>
public static class StaticStore<T> where T : class
{
	static T data;

	public static T Load ()
	{
		if (data == null) {
			data = JsonSerializer.Deserialize<T> (Resources.Load<TextAsset> ("StaticData/" + typeof(T).Name).text, ActiveStore.Json);
		}
		return data;
	}
}

/// <summary>Index 0 is the tutorial level, 1..GameContext.LevelMAX the levels.</summary>
public class LevelInfo
{
	public List<LevelInfoPart> Infos;
}

public class LevelInfoPart
{
	public string id;
	public string name;
	public string scene;
	public bool rotated;
}

/// <summary>One map string per level, same index as LevelInfo.</summary>
public class Map
{
	public List<MapPart> Infos;
}

public class MapPart
{
	public string data;
}

public class CubeInfo
{
	public List<CubeInfoPart> Infos;
}

public class CubeInfoPart
{
	public string id;
	public string name;
	public string model;
	public float angle;
	public string rank;
	public string buy_price;
	/// <summary>Chance in the reward box, relative to the other cubes' weights.</summary>
	public int weight;
}

public class AchInfo
{
	public List<AchInfoPart> Infos;
}

public class AchInfoPart
{
	public string id;
	public string name;
	public string description;
	/// <summary>The GameContext counter (st_*) that must reach gc_value.</summary>
	public string gc_key;
	public int gc_value;
}

/// <summary>The gold packs of the shop, in the order of its Buy1..Buy6.</summary>
public class Currency
{
	public List<CurrencyPart> Infos;
}

public class CurrencyPart
{
	public int count;
	public float price_dollars;
}
