using System;
using System.Globalization;
using UnityEngine;

namespace UReact
{
	/// <summary>
	/// A size or offset: "-60%" (a fraction of the parent), "10px" (screen pixels), "-1450sc" (pixels
	/// of the 1080 x 1920 design screen, so the same on every screen) or a bare number (pixels).
	/// </summary>
	public struct ElementSize
	{
		public const float DesignWidth = 1080f;
		public const float DesignHeight = 1920f;

		public float Value;
		public ElementSizeUnit Unit;

		public ElementSize(float value, ElementSizeUnit unit)
		{
			Value = value;
			Unit = unit;
		}

		/// <summary>The size as the relative fraction NGUI's anchor and stretch take.</summary>
		public float Percent(bool isWidth)
		{
			if (Unit == ElementSizeUnit.Percents)
				return Value;
			if (Unit == ElementSizeUnit.Pixels)
				return Value / (isWidth ? View.ScreenWidth : View.ScreenHeight);
			return Value / (isWidth ? DesignWidth : DesignHeight);
		}

		public static ElementSize Parse(string text)
		{
			text = text.Trim();
			if (text.EndsWith("%"))
				return new ElementSize(ParseFloat(text.Substring(0, text.Length - 1)) / 100f, ElementSizeUnit.Percents);
			if (text.EndsWith("px"))
				return new ElementSize(ParseFloat(text.Substring(0, text.Length - 2)), ElementSizeUnit.Pixels);
			if (text.EndsWith("sc"))
				return new ElementSize(ParseFloat(text.Substring(0, text.Length - 2)), ElementSizeUnit.Scale);
			return new ElementSize(ParseFloat(text), ElementSizeUnit.Pixels);
		}

		static float ParseFloat(string text)
		{
			return float.Parse(text, CultureInfo.InvariantCulture);
		}
	}

	/// <summary>Converts a value (from a layout, a binding or code) to a field's type.</summary>
	public static class ValueConverter
	{
		public static object Convert(object value, Type type)
		{
			if (value == null || type.IsInstanceOfType(value))
				return value;
			string text = value as string;
			if (type == typeof(string))
				return System.Convert.ToString(value, CultureInfo.InvariantCulture);
			if (type == typeof(ElementSize))
				return text != null ? ElementSize.Parse(text) : new ElementSize(System.Convert.ToSingle(value, CultureInfo.InvariantCulture), ElementSizeUnit.Pixels);
			if (type.IsEnum)
				return Enum.Parse(type, text, true);
			if (type == typeof(Color))
				return ParseColor(text);
			return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
		}

		/// <summary>"#RRGGBB" or "#RRGGBBAA".</summary>
		static Color ParseColor(string text)
		{
			string hex = text.TrimStart('#');
			uint n = uint.Parse(hex, NumberStyles.HexNumber);
			if (hex.Length == 6)
				n = (n << 8) | 0xFF;
			return new Color((n >> 24 & 0xFF) / 255f, (n >> 16 & 0xFF) / 255f, (n >> 8 & 0xFF) / 255f, (n & 0xFF) / 255f);
		}
	}
}
