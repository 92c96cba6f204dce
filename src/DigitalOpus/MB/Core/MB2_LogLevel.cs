/*
 * Log levels numbered 0 (none) to 5 (trace) in declaration order.
 */
namespace DigitalOpus.MB.Core{
	public enum MB2_LogLevel {
		none,
		error,
		warn,
		info,
		debug,
		trace
	}
}
