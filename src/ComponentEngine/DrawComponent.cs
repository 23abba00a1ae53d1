/*
 * Draws overhead labels for a scene unit with Unity's immediate-mode GUI: the name, VIP and camp
 * icons, camp duty, guild line, titles, a pet's master name, a freshman badge, a score, an HP bar
 * and a chat bubble. Init attaches an empty child object above the unit and copies its display
 * settings, and the Modify methods refresh cached strings, textures and sizes. Each scene update
 * projects that child to the screen and tests its visibility. ModifyNameRect then stacks rows
 * upward from the name, and the HP and score layout reads the positions it leaves behind. OnGUI
 * draws from those cached rectangles, so drawing always uses the latest update's layout. One
 * GUIStyle serves every label, and its font size is switched and then restored around each use.
 */
namespace ComponentEngine
{
    using System.Text.RegularExpressions;
    using UnityEngine;

    public sealed class DrawComponent : DomeComponent, DomeInterface, DomeSceneUpdateEvent, DomeSceneRenderUIEvent
    {
        /// <summary>
        /// Default lifetime, in seconds, of a chat bubble created by UpdateMonsterChat.
        /// </summary>
        private const float PROMPT_INTERVAL = 3f;
        private static int MAX_PROMPT = 5;
        private Color myNameColor = Color.cyan;
        private Color guildNameColor = Color.cyan;
        private Color titleNameColor = Color.cyan;
        private Color campNameColor = Color.cyan;
        private Color petTitleColor = Color.cyan;

        /// <summary>
        /// Indexed by VIP level in ModifyVipLevel, so it has to be assigned before Init runs for
        /// any unit with a positive level.
        /// </summary>
        public static Texture2D[] VipIcon;
        /// <summary>
        /// Indexed directly by the unit's profession camp byte whenever that byte is non-zero.
        /// </summary>
        public static Texture2D[] CampIcon;

        /// <summary>
        /// Both sides are scaled by the horizontal image scale; its position is set on each update,
        /// just right of the name.
        /// </summary>
        private Rect rectCampIcon = new Rect(0, 0, 27 * ComponentUtils.imageScaleX, 31 * ComponentUtils.imageScaleX);

        private GUIStyle myNameStyle;
        /// <summary>
        /// Shadow style shared by every instance; DrawLabel copies the font settings of the label's
        /// style into it before each draw.
        /// </summary>
        private static GUIStyle FrameStyle = new GUIStyle();
        /// <summary>
        /// Shadow offset in pixels, applied to the right and downward.
        /// </summary>
        private static float fFramePix = 1f;

        private Texture2D hpBgTex;
        private Texture2D hpTex;

        /// <summary>
        /// Empty child of the unit's transform whose world position is projected to the screen as
        /// the name anchor; it stays null until Init creates it.
        /// </summary>
        private GameObject headCube;
        /// <summary>
        /// Recomputed on every update; when false, both layout and drawing are skipped.
        /// </summary>
        private bool isHeadVisibleToCamera;
        private string strCampDuty;
        private byte bProfessorCamp;
        private bool isFriendToLocalPlayer;
        private bool isNeedDrawFreshman;
        private Rect myNameRect;
        private Rect myCampDutyRect;

        /// <summary>
        /// Horizontal center of the label stack; the camp duty, guild, title, score and freshman
        /// rows are centered on it.
        /// </summary>
        private float fCenterX;
        /// <summary>
        /// Top y of the highest row placed so far; each stacked row takes it as its bottom and then
        /// moves it up to its own top.
        /// </summary>
        private float fMaxHeight;

        private string strName;
        private Rect myHpRectBg;
        private Rect myHpRect;
        /// <summary>
        /// HP fraction kept in 0..1; it sets the visible width of the bar fill.
        /// </summary>
        private float fHp;

        private bool isShowName = true;
        private bool isShowTitles;
        private bool isShowGuildName = true;
        private bool isShowHp = true;

        private MsgBubble msgBubble;
        private EUnitType unitType;

