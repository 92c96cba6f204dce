/*
 * Supplies Quaternion's x, y, z and w property names to PartialConverter.
 */
using UnityEngine;

namespace WanzyeeStudio.Json {
	public class QuaternionConverter : PartialConverter<Quaternion> {
		protected override string[] GetPropertyNames() {
			return new string[] {
				"x",
				"y",
				"z",
				"w"
			};
		}
	}
}
