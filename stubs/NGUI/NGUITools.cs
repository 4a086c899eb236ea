// Stands in for the NGUI widget library's NGUITools helpers.
using UnityEngine;

public static class NGUITools
{
	/// <summary>The first T on go or on one of its parents, else null.</summary>
	public static T FindInParents<T>(GameObject go) where T : Component
	{
		if (go == null)
			return null;
		for (Transform t = go.transform; t != null; t = t.parent)
		{
			T comp = t.GetComponent<T>();
			if (comp != null)
				return comp;
		}
		return null;
	}
}
