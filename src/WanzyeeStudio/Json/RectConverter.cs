/*
 * Supplies Rect's x, y, width and height property names to PartialConverter.
 */
using UnityEngine;

namespace WanzyeeStudio.Json {
	public class RectConverter : PartialConverter<Rect> {
		protected override string[] GetPropertyNames() {
			return new string[] {
				"x",
				"y",
				"width",
				"height"
			};
		}
	}
}
