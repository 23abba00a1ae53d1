using System.Collections.Generic;
using UnityEngine;
using AssetEngine;
using ComponentEngine;

/// <summary>
/// 出生同步: a unit to spawn. AssetManager's spawn queues download its model (strModelName), its
/// animations and its parts (elements) through CharacterDownloader, then hand the built model to
/// OnCharacterLoad (null when nothing could be built). isload is set once its download has been
/// asked; a preloaded one (isPreLoadAsset) only fills the caches and is never built.
/// </summary>
public abstract class BornSync
{
    public int iRealId;
    public string strName;
    public string strModelName;
    public string strSkinTex;
    public Vector3 bornPos;
    public Vector3 bornDir;
    public EUnitType bigType;
    public int smallType;
    public List<string> strAnimations;
    public Dictionary<string, CharacterElement> elements;
    public Color skinColor = Color.white;
    public bool isload = false;
    public bool isPreLoadAsset = false;

    public abstract void OnCharacterLoad(GameObject character);
}
