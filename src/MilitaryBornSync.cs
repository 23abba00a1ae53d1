/*
 * Turns loaded character models into live scene units, and parses and evaluates guide records.
 * MilitaryBornSync is a BornSync whose public fields carry spawn data. When its model loads,
 * OnCharacterLoad builds a DomeUnitCore according to the unit type, fills it through SetUnitData
 * and InitSkillData, registers it with the scene, and binds any linked navigation node.
 * ModifyElementsSync regenerates parts of an existing model, and ModelViewSync prepares a plain
 * display model. VisualRequest and SkillRequest are asset load callbacks; SkillRequest hands a
 * loaded Skill to the skill manager, keyed by its numeric asset name. MyGuide parses
 * separator-delimited trigger, condition and step strings and checks the conditions against
 * player, scene, GUI and inventory state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using AssetEngine;
using ComponentEngine;

public class MilitaryBornSync : BornSync
{
	public int iBaseId;//模板id
	public int iLevel;
	public string strIcon;
	public string eventName;
	/// <summary>
	/// Copied into the unit's fBodyScale, and passed to Utils.ZoomGameObject after the unit is
	/// built, but only when it differs from 1.0.
	/// </summary>
	public float fSize = 1.0f;
	public float fFigureRadius = 0.5f;
	public float fRealScale = 1.0f;//在pathfind场景中进行放大缩小时，只会影响到控制器的大小，但是不会影响显示的大小，所以加上这个来进行显示缩放。如果是plane钝化，那么就不需要缩放
    public float fVisualScale = 1.0f;//特效要去的大小
	public string strWeaponFlag = "-1";//获取武器挂节点的名字
	/// <summary>
	/// When true, OnCharacterLoad plays the unit's born visual after the blind visual; the blind
	/// visual plays either way.
	/// </summary>
	public bool IsNewBorn = true; //是否新出生角色
	public short iCamp = 0;
	/// <summary>
	/// Copied as is into the unit's fAlbertRange by SetUnitData.
	/// </summary>
	public float fAlbertRange = 0.0f;

	public Vector3[] patrols = null;
	/// <summary>
	/// Skill ids for InitSkillData. Entries of zero or below, and ids for which the skill manager
	/// has no base skill, are skipped.
	/// </summary>
	public int[] skills = null;
    /// <summary>
    /// SetUnitData copies this to the unit, but the player branch then replaces it with the model
    /// name plus ".ai".
    /// </summary>
    public string strAiScript = "PlayerAi.ai";

	/// <summary>
	/// Applied only when greater than zero and the unit has a Status component; it is resolved
	/// through the skill manager's visual-effect lookup.
	/// </summary>
	public int idamageVisual = 0;//受击表现
	/// <summary>
	/// Same rule as the damage visual: used only when above zero and unit.Status is not null.
	/// </summary>
	public int iDeathVisual = 0;//死亡表现
	public bool isSetLocalPlayerData = false;//是否设置本地角色数据

	/// <summary>
	/// Visual ids from here to iCritDeathVisual are resolved to effect objects by
	/// Control.skillManager.GetVisualEffect inside SetUnitData.
	/// </summary>
	public int iBlindVisual = 0;
	public int iBornVisual = 0;
    public int iBornAction = 0;
    public int iHitVisual = 0;
    public int iNormalDeathVisual = 0;
    public int iCritDeathVisual = 0;
	/// <summary>
	/// When true, a FrameDeathSync is applied to the new unit straight after spawn, stamped with
	/// the scene's current self frame number.
	/// </summary>
	public bool IsDead = false;//是否死亡状态
    /// <summary>
    /// After the unit is built, its State and the State of every shared node are set according to
    /// the unit's collection small type.
    /// </summary>
    public NavNode linkNode = null;  //如果有巡逻点，那么需要这个作为初始化时候的镶嵌
	/// <summary>
	/// 掉落包
	/// </summary>
	public int iDropGold = 0;
	public int iDropExp = 0;
	/// <summary>
	/// 属性
	/// </summary>
	public int iCurrHp = -1;
	public int iMaxHp = 0;
	public int iMaxEnergy = 0;
	public int fRecoveryHp = 0;
	public int fRecoveryEnergy = 0;
	public int iMaxAttack = 0;
	public int iMinAttack = 0;
	public int iDefense = 0;
	public int iMagic = 0;
	public int fAttackInterval = 0;
	public int fMoveSpeed = 0;
	public int iPenetrate = 0;
	public int iDodge = 0;
	public int iCrit = 0;
	public int iMitigationRating = 0;

	public int iMetallicityAttack = 0;
	public int iFireAttack = 0;
	public int iAirresAttack = 0;//风
	public int iWoodAttack = 0;//木
	public int iSoilAttack = 0;//土
	public int iMetallicityDefense = 0;
	public int iFireDefense = 0;
	public int iAirresDefense = 0;
	public int iWoodDefense = 0;
	public int iSoilDefense = 0;
	public int fCritHurtRate = 0;

	public int iWeakness = 0;//弱点
	/// <summary>
	/// Copied to both the base and the current weakness hurt rate; iWeakness itself has no base
	/// copy.
	/// </summary>
	public int fWeaknessRate = 2000;//弱点伤害
	public int iUpdateExperience = 0;

	public MilitaryBornSync() : base()
	{
	}

	/// <summary>
	/// Names and orients the model, then builds the unit through a branch chosen by bigType.
	/// Players and virtual players go through the same branch, which makes the unit the camera
	/// target and PlayerManager's current player. Monsters and collections get lighter setups.
	/// Types not listed leave unit null, so the visual and death steps are skipped.
	/// </summary>
	public override void OnCharacterLoad(UnityEngine.GameObject character)
	{
		// For example, strName "Guard" with iRealId 12 gives the object name "Guard_12".
		character.name = string.Format("{0}_{1}", strName, iRealId);
        character.transform.eulerAngles = this.bornDir;

        DomeUnitCore unit = null;
		switch (this.bigType)
		{
			case EUnitType.EPlayer:
            case EUnitType.EVirtualPlayer:
				Layers.SetLayer(character, LayerMask.NameToLayer("Player"));
				character.tag = "Player";
                unit = DomeUnitBuilder.BuildUnit(iRealId, iBaseId, this.bigType, iCamp, character);

				// The combat part must exist before SetUnitData, because SetUnitData writes every
				// stat into unit.CombatPart.
				unit.AddComponent<CombatPartComponent>();
				MilitaryBornSync.SetUnitData(ref unit, this);
				unit.InitComponent();

                DomeSceneCore.Instance.AddUnit(unit);
                SceneLayout.AddOtherUnit(unit);
				unit.Controller.slopeLimit = 20;
				unit.Controller.stepOffset = 0.2f;
                // Replaces the script SetUnitData copied from strAiScript, e.g. model "hero" gives
                // "hero.ai".
                unit.strAiScript = string.Format("{0}.ai", this.strModelName);

				// HP and other combat-attribute changes on this unit are reported to the scene
				// manager's UnitHpChangeDelegate.
				unit.CombatPart.CombatAttrChangeDelegate = new UnitCombatAttrChangeDelegate(Control.mySceneManager.UnitHpChangeDelegate);

				//设置角色镜头目标以及相关数据
                Control.mySceneManager.SetCameraTarget(character.transform);//必须放在后面，否则player record会设置空
                PlayerManager.currPlayerGameObject = character;
                PlayerManager.currPlayerPos = unit.Position;
                PlayerManager.currPlayerUnit = unit;
                PlayerManager.currPlayerFightAttr = unit.CombatPart;//放在这里 数据就正确了 （根据 OnCharacterLoad(GameObject character) 是有 加载的先后问题的）
                // Subscribes the layout's nav-point handler to the player position's move-finished
                // event. Nothing here unsubscribes it, so each player load adds one more handler.
                PlayerManager.currPlayerPos.OnFinishMoveToGoal += SceneLayout.OnMoveToNavPoint;
				Control.assetManager.FinishLoadLocalPlayer();

                MySceneManager.sceneCore.unitDisplayManager.SetViewer(character.transform);

                /* 人物脚底特效 */
                VisualManager.Instance.PlaySpecialEffectBundle(MySceneManager.sceneCore.unitDisplayManager.Viewer, "tijiwu", null, "Root", -1);

                // Only the player branch adds its unit to the fight manager's Actors list.
                DomeSceneCore.fightManager.Actors.AddLast(unit);

				//initial skill info
                Control.playerManager.InitFightSkillData();

                //step audio
                StepAudio stAudio = character.GetComponent<StepAudio>();
                // Reuses an existing StepAudio on the model and adds one only when none is
                // present.
                if (stAudio == null)
                {
					stAudio = character.AddComponent<StepAudio>();
				}
				stAudio.SetClipAsset("yx_jiaobusheng", unit);//这里的 顺序不能变，否则就获取不到fSize数值了
				break;
            case EUnitType.EMonster:
                character.tag = "Monster";
                Layers.SetLayer(character, LayerMask.NameToLayer("Monster"));
                unit = DomeUnitBuilder.BuildMonsterUnit(iRealId, this.bigType, iCamp, character, this.smallType);

                unit.AddComponent<CombatPartComponent>();
                MilitaryBornSync.SetUnitData(ref unit, this);
                // Monsters get their skill list here; players' skills come from PlayerManager's
                // InitFightSkillData instead.
                MilitaryBornSync.InitSkillData(ref unit, this);
                unit.isShowName = false;

                unit.InitComponent();
                DomeSceneCore.Instance.AddUnit(unit);
                SceneLayout.AddOtherUnit(unit);
                // A boss is published through BossBornTrigger.boss and frozen on the named
                // animation. Other monsters try the spawn animation and fall back to StandBy when
                // PlaySpecifiedAnimation reports it could not play.
                if (unit.iSmallType == (int)EMonsterType.EBoss)
                {
                    BossBornTrigger.boss = unit;
                    unit.Action.FreezeAnimation("daodi", 0.98f);
                }
                else
                {
                    if (!unit.Action.PlaySpecifiedAnimation("chusheng", 0, false))
                    {
                        unit.StandBy();
                    }
                }
                break;
            // Collections get no CombatPartComponent and no InitComponent call in this branch; the
            // trap case of the linked-node switch below calls InitComponent itself.
            case EUnitType.ECollection:
                character.tag = "Collection";
                character.layer = (int)RayLayer.Monster;
                // Built with small type 0; the real small type is set on the next line, before
                // SetUnitData runs.
                unit = DomeUnitBuilder.BuildMonsterUnit(iRealId, EUnitType.ECollection, iCamp, character, 0);
                unit.iSmallType = this.smallType;
                MilitaryBornSync.SetUnitData(ref unit, this); //这个函数里面有对 iSmallType 的利用

                DomeSceneCore.Instance.AddUnit(unit);
                SceneLayout.AddOtherUnit(unit);
                break;
            default:
                break;
		}

        // Scaling happens after the unit is built, so the unit is created from the model at its
        // unscaled size.
        if (this.fSize != 1.0f)
        {
            Utils.ZoomGameObject(character.transform, this.fSize);
        }

		if (unit != null) {

            // Effects are scaled by the unit's RealScale when it has a character controller, and
            // by 1 otherwise.
            VisualManager.Instance.PlayEffectBundle(unit.Transform, unit.Action.Bones, unit.blindVisual, VisualType.EOther, unit.Controller != null ? unit.RealScale : 1); 
            /* 出生表现 */
            if (IsNewBorn)
            {
                VisualManager.Instance.PlayEffectBundle(unit.Transform, unit.Action.Bones, unit.bornVisual, VisualType.EOther, unit.Controller != null ? unit.RealScale : 1);
            }

            /* 死亡状态 */
			if (IsDead) {
                // Death goes through the normal action path rather than a direct state change,
                // using the frame the scene is currently on.
                FrameDeathSync sync = new FrameDeathSync(unit.iRealId, (uint)MySceneManager.sceneCore.iCurrSelfFrameNumber);
                unit.DoAction(sync, MySceneManager.sceneCore);
			}
		}

        
        /* 如果有巡逻点，那么需要这个作为初始化时候的镶嵌 */
        if (this.linkNode != null)
        {
            linkNode.unitCore = unit;
			// The small type is read as an ECollectionType whatever bigType was; a monster's small
			// type therefore goes to whichever case shares its numeric value.
			switch ((ECollectionType)unit.iSmallType) {
			case ECollectionType.ETrap:
                // A trap moves to the trigger ray layer, has its animation base layer reset, and
                // is then fully initialised with skills, components and AI control.
                character.layer = (int)RayLayer.Trigger;
                unit.Action.ResetBaseLayer();

                // The node and each of its shared nodes all point at the same unit and trigger and
                // get the same state, so every cell the object covers behaves alike.
                linkNode.State = ENodeStatus.EBlank;
                if (linkNode.shareNode != null)
                {
                    for (int i = 0; i < linkNode.shareNode.Count; i++)
                    {
                        linkNode.shareNode[i].unitCore = unit;
                        linkNode.shareNode[i].Trigger = this.linkNode.Trigger;
                        linkNode.shareNode[i].State = ENodeStatus.EBlank;
                    }
                }
                InitSkillData(ref unit, this);
				unit.InitComponent();
                unit.StartAiControl(15);
                
                break;
			case ECollectionType.EGoldBag:
			case ECollectionType.EBossTrigger:
			case ECollectionType.ERune:
                // Adds a trigger zone with radius three times the node size; for example, node
                // size 2 gives radius 6.
                TriggerState state = unit.BaseGameObject.AddComponent<TriggerState>();
                state.SetTrigger(unit, this.linkNode.Trigger, this.linkNode.size * 3);

                linkNode.State = ENodeStatus.EBlank;
                if (linkNode.shareNode != null)
                {
                    for (int i = 0; i < linkNode.shareNode.Count; i++)
                    {
                        linkNode.shareNode[i].unitCore = unit;
                        linkNode.shareNode[i].Trigger = this.linkNode.Trigger;
                        linkNode.shareNode[i].State = ENodeStatus.EBlank;
                    }
                }
				break;
			default:
                linkNode.State = ENodeStatus.EUnit;
                if (linkNode.shareNode != null)
                {
                    for (int i = 0; i < linkNode.shareNode.Count; i++)
                    {
                        linkNode.shareNode[i].unitCore = unit;
                        linkNode.shareNode[i].Trigger = this.linkNode.Trigger;
                        linkNode.shareNode[i].State = ENodeStatus.EUnit;
                    }
                }
                // A chest whose trigger already fired plays "open" and is passed to
                // SceneLayout.TriggerUnit, so a reloaded scene shows it as opened.
                if (this.linkNode.Trigger != null && this.linkNode.Trigger is ChestsTrigger && this.linkNode.Trigger.hadTrigger)
                {
                    unit.Action.PlayAnimation("open", 0);
                    SceneLayout.TriggerUnit(unit);
                }
				break;
			}
            // Runs for every collection type, after the node states are set.
            Control.mySceneManager.AddLinkUnit(linkNode, unit);
        }
    }

    /// <summary>
    /// Copies spawn data onto an already built unit. It fills identity, appearance and AI fields,
    /// turns visual ids into effect objects, attaches the wing bone and chooses the name colour. It
    /// then writes every stat first to the base combat fields and then copies each base value into
    /// its current field. unit.CombatPart must already exist when this runs.
    /// </summary>
    static public void SetUnitData(ref ComponentEngine.DomeUnitCore unit, MilitaryBornSync data)
    {
        unit.iRealId = data.iRealId;
		unit.strAiScript = data.strAiScript;
        unit.strIcon = data.strIcon;
        unit.uType = data.bigType;
        unit.bCamp = data.iCamp;
        unit.iBaseId = data.iBaseId;
        unit.fAlbertRange = data.fAlbertRange;
        unit.originPos = data.bornPos;
        unit.originFacing = data.bornDir;
        unit.strName = data.strName;
        unit.iLevel = data.iLevel;
        unit.strModel = data.strModelName;
        unit.strPhoto = data.strIcon;
        unit.isVisible = true;
        unit.fBodyScale = data.fSize;
        // Overwrites any small type set earlier, so data.smallType is what the name colour and
        // later code see.
        unit.iSmallType = data.smallType;

        //角色模型上的换装相关信息
        unit.elements = data.elements;
        unit.skinColor = data.skinColor;
        unit.strSkinTex = data.strSkinTex;

        //表现特效相关
        unit.blindVisual = Control.skillManager.GetVisualEffect(data.iBlindVisual);
        unit.iBornAction = data.iBornAction;
        unit.bornVisual = Control.skillManager.GetVisualEffect(data.iBornVisual);
        unit.hitVisual = Control.skillManager.GetVisualEffect(data.iHitVisual);
        unit.normalDeathVisual = Control.skillManager.GetVisualEffect(data.iNormalDeathVisual);
        unit.critDeathVisual = Control.skillManager.GetVisualEffect(data.iCritDeathVisual);
        
        unit.patrols = data.patrols;
        unit.strWeaponFlag = data.strWeaponFlag;

        unit.iDropGold = data.iDropGold;
        unit.iDropExp = data.iDropExp;

        // The wing bone is looked up only when the "cb" element exists and names a non-empty
        // bundle. The bone name adds Unity's "(Clone)" suffix, e.g. bundle "abc" is found as
        // "abc(Clone)".
        if (unit.elements != null && unit.elements.ContainsKey("cb") && unit.elements["cb"].strAssetBundleName != string.Empty)
        {
            string resName = string.Format("{0}(Clone)", unit.elements["cb"].strAssetBundleName);
            unit.SetWingStatus(Utils.GetBodyBone(unit.BaseGameObject, resName));
        }

        // The local player's colour call passes true for both the self and same-camp flags and
        // camp 0. For everyone else, the same-camp flag comes from comparing with the current
        // player unit's camp.
        if (unit.iRealId == MySceneManager.sceneCore.LocalPlayerId)
        {
            // The small type is narrowed through byte before becoming an EMonsterType.
            unit.myNameColor = Utils.GetNameColor(unit.iRealId == MySceneManager.sceneCore.LocalPlayerId, unit.uType, (ComponentEngine.EMonsterType)(byte)unit.iSmallType, true, 0);
        }
        else
        {
            unit.myNameColor = Utils.GetNameColor(unit.iRealId == MySceneManager.sceneCore.LocalPlayerId, unit.uType, (ComponentEngine.EMonsterType)(byte)unit.iSmallType, unit.bCamp == PlayerManager.currPlayerUnit.bCamp, unit.bCamp);
        }

        if (unit.Status != null)
        {
            if (data.iDeathVisual > 0)
            {
                unit.Status.SetDeathVisual(Control.skillManager.GetVisualEffect(data.iDeathVisual));
            }
            if (data.idamageVisual > 0)
            {
                unit.Status.SetDamageVisual(Control.skillManager.GetVisualEffect(data.idamageVisual));
            }
        }
        // Base values are written first, and each current value is then copied from its base, so
        // both start equal.
        CombatPartComponent combat = unit.CombatPart;
        combat.iBaseHp = data.iMaxHp;
        combat.iBaseEnergy = data.iMaxEnergy;
        combat.fBaseRecoveryHp = data.fRecoveryHp;
        combat.fBaseRecoveryEnergy = data.fRecoveryEnergy;
        combat.iBaseMaxAttack = data.iMaxAttack;
        combat.iBaseMinAttack = data.iMinAttack;
        combat.iBaseDefense = data.iDefense;
        combat.fBaseAttackInterval = data.fAttackInterval;
        combat.fBaseMoveSpeed = data.fMoveSpeed;
        combat.iBasePenetrate = data.iPenetrate;
        combat.iBaseDodge = data.iDodge;
        combat.iBaseCrit = data.iCrit;
        combat.fBaseCritHurtRate = data.fCritHurtRate;
        combat.iBaseMagic = data.iMagic;
        combat.iBaseMitigationRating = data.iMitigationRating;
        combat.iBaseMetallicityAttack = data.iMetallicityAttack;
        combat.iBaseFireAttack = data.iFireAttack;
        combat.iBaseAirresAttack = data.iAirresAttack;
        combat.iBaseWoodAttack = data.iWoodAttack;
        combat.iBaseSoilAttack = data.iSoilAttack;
        combat.iBaseMetallicityDefense = data.iMetallicityDefense;
        combat.iBaseFireDefense = data.iFireDefense;
        combat.iBaseAirresDefense = data.iAirresDefense;
        combat.iBaseWoodDefense = data.iWoodDefense;
        combat.iBaseSoilDefense = data.iSoilDefense;
        combat.fBaseWeaknessHurtRate = data.fWeaknessRate;
        combat.iMaxHp = combat.iBaseHp;
        // Example: iMaxHp 500 with iCurrHp -1 gives current HP 500; with iCurrHp 120 it gives 120.
        combat.iCurrHp = data.iCurrHp == -1 ? combat.iMaxHp : data.iCurrHp;
        combat.iMaxEnergy = combat.iBaseEnergy;
        // Energy always starts full; there is no saved current-energy field.
        combat.iCurrEnergy = combat.iMaxEnergy;
        combat.fRecoveryHp = combat.fBaseRecoveryHp;
        combat.fRecoveryEnergy = combat.fBaseRecoveryEnergy;
        combat.iMaxAttack = combat.iBaseMaxAttack;
        combat.iMinAttack = combat.iBaseMinAttack;
        combat.iDefense = combat.iBaseDefense;
        combat.fAttackInterval = combat.fBaseAttackInterval;
        combat.fMoveSpeed = combat.fBaseMoveSpeed;
        combat.iPenetrate = combat.iBasePenetrate;
        combat.iDodge = combat.iBaseDodge;
        combat.iCrit = combat.iBaseCrit;
        combat.fCritHurtRate = combat.fBaseCritHurtRate;
        combat.iMagic = combat.iBaseMagic;
        combat.iMitigationRating = combat.iBaseMitigationRating;
        combat.iMetallicityAttack = combat.iBaseMetallicityAttack;
        combat.iFireAttack = combat.iBaseFireAttack;
        combat.iAirresAttack = combat.iBaseAirresAttack;
        combat.iWoodAttack = combat.iBaseWoodAttack;
        combat.iSoilAttack = combat.iBaseSoilAttack;
        combat.iMetallicityDefense = combat.iBaseMetallicityDefense;
        combat.iFireDefense = combat.iBaseFireDefense;
        combat.iAirresDefense = combat.iBaseAirresDefense;
        combat.iWoodDefense = combat.iBaseWoodDefense;
        combat.iSoilDefense = combat.iBaseSoilDefense;
        combat.iWeakness = data.iWeakness;
        combat.fWeaknessHurtRate = combat.fBaseWeaknessHurtRate;


    }

    /// <summary>
    /// Adds one SkillData per usable skill id. For example, skills {0, 101, 102} skips 0, skips 101
    /// if GetBaseSkill returns null, and adds 102. Each added skill uses the same number as its
    /// base and real id, takes its type from the base skill, and gets its attack range from the
    /// fight manager.
    /// </summary>
    static public void InitSkillData(ref ComponentEngine.DomeUnitCore unit, MilitaryBornSync data)
    {
        if (data.skills != null)
        {
            for (int i = 0; i < data.skills.Length; i++)
            {
                if (data.skills[i] > 0)
                {
                    BaseSkill skillBase = Control.skillManager.GetBaseSkill(data.skills[i]);
                    if (skillBase == null)
                    {
                        continue;
                    }
                    ComponentEngine.SkillData skill = new ComponentEngine.SkillData();

                    skill.iBaseSkillId = data.skills[i];
                    skill.iRealSkillId = data.skills[i];
                    skill.skillType = skillBase.smallType;
                    // The min and max attack range fields are filled by reference from the fight
                    // manager's skill range table.
                    FightManager.Instance.GetSkillRange(skill.iBaseSkillId, ref skill.fMinAttackRange, ref skill.fMaxAttackRange);

                    unit.AddSkillData(skill);
                }

            }
        }
    }
}
/// <summary>
/// 修改角色配置表现资源
/// </summary>
public class ModifyElementsSync : BornSync
{
    /// <summary>
    /// The model being changed; when null, OnCharacterLoad does nothing at all.
    /// </summary>
    public GameObject root = null;
	/// <summary>
	/// "all" regenerates everything; any other value must be a category that the elements
	/// collection can index.
	/// </summary>
	public string strCategory = "all";  //更新的部位，这个分类下的换一下即可，如果没换或者为空，那么全部替换。如果有替换，那么请换这个分类下的所有部位
    public ComponentEngine.DomeUnitCore unit = null;

