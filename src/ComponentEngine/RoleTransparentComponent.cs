/*
 * Fades or snaps a character's renderers between visible and hidden by changing the alpha of each
 * material's tint or color property. Init scans child renderers into parallel per-renderer,
 * per-material lists: original shader, working color, color property name, default alpha, and
 * whether the shader must be swapped for a transparent one. Init must run before Hide, Emerge or
 * Updated use those lists. Hide and Emerge set a target alpha, then either jump there through
 * ChangeState or enter a fading state that Updated steps each frame until ChangeState settles it.
 * Each call carries a priority level, and lower-priority requests are rejected.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


//角色透明组件
namespace ComponentEngine
{
    /// <summary>
    /// RoleTransparentComponent use to control character's alpha. 
    /// </summary>
    public class RoleTransparentComponent : DomeComponent, DomeSceneUpdateEvent
    {
        /// <summary>
        /// The settled states are 1, hidden or partly hidden, and 2, visible; 3 and 4 below are the
        /// fading states stepped by Updated. Until Init the state is 0, so Hide, Emerge and Updated
        /// leave the alpha untouched.
        /// </summary>
        public const int STATE_HIDE = 1;

        public const int STATE_EMERGE = 2;

        /// <summary>
        /// Unity  Material's Shcder
        /// </summary>
        private static List<string> ShadeList = new List<string>
        {
            "talralia/particles/alpha blended",
            "talralia/particles/additive",
            "talralia/interlacepatternadditive",
            "particles/additive",
            "sprites/default",
        };

        /// <summary>
        /// Unity Material's alpha property color name
        /// </summary>
        private static List<string> ShadeAlphaColor = new List<string>
        {
            "_TintColor",
            "_TintColor",
            "_TintColor",
            "_TintColor",
            "_Color",
        };


        #region  private variant
        
        /// <summary>
        /// The per-renderer lists below share index i with allRenderers, and each array inside them
        /// is indexed by material j.
        /// </summary>
        private List<Renderer> allRenderers;

        /// <summary>
        /// Shaders captured by Init and put back once alpha returns to exactly 1.
        /// </summary>
        private List<Shader[]> oldShaders;

        /// <summary>
        /// Working color for each material; it holds the fade start and the current value, whose
        /// alpha Updated steps.
        /// </summary>
        private List<Color[]> oldColors;

        /// <summary>
        /// True for materials whose shader is not in ShadeList; these use the transparent color
        /// shader while not fully visible.
        /// </summary>
        private List<bool[]> needChangeShader;

        private List<string[]> colorProperty;

        /// <summary>
        /// Alpha the material had at Init, which caps emerging; it is 1 for swapped shaders.
        /// </summary>
        private List<float[]> defaultColorA;

        /// <summary>
        /// Particle renderers are enabled and disabled, but their colors are never changed.
        /// </summary>
        private List<bool> isParticleRenderer;

        private bool isStop;

        /// <summary>
        /// Alpha change per second; a full fade from 1 to 0 takes 2 seconds.
        /// </summary>
        private const float FADE_SPEED = 0.5f;

        private float fTargetAlpha = 1f;

        private bool isDestroyAfterHide = false;

        private bool isHideBlobShadow = true;

        private int state;

        const int STATE_HIDING = 3;

        const int STATE_EMERGING = 4;

        /// <summary>
        /// Priority of the last accepted Hide or Emerge. Nothing here lowers it, so once a higher
        /// level has been used, lower-level calls are ignored.
        /// </summary>
        private int iCurrStateLevel = 0;

        private GameObject gameObject;

        #endregion private variant


        public RoleTransparentComponent()
            : base()
        {
            // Registration happens in the constructor, before Init. Until Init sets a state,
            // Updated's switch falls through to default and does nothing.
            DomeComponentMeta.RegistryObject(this);
        }

        /// <summary>
        /// Deactivateds this instance.
        /// </summary>
        public override void Deactivated()
        {
            base.Deactivated();
            DomeComponentMeta.UnRegistryObject(this);
        }


        /// <summary>
        /// Gets or sets the destroy after hide.
        /// </summary>
        /// <value>The destroy after hide.</value>
        public bool DestroyAfterHide
        {
            set { isDestroyAfterHide = value; }
        }

        public int Status
        {
            get { return state; }
        }
        
        /// <summary>
        /// Accepted only if level is at least the current level. In the hidden state, value is
        /// compared with the current target: higher fades up, lower fades down, and equal only
        /// triggers removal when DestroyAfterHide was set.
        /// </summary>
        public void Hide(bool isNeedFade, float value = 0f, int level = STATE_HIDE)
        {
            if(iCurrStateLevel > level)
                return;

            iCurrStateLevel = level;
            switch (state)
            {
                case STATE_HIDE:
                    if (value > fTargetAlpha)
                    {
                        fTargetAlpha = value;

                        state = STATE_EMERGING;
                    }
                    else if (value < fTargetAlpha)
                    {
                        fTargetAlpha = value;

                        state = STATE_HIDING;
                    }
                    else
                    {
                        if (isDestroyAfterHide)
                            DomeSceneCore.Instance.RemoveUnitImmediate(Entity.iRealId);
                    }
                    break;
                
                case STATE_HIDING:
                    // Already fading down, so only the target changes; without a fade the alpha
                    // snaps there.
                    fTargetAlpha = value;
                    if (isNeedFade)
                        return;

                    ChangeState(true);
                    break;

                case STATE_EMERGE:
                    fTargetAlpha = value;
                    // A fade down from visible first swaps non-listed shaders and takes the
                    // current colors as the fade start, so Updated lowers alpha from where it is.
                    if (isNeedFade)
                    {
                        for (int i = 0; i < allRenderers.Count; i++)
                        {
                            if (allRenderers[i] == null)
                                continue;

                            if (isParticleRenderer[i])
                                continue;

                            if (!isHideBlobShadow && allRenderers[i].name == "BlobShadow")
                                continue;

                            for (int j = 0; j < allRenderers[i].materials.Length; j++)
                            {
                                if (needChangeShader[i][j])
                                {
                                    allRenderers[i].materials[j].shader = Shader.Find("TalraLia/Unlit/Transparent(color)");
                                }
                                
                                oldColors[i][j] = allRenderers[i].materials[j].GetColor(colorProperty[i][j]);
                                // A missing property is only logged; the fade still uses that
                                // property name.
                                if (!allRenderers[i].materials[j].HasProperty(colorProperty[i][j]))
                                {
                                    ComponentDebuger.LogError.Invoke(allRenderers[i].materials[j].shader.name + "  " + colorProperty[i][j]);
                                }

                            }
                        }

                        state = STATE_HIDING;
                    }
                    else
                    {
                        ChangeState(true);
                    }
                    break;

                case STATE_EMERGING:
                    // Reverses a fade-up, starting from the current alpha values.
                    fTargetAlpha = value;
                    if (isNeedFade)
                    {
                        state = STATE_HIDING;
                    }
                    else
                    {
                        ChangeState(true);
                    }
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Uses the same level rule as Hide. From the visible state, only a value above the current
        /// target starts a change.
        /// </summary>
        public void Emerge(bool isNeedFade, float value = 1f, int level = STATE_HIDE)
        {
            if(iCurrStateLevel > level)
                return;
            
            iCurrStateLevel = level;
            switch (state)
            {
                case STATE_HIDE:
                    fTargetAlpha = value;
                    if (isNeedFade)
                    {
                        // Fade-in from hidden starts at alpha 0, with renderers re-enabled and
                        // non-listed shaders swapped to a transparent one first so the fade is
                        // visible.
                        for (int i = 0; i < allRenderers.Count; i++)
                        {
                            if (allRenderers[i] == null)
                                continue;

                            // Renderers may have been disabled by a hide to 0, so they are
                            // re-enabled before fading, particle renderers included.
                            allRenderers[i].enabled = true;

                            if (isParticleRenderer[i])
                                continue;

                            for (int j = 0; j < allRenderers[i].materials.Length; j++)
                            {
                                if (needChangeShader[i][j])
                                {
                                    allRenderers[i].materials[j].shader = Shader.Find("TalraLia/Unlit/Transparent(color)");
                                }

                                oldColors[i][j] = allRenderers[i].materials[j].GetColor(colorProperty[i][j]);
                                oldColors[i][j].a = 0;
                            }
                        }

                        state = STATE_EMERGING;
                    }
                    else
                    {
                        ChangeState(false);
                    }
                    break;

                case STATE_HIDING:
                    fTargetAlpha = value;
                    if (isNeedFade)
                    {
                        state = STATE_EMERGING;
                    }
                    else
                    {
                        ChangeState(false);
                    }
                    break;

                case STATE_EMERGE:
                    // Example: at target 0.5, Emerge(true, 0.3) does nothing, while Emerge(true,
                    // 0.8) fades up from the current colors.
                    if (fTargetAlpha >= value)
                        break;

                    fTargetAlpha = value;
                    if (isNeedFade)
                    {
                        for (int i = 0; i < allRenderers.Count; i++)
                        {
                            if (allRenderers[i] == null)
                                continue;

                            allRenderers[i].enabled = true;

                            if (isParticleRenderer[i])
                                continue;

                            for (int j = 0; j < allRenderers[i].materials.Length; j++)
                            {
                                oldColors[i][j] = allRenderers[i].materials[j].GetColor(colorProperty[i][j]);
                            }
                        }

                        state = STATE_EMERGING;
                    }
                    else
                    {
                        ChangeState(false);
                    }
                    break;

                case STATE_EMERGING:
                    // Already fading up, so only the target changes; without a fade the alpha
                    // snaps there.
                    fTargetAlpha = value;
                    if (isNeedFade)
                        return;

                    ChangeState(false);
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Re-scans the hierarchy, appending only renderers not yet tracked, then reapplies the
        /// settled state so the new ones match. A reset while hidden runs ChangeState(true), which
        /// also removes the unit if DestroyAfterHide is set.
        /// </summary>
        public void Reset(Transform trans)
        {
            Init(trans, true);
            if (state == STATE_HIDE)
                ChangeState(true);
            else if (state == STATE_EMERGE)
                ChangeState(false);
        }

        /// <summary>
        /// Applies fTargetAlpha at once and settles the state: true ends in STATE_HIDE, false in
        /// STATE_EMERGE.
        /// </summary>
        private void ChangeState(bool isHide)
        {
            if (isHide)
            {
                // Alpha 0 disables renderers, particles included, without touching colors; a later
                // fade-in from hidden restarts alpha at 0.
                if (fTargetAlpha == 0)
                {
                    foreach (var obj in allRenderers)
                    {
                        if (obj != null)
                        {
                            if (!isHideBlobShadow && obj.name == "BlobShadow")
                                continue;

                            obj.enabled = false;
                        }
                    }
                }
                else if (state == STATE_EMERGE)
                {
                    // This branch and the next do the same work: swap to the transparent shader,
                    // read the current color, and write it back with the target alpha.
                    for (int i = 0; i < allRenderers.Count; i++)
                    {
                        if (allRenderers[i] == null)
                            continue;

                        if (isParticleRenderer[i])
                            continue;

                        if (!isHideBlobShadow && allRenderers[i].name == "BlobShadow")
                            continue;

                        for (int j = 0; j < allRenderers[i].materials.Length; j++)
                        {
                            if (needChangeShader[i][j])
                            {
                                allRenderers[i].materials[j].shader = Shader.Find("TalraLia/Unlit/Transparent(color)");
                            }

                            oldColors[i][j] = allRenderers[i].materials[j].GetColor(colorProperty[i][j]);
                            oldColors[i][j].a = fTargetAlpha;
                            allRenderers[i].materials[j].SetColor(colorProperty[i][j], oldColors[i][j]);
                        }
                    }
                }
                else
                {
                    for(int i = 0; i < allRenderers.Count; i++)
                    {
                        if (allRenderers[i] == null)
                            continue;

                        if (isParticleRenderer[i])
                            continue;

                        if (!isHideBlobShadow && allRenderers[i].name == "BlobShadow")
                            continue;

                        for(int j = 0; j < allRenderers[i].materials.Length; ++j)
                        {
                            if (needChangeShader[i][j])
                            {
                                allRenderers[i].materials[j].shader = Shader.Find("TalraLia/Unlit/Transparent(color)");
                            }

                            oldColors[i][j] = allRenderers[i].materials[j].GetColor(colorProperty[i][j]);
                            oldColors[i][j].a = fTargetAlpha;
                            allRenderers[i].materials[j].SetColor(colorProperty[i][j], oldColors[i][j]);
                        }
                    }
                }

                // Removal follows any hide, full or partial, whenever DestroyAfterHide is set.
                if (isDestroyAfterHide)
                    DomeSceneCore.Instance.RemoveUnitImmediate(Entity.iRealId);

                state = STATE_HIDE;
            }
            else
            {
                state = STATE_EMERGE;
                // Original shaders are restored only when fully visible; partial alpha keeps or
                // takes the transparent shader.
                if (fTargetAlpha == 1)
                {
                    for (int i = 0; i < allRenderers.Count; i++)
                    {
                        if (allRenderers[i] == null)
                            continue;

                        allRenderers[i].enabled = true;

                        if (isParticleRenderer[i])
                            continue;

                        for (int j = 0; j < allRenderers[i].materials.Length; j++)
                        {
                            // Alpha becomes the smaller of the target and the material's default.
                            // Example: a default of 0.6 with a target of 1 writes 0.6.
                            if (fTargetAlpha > defaultColorA[i][j])
                            {
                                oldColors[i][j].a = defaultColorA[i][j];
                            }
                            else
                            {
                                oldColors[i][j].a = fTargetAlpha;
                            }
                            // The color comes from oldColors, not read back from the material, and
                            // is written before the original shader is restored.
                            allRenderers[i].materials[j].SetColor(colorProperty[i][j], oldColors[i][j]);
                            if (needChangeShader[i][j])
                            {
                                allRenderers[i].materials[j].shader = oldShaders[i][j];
                            }
                        }
                    }
                }
                else 
                {
                    for (int i = 0; i < allRenderers.Count; i++)
                    {
                        if (allRenderers[i] == null)
                            continue;

                        allRenderers[i].enabled = true;

                        if (isParticleRenderer[i])
                            continue;

                        for (int j = 0; j < allRenderers[i].materials.Length; j++)
                        {
                            if (needChangeShader[i][j])
                            {
                                allRenderers[i].materials[j].shader = Shader.Find("TalraLia/Unlit/Transparent(color)");
                            }

                            if (fTargetAlpha > defaultColorA[i][j])
                            {
                                oldColors[i][j].a = defaultColorA[i][j];
                            }
                            else
                            {
                                oldColors[i][j].a = fTargetAlpha;
                            }
                            allRenderers[i].materials[j].SetColor(colorProperty[i][j], oldColors[i][j]);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds the lists. With reset true, the existing lists and state are kept and only
        /// untracked renderers are added; without reset, the state becomes visible. If no renderers
        /// are found it returns at once, so a first call leaves the state at 0.
        /// </summary>
        public void Init(Transform transform, bool reset = false)
        {
            gameObject = transform.gameObject;
            Renderer[] renders = transform.GetComponentsInChildren<Renderer>();
            if (renders == null || renders.Length <= 0)
                return;

            if (!reset)
            {
                allRenderers = new List<Renderer>();
                oldShaders = new List<Shader[]>();
                oldColors = new List<Color[]>();
                isParticleRenderer = new List<bool>();
                needChangeShader = new List<bool[]>();
                colorProperty = new List<string[]>();
                defaultColorA = new List<float[]>();
            }

            int shaderIndex = 0;
            int renderIndex = 0;
            for (int i = 0; i < renders.Length; i++)
            {
                if (allRenderers.Contains(renders[i]))
                    continue;

                allRenderers.Add(renders[i]);

                //particle render do not change alpha
                isParticleRenderer.Add(renders[i] is ParticleSystemRenderer);


                Material[] materials = renders[i].materials;
                if (materials == null)
                {
                    ComponentDebuger.LogError.Invoke(renders[i].name);
                    continue;
                }

                oldShaders.Add(new Shader[materials.Length]);
                needChangeShader.Add(new bool[materials.Length]);
                colorProperty.Add(new string[materials.Length]);
                oldColors.Add(new Color[materials.Length]);
                defaultColorA.Add(new float[materials.Length]);
                renderIndex = allRenderers.Count - 1;
                for (int j = 0; j < materials.Length; j++)
                {
                    // Shader names are lowercased to match ShadeList. A listed shader keeps its
                    // own color property, taken from ShadeAlphaColor at the same index, and its
                    // current alpha becomes the default; for example, sprites/default uses _Color.
                    var shader = materials[j].shader.name.ToLower();
                    oldShaders[renderIndex][j] = materials[j].shader;
                    if (ShadeList.Contains(shader))
                    {
                        shaderIndex = ShadeList.IndexOf(shader);
                        needChangeShader[renderIndex][j] = false;
                        colorProperty[renderIndex][j] = ShadeAlphaColor[shaderIndex];
                        oldColors[renderIndex][j] = materials[j].GetColor(ShadeAlphaColor[shaderIndex]);
                        defaultColorA[renderIndex][j] = oldColors[renderIndex][j].a;
                    }
                    else
                    {
                        // Any other shader gets _Color, a default alpha of 1 and a white working
                        // color, until it is swapped to the transparent shader.
                        needChangeShader[renderIndex][j] = true;
                        oldColors[renderIndex][j] = Color.white;
                        colorProperty[renderIndex][j] = "_Color";
                        defaultColorA[renderIndex][j] = 1f;
                    }

                }
            }

            if (!reset)
                state = STATE_EMERGE;
        }

        public void Updated(DomeSceneCore scene)
        {
            // Stays true only if no material needed a step this frame, so an empty renderer list
            // completes at once.
            bool isComplete = true;
            switch (state)
            {
                case STATE_EMERGING:
                    for (int i = 0; i < allRenderers.Count; i++)
                    {
                        if (allRenderers[i] != null && !isParticleRenderer[i])
                        {
                            for (int j = 0; j < allRenderers[i].materials.Length; j++)
                            {
                                // Each material rises by deltaTime times 0.5 and is no longer
                                // written once it reaches its default alpha or passes the target;
                                // ChangeState writes the final value. Example: target 0.5, alpha
                                // 0.45 and deltaTime 0.2 give 0.55, so the material is done and
                                // ChangeState writes 0.5.
                                oldColors[i][j].a += Time.deltaTime * FADE_SPEED;
                                if (oldColors[i][j].a >= defaultColorA[i][j] || oldColors[i][j].a > fTargetAlpha)
                                    continue;

                                isComplete = false;
                                allRenderers[i].materials[j].SetColor(colorProperty[i][j], oldColors[i][j]);
                            }
                        }
                    }

                    if (isComplete)
                        ChangeState(false);
                    break;

                case STATE_HIDING:
                    for (int i = 0; i < allRenderers.Count; i++)
                    {
                        if (!isHideBlobShadow && allRenderers[i].name == "BlobShadow")
                            continue;

                        if (allRenderers[i] != null && !isParticleRenderer[i])
                        {
                            for (int j = 0; j < allRenderers[i].materials.Length; j++)
                            {
                                // Mirrors the fade-up: once a material falls below the target it
                                // is no longer written, and ChangeState(true) then sets the exact
                                // target, or disables the renderers at 0.
                                oldColors[i][j].a -= Time.deltaTime * FADE_SPEED;
                                if (oldColors[i][j].a < fTargetAlpha)
                                    continue;

                                isComplete = false;
                                allRenderers[i].materials[j].SetColor(colorProperty[i][j], oldColors[i][j]);
                            }
                        }
                    }

                    if (isComplete)
                        ChangeState(true);
                    break;

                default:
                    break;
            }
        }

    }
}