        private Texture2D vipTex;
        private Texture2D guildTex;
        /// <summary>
        /// Static, so the latest SetTexture call on any instance replaces the badge texture for
        /// every instance.
        /// </summary>
        private static Texture2D freshmanTex;
        /// <summary>
        /// Icon key handed to ComponentResource; it is kept so the same key can be freed later.
        /// </summary>
        private string strGuildTex;
        private string strGuildName;
        private Rect myGuildTexRect;
        private Rect myGuildNameRect;
        private Rect vipRect;

        private string strMyMaster;
        private Rect myMasterNameRect;

        private Rect freshmanRect;


        /// <summary>
        /// Held in reverse of the caller's order; index 0 is placed first, directly above the guild
        /// line.
        /// </summary>
        private Title[] titles;

        private bool isDeath;

        //----------------
        private float fControllerHeight;
        /// <summary>
        /// Score layout and drawing run only while this is positive.
        /// </summary>
        private int iScore;
        private string strScore;
        private Rect scoreTexRect;
        private Rect scoreNumberRect;
        private float fScoreWidth;
        /// <summary>
        /// Must be set before Init for the score icon rectangle to get a size.
        /// </summary>
        public static Texture2D scoreTex;
        /// <summary>
        /// When false, other units' labels count as hidden; the local player's label is not
        /// affected.
        /// </summary>
        public bool InUiShowDis = true;

        /// <summary>
        /// Registers with DomeComponentMeta at construction, and Deactivated undoes that
        /// registration.
        /// </summary>
        public DrawComponent()
        {
            myNameStyle = new GUIStyle();
            myNameStyle.font = ComponentConfig.commonFont;
            myNameStyle.fontSize = ComponentConfig.LocalPlayerNameSize;
            // Only a starting value, since DrawLabel sets the text color again on every draw.
            myNameStyle.normal.textColor = Color.black;

            DomeComponentMeta.RegistryObject(this);
        }

        /// <summary>
        /// Returns the guild icon and every title icon to ComponentResource; the guild key is freed
        /// only if an icon was actually loaded.
        /// </summary>
        public override void Deactivated()
        {
            base.Deactivated();

            if (guildTex != null)
            {
                ComponentResource.FreeIcon(strGuildTex);
            }

            if (titles != null)
            {
                foreach (Title title in titles)
                {
                    title.Free();
                }
            }

            DomeComponentMeta.UnRegistryObject(this);
        }

        /// <summary>
        /// Layout and drawing depend on this call: until it runs, headCube is null and Updated
        /// returns at once. A null unit or transform leaves the component hidden.
        /// </summary>
        public void Init(DomeUnitCore unit)
        {
            if (unit == null || unit.Transform == null)
            {
                isHeadVisibleToCamera = false;
                return;
            }

            // Falls back to a height of 2 when the unit has no controller.
            fControllerHeight = unit.Controller != null ? unit.Controller.height : 2;
            strName = unit.strName;

            headCube = new GameObject();
            headCube.name = "HeadCube";
            headCube.transform.parent = unit.Transform;
            headCube.transform.localPosition = new Vector3(0f, fControllerHeight, 0f);

            isShowTitles = unit.isShowTitles;
            isShowGuildName = unit.isShowGuildName;
            petTitleColor = unit.petTitleColor;

            myNameColor = unit.myNameColor;
            guildNameColor = unit.guildNameColor;
            titleNameColor = unit.titleNameColor;
            campNameColor = unit.campNameColor;

            bProfessorCamp = unit.bProfessionCamp;
            strCampDuty = unit.strCampDuty;

            isShowName = unit.isShowName;
            isShowHp = unit.isShowHp;

            // Counts as friendly unless a local player exists and belongs to a different camp.
            isFriendToLocalPlayer = true;
            // The badge shows only in wild scenes; ModifyFreshman applies the same rule later.
            isNeedDrawFreshman = unit.isFreshman && DomeSceneCore.Instance.eSceneType == ESceneType.EWild;

            if (DomeSceneCore.Instance.LocalPlayerUnit != null)
            {
                isFriendToLocalPlayer = unit.bCamp == DomeSceneCore.Instance.LocalPlayerUnit.bCamp;
            }

            // A mount sets the anchor 0.8 below the controller height, a wing 0.8 above it, and
            // neither 0.2 above it; the mount wins when both are present. For a height of 2 this
            // gives 1.2, 2.8 or 2.2.
            if (unit.HasMount)
            {
                headCube.transform.localPosition = new Vector3(0f, fControllerHeight - 0.8f, 0f);
            }
            else if (unit.HasWing)
            {
                headCube.transform.localPosition = new Vector3(0f, fControllerHeight + 0.8f, 0f);
            }
            else
            {
                headCube.transform.localPosition = new Vector3(0f, fControllerHeight + 0.2f, 0f);
            }


            unitType = unit.uType;

            // The name is still governed by isShowName; only the HP bar is turned off.
            if (unitType == EUnitType.EMonster && unit.iSmallType >= (int)EMonsterType.EBoss)    // 只有普通的小怪才显示名字、血量
            {
                isShowHp = false;
            }


            // These measure text with myNameStyle, which the constructor has already set to the
            // local player font size.
            ModifyVipLevel(unit.bVipLevel);
            ModifyGuildInfo(unit.strGuildName, unit.strGuildDuty, unit.strGuildFlagIcon);
            ModifyTitleInfo(unit.strTitleName, unit.strTitleIcon);

            // Resetting these means SetTexture must come after Init; otherwise the HP bar is left
            // with zero size.
            myHpRectBg = new Rect();
            myHpRect = new Rect();

            // The score icon's size is fixed here from the static texture, while the number's size
            // comes from ModifyScore.
            scoreTexRect = new Rect();
            scoreNumberRect = new Rect();
            if (scoreTex != null)
            {
                scoreTexRect.width = scoreTex.width * ComponentUtils.imageScaleX;
                scoreTexRect.height = scoreTex.height * ComponentUtils.imageScaleY;
            }
        }


