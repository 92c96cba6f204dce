/*
 * Byte-backed enum whose members One, Two and Three hold 1, 2 and 3.
 */
namespace AdvancedInspector {
	public enum ByteEnum : byte {
		One = 1, Two, Three
	}
}
