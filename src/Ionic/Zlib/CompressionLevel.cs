/*
 * Levels 0 to 9 with aliases: None and Level0 are 0, BestSpeed is 1, Default is 6 and
 * BestCompression is 9.
 */
namespace Ionic.Zlib
{
	public enum CompressionLevel
	{
		None,
		Level0 = 0,
		BestSpeed = 1,
		Level1 = 1,
		Level2 = 2,
		Level3 = 3,
		Level4 = 4,
		Level5 = 5,
		Default = 6,
		Level6 = 6,
		Level7 = 7,
		Level8 = 8,
		BestCompression = 9,
		Level9 = 9
	}
}