        /// <summary>
        /// If either HP texture is missing, the HP bar for this unit is turned off.
        /// </summary>
        public void SetTexture(Texture2D hp_bg, Texture2D hp, Texture2D freshman)
        {
            hpBgTex = hp_bg;
            hpTex = hp;
            freshmanTex = freshman;

            if (freshmanTex != null)
            {
                freshmanRect.width = freshmanTex.width * ComponentUtils.imageScaleX;
                freshmanRect.height = freshmanTex.height * ComponentUtils.imageScaleY;
            }

            if (hpBgTex == null || hpTex == null)
            {
                isShowHp = false;
                return;
            }

            myHpRectBg.width = hpBgTex.width * ComponentUtils.imageScaleX;
            myHpRectBg.height = hpBgTex.height * ComponentUtils.imageScaleY;

            myHpRect.width = hpTex.width * ComponentUtils.imageScaleX;
            myHpRect.height = hpTex.height * ComponentUtils.imageScaleY;
        }

        /// <summary>
        /// Dismounting falls back to the wing offset when Entity has a wing and to the plain 0.2
        /// offset otherwise, while mounting always uses -0.8. This needs the headCube created by
        /// Init.
        /// </summary>
        public void SetMount(bool up)
        {
            if (!up)
            {
                if (Entity.Wing != null)
                {
                    SetWing(true);
                }
                else
                {
                    headCube.transform.localPosition = new Vector3(0f, fControllerHeight + 0.2f, 0f);
                }
            }
            else
            {
                headCube.transform.localPosition = new Vector3(0f, fControllerHeight - 0.8f, 0f);
            }
        }

        public void SetWing(bool up)
        {
            if (!up)
            {
                headCube.transform.localPosition = new Vector3(0f, fControllerHeight + 0.2f, 0f);
            }
            else
            {
                headCube.transform.localPosition = new Vector3(0f, fControllerHeight + 0.8f, 0f);
            }
        }

        public bool HeadVisibleToCamera
        {
            get
            {
                return isHeadVisibleToCamera;
            }
        }
        /// <summary>
        /// Returns the screen rectangle from the most recent update and writes the anchor's current
        /// world position into name_pos.
        /// </summary>
        public Rect GetNameRect(ref Vector3 name_pos)
        {
            name_pos = headCube.transform.position;
            return myNameRect;
        }
        public void ModifyNameColor(Color color)
        {
            myNameColor = color;
        }
        public void ModifyName(string name)
        {
            strName = name;
        }

