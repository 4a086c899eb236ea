/*
 * Builds a level from the text in Maps. Gen clears the old map, makes a fresh "_Maps" root, and
 * parses Prefix, Maps and Suffix into Part records. It also picks the parts that carry coins and
 * works out the coin positions. It then places cached pieces, adds top strips between G01/G02
 * pairs and a floor, and may restyle materials. Parts, Golds, goldsPos, PartGos, tops, stringPos
 * and Current carry state between these steps.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System;
using System.Globalization;

public class MapManager : MonoBehaviour
{
    public GameObject Current;

    /// <summary>
    /// Parts holds every parsed piece in column order, Golds holds the subset that gets a coin, and
    /// goldsPos holds one position per Golds entry in the same order.
    /// </summary>
    public List<Part> Parts;
    public List<Part> Golds;
    public List<Vector3> goldsPos;

    /// <summary>
    /// Flipped parts (the "?" marker) are placed at TopY minus their Y.
    /// </summary>
    public float TopY = 15;
    /// <summary>
    /// Wraps Maps with twelve empty columns before it and twelve empty columns plus E01 after it.
    /// </summary>
    public string Prefix = "_,_,_,_,_,_,_,_,_,_,_,_";
    public string Suffix = "_,_,_,_,_,_,_,_,_,_,_,_,E01";
    public bool EditorMode;
    public float TimeScale = 1;
    public int ShowErrorStringLen = 10;

    /// <summary>
    /// Comma-separated columns. Each column is "_", "R", or tokens joined by "|", and a token is a
    /// name followed by optional #X, !Y (upright) or ?Y (flipped). Behind the twelve-column Prefix,
    /// this sample gives two A01 parts at index 14 with X 1 and Y 1.1 and 2.
    /// </summary>
    public string Maps = "_,_,A01#1!1.1|A01#1!2,_";

    /// <summary>
    /// Running character offset of each token in the joined Prefix, Maps and Suffix string.
    /// </summary>
    private int stringPos = 0;

    static MapManager instance = null;
    /// <summary>
    /// Every object placed for the current map, which Recycling hands back to the cache.
    /// </summary>
    public List<GameObject> PartGos = new List<GameObject>();
    public List<GameObject> tops = new List<GameObject>();

    #region Scene

    public int Scene = 1;

    #endregion

    public static MapManager Instance
    {
        get { return instance; }
    }

    void Awake()
    {
        instance = this;
        // This stays null if no "_Maps" object exists yet; Gen makes one.
        Current = GameObject.Find("_Maps");
    }

    /// <summary>
    /// Only empties the lists; the objects themselves are left alone.
    /// </summary>
    public void Clear()
    {
        PartGos.Clear();
        tops.Clear();
    }

    public void Recycling()
    {
        // When the cache is full, the whole root is destroyed instead of storing its pieces.
        if (MapCacheManager.Instance.CacheMax)
        {
            if (Current)
            {
                DestroyImmediate ( Current );
            }
        }
        else
        {
            MapCacheManager.Instance.Put ( PartGos );
        }

        Clear();
    }

    [ContextMenu("Gen")]
    public void Gen()
    {
        Recycling();

        Current = GameObject.Find("_Maps");
        if (Current)
        {
            DestroyImmediate ( Current );
        }

        // The new root must exist with its MapInfo before parseMap, because an "R" column writes
        // Reverse into it.
        Current = new GameObject("_Maps");
        Current.AddComponent<MapInfo>();

        // parseMap and createGold append, so the lists from any earlier map are emptied first.
        Parts.Clear();
        Golds.Clear();
        goldsPos.Clear();

        parseMap();
        genMap();

        if (MapCacheManager.Instance && !MapCacheManager.Instance.IsLow)
        {
            ChangeMats(Current, this.Scene);
        }

        // MapInfo gets the same list object as goldsPos, not a copy.
        Current.GetComponent<MapInfo>().Golds = goldsPos;
        Current.GetComponent<MapInfo>().TS = Current.GetComponentsInChildren<_T>().ToList();
    }

    /// <summary>
    /// The name is the leading run of letters and digits, and the first character is always taken.
    /// For "A01#1!2" this gives name "A01", X 1, Y 2 and upright. If a token has both "!" and "?",
    /// "?" wins because it is checked last. stringPos moves past the token plus one separator.
    /// </summary>
    Part handlePart(string str, int index)
    {
        int i = 0;
        for (i = 1; i < str.Length; i++)
        {
            var p = str[i];
            if (!char.IsLetterOrDigit(p))
                break;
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
    /// Skips the marker character and reads digits and dots, taking a dot only when a digit
    /// follows. So "#1.5!2" gives 1.5 and "!2." gives 2. If no digit follows the marker,
    /// float.Parse gets an empty string and throws FormatException.
    /// </summary>
    float parseFloat(string str)
    {
        int i = 0;
        for (i = 1; i < str.Length; i++)
        {
            var p = str[i];
            if (p == '.')
            {
                if (i + 1 == str.Length || !char.IsDigit(str[i + 1]))
                {
                    break;
                }
            }
            if (!char.IsDigit(p) && p != '.')
                break;
        }

        var result = str.Substring(1, i - 1);
        return float.Parse(result, CultureInfo.InvariantCulture);
    }

    void parseMap()
    {
        // A rejected Maps leaves Parts and Golds empty, so Gen still builds the floor.
        if (Maps.Contains("__"))
        {
            _.Log("contains __");
            return;
        }
        if (Maps.Contains(",,"))
        {
            _.Log("contains ,,");
            return;
        }

        stringPos = 0;

        string maps = Prefix + "," + Maps.Trim() + "," + Suffix;

        // A comma at either end of Maps, or an empty Maps, leaves an empty token, which is dropped.
        var lines = maps.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList();

        // Whether coins are being laid. Any part whose name contains "H" flips it, and P01 turns
        // it off; E01 turns it off only when it stands alone in its column.
        bool isA = true;

        for (int i = 0; i < lines.Count; i++)
        {
            string line = lines[i];

            if (line == "_")
            {
                Part p = new Part();
                p.Name = "_";
                p.X = p.Y = 0;
                // An empty column still takes an index, and a coin placed here sits at Y 0.
                p.Index = i;
                p.StringPos = stringPos;
                p.Length = 1;

                Parts.Add(p);
                if(isA)
                {
                    Golds.Add(p);
                }
                stringPos += 2;
            }
            else if (line.Contains("|"))
            {
                // All pieces in a "|" column share index i. Every piece applies its toggles before
                // the coin check, so the state after the whole column decides.
                var temp = line.Split('|').ToList();
                var l = new List<Part>();
                for (int j = 0; j < temp.Count; j++)
                {
                    var p = handlePart(temp[j], i);
                    if(p.Name.Contains("H"))
                    {
                        isA = !isA;
                    }
                    if (p.Name.Contains("P01"))
                    {
                        isA = false;
                    }
                    l.Add(p);
                }
                Parts.AddRange(l);

                //查找最高的金币
                var highest = l.Where(e=>e.IsPositive).OrderByDescending(e=>e.Y).FirstOrDefault();
                //判断是不是金币
                if(isA)
                {
                    if(highest != null)
                    {
                        // Any name containing "A", plus B01 and B03, gets a coin.
                        if(highest.Name.Contains("A") || highest.Name.Contains("B01") || highest.Name.Contains("B03"))
                        {
                            Golds.Add(highest);
                        }
                    }
                }
            }
            else if(line == "R")
            {
                // "R" adds no Part, but it still takes an index, so the columns after it shift by
                // one. Two covers the "R" and its comma.
                Current.GetComponent<MapInfo>().Reverse = true;
                stringPos += 2;
            }
            else
            {
                Part p = handlePart(line, i);
                if(p.Name.Contains("H"))
                {
                    isA = !isA;
                }
                if (p.Name.Contains("P01"))
                {
                    isA = false;
                }
                // The Suffix ends with E01, so coin laying is off at the end of every map.
                if (p.Name.Contains("E01"))
                {
                    isA = false;
                }
                Parts.Add(p);

                //判断是不是金币
                if(isA)
                {
                    if (p.IsPositive)
                    {
                        if (p.Name.Contains("A") || p.Name.Contains("B01") || p.Name.Contains("B03"))
                        {
                            Golds.Add(p);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Sets a height above the part by name, which is 1 for any other name, including "_". The
    /// previous Golds entry adds 1 for B01 or 0.5 for B03. The i &gt; 1 check means the first two
    /// entries never get this bonus.
    /// </summary>
    void createGold(int i, Part p)
    {
        float h = 1;
        switch (p.Name)
        {
            case "A01":
                h = 2;
                break;
            case "A02":
                h = 3;
                break;
            case "A03":
                h = 4;
                break;
            case "A04":
                h = 5;
                break;
            case "A05":
                h = 6;
                break;
            case "A06":
                h = 7;
                break;
            case "A11":
                h = 1.5f;
                break;
            case "B01":
                h = 1.5f;
                break;
            case "B03":
                h = 2f;
                break;
            default:
                break;
        }

        if (i > 1 && Golds[i - 1].Name.Contains("B01"))
        {
            h += 1;
        }
        if (i > 1 && Golds[i - 1].Name.Contains("B03"))
        {
            h += 0.5f;
        }

        // z is Index + X + 0.5 and y is Y + h − 0.5. For example, A01 at index 14 with X 1 and Y 2
        // gives z 15.5 and y 3.5.
        goldsPos.Add(Vector3.forward * p.Index + Vector3.up * p.Y + Vector3.forward * p.X + Vector3.up * (h - 0.5f) + Vector3.forward * 0.5f);
    }

    void genMap()
    {
        Current = GameObject.Find("_Maps");

        // Coin positions are worked out before the low-quality trim, so they still include coins
        // for parts that are dropped below.
        for (int i = 0; i < Golds.Count; i++)
        {
            var p = Golds[i];
            createGold(i, p);
        }

        if (MapCacheManager.Instance && MapCacheManager.Instance.IsLow)
        {
            List<Part> temp = new List<Part>();
            bool keep = true;

            var pieceCount = 0;
            // Once keep turns false it stays false. Parts are therefore dropped after the 70th
            // non-empty piece or from the first G01 onward.
            for(int i = 0; i < Parts.Count; i++)
            {
                Part p = Parts[i];

                if(Parts[i].Name != "_")
                {
                    pieceCount++;
                }

                if(pieceCount > 70)
                {
                    keep = false;
                }

                if(MapCacheManager.Instance && MapCacheManager.Instance.IsLow && p.Name == "G01")
                {
                    keep = false;
                }

                if (MapCacheManager.Instance && MapCacheManager.Instance.IsLow && p.Name == "E01")
                {
                    // E01 is always kept and placed ten columns after the last kept part, and the
                    // loop stops there.
                    p.Index = temp.Last().Index + 10;
                    temp.Add(p);
                    break;
                }

                if (keep)
                {
                    temp.Add(p);
                }
            }

            Parts.Clear();
            Parts.AddRange(temp);
        }

        for(int i = 0; i < Parts.Count; i ++)
        {
            Part p = Parts[i];
            // Empty columns place nothing.
            if(p.Name == "_")
            {
                continue;
            }

            var go = MapCacheManager.Instance.Get(p.Name);
            go.transform.parent = Current.transform;

            if(p.IsPositive)
            {
                go.transform.localPosition = Vector3.forward * p.Index + Vector3.up * p.Y + Vector3.forward * p.X;
                go.transform.localScale = Vector3.one;
                go.transform.eulerAngles = Vector3.zero;
            }
            else
            {
                // A flipped part hangs from TopY: with TopY 15 and Y 2 it sits at height 13,
                // mirrored on x and turned 180° about z.
                go.transform.localPosition = Vector3.forward * p.Index + Vector3.up * (TopY - p.Y) + Vector3.forward * p.X;
                go.transform.localScale = new Vector3(-1, 1, 1);
                go.transform.eulerAngles = new Vector3(0, 0, 180);
            }

            PartGos.Add(go);

            if (p.Name == "G01" || p.Name == "G02")
            {
                tops.Add(go);
            }
        }

        // Strips pair tops in placement order, tops[0] with tops[1] and so on. Each even-indexed
        // entry needs a partner, and each strip is stretched on z to the distance between the
        // pair.
        for (int i = 0; i < tops.Count; i += 2)
        {
            var go = MapCacheManager.Instance.Get("top");
            go.transform.parent = Current.transform;
            go.transform.localScale = new Vector3(1, 1, (tops[i].transform.localPosition - tops[i + 1].transform.localPosition).magnitude);
            go.transform.localPosition = tops[i].transform.localPosition;

            PartGos.Add(go);
        }

        var bottom = MapCacheManager.Instance.Get("floor");
        bottom.transform.parent = Current.transform;
        // The floor starts 20 units behind the origin and is stretched 1000 on z.
        bottom.transform.localPosition = Vector3.forward * -20;
        bottom.transform.localScale = new Vector3(1, 1, 1000);

        PartGos.Add(bottom);
    }

    public void UpdateTimeScale()
    {
        // Time.timeScale is global, so this changes the speed of the whole game, not just this
        // map.
        Time.timeScale = TimeScale;
    }

    void Update()
    {
    }

    public void Positive()
    {
        // Positive and Reverse mirror the whole map on x by flipping the root's scale.
        if(Current)
        {
            Current.transform.localScale = new Vector3 (1, 1, 1);
        }
    }

    public void Reverse()
    {
        if(Current)
        {
            Current.transform.localScale = new Vector3 (-1, 1, 1);
        }
    }

    /// <summary>
    /// Loads ten materials from "Style/ST{i}/{name}_ST{i}", so scene 2's A01 becomes
    /// "Style/ST2/A01_ST2". Each renderer, inactive ones included, takes the first key found in its
    /// material name, checked in the order below. Names matching no key are left unchanged. A
    /// restyled name such as "A01_ST2" still contains its key, so a later call matches it again.
    /// </summary>
    public void ChangeMats(GameObject map, int i)
    {
        var A01 = Resources.Load("Style/ST" + i + "/A01_ST" + i) as Material;
        var B01 = Resources.Load("Style/ST" + i + "/B01_ST" + i) as Material;
        var B02 = Resources.Load("Style/ST" + i + "/B02_ST" + i) as Material;
        var C01 = Resources.Load("Style/ST" + i + "/C01_ST" + i) as Material;
        var C07 = Resources.Load("Style/ST" + i + "/C07_ST" + i) as Material;
        var C30 = Resources.Load("Style/ST" + i + "/C30_ST" + i) as Material;
        var F01 = Resources.Load("Style/ST" + i + "/F01_ST" + i) as Material;
        var floor = Resources.Load("Style/ST" + i + "/floor_ST" + i) as Material;
        var top = Resources.Load("Style/ST" + i + "/top_ST" + i) as Material;
        var G01 = Resources.Load("Style/ST" + i + "/G01_ST" + i) as Material;

        map.GetComponentsInChildren<MeshRenderer>(true).ToList().ForEach(e =>
        {
            if(e.sharedMaterial.name.Contains("A01"))
            {
                e.sharedMaterial = A01;
            }
            else if(e.sharedMaterial.name.Contains("B01"))
            {
                e.sharedMaterial = B01;
            }
            else if(e.sharedMaterial.name.Contains("B02"))
            {
                e.sharedMaterial = B02;
            }
            else if(e.sharedMaterial.name.Contains("C01"))
            {
                e.sharedMaterial = C01;
            }
            else if(e.sharedMaterial.name.Contains("C07"))
            {
                e.sharedMaterial = C07;
            }
            else if(e.sharedMaterial.name.Contains("C30"))
            {
                e.sharedMaterial = C30;
            }
            else if(e.sharedMaterial.name.Contains("F01"))
            {
                e.sharedMaterial = F01;
            }
            else if(e.sharedMaterial.name.Contains("G01"))
            {
                e.sharedMaterial = G01;
            }
            else if(e.sharedMaterial.name.Contains("floor"))
            {
                e.sharedMaterial = floor;
            }
            else if(e.sharedMaterial.name.Contains("top"))
            {
                e.sharedMaterial = top;
            }
        });
    }
}
