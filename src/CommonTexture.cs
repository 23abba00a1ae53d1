/*
 * Loads and holds shared UI art: digit textures for combat numbers, currency icons with display
 * names, quality, element and weakness icons, minimap markers with grayscale copies, and a tips
 * background. Load runs each loader in turn. Only the combat digits and the tips background honor
 * the flag; the other loaders load on every call. Slot positions in each array are fixed by the
 * load order below.
 */
using UnityEngine;

public class CommonTexture {
	/// <summary>
	/// Six arrays of ten digit textures each. Slot i holds the image for digit i.
	/// </summary>
	public static Texture2D[] NumberStyleCure, NumberStyleCureEnergy, NumberStyleCritDamage, NumberStyleODamage, NumberStyleAttrDamage, NumberStyleDamage;

	public static Sprite[] EconomicIcon;
	public static string[] EconomicName;

	public static Sprite[] QualityIcon;
	public static Sprite[] WeaknessIcon, ElementAttackIcon, ElementDefenseIcon;
    public static Texture2D[] MinimapFlag, MinimapGrayFlag;

	public static Sprite TipsInfoBG;

	public static void Load (bool load) {
		LoadFightTexture (load);
		LoadTipsInfoBG (load);
		LoadQualityIcon ();
		LoadWeaknessIcon ();
		LoadEconomicIcon ();
        LoadMiniMapFlag();
	}

    static void LoadMiniMapFlag()
    {
        // There are seventeen slots, but only indices 0-5, 8, 10-12 and 14 are filled, and the
        // rest stay null. Slots 1 to 4 share one image name.
        MinimapFlag = new Texture2D[17];
        MinimapFlag[0] = Resource.LoadUI("zhujiao", "Map/minimap/");
        MinimapFlag[1] = Resource.LoadUI("guaiwu", "Map/minimap/");
        MinimapFlag[2] = Resource.LoadUI("guaiwu", "Map/minimap/");
        MinimapFlag[3] = Resource.LoadUI("guaiwu", "Map/minimap/");
        MinimapFlag[4] = Resource.LoadUI("guaiwu", "Map/minimap/");
        MinimapFlag[5] = Resource.LoadUI("xiangzi", "Map/minimap/");

        MinimapFlag[8] = Resource.LoadUI("xiacengrukou", "Map/minimap/");
        MinimapFlag[10] = Resource.LoadUI("taociguandaoju", "Map/minimap/");
        MinimapFlag[11] = Resource.LoadUI("fumotai", "Map/minimap/");
        MinimapFlag[12] = Resource.LoadUI("dujintai", "Map/minimap/");

        MinimapFlag[14] = Resource.LoadUI("fumodaoju", "Map/minimap/");

        // Same length as MinimapFlag, so a marker and its gray copy share an index. Null slots are
        // skipped, which leaves the matching gray slot null too.
        MinimapGrayFlag = new Texture2D[MinimapFlag.Length];
        for (int i = 0; i < MinimapFlag.Length; i++)
        {
            if (MinimapFlag[i] == null)
                continue;
            MinimapGrayFlag[i] = Utils.Color2Gray(MinimapFlag[i]);
        }
    }

	static void LoadEconomicIcon () {
		// Slot order pairs each icon with the name at the same index in EconomicName.
		EconomicIcon = new Sprite[4];
		EconomicIcon[0] = Resource.LoadSprite ("zhujiemian_shuijing", "General/");
		EconomicIcon[1] = Resource.LoadSprite ("shuijinghuobi", "General/");
		EconomicIcon[2] = Resource.LoadSprite ("jinhuobi", "General/");
		EconomicIcon[3] = Resource.LoadSprite ("exp", "General/");

		EconomicName = new string[4];
		// Slot 0 is a fixed literal; the other names pass through S._.
		EconomicName[0] = "RMB";
		EconomicName[1] = S._("钻石");
		EconomicName[2] = S._("黄金");
		EconomicName[3] = S._("经验");
	}