        // 名字上再加一行
        public void ModifyMasterName(string name)
        {
            // An empty name leaves any earlier master name in place, and only pets store one.
            if (name == null || name == string.Empty)
                return;
            if (unitType == EUnitType.EPet)
            {
                strMyMaster = name;
            }
        }
        //初始化工会信息
        public void ModifyGuildInfo(string name, string duty, string icon)
        {
            // Frees the old icon only when the key changes, so repeating the same icon keeps its
            // reference; a freed icon is no longer drawn or freed again.
            if (strGuildTex != null && strGuildTex != icon && guildTex != null)
            {
                ComponentResource.FreeIcon(strGuildTex);
                guildTex = null;
            }
            // With no guild name, an icon kept above stays in place; only the text is cleared, and
            // drawing is skipped because of the empty name.
            if ((name == null) || (name == string.Empty))
            {
                strGuildName = string.Empty;
                return;
            }
            // For example, name "Wolves" and duty "Leader" give "Wolves·Leader"; a null duty gives
            // "Wolves·".
            strGuildName = string.Format("{0}·{1}", name, duty);
            strGuildTex = icon;
            // The icon is requested at 60 by 60 but drawn in a 57-unit square scaled by the image
            // scale.
            if (icon != null && icon != string.Empty)
            {
                guildTex = ComponentResource.GetIcon(icon, 60, 60, false, false);
                if (guildTex != null)
                {
                    myGuildTexRect.width = (int)(57 * ComponentUtils.imageScaleX);
                    myGuildTexRect.height = (int)(57 * ComponentUtils.imageScaleY);
                }
            }

            // The width is measured at the shared style's current font size, and ModifyNameRect
            // later uses it to center the line.
            myGuildNameRect = GetStringWidthAndHeight(strGuildName, myNameStyle);
        }
        //初始化阵营信息
        public void ModifyProfessionCamp(byte camp,string duty)
        {
            // Camp 0 draws no camp icon; a non-empty duty becomes its own row above the name.
            bProfessorCamp = camp;
            strCampDuty = duty;
        }
        public void ModifyFreshman(bool freshman)
        {
            isNeedDrawFreshman = freshman && DomeSceneCore.Instance.eSceneType == ESceneType.EWild;
        }
        public void ModifyVipLevel(int level)
        {
            // A level of zero or below leaves any earlier VIP icon in place.
            if (level <= 0)
            {
                return;
            }

            // Levels past the end of the table clamp to its last entry; with 10 icons, level 12
            // uses index 9.
            level = Mathf.Clamp(level, 0, VipIcon.Length - 1);
            vipTex = VipIcon[level];
            if (vipTex != null)
            {
                vipRect.width = vipTex.width * ComponentUtils.imageScaleX;
                vipRect.height = vipTex.height * ComponentUtils.imageScaleY;
            }
        }

        public void ModifyTitleInfo(string[] names, string[] icons)
        {
            // Existing titles are always freed first, so null or empty names clear them all.
            if (titles != null && titles.Length > 0)
            {
                foreach (Title title in titles)
                {
                    title.Free();
                }
                titles = null;
            }

            if (names == null || names.Length < 1)
            {
                return;
            }

            // Both reversed, names in place on the caller's array, icons once cut or padded with
            // nulls to the names' length so each stays with its title. Titles are stacked
            // bottom-up in ModifyNameRect, so after reversing, the last title given sits closest
            // to the name.
            System.Array.Reverse(names);
            System.Array.Resize(ref icons, names.Length);
            System.Array.Reverse(icons);

            titles = new Title[names.Length];
            for (int i = 0; i < names.Length; i++)
            {
                titles[i] = new Title();
                // Pipe characters are removed from the shown text, while the icon list below uses
                // the same character as its separator.
                titles[i].strName = names[i].Replace("|", string.Empty);
                // This text size is what the title keeps when none of its icons load.
                titles[i].rect = GetStringWidthAndHeight(titles[i].strName, myNameStyle);
                // Titles past the end of icons stay text-only.
                if (icons[i] != null)
                {
                    string[] strIcon = icons[i].Split('|');

                    if (strIcon == null || strIcon.Length < 1)
                        continue;
                    titles[i].strIcon = new string[strIcon.Length];
                    titles[i].tex = new Texture2D[strIcon.Length];
                    // The icons sit side by side, so their scaled widths add up while the height
                    // comes from the last loaded icon; two 40-pixel icons at scale 1 give a width
                    // of 80.
                    float fWidth = 0;
                    float fHeight = 0;
                    for (int j = 0; j < strIcon.Length; j++)
                    {
                        titles[i].strIcon[j] = strIcon[j];
                        if (titles[i].strIcon[j] != null && titles[i].strIcon[j] != string.Empty)
                        {
                            titles[i].tex[j] = ComponentResource.GetIcon(titles[i].strIcon[j], 60, 60, false, false);
                            if (titles[i].tex[j] != null)
                            {
                                fWidth += titles[i].tex[j].width * ComponentUtils.imageScaleX;
                                fHeight = titles[i].tex[j].height * ComponentUtils.imageScaleY;
                            }
                        }
                    }

                    // If no icon loaded, tex is dropped and the title keeps its text-sized
                    // rectangle, so it draws as text and Free has nothing to release.
                    if (fWidth > 0)
                    {
                        titles[i].rect.width = fWidth;
                        titles[i].rect.height = fHeight;
                    }
                    else
                    {
                        titles[i].tex = null;
                    }
                }
            }
        }

