/*
 * Per-shader hook for tinting textures: it matches shader names, adjusts each pixel while
 * blending, compares and copies non-texture material properties, and supplies a color when a
 * material has no texture.
 */
using UnityEngine;
namespace DigitalOpus.MB.Core{
	public interface TextureBlender {
		bool DoesShaderNameMatch (string shaderName);
		void OnBeforeTintTexture (Material sourceMat, string shaderTexturePropertyName);
		Color OnBlendTexturePixel (string shaderPropertyName, Color pixelColor);
		bool NonTexturePropertiesAreEqual (Material a, Material b);
		void SetNonTexturePropertyValuesOnResultMaterial (Material resultMaterial);
		Color GetColorIfNoTexture (Material m, ShaderTextureProperty texPropertyName);
	}
}	