	public override void OnCharacterLoad (UnityEngine.GameObject character)
	{
		if (root != null) {
            // Skin regeneration runs unless the category is a non-skin one, so "all" and the skin
            // categories rebuild the skinned mesh.
            if (!AssetEngine.CharacterElement.notSkinElement.Contains(strCategory))
            {
                CharacterDownloader.Generate(root, elements);

                SkinnedMeshRenderer[] all_renders = root.GetComponentsInChildren<SkinnedMeshRenderer>();
                foreach (SkinnedMeshRenderer e in all_renders)
                {
                    // After regeneration, every skinned renderer casts shadows according to
                    // Config.isCastShadow and never receives them.
                    e.shadowCastingMode = Config.isCastShadow ? UnityEngine.Rendering.ShadowCastingMode.On : UnityEngine.Rendering.ShadowCastingMode.Off;
                    e.receiveShadows = false;
                }
            }

            if (strCategory == "all")
            {
                // With "all", each non-skin element is generated as its own model on the root, in
                // addition to the skin rebuild above.
                foreach (AssetEngine.CharacterElement element in elements.Values)
                {
                    if (!element.isSkinElement)
                    {
                        CharacterDownloader.GenerateModel(unit, root, element);
                    }
                }
            }
            else if (AssetEngine.CharacterElement.notSkinElement.Contains(strCategory))
            {
                // A single non-skin category regenerates only that element; the skin is left
                // untouched because the check above skipped it.
                CharacterDownloader.GenerateModel(unit, root, elements[strCategory]);
            }

            //战斗中换武器之后要播放一次战斗待机动作 ！！！（ 如果表现需求变化，这里需要变化 ）
            if(strCategory == "wq" && unit != null && unit == PlayerManager.currPlayerUnit)
            {
                unit.Action.PlaySpecifiedAnimation("zhandoudaiji", 0, false);   //这个地方必然能找到 zhandoudaiji，所以不用判断返回值来处理
            }

		}
	}
}