        public void Draw()
        {
            // Uses the rectangles from the last Updated call; a dead unit still shows its chat
            // bubble, anchored to the name rectangle.
            if (!isHeadVisibleToCamera)
                return;

            if (!isDeath)
            {
                if (isShowName)
                {
                    DrawName();
                }
                if (isNeedDrawFreshman)
                {
                    GUI.DrawTexture(freshmanRect, freshmanTex);
                }
                if (isShowHp)
                {
                    DrawHpRect();
                }
            }
            if (msgBubble != null)
                msgBubble.Draw(myNameRect);
        }

        public bool IsDeath
        {
            set
            {
                isDeath = value;
            }
        }

        public bool IsShowName
        {
            get
            {
                return isShowName;
            }
            set
            {
                isShowName = value;
            }
        }

        /// <summary>
        /// The order matters: visibility comes first, then name layout, because the HP and score
        /// layout read fCenterX, fMaxHeight and myNameRect as ModifyNameRect leaves them.
        /// </summary>
        public void Updated(DomeSceneCore scene)
        {
            if (headCube == null)
            {
                return;
            }
            UpdateHeadVisibleToCamera();
            if (!isHeadVisibleToCamera)
                return;
            ModifyNameRect();

            if (msgBubble != null)
                msgBubble.Action();

            if (isShowHp)
            {
                ModifyHpRect();
            }
            if (iScore > 0)
            {
                ModifyScoreRect();
            }
        }

        public void OnGUI(DomeSceneCore scene)
        {
            Draw();
        }

        /// <summary>
        /// A point counts as in view only if it lies in front of the camera (positive depth) and
        /// strictly inside the 0..1 viewport square; points on the edges count as outside.
        /// </summary>
        private bool IsVisibleFromCamera(Vector3 position, Camera camera)
        {
            if (camera == null)
            {
                return false;
            }

            Vector3 viewportPoint = camera.WorldToViewportPoint(position);

            if (viewportPoint.z > 0.0f &&
                viewportPoint.x > 0.0f && viewportPoint.x < 1.0f &&
                viewportPoint.y > 0.0f && viewportPoint.y < 1.0f)
            {
                return true;
            }

            return false;
        }
        /// <summary>
        /// A null string gives an empty rectangle; sizes depend on the style's font size at the
        /// moment of the call.
        /// </summary>
        private Rect GetStringWidthAndHeight(string name, GUIStyle style)
        {
            if (name == null)
                return new Rect(0f, 0f, 0f, 0f);
            Vector2 vtResult = style.CalcSize(new GUIContent(name));
            return new Rect(0f, 0f, vtResult.x, vtResult.y);
        }


