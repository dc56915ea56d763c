/*
 * Lists the six kinds a JSON value can take, numbered 0 to 5.
 */
namespace Boomlagoon.TextFx.JSON
{
	public enum tfxJSONValueType
	{
		String = 0,
		Number = 1,
		Object = 2,
		Array = 3,
		Boolean = 4,
		Null = 5,
	}
}
