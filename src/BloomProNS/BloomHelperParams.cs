/*
 * Serializable bloom settings: a quality level plus threshold, intensity and softness, each with a
 * default.
 */
using System;
using BloomProNS;
using UnityEngine;

namespace BloomProNS
{
	[Serializable]
	public class BloomHelperParams
	{
		public EffectsQuality Quality;
		public float BloomThreshold = 0.8f;
		public float BloomIntensity = 1.5f;
		public float BloomSoftness = 0.5f;
	}
}