public class ModelViewSync : BornSync
{
    public int iInGUI = 0;
    public int iModelId = 0;
    /// <summary>
    /// Passed to ZoomGameObject every time; unlike MilitaryBornSync, there is no check for 1.0.
    /// </summary>
    public float fSize = 0.0f;

	/// <summary>
	/// Sets up a display-only model: it names it, scales it, plays the named idle animation and
	/// optionally swaps its skin texture. No scene unit is built.
	/// </summary>
	public override void OnCharacterLoad(GameObject character)
	{
        if (character == null)
        {
            return;
        }
        character.name = strName;
        Utils.ZoomGameObject(character.transform, this.fSize);
        Utils.PlayAniamtion(character, "daiji1");

        // A texture name of null, empty or the literal text "null" leaves the skin unchanged;
        // otherwise the texture is loaded as a 60 by 60 icon.
        if (strSkinTex != null && strSkinTex != string.Empty && strSkinTex != "null")
        {
            Texture2D tex = Resource.GetIcon(strSkinTex, 60, 60);
            Utils.ChangeSkinTexture(character, tex);
        }
    }
}


//用来加载特效或者动作等资源请求
public class VisualRequest : IAssetEvent
{
    /// <summary>
    /// Only records the asset type; loading it is enough, and nothing is done with the result.
    /// </summary>
    public VisualRequest(string assetName, EAssetType type) : base(assetName)
    {
        this.file_type = type;
    }

