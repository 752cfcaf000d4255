/*
 * Defines a callback that receives a MeshGeneratorBuffers value.
 */
namespace Spine.Unity;

public delegate void MeshGeneratorDelegate(MeshGeneratorBuffers buffers);
