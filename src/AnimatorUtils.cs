/*
 * Groups Animator transition data and a lookup over it. TransitionInfo stores a transition's name,
 * source state and target state as text, along with the Animator.StringToHash value of each.
 * getTransitionsOfState filters an array of these records by state name.
 */
using UnityEngine;
public class AnimatorUtils{

	[System.Serializable]
	public struct TransitionInfo{
		public string name;
		public string target;
		public string source;

		public int nameHash;
		public int targetHash;
		public int sourceHash;

		/// <summary>
		/// Used when only the transition's hash is known: the hash is kept as nameHash unchanged,
		/// and its decimal text becomes the name.
		/// </summary>
		public TransitionInfo(int transHash, string source, string target){
			this.name = "" + transHash;
			this.source = source;
			this.target = target;
			this.sourceHash = Animator.StringToHash(source);
			this.targetHash = Animator.StringToHash(target);
			this.nameHash = transHash;
		}

		public TransitionInfo(string name, string source, string target){
			this.name = name;
			this.source = source;
			this.target = target;
			this.sourceHash = Animator.StringToHash(source);
			this.targetHash = Animator.StringToHash(target);
			this.nameHash = Animator.StringToHash(name);
		}

		public override string ToString(){
			return (this.name);
		}
	}

	/// <summary>
	/// Matching uses the stored name strings, not the hashes. For example, with incoming true and
	/// name "Run", it keeps every record whose target is "Run". An empty source array gives an
	/// empty result.
	/// </summary>
	public static TransitionInfo[] getTransitionsOfState(string name, TransitionInfo[] source, bool incoming){
		System.Collections.Generic.List<TransitionInfo> infos = new System.Collections.Generic.List<TransitionInfo> ();
		foreach (var info in source) {
			if (incoming && info.target == name) {
				infos.Add (info);
			}
			if (!incoming && info.source == name) {
				infos.Add (info);
			}
		}
		return infos.ToArray ();
	}
}
