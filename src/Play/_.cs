using System.Linq;
using UnityEngine;

/// <summary>
/// Debug log helper: writes its arguments joined by spaces.
/// </summary>
public static class _
{
	public static void Log(params object[] args)
	{
		Debug.Log(string.Join(" ", args.Select(e => "" + e)));
	}

	public static void Log2(params object[] args)
	{
		Log(args);
	}
}
