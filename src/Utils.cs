using System;
using System.Collections.Generic;
using UnityEngine;
using ComponentEngine;

/// <summary>
/// The game's helpers: screen scale, GUI rects over the 3D view, model helpers, colours and the
/// combat formulas it hands to ComponentEngine (Control.InitComponentEngine,
/// MySceneManager.InitSceneCore). The layout is designed for a 720 x 1280 portrait screen.
/// </summary>
public class Utils
{
    /// <summary>Screen size over the design size, per axis.</summary>
    public static float scaleX = 1f;
    public static float scaleY = 1f;
    /// <summary>Scale of images drawn with IMGUI; the same on both axes, so they keep their shape.</summary>
    public static float imageScaleX = 1f;
    public static float imageScaleY = 1f;
    /// <summary>
    /// Scale of x in a layout that keeps the design height: the screen's aspect over the design's.
    /// </summary>
    public static float adjustor = 1f;

    /// <summary>Scale of the fight GUI (rects over units, see GetRect).</summary>
    static float fightGUIScale = 1f;

    public static void InitScreenScale(int width, int height)
    {
        scaleX = Screen.width / (float)width;
        scaleY = Screen.height / (float)height;
        adjustor = scaleX / scaleY;
    }

    public static void InitImageScale()
    {
        imageScaleX = Mathf.Min(scaleX, scaleY);
        imageScaleY = imageScaleX;
    }

    public static void InitFightGUIScale(int width, int height)
    {
        fightGUIScale = Mathf.Min(Screen.width / (float)width, Screen.height / (float)height);
    }

    public static long GetSystemMillisecond()
    {
        return DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;
    }

    //-------------------------GUI over the 3D view (IMGUI space: origin top left)

    /// <summary>
    /// A w x h rect centred above the point where pos is seen by camera.
    /// </summary>
    static Rect RectAbove(float w, float h, Camera camera, Vector3 pos)
    {
        Vector3 p = camera.WorldToScreenPoint(pos);
        return new Rect(p.x - w * 0.5f, Screen.height - p.y - h, w, h);
    }

    public static Rect GetStringRect(string text, Camera camera, Vector3 pos, GUIStyle style)
    {
        Vector2 size = style.CalcSize(new GUIContent(text));
        return RectAbove(size.x, size.y, camera, pos);
    }

    /// <summary>
    /// w and h are design sizes, scaled by the fight GUI scale.
    /// </summary>
    public static Rect GetRect(float w, float h, Camera camera, Vector3 pos)
    {
        return RectAbove(w * fightGUIScale, h * fightGUIScale, camera, pos);
    }

    /// <summary>
    /// Centres rect on the point where the main camera sees pos; false, with rect unchanged, when
    /// that point is behind the camera or off the screen.
    /// </summary>
    public static bool GetWorldToScreenPoint(Vector3 pos, ref Rect rect)
    {
        Camera camera = Camera.main;
        if (camera == null)
        {
            return false;
        }
        Vector3 p = camera.WorldToScreenPoint(pos);
        if (p.z <= 0f || p.x < 0f || p.x > Screen.width || p.y < 0f || p.y > Screen.height)
        {
            return false;
        }
        rect.x = p.x - rect.width * 0.5f;
        rect.y = Screen.height - p.y - rect.height * 0.5f;
        return true;
    }

    /// <summary>
    /// The screen rect of a UI rect. canvas: the canvas that draws it through camera; null for an
    /// overlay canvas, whose world units are already screen pixels.
    /// </summary>
    public static Rect GetScreenRect(Canvas canvas, RectTransform rectTransform, Camera camera)
    {
        Vector3[] corners = new Vector3[4];
        rectTransform.GetWorldCorners(corners);
        float xMin = float.MaxValue, yMin = float.MaxValue, xMax = float.MinValue, yMax = float.MinValue;
        for (int i = 0; i < corners.Length; i++)
        {
            Vector3 p = canvas == null ? corners[i] : camera.WorldToScreenPoint(corners[i]);
            xMin = Mathf.Min(xMin, p.x);
            yMin = Mathf.Min(yMin, p.y);
            xMax = Mathf.Max(xMax, p.x);
            yMax = Mathf.Max(yMax, p.y);
        }
        return new Rect(xMin, yMin, xMax - xMin, yMax - yMin);
    }

