/*
 * Declares an empty public class with no members or behaviour.
 */
namespace SyraZo {
	public class IGShockIF {
	}
}