    /// <summary>
    /// Returns true without touching the asset.
    /// </summary>
    public override bool OnAssetLoad(Asset asset)
    {
        return true;
    }
    public override void OnAssetLoadFailed(string error)
    {
    }
}

//用来技能信息加载请求
public class SkillRequest : IAssetEvent
{
    /// <summary>
    /// The asset type defaults to ENormal when none is given.
    /// </summary>
    public SkillRequest(string assetName, EAssetType type = EAssetType.ENormal)
        : base(assetName)
    {
        this.file_type = type;
    }

    public override bool OnAssetLoad(Asset asset)
    {
        // The asset name must be the skill id as an integer, e.g. "1203" gives 1203; a non-numeric
        // name makes int.Parse throw.
        int iSkillId = int.Parse(AssetName);
        // The loaded main asset is cast to Skill and passed on together with the request's asset
        // type.
        Control.skillManager.FinishLoadSkillResData(iSkillId, (Skill)asset.main_asset, this.file_type);
        return true;
    }
    public override void OnAssetLoadFailed(string error)
    {
    }

}

#region old public class
//这个class主要记录当前玩家mission的完成情况
public class MissionItem
{
    public string strName;
    public byte Type;
    public int iTempleate = 0;//模板id
    public int iNeedValue = 0;//需要数量   
    public int iCurrValue = 0;//当前数量
    public bool isDone = false;

