// Stands in for Unity's Mesh and CombineInstance: a blank mesh that only counts its submeshes.
namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        public int subMeshCount { get; private set; } = 1;

        // Without merging, each combined part becomes one submesh.
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices)
        {
            subMeshCount = mergeSubMeshes ? 1 : combine.Length;
        }
    }

    public struct CombineInstance
    {
        public Mesh mesh { get; set; }
        public int subMeshIndex { get; set; }
    }
}