    public static float TweenExpoEaseOut(float t, float b, float c, float d)
    {
        return Tween.Expo.EaseOut(t, b, c, d);
    }

    /// <summary>
    /// type indexes the game's text colours (CommonText.textColors); white outside them.
    /// </summary>
    public static Color GetCombatPromptColor(int type)
    {
        if (CommonText.textColors == null || type < 0 || type >= CommonText.textColors.Length)
        {
            return Color.white;
        }
        return CommonText.textColors[type];
    }

    /// <summary>
    /// The colour of a unit's name, from CommonText.nameColors: the local player, other players
    /// and pets by camp (camp 0 is none), monsters by rank, anything else as an NPC.
    /// </summary>
    public static Color GetNameColor(bool isLocal, EUnitType unitType, EMonsterType monsterType, bool sameCamp, short camp)
    {
        CommonText.NameType type;
        if (isLocal)
        {
            type = CommonText.NameType.Player;
        }
        else
        {
            switch (unitType)
            {
                case EUnitType.EPlayer:
                case EUnitType.EVirtualPlayer:
                    type = camp == 0 ? CommonText.NameType.OtherPlayer : (sameCamp ? CommonText.NameType.TongZYPlayer : CommonText.NameType.DiDuiZYPlayer);
                    break;
                case EUnitType.EPet:
                    type = sameCamp ? CommonText.NameType.TongZYPet : CommonText.NameType.DiDuiZYPet;
                    break;
                case EUnitType.EMonster:
                    if (monsterType >= EMonsterType.EBoss)
                        type = CommonText.NameType.BOSS;
                    else if (monsterType == EMonsterType.EElite)
                        type = CommonText.NameType.JingYingGuaiWu;
                    else
                        type = CommonText.NameType.PuTongGuaiWu;
                    break;
                default:
                    type = CommonText.NameType.NPC;
                    break;
            }
        }
        return CommonText.nameColors[type];
    }

    /// <summary>
    /// "RRGGBB", as rich text takes after '#'.
    /// </summary>
    public static string ColorToHex(Color color)
    {
        return string.Format("{0:X2}{1:X2}{2:X2}", Mathf.RoundToInt(color.r * 255f), Mathf.RoundToInt(color.g * 255f), Mathf.RoundToInt(color.b * 255f));
    }

    /// <summary>
    /// A grey copy of tex (luminance), for disabled icons.
    /// </summary>
    public static Texture2D Color2Gray(Texture2D tex)
    {
        Texture2D gray = new Texture2D(tex.width, tex.height, TextureFormat.ARGB32, false, false);
        Color[] pixels = tex.GetPixels();
        for (int i = 0; i < pixels.Length; i++)
        {
            Color c = pixels[i];
            float l = c.r * 0.299f + c.g * 0.587f + c.b * 0.114f;
            pixels[i] = new Color(l, l, l, c.a);
        }
        gray.SetPixels(pixels);
        gray.Apply();
        return gray;
    }

    //-------------------------combat formulas (FightManager)

    /// <summary>
    /// The chance, in thousandths, that attacker's hit is critical: its crit, at most certain.
    /// </summary>
    public static int CalcCritRate(CombatPartComponent attacker, CombatPartComponent target)
    {
        return Mathf.Clamp(attacker.iCrit, 0, 1000);
    }

    /// <summary>
    /// What is left of a hit on target: its defence, less attacker's penetration, is taken off
    /// (the hit keeps at least a tenth), then its mitigation (thousandths) takes its share. A hit
    /// that still lands deals at least 1; a dodged one (0) stays 0.
    /// </summary>
    public static int CalcFinaDamage(CombatPartComponent attacker, CombatPartComponent target, int damage, int skill_type)
    {
        if (damage <= 0)
        {
            return 0;
        }
        int defense = Mathf.Max(0, target.iDefense - attacker.iPenetrate);
        int value = Mathf.Max(damage - defense, damage / 10);
        value = value * (1000 - Mathf.Clamp(target.iMitigationRating, 0, 1000)) / 1000;
        return Mathf.Max(1, value);
    }