    public MissionItem()
    {
    }

    /// <summary>
    /// Counts one matching event only when id equals the template id. isDone becomes true once the
    /// count reaches the needed amount and stays true, while counting continues. For example, with
    /// a need of 3, the third match sets it; with a need of 0, the first match does.
    /// </summary>
    public void Check(int id)
    {
        if (iTempleate == id)
        {
            this.iCurrValue++;
            if (iCurrValue >= iNeedValue)
            {
                isDone = true;
            }
        }
    }
}
#endregion

#region public class-guide
[Serializable]
public abstract class BaseGuideStep
{
	public bool isStart = false;
	public bool isFinish = false;
	public MyGuideType type = MyGuideType.EOpenUI;
	/// <summary>
	/// Parameters from the step string, split on '#'. They stay null when that string is null or
	/// empty.
	/// </summary>
	public string[] parms = null;

	public BaseGuideStep (string parm)
	{
		if (parm == null || parm == string.Empty)
			return;
		// For example, "3#a#b" becomes {"3", "a", "b"}.
		this.parms = parm.Split ('#');
	}

	/// <summary>
	/// Runs the step and reports a GuideEvent.
	/// </summary>
	public abstract GuideEvent Start ();
}
public class OpenUIGuideStep : BaseGuideStep
{
	private int iGUI = 0;

