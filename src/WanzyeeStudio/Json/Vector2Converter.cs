/*
 * Supplies Vector2's x and y property names to PartialConverter.
 */
using UnityEngine;

namespace WanzyeeStudio.Json {
	public class Vector2Converter : PartialConverter<Vector2> {
		protected override string[] GetPropertyNames() {
			return new string[] {
				"x",
				"y"
			};
		}
	}
}
