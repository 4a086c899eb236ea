/*
 * Parses comma-separated map strings into Part records, counts how many of each part one map
 * needs, and prebuilds a pool of instantiated pieces under a "cache" child, sized to the largest
 * count seen in any map. GenList drives the build: it runs Gen once per stored map, then loads and
 * instantiates prefabs for each counted name. Get and Put then lend and return pieces through
 * holders named after each part, so GenList must run before them. IsLow switches the resource
 * folders and replaces pooling with load-on-demand and destroy-on-return.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Xml.Linq;
using UnityEngine;

public class MapCacheManager : MonoBehaviour
{
    /// <summary>
    /// Tokens joined before Maps in parseMap. Its twelve "_" entries shift the Index of every map
    /// token by twelve.
    /// </summary>
    public string Prefix = "_,_,_,_,_,_,_,_,_,_,_,_";

    /// <summary>
    /// Tokens joined after Maps, so each parsed map ends with twelve empty slots and an E01 part.
    /// </summary>
    public string Suffix = "_,_,_,_,_,_,_,_,_,_,_,_,E01";

    private List<Part> Parts = new List<Part>();

    /// <summary>
    /// Count of each part name in the map last parsed by Gen, rebuilt on each Gen call.
    /// </summary>
    public Dictionary<string, int> PartNums = new Dictionary<string, int>();

    /// <summary>
    /// Largest per-map count of each name seen since GenList last cleared it. This sets how many
    /// copies GenList instantiates.
    /// </summary>
    public Dictionary<string, int> MaxPartNums = new Dictionary<string, int>();

    /// <summary>
    /// One comma per slot: "_" is an empty slot, "R" adds no part, and "|" puts several parts in
    /// one slot. Each part is a name followed by an optional #X and either !Y (positive) or ?Y
    /// (negative).
    /// </summary>
    public string Maps = "_,_,A01#1!1.1|A01#1!2,_";

    public bool CacheMax = false;
    public bool IsLow = false;

    public GameObject cache;

    /// <summary>
    /// Running character offset into the joined string. parseMap resets it, and each token and
    /// separator advances it.
    /// </summary>
    int stringPos;

    static MapCacheManager instance;

    public static MapCacheManager Instance
    {
        get
        {
            // In edit mode Awake has not run, so the instance is found through the object named
            // "__MapCache". GetPooled and Put use the same name in their paths.
            if (!Application.isPlaying)
            {
                return GameObject.Find("__MapCache").GetComponent<MapCacheManager>();
            }

            return instance;
        }
    }

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Gen does not clear MaxPartNums, so repeated calls keep the maximum for each name across
    /// maps. For example, a map with two A01 parts after one with three leaves MaxPartNums["A01"]
    /// at 3.
    /// </summary>
    public void Gen()
    {
        PartNums.Clear();
        Parts.Clear();
        parseMap();

        if (IsLow)
        {
            // In low mode counting stops at the first part whose name contains "G01". That part
            // and everything after it, including the suffix's E01, go uncounted.
            foreach(var e in Parts)
            {
                if (e.Name.Contains("G01"))
                {
                    break;
                }

                if (!PartNums.ContainsKey(e.Name))
                {
                    PartNums[e.Name] = 0;
                }

                PartNums[e.Name]++;
            }
        }
        else
        {
            Parts.ForEach(e => {
                if (!PartNums.ContainsKey(e.Name))
                {
                    PartNums[e.Name] = 0;
                }

                PartNums[e.Name]++;
            });
        }

        PartNums.ToList().ForEach(e => {
            if (!MaxPartNums.ContainsKey(e.Key))
            {
                MaxPartNums[e.Key] = e.Value;
            }
            else if(MaxPartNums[e.Key] < e.Value)
            {
                MaxPartNums[e.Key] = e.Value;
            }
        });
    }

    public void GenList()
    {
        MaxPartNums.Clear();

        // Any previous cache child is destroyed so a rebuild starts from an empty pool.
        cache = gameObject.FindChild("cache");

        if (cache)
        {
            DestroyImmediate(cache);
        }

        cache = new GameObject("cache");
        cache.transform.parent = gameObject.transform;
        cache.transform.localScale = Vector3.one;
        // The pool sits far from the scene at local (-1000, -1000, -1000).
        cache.transform.localPosition = Vector3.one * -1000;
        cache.transform.localEulerAngles = Vector3.zero;

        // In low mode nothing refills MaxPartNums here. Only the top and floor holders are made,
        // and GetLow loads pieces on demand.
        if (IsLow)
        {
            
        }
        else
        {
            // Each stored map is parsed in turn, which leaves Maps set to the last map's data.
            StaticStore<Map>.Load().Infos.ForEach(e => {
                Maps = e.data;
                Gen();
            });
        }

        foreach (var e in MaxPartNums)
        {
            _.Log(e.Key, ":", e.Value);

            string path = "Missions/Styles1/" + e.Key;

            if (IsLow)
            {
                path = "Missions/Styles2/" + e.Key;
            }
            else
            {
                path = "Missions/Styles1/" + e.Key;
            }

            // Empty slots have no prefab and get no holder.
            if (e.Key == "_")
            {

            }
            else
            {
                GameObject go = Resources.Load(path) as GameObject;

                for (int i = 0; i < e.Value; i++)
                {
                    // One holder per name is made before its first copy. GetPooled and Put find it
                    // through the path __MapCache/cache/<name>.
                    if (!cache.FindChildFirstLevel(e.Key))
                    {
                        var only = new GameObject(e.Key);
                        only.transform.name = e.Key;
                        only.SetParent(cache);
                    }

                    var parent = cache.FindChildFirstLevel(e.Key);

                    var copy = Instantiate(go) as GameObject;
                    copy.transform.name = e.Key;
                    copy.SetParent(parent);

                    if (IsLow)
                    {
                        copy.Hide();
                    }
                }
            }
        }

        // Logs the total number of pooled copies, not counting empty slots.
        _.Log("SUM:", MaxPartNums.Where(e => e.Key != "_").Select(e => e.Value).Sum());

        if (!cache.FindChildFirstLevel("top"))
        {
            var top = new GameObject("top");
            top.transform.name = "top";
            top.SetParent(cache);
        }

        if (!cache.FindChildFirstLevel("floor"))
        {
            var floor = new GameObject("floor");
            floor.transform.name = "floor";
            floor.SetParent(cache);
        }

        string topPath = "Part/top";
        string floorPath = "Part/floor";

        // Only normal mode prebuilds a top and a floor. In low mode GetLow instantiates them into
        // these holders when asked.
        if (!IsLow)
        {
            //添加Top
            var top = Instantiate(Resources.Load(topPath)) as GameObject;
            top.transform.name = "top";
            top.transform.parent = cache.FindChildFirstLevel("top").transform;

            top.transform.localScale = Vector3.one;
            top.transform.localPosition = Vector3.zero;
            top.transform.localEulerAngles = Vector3.zero;

            var floor = Instantiate(Resources.Load(floorPath)) as GameObject;
            floor.transform.name = "floor";
            floor.transform.parent = cache.FindChildFirstLevel("floor").transform;

            floor.transform.localScale = Vector3.one;
            floor.transform.localPosition = Vector3.zero;
            floor.transform.localEulerAngles = Vector3.zero;
        }
    }

    /// <summary>
    /// The name is the first character plus every following letter or digit. So "A01#1!1.1" gives
    /// the name A01, X = 1 from "#1!1.1" and Y = 1.1 from "!1.1". If both ! and ? appear, the ?
    /// value and the negative flag win because ? is checked last. StringPos records where the token
    /// starts, and the offset then moves past the token and its one-character separator.
    /// </summary>
    Part handlePart(string str, int index)
    {
        var i = 0;

        for (i = 1; i < str.Length; i++)
        {
            var j = str[i];

            if (!Char.IsLetterOrDigit(j))
            {
                break;
            }
        }

        Part part = new Part();
        part.Name = str.Substring(0, i);
        part.Index = index;

        if (str.Contains("#"))
        {
            part.X = parseFloat(str.Substring(str.IndexOf("#")));
        }

        if (str.Contains("!"))
        {
            part.Y = parseFloat(str.Substring(str.IndexOf("!")));
            part.IsPositive = true;
        }

        if (str.Contains("?"))
        {
            part.Y = parseFloat(str.Substring(str.IndexOf("?")));
            part.IsPositive = false;
        }

        part.StringPos = stringPos;
        stringPos += str.Length + 1;
        part.Length = str.Length;
        return part;
    }

    /// <summary>
    /// Skips the marker at index 0 and reads digits and dots. A dot not followed by a digit ends
    /// the number, so "#2.!" yields 2. With no digit after the marker the substring is empty, and
    /// float.Parse throws a FormatException.
    /// </summary>
    float parseFloat(string str)
    {
        var i = 0;

        for (i = 1; i < str.Length; i++)
        {
            var j = str[i];

            if (j == '.')
            {
                if (i + 1 == str.Length || !char.IsDigit(str[i + 1]))
                {
                    break;
                }
            }

            if (!char.IsDigit(j) && j != '.')
            {
                break;
            }
        }

        var s = str.Substring(1, i - 1);

        // The invariant culture keeps the dot as the decimal separator whatever the device locale.
        return float.Parse(s, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Each comma token's position in the joined list becomes the Index of its parts, and the parts
    /// of a "|" group share it. With the default strings the A01 group is token 14. Its parts get
    /// StringPos 28 and 38, their offsets in the joined string.
    /// </summary>
    void parseMap()
    {
        stringPos = 0;

        var maps = Prefix + "," + Maps.Trim() + "," + Suffix;

        // Empty tokens, from a comma at either end of Maps or an empty Maps, are dropped.
        List<string> lines = maps.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList();

        for (int i = 0; i < lines.Count; i++)
        {
            string str = lines[i];

            if (str == "_")
            {
                var part = new Part();
                part.Name = "_";
                part.X = part.Y = 0;
                part.Index = i;
                part.StringPos = stringPos;
                part.Length = 1;
                Parts.Add(part);
                // An empty slot takes one character plus its comma.
                stringPos += 1 + 1;
            }
            else if (str.Contains("|"))
            {
                List<string> current = str.Split('|').ToList();
                List<Part> tempParts = new List<Part>();

                for (int j = 0; j < current.Count; j++)
                {
                    var part = handlePart(current[j], i);

                    tempParts.Add(part);
                }

                Parts.AddRange(tempParts);
            }
            else
            {
                // "R" entries add no part; two covers the "R" and its comma.
                if (str == "R")
                {
                    stringPos += 2;
                }
                else
                {
                    var part = handlePart(str, i);

                    Parts.Add(part);
                }
            }
        }
    }

    /// <summary>
    /// Top and floor are parented under their holders with a reset transform. Other parts keep the
    /// clone name Unity gives and get no parent; Put destroys them in low mode anyway.
    /// </summary>
    GameObject GetLow(string name)
    {
        if (name == "top")
        {
            string topPath = "Part_Low/top";

            var top = Instantiate(Resources.Load(topPath)) as GameObject;
            top.transform.name = "top";
            top.transform.parent = cache.FindChildFirstLevel("top").transform;

            top.transform.localScale = Vector3.one;
            top.transform.localPosition = Vector3.zero;
            top.transform.localEulerAngles = Vector3.zero;

            return top;
        }

        if (name == "floor")
        {
            string floorPath = "Part_Low/floor";

            var floor = Instantiate(Resources.Load(floorPath)) as GameObject;
            floor.transform.name = "floor";
            floor.transform.parent = cache.FindChildFirstLevel("floor").transform;

            floor.transform.localScale = Vector3.one;
            floor.transform.localPosition = Vector3.zero;
            floor.transform.localEulerAngles = Vector3.zero;

            return floor;
        }

        string path = "Missions/Styles2/" + name;

        GameObject go = Resources.Load(path) as GameObject;
        var copy = Instantiate(go) as GameObject;
        return copy;
    }

    GameObject GetPooled(string name)
    {
        // The holder must already exist, so GenList has to have run.
        var parent = GameObject.Find("__MapCache/cache/" + name);

        for (int j = 0; j < parent.transform.childCount; j++)
        {
            // Returns the first child tagged with the part name. The child stays under the holder,
            // so the caller has to reparent it, or the next call returns the same object.
            if (parent.transform.GetChild(j).parent == parent.transform && parent.transform.GetChild(j).CompareTag(name))
            {
                return parent.transform.GetChild(j).gameObject;
            }
        }

        return null;
    }

    public GameObject Get(string name)
    {
        if (IsLow)
        {
            return GetLow(name);
        }

        var go = GetPooled(name);

        if (go)
        {
            return go;
        }

        string path = "Missions/Styles1/" + name;

        GameObject prefab = Resources.Load(path) as GameObject;
        go = Instantiate(prefab) as GameObject;
        // The fresh copy is named after the part so that Put can later find its holder by name.
        go.name = name;
        return go;
    }

    public void Put(GameObject go)
    {
        if (IsLow)
        {
            // In low mode, top and floor are kept and hidden in their holders. Every other piece
            // is destroyed, because GetLow loads a new one on each Get.
            if (go.name == "top" || go.name == "floor")
            {
            }
            else
            {
                DestroyImmediate(go);
                return;
            }
        }

        // The holder is found by the object's name, so a piece must keep the name Get gave it.
        var parent = GameObject.Find("__MapCache/cache/" + go.name);

        go.transform.parent = parent.transform;
        go.transform.localScale = Vector3.one;
        go.transform.localPosition = Vector3.zero;
        go.transform.localEulerAngles = Vector3.zero;

        if (IsLow)
        {
            go.Hide();
        }
    }

    /// <summary>
    /// Returns each object in list order through the single-object Put.
    /// </summary>
    public void Put(List<GameObject> list)
    {
        list.ForEach(e => {
            Put(e);
        });
    }
}

public abstract class CodeParserPosition
{

}