	static void LoadQualityIcon () {
		QualityIcon = new Sprite[4];
		QualityIcon[0] = Resource.LoadSprite ("bai", "General/");
		QualityIcon[1] = Resource.LoadSprite ("lan", "General/");
		QualityIcon[2] = Resource.LoadSprite ("jin", "General/");
		QualityIcon[3] = Resource.LoadSprite ("fen", "General/");
	}

	static void LoadWeaknessIcon () {
		// Weakness icons load without the folder argument the other two arrays use. All three
		// arrays follow the same five-element order.
		WeaknessIcon = new Sprite[5];
		WeaknessIcon[0] = Resource.LoadSprite ("jinpt");
		WeaknessIcon[1] = Resource.LoadSprite ("mupt");
		WeaknessIcon[2] = Resource.LoadSprite ("shuipt");
		WeaknessIcon[3] = Resource.LoadSprite ("huopt");
		WeaknessIcon[4] = Resource.LoadSprite ("tupt");

		ElementAttackIcon = new Sprite[5];
		ElementAttackIcon[0] = Resource.LoadSprite ("jingong", "General/");
		ElementAttackIcon[1] = Resource.LoadSprite ("mugong", "General/");
		ElementAttackIcon[2] = Resource.LoadSprite ("shuigong", "General/");
		ElementAttackIcon[3] = Resource.LoadSprite ("huogong", "General/");
		ElementAttackIcon[4] = Resource.LoadSprite ("tugong", "General/");

		ElementDefenseIcon = new Sprite[5];
		ElementDefenseIcon[0] = Resource.LoadSprite ("jinfang", "General/");
		ElementDefenseIcon[1] = Resource.LoadSprite ("mufang", "General/");
		ElementDefenseIcon[2] = Resource.LoadSprite ("shuifang", "General/");
		ElementDefenseIcon[3] = Resource.LoadSprite ("huofang", "General/");
		ElementDefenseIcon[4] = Resource.LoadSprite ("tufang", "General/");
	}

	public static void LoadTipsInfoBG (bool load) {
		// TipsInfoBG is passed both by value and as the out target. LoadTexture therefore sees the
		// current sprite and writes back whatever it ends with.
		LoadTexture (load, "ui_tishiditu", TipsInfoBG, out TipsInfoBG);
	}

	public static void LoadFightTexture (bool load) {
		if (load) {
			NumberStyleCure = new Texture2D[10];
			NumberStyleCureEnergy = new Texture2D[10];
			NumberStyleCritDamage = new Texture2D[10];
			NumberStyleDamage = new Texture2D[10];
			NumberStyleODamage = new Texture2D[10];
			NumberStyleAttrDamage = new Texture2D[10];

			// Each texture name is a prefix plus the digit: i = 3 loads "bao3" into
			// NumberStyleCritDamage[3].
			for (int i = 0; i < 10; i++) {
				NumberStyleCure[i] = Resource.LoadUI ("ziyu" + i, "Number/");
				NumberStyleCureEnergy[i] = Resource.LoadUI ("lan" + i, "Number/");
				NumberStyleODamage[i] = Resource.LoadUI ("hong" + i, "Number/");
				NumberStyleAttrDamage[i] = Resource.LoadUI ("zi" + i, "Number/");
				NumberStyleCritDamage[i] = Resource.LoadUI ("bao" + i, "Number/");
				NumberStyleDamage[i] = Resource.LoadUI ("shanghai" + i, "Number/");
			}
		}
	}


	/// <summary>
	/// On load, the passed sprite is replaced by a freshly loaded one; on unload, it is handed to
	/// Resources.UnloadAsset. In both cases result receives the sprite variable's final value.
	/// </summary>
	static void LoadTexture (bool load, string file, Sprite sprite, out Sprite result) {
		result = null;
		if (load) {
			sprite = Resource.LoadSprite (file);
		} else {
			Resources.UnloadAsset (sprite);
		}
		result = sprite;
	}
}