        /// <summary>
        /// The local player's label always counts as visible, even when off-screen or when
        /// InUiShowDis is false.
        /// </summary>
        private void UpdateHeadVisibleToCamera()
        {
            isHeadVisibleToCamera = false;
            if (Entity.iRealId == DomeSceneCore.Instance.LocalPlayerId)
            {
                isHeadVisibleToCamera = true;
                return;
            }
            if (!InUiShowDis)
                return;

            isHeadVisibleToCamera = headCube != null && IsVisibleFromCamera(headCube.transform.position, Camera.main);
        }

        /// <summary>
        /// One bubble is reused per component, and each call restarts it with new text in red.
        /// </summary>
        public void UpdateMonsterChat(string content, float remain_time = PROMPT_INTERVAL)
        {
            if (msgBubble == null)
                msgBubble = new MsgBubble();
            msgBubble.InitAttr(content, Color.red, remain_time);
        }

        /// <summary>
        /// A score of 7 gives "X7" with a combined width of text plus icon; zero or below resets
        /// the layout and hides the score row.
        /// </summary>
        public void ModifyScore(int score)
        {
            iScore = score;
            strScore = string.Format("X{0}", iScore);
            scoreNumberRect = new Rect();
            fScoreWidth = 0f;

            if (score > 0)
            {
                scoreNumberRect = GetStringWidthAndHeight(strScore, myNameStyle);
                fScoreWidth = scoreNumberRect.width + scoreTexRect.width;
            }
        }
        /// <summary>
        /// Centers the icon and number together on fCenterX, sets the number's bottom at
        /// fMaxHeight, and centers the icon vertically against the number. It does not move
        /// fMaxHeight.
        /// </summary>
        private void ModifyScoreRect()
        {

            scoreTexRect.x = fCenterX - fScoreWidth * 0.5f;
            scoreNumberRect.x = scoreTexRect.x + scoreTexRect.width;
            scoreNumberRect.y = fMaxHeight - scoreNumberRect.height;
            scoreTexRect.y = scoreNumberRect.y + (scoreNumberRect.height - scoreTexRect.height) * 0.5f;
        }

