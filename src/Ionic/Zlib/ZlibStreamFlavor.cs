/*
 * ZLIB is set to 1950, so DEFLATE becomes 1951 and GZIP 1952.
 */
namespace Ionic.Zlib
{
	internal enum ZlibStreamFlavor
	{
		ZLIB = 1950,
		DEFLATE,
		GZIP
	}
}
