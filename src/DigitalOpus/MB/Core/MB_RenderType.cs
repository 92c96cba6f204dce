/*
 * Renderer kinds: an ordinary mesh renderer or a skinned mesh renderer.
 */
namespace DigitalOpus.MB.Core{
	public enum MB_RenderType{meshRenderer,skinnedMeshRenderer}
}
