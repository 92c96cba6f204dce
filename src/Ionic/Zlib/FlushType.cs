/*
 * Flush modes numbered 0 (None) to 4 (Finish) in declaration order.
 */
namespace Ionic.Zlib
{
	public enum FlushType
	{
		None,
		Partial,
		Sync,
		Full,
		Finish
	}
}