	public OpenUIGuideStep (string parm)
		: base (parm)
	{
		this.type = MyGuideType.EOpenUI;
		if (this.parms == null || this.parms.Length < 1)
			return;

		// The first parameter is the GUI template id; a non-numeric value throws from the
		// constructor.
		this.iGUI = int.Parse (this.parms [0]);
	}

	/// <summary>
	/// Opens a GuideGUI (given all parameters) or a TouchMoveGUI, depending on the id. Any other id
	/// opens nothing, and every path returns ENone.
	/// </summary>
	public override GuideEvent Start ()
	{
		switch (this.iGUI) {
		case (int)EGUIImageTemplate.GuideIcon:
			Control.guiManager.OpenGUI (new GuideGUI (parms));
			break;
		case (int)EGUIImageTemplate.MoveGuide:
			Control.guiManager.OpenGUI (new TouchMoveGUI ());
			break;
		default:
			break;
		}
		return GuideEvent.ENone;
	}

	/// <summary>
	/// Reports EFinish only when the closed GUI id is the one this step opened.
	/// </summary>
	public GuideEvent CheckUiClose (int igui)
	{
		if (this.iGUI == igui)
			return GuideEvent.EFinish;
		else
			return GuideEvent.ENone;
	}
}
/// <summary>
/// guideId,ma_Time,Counter_Flag,condition,trigger,STEP
/// </summary>
public class MyGuide
{
	public enum ETrigger
	{
		EEnterScene = 1,
		EOpenGUI = 2,
		ECloseGUI = 3,
		EGetProps = 4,
		ELevelUp = 5,
		EPlayerDie = 6,
	}

	public enum ECondition
	{
		EMissionStatus = 1,
		ECurrLevel = 2,
		ECurrScene = 3,
		EShowGUI = 4,
		ESceneState = 5,
		EReliveTime = 6,
		EFashionStatus = 7,//皮肤播放
		ESceneApp = 8,//视线引导  目前是可移动的摇杆
		EHadProp = 9,//是否有某种道具
		EPlayerHp = 10,//自己的生命值
        EPackage = 11,//背包是否有剩余位置
		ESkillPoint = 12,//技能豆是否有剩余
        ESkillCount = 13,//现有技能数量
	}

