/*
 * Distinguishes field from property; Field is 0, the default value.
 */
namespace Json.Doodle
{
	public enum JsonPortType
	{
		Field,
		Property
	}
}
