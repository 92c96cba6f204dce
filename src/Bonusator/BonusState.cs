/*
 * Three states for a bonus: waiting, used or destroyed.
 */
namespace Bonusator
{
	public enum BonusState{Waiting, Used,Destroyed};
}