    /// <summary>
    /// What unit gets back of attr each second out of battle: its recovery (HP or energy) plus a
    /// hundredth of the attribute's maximum.
    /// </summary>
    public static int CalcRecovery(CombatPartComponent unit, EnumAttrType attr)
    {
        if (attr == EnumAttrType.iCurEnergy)
        {
            return unit.fRecoveryEnergy + unit.iMaxEnergy / 100;
        }
        return unit.fRecoveryHp + unit.iMaxHp / 100;
    }

    //-------------------------models

    /// <summary>
    /// The child of root called name, at any depth (root itself included); null when none is.
    /// </summary>
    public static GameObject FindGameObjectInChilds(GameObject root, string name)
    {
        if (root == null || string.IsNullOrEmpty(name))
        {
            return null;
        }
        Transform found = FindInChilds(root.transform, name);
        return found == null ? null : found.gameObject;
    }

    static Transform FindInChilds(Transform trans, string name)
    {
        if (trans.name == name)
        {
            return trans;
        }
        for (int i = 0; i < trans.childCount; i++)
        {
            Transform found = FindInChilds(trans.GetChild(i), name);
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }

    /// <summary>
    /// The bone called name in a character model.
    /// </summary>
    public static GameObject GetBodyBone(GameObject root, string name)
    {
        return FindGameObjectInChilds(root, name);
    }

    /// <summary>
    /// Adds every node under root to nodes by name; a name already there keeps its node.
    /// </summary>
    public static void EnumNode(Transform root, ref Dictionary<string, Transform> nodes)
    {
        for (int i = 0; i < root.childCount; i++)
        {
            Transform child = root.GetChild(i);
            if (!nodes.ContainsKey(child.name))
            {
                nodes.Add(child.name, child);
            }
            EnumNode(child, ref nodes);
        }
    }

    public static void ZoomGameObject(Transform trans, float scale)
    {
        trans.localScale = new Vector3(scale, scale, scale);
    }

    /// <summary>
    /// Moves pos onto the ground below (or above) it, height over it; unchanged when there is no
    /// ground. Units are not ground (Layers.LAYER_MASK_DYNAMIC).
    /// </summary>
    public static void GetTerrainPos(ref Vector3 pos, float height = 0f)
    {
        RaycastHit hit;
        if (Physics.Raycast(pos + Vector3.up * 100f, Vector3.down, out hit, 200f, ~Layers.LAYER_MASK_DYNAMIC))
        {
            pos.y = hit.point.y + height;
        }
    }

    /// <summary>
    /// Plays the clip called name, matched as the engine names clips: "xx_yy_Daiji1" is "daiji1".
    /// </summary>
    public static void PlayAniamtion(GameObject go, string name)
    {
        if (go == null)
        {
            return;
        }
        Animation anim = go.GetComponentInChildren<Animation>();
        if (anim == null)
        {
            return;
        }
        foreach (AnimationState state in anim)
        {
            string clipName = state.name;
            int second = clipName.IndexOf('_', clipName.IndexOf('_') + 1);
            if (clipName.Remove(0, second + 1).ToLower() == name)
            {
                anim.Play(state.name);
                return;
            }
        }
    }

    /// <summary>
    /// Puts go and everything under it on layer.
    /// </summary>
    public static void SetLayer(GameObject go, int layer)
    {
        Layers.SetLayer(go, layer);
    }

    /// <summary>
    /// Puts tex on every skinned part of the model.
    /// </summary>
    public static void ChangeSkinTexture(GameObject go, Texture2D tex)
    {
        if (go == null || tex == null)
        {
            return;
        }
        SkinnedMeshRenderer[] renderers = go.GetComponentsInChildren<SkinnedMeshRenderer>();
        for (int i = 0; i < renderers.Length; i++)
        {
            Material[] materials = renderers[i].materials;
            for (int j = 0; j < materials.Length; j++)
            {
                materials[j].mainTexture = tex;
            }
        }
    }
}
