/*
 * Gesture phases begin, moving and end, plus a pair where equal is 1 and notEqual is 0.
 */
namespace Gesturator{
	[System.Serializable]
	public enum GestPhase {BEGIN,MOVING,END}
	public enum TrueFalse{equal=1,notEqual=0}
}
