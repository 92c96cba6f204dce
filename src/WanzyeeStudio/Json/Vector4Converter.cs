/*
 * Supplies Vector4's x, y, z and w property names to PartialConverter.
 */
using UnityEngine;

namespace WanzyeeStudio.Json {
	public class Vector4Converter : PartialConverter<Vector4> {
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