        /// <summary>
        /// Projects the name at the anchor, then for players and pets stacks rows upward in this
        /// order: camp duty, guild line, titles. The freshman badge goes on top of whatever stack
        /// results.
        /// </summary>
        private void ModifyNameRect()
        {
            myNameRect = ComponentUtils.GetStringRect(strName, Camera.main, headCube.transform.position, myNameStyle);
            fCenterX = myNameRect.x + myNameRect.width * 0.5f;
            fMaxHeight = myNameRect.y;

            if (isShowName)
            {
                if (unitType == EUnitType.EPlayer || unitType == EUnitType.EPet)
                {
                    if (vipTex)
                    {
                        // A VIP icon moves the name right by half the icon's width, so icon and
                        // name stay centered together. With the name at x 100 and width 60 and an
                        // icon 20 wide, the name moves to 110 and the icon to 90, keeping the
                        // center at 130.
                        myNameRect.x += vipRect.width * 0.5f;
                        vipRect.y = myNameRect.y + (myNameRect.height - vipRect.height) * 0.5f;
                        vipRect.x = myNameRect.x - vipRect.width;
                        fCenterX = vipRect.x + (vipRect.width + myNameRect.width) * 0.5f;
                    }
                    if (bProfessorCamp != 0)
                    {
                        rectCampIcon.y = myNameRect.y + (myNameRect.height - rectCampIcon.height) * 0.5f;
                        // The camp icon sits just right of the name and is left out of the
                        // centering.
                        rectCampIcon.x = myNameRect.x + myNameRect.width;
                    }

                    if (strCampDuty != null && strCampDuty != string.Empty)
                    {
                        myCampDutyRect = GetStringWidthAndHeight(strCampDuty, myNameStyle);
                        myCampDutyRect.x = fCenterX - myCampDutyRect.width * 0.5f;
                        myCampDutyRect.y = fMaxHeight - myCampDutyRect.height;
                        fMaxHeight = myCampDutyRect.y;
                    }
                    else
                    {
                        myCampDutyRect = new Rect(0f, 0f, 0f, 0f);
                    }
                    // The guild text width comes from ModifyGuildInfo; an icon moves the text
                    // right by half its width and sits to its left, in the same way as the VIP
                    // icon.
                    if (isShowGuildName && strGuildName != string.Empty)
                    {
                        myGuildNameRect.x = fCenterX - myGuildNameRect.width * 0.5f;
                        myGuildNameRect.y = fMaxHeight - myGuildNameRect.height;
                        if (guildTex)
                        {
                            myGuildNameRect.x += myGuildTexRect.width * 0.5f;
                            myGuildTexRect.y = myGuildNameRect.y + (myGuildNameRect.height - myGuildTexRect.height) * 0.5f;
                            myGuildTexRect.x = myGuildNameRect.x - myGuildTexRect.width;
                        }
                        fMaxHeight = myGuildNameRect.y;
                    }

                    if (isShowTitles && titles != null)
                    {
                        for (int i = 0; i < titles.Length; i++)
                        {
                            // Each title is centered and placed above the previous row, so index 0
                            // ends up lowest.
                            titles[i].rect.x = fCenterX - titles[i].rect.width * 0.5f;
                            titles[i].rect.y = fMaxHeight - titles[i].rect.height;
                            fMaxHeight = titles[i].rect.y;
                        }
                    }
                }

                if (strMyMaster != null && strMyMaster != string.Empty)
                {
                    // Measured at the other-player size; the shared style then goes back to the
                    // local size that every later measurement expects.
                    myNameStyle.fontSize = ComponentConfig.OtherPlayerNameSize;
                    myMasterNameRect = GetStringWidthAndHeight(strMyMaster, myNameStyle);
                    myMasterNameRect.x = fCenterX - myMasterNameRect.width * 0.5f;
                    // Sits above the name, raised by the last measured height of the guild line
                    // rather than by fMaxHeight.
                    myMasterNameRect.y = myNameRect.y - myGuildNameRect.height - myMasterNameRect.height;
                    myNameStyle.fontSize = ComponentConfig.LocalPlayerNameSize;
                }
            }

            // The badge is placed even when names are hidden, on top of the current stack.
            if (isNeedDrawFreshman)
            {
                freshmanRect.x = fCenterX - freshmanRect.width * 0.5f;
                freshmanRect.y = fMaxHeight - freshmanRect.height;
            }
        }
        private void ModifyHpRect()
        {
            // The background sits directly under the name, and the fill is centered inside it.
            myHpRectBg.y = myNameRect.y + myNameRect.height;
            myHpRectBg.x = fCenterX - myHpRectBg.width * 0.5f;

            myHpRect.x = myHpRectBg.x + (myHpRectBg.width - myHpRect.width) * 0.5f;
            myHpRect.y = myHpRectBg.y + (myHpRectBg.height - myHpRect.height) * 0.5f;

            if (Entity.CombatPart != null)
            {
                // For example, 30 of 120 HP gives 0.25. With no combat part, the previous fraction
                // is kept.
                fHp = (float)Entity.CombatPart.iCurrHp / (float)Entity.CombatPart.iMaxHp;
                fHp = Mathf.Clamp(fHp, 0f, 1f);
            }
        }

        private void DrawName()
        {
            // Names of non-players use the other-player size; the size goes back to the local
            // value afterward because layout measuring shares this style.
            if (unitType != EUnitType.EPlayer)
            {
                myNameStyle.fontSize = ComponentConfig.OtherPlayerNameSize;
            }

            DrawLabel(strName, myNameRect, myNameColor, myNameStyle);

            myNameStyle.fontSize = ComponentConfig.LocalPlayerNameSize;

            if (strMyMaster != null && strMyMaster != string.Empty)
            {
                myNameStyle.fontSize = ComponentConfig.MasterNameSize;
                DrawLabel(strMyMaster, myMasterNameRect, petTitleColor, myNameStyle);
                myNameStyle.fontSize = ComponentConfig.LocalPlayerNameSize;
            }

            if ((unitType == EUnitType.EPlayer) || (unitType == EUnitType.EPet))
            {
                if (vipTex)
                {
                    GUI.DrawTexture(vipRect, vipTex);
                }
                if (strCampDuty != null && strCampDuty != string.Empty)
                {
                    myNameStyle.fontSize = ComponentConfig.CampNameSize;
                    DrawLabel(strCampDuty, myCampDutyRect, campNameColor, myNameStyle);
                    myNameStyle.fontSize = ComponentConfig.LocalPlayerNameSize;
                }
                if (isShowGuildName && strGuildName != null && strGuildName != string.Empty)
                {
                    if (guildTex)
                    {
                        GUI.DrawTexture(myGuildTexRect, guildTex);
                    }
                    DrawLabel(strGuildName, myGuildNameRect, guildNameColor, myNameStyle);
                }
                if (bProfessorCamp != 0)
                {
                    GUI.DrawTexture(rectCampIcon, CampIcon[bProfessorCamp]);
                }

                if (isShowTitles && titles != null)
                {
                    for (int i = 0; i < titles.Length; i++)
                    {
                        titles[i].Draw(titleNameColor, myNameStyle);
                    }
                }
            }

            // The score row uses the name's color and the local player font size.
            if (iScore > 0)
            {
                GUI.DrawTexture(scoreTexRect, scoreTex);
                DrawLabel(strScore, scoreNumberRect, myNameColor, myNameStyle);
            }

        }