	/// <summary>
	/// Identifier of the guide record.
	/// </summary>
	public int iGuideId = 0;
	public int iMaxTime = 0;
	public int iCurrTime = 0;
	public int iCounterFlag = 0;
	/// <summary>
	/// Every entry must pass for MeetTheConditions to return true; null or empty means no
	/// restriction.
	/// </summary>
	public MyGuideCondition[] Conditions = null;
	/// <summary>
	/// Built by ComputeTrigger; holds the trigger type and its first parameter as raw text.
	/// </summary>
	public MyGuideTrigger Trigger = null;
	public List<BaseGuideStep> AllSteps = null;

	public MyGuide ()
	{
	}

	/// <summary>
	/// The format is "type,param|type,param". Trigger is overwritten on each entry, so only the
	/// last well-formed entry remains. Entries that fail to parse are ignored.
	/// </summary>
	public void ComputeTrigger (string str_trigger)
	{
		if (str_trigger == null)
			return;

		string[] tr = str_trigger.Split ('|');
		if (tr == null || tr.Length < 1)
			return;

		foreach (string str in tr) {
			string[] trigger = str.Split (',');
			if (trigger == null || trigger.Length < 2)
				continue;

			try {
				MyGuideTrigger tmp = new MyGuideTrigger ();
				// For example, "2,105" gives Type EOpenGUI with Fir_parm "105". The enum cast does
				// not check the range, so unknown numbers are kept as they are.
				tmp.Type = (ETrigger)int.Parse (trigger [0]);
				tmp.Fir_parm = trigger [1];
				this.Trigger = tmp;
			} catch (Exception) {
			}
		}
	}

	/// <summary>
	/// Parses "type#p1,p2|type#p1" into conditions; for example, "2#10,20" gives ECurrLevel with
	/// parameters {"10", "20"}. Entries without a '#' part or with a non-numeric type are skipped.
	/// </summary>
	public void ComputeConditions (string str_condition)
	{
		if (str_condition == null)
			return;
		string[] arr_con = str_condition.Split ('|');
		if (arr_con == null || arr_con.Length < 1)
			return;

		List<MyGuideCondition> conditions = new List<MyGuideCondition> ();
		foreach (string str_con in arr_con) {
			string[] condition = str_con.Split ('#');
			if (condition == null || condition.Length < 2)
				continue;
			try {
				MyGuideCondition tmp;
				tmp = new MyGuideCondition ();
				tmp.Type = (ECondition)int.Parse (condition [0]);
				tmp.parms = condition [1].Split (',');
				conditions.Add (tmp);
			} catch (Exception) {
			}
		}

		// Replaces Conditions even when nothing parsed; the resulting empty array makes
		// MeetTheConditions pass.
		this.Conditions = conditions.ToArray ();
	}

	/// <summary>
	/// Parses "type@params|..." into AllSteps, one entry per entry with an '@'. The params part
	/// goes to the step constructor, which splits it on '#'. A non-numeric type is not caught and
	/// throws out of the method, leaving AllSteps partly filled.
	/// </summary>
	public void ComputeSteps (string str_step, string guide_name)
	{
		if (str_step == null)
			return;
		this.AllSteps = new List<BaseGuideStep> ();
		string[] str_steps = str_step.Split ('|');
		for (int i = 0; i < str_steps.Length; i++) {
			if (str_steps [i] == null)
				continue;
			string[] steps = str_steps [i].Split ('@');
			if (steps.Length < 2)
				continue;

			MyGuideType type = (MyGuideType)(byte)(int.Parse (steps [0]));
			BaseGuideStep step = null;
			switch (type) {
			case MyGuideType.EOpenUI:
				step = new OpenUIGuideStep (steps [1]);
				break;
			default:
				break;
			}
			// Types without a case add a null entry to AllSteps.
			this.AllSteps.Add (step);
		}
	}

