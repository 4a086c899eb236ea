/*
 * Four quality levels, numbered 0 to 3 from High to Fastest.
 */
using UnityEngine;

namespace BloomProNS {
	public enum EffectsQuality {
		High,
		Normal,
		Fast,
		Fastest
	}
}
