/*
 * Each member is a distinct power of two (1, 2, 4, 8), so each occupies its own bit.
 */
namespace AdvancedInspector {
	public enum MyEnum { FirstValue = 1, SecondValue = 2, ThirdValue = 4, ForthValue = 8 }
}
