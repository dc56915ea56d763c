/*
 * Three game-mode values, numbered 0 to 2 implicitly by declaration order.
 */
namespace Glb
{
	public enum En
	{
		GameModeinit,
		GameModeInitStart,
		GameModeStart,
	}
}
