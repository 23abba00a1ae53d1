using System.Collections.Generic;
using UnityEngine;

namespace AssetEngine
{
    /// <summary>
    /// 角色部件: one part of a character's looks, the category (slot) it fills, the material it is
    /// drawn with and the bundle that holds it. Parts of most categories are skinned meshes merged
    /// into the body (CharacterDownloader.Generate); those in notSkinElement are models hung on the
    /// bone strBlindName (CharacterDownloader.GenerateModel). strOldAsset is the bundle of the part
    /// this one replaced, so that part can be taken off.
    /// </summary>
    public class CharacterElement
    {
        /// <summary>
        /// The categories that are not skinned: wings (cb) and the body effect (xy).
        /// </summary>
        public static List<string> notSkinElement = new List<string> { "cb", "xy" };

        public string strCategory;
        public string strMaterialName;
        public string strAssetBundleName;
        public string strBlindName = string.Empty;
        public string strOldAsset = string.Empty;
        public Color rimColor = Color.white;
        public bool isSkinElement;
        public bool NotFoundAsset = false;

        public CharacterElement(string category, string material, string assetName)
        {
            strCategory = category;
            strMaterialName = material;
            strAssetBundleName = assetName;
            isSkinElement = !notSkinElement.Contains(category);
        }

        public static CharacterElement Clone(CharacterElement c)
        {
            CharacterElement copy = new CharacterElement(c.strCategory, c.strMaterialName, c.strAssetBundleName);
            copy.strBlindName = c.strBlindName;
            copy.strOldAsset = c.strOldAsset;
            copy.rimColor = c.rimColor;
            copy.isSkinElement = c.isSkinElement;
            copy.NotFoundAsset = c.NotFoundAsset;
            return copy;
        }
    }
}
