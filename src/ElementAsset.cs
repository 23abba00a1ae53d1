using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A loaded character part. A skinned part (isSkin) holds a renderer object whose skinned mesh is
/// merged into the body, the names of the bones that mesh is bound to, and the materials it may be
/// drawn with; any other part is a model hung on a bone. NotFountAsset marks a part whose bundle
/// could not be loaded, so it is left out.
/// </summary>
public class ElementAsset
{
    public Object rendererObject;
    public string[] bonenames;
    public Dictionary<string, Material> materials;
    public bool NotFountAsset = false;

    private bool isSkin;

    public ElementAsset(bool isSkin)
    {
        this.isSkin = isSkin;
    }

    /// <summary>
    /// A copy of the part's renderer object, drawn with the material called material (its own
    /// materials when the bundle has none of that name). The caller destroys the copy once it has
    /// taken the mesh.
    /// </summary>
    public SkinnedMeshRenderer GetSkinnedMeshRenderer(string material)
    {
        if (!isSkin || rendererObject == null)
        {
            return null;
        }
        GameObject go = Object.Instantiate(rendererObject) as GameObject;
        SkinnedMeshRenderer smr = go.GetComponentInChildren<SkinnedMeshRenderer>();
        Material mat;
        if (materials != null && materials.TryGetValue(material, out mat))
        {
            smr.materials = new Material[] { mat };
        }
        return smr;
    }

    public List<string> GetBoneNames()
    {
        return bonenames == null ? new List<string>() : new List<string>(bonenames);
    }

    /// <summary>
    /// A new copy of a model part, named as its bundle with "(Clone)" after it.
    /// </summary>
    public GameObject GetElementModel()
    {
        if (isSkin || rendererObject == null)
        {
            return null;
        }
        return Object.Instantiate(rendererObject) as GameObject;
    }
}