	/// <summary>
	/// All conditions must hold. Each failing check returns false at once. An exception inside one
	/// condition, such as a missing or non-numeric parameter, is logged and that condition counts
	/// as passed. Types without a case, for example EMissionStatus, also pass. Most compare flags
	/// work the same way: 1 means "at least", any other value means "below".
	/// </summary>
	public bool MeetTheConditions ()
	{
		if (this.Conditions == null || this.Conditions.Length < 1)
			return true;

		for (int i = 0; i < this.Conditions.Length; i++) {
            try
            {
                switch (this.Conditions[i].Type)
                {
                    case ECondition.ECurrLevel:
                        // Inclusive level range: with parameters 10 and 20, levels 10 through 20
                        // pass.
                        if (PlayerManager.currPlayer.Level >= int.Parse(this.Conditions[i].parms[0])
                            && PlayerManager.currPlayer.Level <= int.Parse(this.Conditions[i].parms[1]))
                        {

                        }
                        else
                        {
                            return false;
                        }
                        break;
                    case ECondition.ECurrScene:
                        if (MySceneManager.sceneCore.iBaseId != int.Parse(this.Conditions[i].parms[0]))
                        {
                            return false;
                        }
                        break;
                    case ECondition.EShowGUI:
                        // Defaults to 1, meaning the GUI must be open; any other flag requires it
                        // to be absent.
                        int compareFlag = 1;
                        if (this.Conditions[i].parms.Length > 1)
                        {
                            compareFlag = int.Parse(this.Conditions[i].parms[1]);
                        }
                        if (compareFlag == 1)
                        {
                            if (Control.guiManager.FindGUI(int.Parse(this.Conditions[i].parms[0])) == null)
                            {
                                return false;
                            }
                        }
                        else
                        {
                            if (Control.guiManager.FindGUI(int.Parse(this.Conditions[i].parms[0])) != null)
                            {
                                return false;
                            }
                        }

                        break;
                    case ECondition.ESceneState:
                        if (this.Conditions[i].parms.Length < 2)
                        {
                            return false;
                        }
                        EChapterState targetState = (EChapterState)(int.Parse(this.Conditions[i].parms[1]));
                        EChapterState currState = ChapterManager.GetChapterState(int.Parse(this.Conditions[i].parms[0]));
                        // A target of EClose or EFinish needs exactly that state; any other target
                        // only needs the chapter not to be closed.
                        if (targetState == EChapterState.EClose)
                        {
                            if (currState != EChapterState.EClose)
                            {
                                return false;
                            }
                        }
                        else if (targetState == EChapterState.EFinish)
                        {
                            if (currState != EChapterState.EFinish)
                            {
                                return false;
                            }
                        }
                        else
                        {
                            if (currState == EChapterState.EClose)
                            {
                                return false;
                            }
                        }
                        break;
                    case ECondition.EReliveTime:
                        if (ChapterManager.iCurrReliveTime != int.Parse(this.Conditions[i].parms[0]))
                        {
                            return false;
                        }
                        break;
                    case ECondition.EHadProp:
                        int goodId = int.Parse(this.Conditions[i].parms[0]);
                        int goodCount = int.Parse(this.Conditions[i].parms[1]);
                        // Defaults to 1. Only 0 means "fewer than goodCount"; every other value
                        // means "at least goodCount".
                        int propsCompareFlag = 1;
                        if (this.Conditions[i].parms.Length > 2)
                        {
                            propsCompareFlag = int.Parse(this.Conditions[i].parms[2]);
                        }
                        if (propsCompareFlag == 0)
                        {
                            if (PropsManager.GetPropsCount(goodId) >= goodCount)
                            {
                                return false;
                            }
                        }
                        else
                        {
                            if (PropsManager.GetPropsCount(goodId) < goodCount)
                            {
                                return false;
                            }
                        }
                        break;
                    case ECondition.EPlayerHp:
                        int hpRatio = int.Parse(this.Conditions[i].parms[0]);
                        // Defaults to 0, so with one parameter the check passes only while the HP
                        // ratio is below the given value; flag 1 needs it at or above.
                        int compareFlagHp = 0;
                        if (this.Conditions[i].parms.Length > 1)
                        {
                            compareFlagHp = int.Parse(this.Conditions[i].parms[1]);
                        }
                        float currHpRatio = PlayerManager.currPlayerFightAttr.CurrHpRatio;
                        if (compareFlagHp == 1)
                        {
                            if (currHpRatio < hpRatio)
                            {
                                return false;
                            }
                        }
                        else
                        {
                            if (currHpRatio >= hpRatio)
                            {
                                return false;
                            }
                        }
                        break;
                    case ECondition.EPackage:
                        int packCount = int.Parse(this.Conditions[i].parms[0]);
                        // Defaults to 0: free package slots must be below packCount; flag 1 needs
                        // at least packCount.
                        int compareFlagPack = 0;
                        if (this.Conditions[i].parms.Length > 1)
                        {
                            compareFlagPack = int.Parse(this.Conditions[i].parms[1]);
                        }
                        int surplus = PropsManager.GetSurplusPackageCount();
                        if (compareFlagPack == 1)
                        {
                            if (surplus < packCount)
                            {
                                return false;
                            }
                        }
                        else
                        {
                            if (surplus >= packCount)
                            {
                                return false;
                            }
                        }
                        break;
                    case ECondition.ESkillPoint:
                        byte play_group = byte.Parse(this.Conditions[i].parms[0]);
                        int point = int.Parse(this.Conditions[i].parms[1]);
                        // Needs all three parameters; with fewer, the index throws, which is
                        // logged and treated as passing.
                        int compareFlagPoint = int.Parse(this.Conditions[i].parms[2]);
                        int currTalent = PlayerManager.currRecord.GetUseStatpoint(play_group);
                        if (compareFlagPoint == 1)
                        {
                            if (currTalent < point)
                            {
                                return false;
                            }
                        }
                        else
                        {
                            if (currTalent >= point)
                            {
                                return false;
                            }
                        }
                        break;
                    case ECondition.ESkillCount:
                        int skillCout = int.Parse(this.Conditions[i].parms[0]);
                        // Defaults to 1: the current skill list must hold at least skillCout
                        // skills; any other flag needs fewer.
                        int skill_compareFlag = 1;
                        if (this.Conditions[i].parms.Length > 1)
                        {
                            skill_compareFlag = int.Parse(this.Conditions[i].parms[1]);
                        }
                        int skill_count = PlayerManager.CurrSkillList.Count;
                        if (skill_compareFlag == 1)
                        {
                            if (skill_count < skillCout)
                            {
                                return false;
                            }
                        }
                        else
                        {
                            if (skill_count >= skillCout)
                            {
                                return false;
                            }
                        }
                        break;
                    default:
                        break;
                }
            }
            catch (Exception e)
            {
                Debuger.LogError(e.ToString());
            }
		}
		// Reached only when no condition returned false.
		return true;
	}
}
public class MyGuideTrigger
{
	/// <summary>
	/// Set from the number before the comma in ComputeTrigger; the enum cast keeps values that are
	/// not listed.
	/// </summary>
	public MyGuide.ETrigger Type;
	public string Fir_parm = null;
}
#endregion
