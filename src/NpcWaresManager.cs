/*
 * Loads per-chapter store tables from a data file into a static dictionary, then builds randomized
 * offer lists from them. LoadAllStoreDataFromDat must run first; until then GeneralWaresList
 * returns null. Each table holds diamond and gold candidate lists, plus how many of each to offer,
 * separately for town and dungeon. The list builder randomly drops candidates until that count
 * remains and puts diamond wares before gold.
 */
using UnityEngine;
using System.Text;
using System.Collections.Generic;

//NPC
public class NpcWaresManager
{
	/// <summary>
	/// Filled only by LoadAllStoreDataFromDat and keyed the same way as refid.
	/// </summary>
	private static Dictionary<long, ChapterWares> allChapterWares = null;

	private static List<Wares> currTownNpcWares = null;

	public static List<Wares> CurrTownNpcWares
	{
		get { return NpcWaresManager.currTownNpcWares; }
	}

	/// <summary>
	/// Builds the wares offered for a chapter and mode.
	/// </summary>
	/// <param name="refid">(chapter id << 32) + mode</param>
	/// <param name="in_town">true for the town lists, false for the dungeon lists</param>
	/// <returns>the offered wares, or null if no data exists for refid</returns>
	public static List<Wares> GeneralWaresList(long refid, bool in_town = false)
	{
		if (allChapterWares == null)
			return null;
		if (!allChapterWares.ContainsKey(refid))
			return null;
		ChapterWares chpt_wares = allChapterWares[refid];
		if (in_town)
			return GeneralWaresList(chpt_wares.iTownDiamondWaresCount, chpt_wares.town_diamond_wares, chpt_wares.iTownGoldWaresCount, chpt_wares.town_gold_wares);
		else
			return GeneralWaresList(chpt_wares.iDungeonDiamondWaresCount, chpt_wares.dungeon_diamond_wares, chpt_wares.iDungeonGoldWaresCount, chpt_wares.dungeon_gold_wares);
	}

	/// <summary>
	/// Keeps a random subset of each list, and survivors keep their original order. Example: 5
	/// diamond candidates with diamond_count 3 removes 2 at random, giving 3 EDiamond wares,
	/// followed by the gold ones. A count at or above the list size keeps every candidate. A count
	/// of zero or less, or a null or empty list, adds nothing for that currency.
	/// </summary>
	private static List<Wares> GeneralWaresList(int diamond_count, List<BsWares> diamond_wares, int gold_count, List<BsWares> gold_wares)
	{
		List<Wares> re = new List<Wares>();
		// Reused for both currencies; the Clear after each pass lets the gold pass start empty.
		List<BsWares> temp_list = new List<BsWares>();
		int remove_count;
		int random_index;
		if (diamond_count > 0 && diamond_wares != null && diamond_wares.Count > 0)
		{
			temp_list.AddRange(diamond_wares);
			remove_count = diamond_wares.Count - diamond_count;
			while (remove_count > 0)
			{
				random_index = UnityEngine.Random.Range(0, temp_list.Count);
				temp_list.RemoveAt(random_index);
				--remove_count;
			}
			for (int i = 0; i < temp_list.Count; ++i)
			{
				re.Add(new Wares(temp_list[i], EComsumeType.EDiamond));
			}
			temp_list.Clear();
		}
		if (gold_count > 0 && gold_wares != null && gold_wares.Count > 0)
		{
			temp_list.AddRange(gold_wares);
			remove_count = gold_wares.Count - gold_count;
			while (remove_count > 0)
			{
				random_index = UnityEngine.Random.Range(0, temp_list.Count);
				temp_list.RemoveAt(random_index);
				--remove_count;
			}
			for (int i = 0; i < temp_list.Count; ++i)
			{
				re.Add(new Wares(temp_list[i], EComsumeType.EGold));
			}
			temp_list.Clear();
		}
		return re;
	}

	/// <summary>
	/// Loads all npc store data from ti_npc_shangcheng.dat
	/// </summary>
	public static void LoadAllStoreDataFromDat()
	{
		FileIO f = new FileIO("ti_npc_shangcheng.dat", true);
		if (f.CheckFile())
		{
			try
			{
				int all_chapter_count = f.GetShort();
				long refid = 0;
				// Replaced before reading, so if an exception stops the loop, entries read before
				// it stay and later ones are absent.
				allChapterWares = new Dictionary<long, ChapterWares>();
				Debuger.Log("ti_shangcheng_wupin = " + all_chapter_count);
				for (int i = 0; i < all_chapter_count; i++)
				{
					ChapterWares chpt_wares = new ChapterWares();
					chpt_wares.iChapterId = f.GetInt();
					chpt_wares.iMode = f.GetByte();
					chpt_wares.dungeon_gold_wares = StringToWaresList(f.GetString());
					chpt_wares.dungeon_diamond_wares = StringToWaresList(f.GetString());
					chpt_wares.iDungeonGoldWaresCount = f.GetInt();
					chpt_wares.iDungeonDiamondWaresCount = f.GetInt();
					chpt_wares.town_gold_wares = StringToWaresList(f.GetString());
					chpt_wares.town_diamond_wares = StringToWaresList(f.GetString());
					chpt_wares.iTownGoldWaresCount = f.GetInt();
					chpt_wares.iTownDiamondWaresCount = f.GetInt();
					// Example: chapter 3, mode 1 gives (3 << 32) + 1 = 12884901889. A repeated key
					// makes Add throw, which ends loading through the catch.
					refid = (((long)(chpt_wares.iChapterId)) << 32) + chpt_wares.iMode;
					allChapterWares.Add(refid, chpt_wares);
				}
			}
			catch (System.Exception e)
			{
				Debuger.Log(e.ToString());
			}
			// Runs whether or not reading threw.
			f.Close();
		}
	}

	private static List<BsWares> StringToWaresList(string info)
	{
		//Format: templateId,price,maxCount|templateId,price,maxCount|...
		//-1 means no wares
		if (info == null || info == string.Empty || info == "-1")
			return null;
		string[] strlistA = info.Split('|');
		if (strlistA == null || strlistA.Length < 1)
			return null;
		List<BsWares> re = new List<BsWares>();
		string[] strlistB;
		BsWares wares;
		for (int i = 0; i < strlistA.Length; ++i)
		{
			strlistB = strlistA[i].Split(',');
			// Entries with fewer than three comma-separated fields are skipped. A non-numeric
			// field makes int.Parse throw, which reaches the loader's catch.
			if (strlistB == null || strlistB.Length < 3)
				continue;
			wares = new BsWares();
			wares.iTempleteId = int.Parse(strlistB[0]);
			wares.iPrice = int.Parse(strlistB[1]);
			wares.iMaxCount = int.Parse(strlistB[2]);
			re.Add(wares);
		}
		return re;
	}
}