        private void DrawHpRect()
        {
            // The fill texture is drawn at full size inside a group whose width is fHp times the
            // bar width, so only its left part shows; at 0.25 on a 100-wide bar, 25 pixels are
            // visible.
            GUI.DrawTexture(myHpRectBg, hpBgTex);
            GUI.BeginGroup(new Rect(myHpRect.x, myHpRect.y, fHp * myHpRect.width, myHpRect.height), string.Empty);
            GUI.DrawTexture(new Rect(0f, 0f, myHpRect.width, myHpRect.height), hpTex);
            GUI.EndGroup();
        }

        /// <summary>
        /// Draws a black copy shifted by fFramePix as a shadow, then the colored text on top.
        /// Angle-bracket tags are removed only from the shadow copy, so the shadow stays plain
        /// black. The passed style keeps the color set here.
        /// </summary>
        public static void DrawLabel(string name, Rect rect, Color c, GUIStyle style)
        {
            if (name == null)
            {
                return;
            }
            style.normal.textColor = c;
            FrameStyle.font = style.font;
            FrameStyle.fontSize = style.fontSize;
            FrameStyle.alignment = style.alignment;
            FrameStyle.wordWrap = style.wordWrap;
            FrameStyle.normal.textColor = Color.black;

            string msgAfterConvert = Regex.Replace(name, "<[^>]+>", string.Empty);

            GUI.Label(new Rect(rect.x + fFramePix, rect.y + fFramePix, rect.width, rect.height), msgAfterConvert, FrameStyle);
            GUI.Label(rect, name, style);
        }

        /// <summary>
        /// One title row: text, or a strip of icons when any have loaded. ModifyTitleInfo sets its
        /// size and ModifyNameRect sets its position.
        /// </summary>
        public class Title
        {
            public Rect rect;
            public string strName;
            public Texture2D[] tex;
            public string[] strIcon;

            public Title()
            {
            }

            /// <summary>
            /// Frees each loaded icon by its key and clears that slot, so a second call frees
            /// nothing.
            /// </summary>
            public void Free()
            {
                if (tex != null)
                {
                    for (int j = 0; j < tex.Length; j++)
                    {
                        if (tex[j] != null)
                        {
                            tex[j] = null;
                            ComponentResource.FreeIcon(strIcon[j]);
                        }
                    }
                }
            }

            /// <summary>
            /// Icons are drawn left to right inside the title rectangle, all at its height and each
            /// at its own scaled width; null slots take no space.
            /// </summary>
            public void Draw(Color color, GUIStyle style)
            {
                if (tex != null && tex.Length > 0)
                {
                    GUI.BeginGroup(rect);
                    Rect iconRect = new Rect(0f, 0f, 0f, rect.height);
                    for (int j = 0; j < tex.Length; j++)
                    {
                        if (tex[j] == null)
                        {
                            continue;
                        }
                        iconRect.width = tex[j].width * ComponentUtils.imageScaleX;
                        GUI.DrawTexture(iconRect, tex[j]);
                        iconRect.x += iconRect.width;

                    }
                    GUI.EndGroup();
                }
                else
                {
                    DrawComponent.DrawLabel(strName, this.rect, color, style);
                }
            }
        }
    }

}
