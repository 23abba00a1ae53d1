// Stands in for Unity's Renderer and its kinds MeshRenderer, SkinnedMeshRenderer, ParticleSystemRenderer (nothing is drawn).
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Renderer : Component
    {
        Material[] m_Materials = new Material[0];

        public bool enabled { get; set; } = true;
        public bool receiveShadows { get; set; }
        public ShadowCastingMode shadowCastingMode { get; set; }

        // A copy of the list each time, holding the same materials, as in Unity.
        public Material[] materials
        {
            get { return (Material[])m_Materials.Clone(); }
            set { m_Materials = value == null ? new Material[0] : (Material[])value.Clone(); }
        }

        // The first material (null when there is none).
        public Material material { get { return m_Materials.Length > 0 ? m_Materials[0] : null; } }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
        Mesh m_Mesh;

        public Transform[] bones { get; set; }
        public bool updateWhenOffscreen { get; set; }

        // Models are blank: a renderer that was given no mesh has an empty one with one submesh.
        public Mesh sharedMesh
        {
            get { return m_Mesh ?? (m_Mesh = new Mesh { name = gameObject.name }); }
            set { m_Mesh = value; }
        }
    }

    public sealed class ParticleSystemRenderer : Renderer
    {
    }
}
