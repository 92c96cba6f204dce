/*
 * Supplies RectOffset's four border names, left, right, top and bottom, to PartialConverter.
 */
using UnityEngine;

namespace WanzyeeStudio.Json {
	public class RectOffsetConverter : PartialConverter<RectOffset> {
		protected override string[] GetPropertyNames() {
			return new string[] {
				"left",
				"right",
				"top",
				"bottom"
			};
		}
	}
}
