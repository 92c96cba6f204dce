/*
 * Internal deflate progress states: need more input, block done, finish started, finish done.
 */
namespace Ionic.Zlib
{
	internal enum BlockState
	{
		NeedMore,
		BlockDone,
		FinishStarted,
		FinishDone
	}
}
