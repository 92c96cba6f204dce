/*
 * Supplies Vector3's x, y and z property names to PartialConverter.
 */
using UnityEngine;

namespace WanzyeeStudio.Json {
	public class Vector3Converter : PartialConverter<Vector3> {
		protected override string[] GetPropertyNames() {
			return new string[] {
				"x",
				"y",
				"z"
			};
		}
	}
}
