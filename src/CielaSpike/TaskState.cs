/*
 * Task lifecycle states; Init is zero, which is also the enum's default value.
 */
namespace CielaSpike
{
	public enum TaskState
	{
		Init = 0,
		Running,
		Done,
		Cancelled,
		Error
	}
}
