/*
 * Five consecutive members numbered 0 through 4, with ZeroValue as 0.
 */
namespace AdvancedInspector {
	public enum MyCollectionEnum { ZeroValue, FirstValue, SecondValue, ThirdValue, ForthValue }
}
