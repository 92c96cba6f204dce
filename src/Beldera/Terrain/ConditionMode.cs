/*
 * Comparison operators for conditions, with explicit non-consecutive values 3, 4, 6 and 7.
 */
namespace Beldera.Terrain
{
	public enum ConditionMode{Greater=3,Less=4,Equals=6,NotEqual=7}

}
