/*
 * Validation depth levels, numbered 0 to 2 from none to robust.
 */
namespace DigitalOpus.MB.Core{
	public enum MB2_ValidationLevel {none, quick, robust}
}
