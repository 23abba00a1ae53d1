/*
 * Manages the in-app store catalog, per-product purchase counts and a table of pending payments.
 * LoadAllStoreDataFromDat merges counts and pending payments saved in PlayerPrefs with product
 * records read from a binary data file, and SaveHadStore writes both back. A purchase starts in
 * StartBuyStore, which stores the product and callback and calls GpDeviceInterface.GooglePay.
 * FinishGoogleBuy then maps a sku back to a product, and FinishBuyStore grants the goods, counts
 * the buy and fires the callback. Most methods iterate allStoreData, so the catalog must be loaded
 * first.
 */
using UnityEngine;
using System.Collections.Generic;

public class StoreManager {
    /// <summary>
    /// Stays null until LoadAllStoreDataFromDat reads the data file; the lookups below need it set.
    /// </summary>
    private static List<StoreData> allStoreData;
    /// <summary>
    /// Product of the purchase in progress. StartBuyStore sets it, and FinishGoogleBuy checks it
    /// first.
    /// </summary>
    public static StoreData toBuyStore;
    public static string SkuDetailsList;
    public static string CurrOrderId;

    public delegate void FinishBuy(StoreData store);

    public static FinishBuy succeededBuy;
    /// <summary>
    /// Maps an order uuid to a link id, which GetStoreByUuid compares against StoreData.iLinkId.
    /// </summary>
    private static Dictionary<string, int> QueryPayments = new Dictionary<string, int>();  //未完成订单

    public static List<StoreData> AllStore {
        get {
            return allStoreData;
        }
    }

    public static int GetStoreCurrBuyTime(int id) {
        foreach (StoreData m in allStoreData) {
            if (m.iGuid == id)
                return m.iHadBuyTime;
        }
        return 0;
    }

    public static StoreData GetStoreById(int id) {
        foreach (StoreData m in allStoreData) {
            if (m.iGuid == id)
                return m;
        }
        return null;
    }

    /// <summary>
    /// There is no break, so every product sharing this product id gets the price.
    /// </summary>
    public static void SetStoreShowPrice(string linkid, string price) {
        foreach (StoreData m in allStoreData) {
            if (m.strProductId == linkid) {
                m.strFinalPrice = price;
            }
        }
    }

    public static void CheckQueryPayment() {
    }

    /// <summary>
    /// Two-step lookup: the uuid gives a link id, then the first product with that link id is
    /// returned. Returns null when either step finds nothing.
    /// </summary>
    public static StoreData GetStoreByUuid(string uuid) {
        if (!QueryPayments.ContainsKey(uuid))
            return null;
        
        foreach (StoreData m in allStoreData) {
            if (m.iLinkId == QueryPayments[uuid])
                return m;
        }
        return null;
    }

    public static void DelQueryPayment(string uuid, bool checkQuerypayment) {
        if (QueryPayments.ContainsKey(uuid)) {
            Debuger.Log("DelQueryPayment=" + uuid);
            QueryPayments.Remove(uuid);
        }
        
        if (checkQuerypayment) {
            CheckQueryPayment();
        }
    }

    /// <summary>
    /// Counts are saved as "guid,count" pairs joined by '|', skipping zero counts. Guid 3 bought
    /// twice and guid 7 bought once give "3,2|7,1". With no catalog loaded, the stored value is
    /// left as it was.
    /// </summary>
    public static void SaveHadStore() {
        if (allStoreData != null && allStoreData.Count >= 1) {
            string value = string.Empty;
            foreach (StoreData m in allStoreData) {
                if (m.iHadBuyTime > 0) {
                    if (value != string.Empty) {
                        value += "|";
                    }
                    value += string.Format("{0},{1}", m.iGuid, m.iHadBuyTime);
                }
            }
            PlayerPrefs.SetString(RecordId.STORE_STATE, value);
        }
        
        // Pending payments use '|' inside a pair and '#' between pairs, the reverse of the count
        // format. An empty table writes an empty string so old entries don't reload.
        if (QueryPayments.Count > 0) {
            string value = string.Empty;
            foreach (var m in QueryPayments) {
                if (value != string.Empty) {
                    value += "#";
                }
                value += string.Format("{0}|{1}", m.Key, m.Value);
            }
            PlayerPrefs.SetString(RecordId.BUY_RECORD, value);
            Debuger.Log("save query_pay=" + value);
        } else {
            PlayerPrefs.SetString(RecordId.BUY_RECORD, string.Empty);
        }
    }

    public static void LoadAllStoreDataFromDat() {
        Dictionary<int, int> hadbuy = new Dictionary<int, int>();
        // Saved counts are read only when Control.isHadRecord is set; otherwise hadbuy stays empty
        // and no count is copied in.
        if (Control.isHadRecord) {
            string value = PlayerPrefs.GetString(RecordId.STORE_STATE);
            if (value != null) {
                string[] kvs = value.Split('|');
                if (kvs != null || kvs.Length >= 1) {
                    foreach (var kv in kvs) {
                        if (kv == null)
                            continue;
                        string[] datas = kv.Split(',');
                        if (datas == null || datas.Length < 2)
                            continue;
                        // A malformed number or a repeated guid throws here and the exception is
                        // swallowed. That pair is skipped, and the first value for a guid wins.
                        try {
                            hadbuy.Add(int.Parse(datas[0]), int.Parse(datas[1]));
                        } catch (System.Exception) {

                        }
                    }
                }
            }
        }

        // LoadQueryPay has no catch of its own, so a bad pending entry throws out of this method
        // before the data file is read.
        LoadQueryPay();

        SkuDetailsList = string.Empty;
        FileIO file = new FileIO("ti_zuanshi_shangcheng.dat", true);
		if (file.CheckFile()) {
			try {
				// Record layout in read order: a short count, then per product an int guid, int
				// link id, product id, name, int icon id, int flag, a byte where 1 means true,
				// three goods strings, a float price and a description.
				int size = file.GetShort();
				allStoreData = new List<StoreData>();
				Debuger.Log("ti_zuanshi_shangcheng = " + size);
				for (int i = 0; i < size; i++) {
					StoreData m = new StoreData();
					m.iGuid = file.GetInt();
					m.iLinkId = file.GetInt();
					m.strProductId = file.GetString();
					m.strName = file.GetString();
					m.strIcon = Resource.GetResourceName(file.GetInt());
					// The flag is clamped to 0-2: a stored 5 becomes 2 and -1 becomes 0.
					m.flag = Mathf.Clamp(file.GetInt(), 0, 2);
					m.hadNightModel = file.GetByte() == 1;
					m.toGetGoods = StoreData.InitGoods(file.GetString());
					m.firChargeAward = StoreData.InitGoods(file.GetString());
					m.dailyFirChargeAward = StoreData.InitGoods(file.GetString());
					m.Price = file.GetFloat();
					m.iMaxBuyTime = -1;
					m.strDes = file.GetString();
					// Product ids are joined by '|' into SkuDetailsList, e.g. "a|b|c" for three
					// products.
					if (SkuDetailsList != string.Empty) {
						SkuDetailsList += "|";
					}
					SkuDetailsList += m.strProductId;
					if (hadbuy.ContainsKey(m.iGuid)) {
						m.iHadBuyTime = hadbuy[m.iGuid];
					}
					allStoreData.Add(m);
				}
			} 
			catch (System.Exception e) {
				// A read error stops the loop. Products already added stay in the list, and the
				// file is still closed below.
				Debuger.Log(e.ToString());
			}
			file.Close();
		}
        if (Control.hadInitIapSDK) {
            GpDeviceInterface.GetSkuDetails();
        }
        hadbuy.Clear();
        LoadNpcStoreDataFromDat();
    }
    
    private static void LoadQueryPay() {
        string value = PlayerPrefs.GetString(RecordId.BUY_RECORD);
        if (value == null || value == string.Empty) {
            return;
        }
        string[] kvs = value.Split('#');
        if (kvs == null || kvs.Length < 1)
            return;
        for (int i = 0; i < kvs.Length; i++) {
            if (kvs[i] == null)
                continue;
            string[] datas = kvs[i].Split('|');
            if (datas == null || datas.Length < 2)
                continue;
            // QueryPayments is not cleared first, so a uuid already present makes Add throw.
            // int.Parse throws on a non-numeric link id.
            QueryPayments.Add(datas[0], int.Parse(datas[1]));
        }
        Debuger.Log("load query_pay=" + value);
    }

    private static void LoadNpcStoreDataFromDat() {
        FileIO file = new FileIO("ti_npc_shangcheng.dat", true);
        if (file.CheckFile()) {
            try {
                int size = file.GetShort();
                Debuger.Log("ti_npc_shangcheng = " + size);
                for (int i = 0; i < size; i++) {
                }
            } catch (System.Exception e) {
                Debuger.Log(e.ToString());
            }
        }
        file.Close();
    }
    
    public static void FreeIcons() {
        if (allStoreData.Count <= 0) {
            return;
        }
        foreach (StoreData m in allStoreData) {
            // Only products whose icon was loaded are freed, and each is freed by its icon name.
            if (m.texPhoto != null) {
                Resource.FreeIcon(m.strIcon);
            }
        }
    }

    public static void LoadIcons() {
        if (allStoreData.Count <= 0) {
            return;
        }
        foreach (StoreData m in allStoreData) {
            m.texPhoto = Resource.GetIcon(m.strIcon, 60, 60);
        }
    }

    public static void Reset() {
        if (allStoreData.Count <= 0) {
            return;
        }
        foreach (StoreData m in allStoreData) {
            m.Reset();
        }
    }

    /// <summary>
    /// A null store returns before any state changes. Otherwise the product and callback are stored
    /// for FinishGoogleBuy and FinishBuyStore.
    /// </summary>
    public static void StartBuyStore(StoreData store, int number = 1, FinishBuy succed = null) {
        if (store == null) {
            return;
        }
        toBuyStore = store;
        succeededBuy = succed;

        CurrOrderId = System.Guid.NewGuid().ToString();
        Statistics.OnPay(false, CurrOrderId, store.strName, store.FinalPrice, 1, "SMS");

        // CurrOrderId is assigned again after the pending report, so FinishBuyStore later reports
        // this second id.
        CurrOrderId = System.Guid.NewGuid().ToString();
        // The price goes through two-decimal text to cents: a FinalPrice of 4.99 gives "4.99",
        // then 499.
        GpDeviceInterface.GooglePay(store.strProductId, Mathf.RoundToInt(float.Parse(store.FinalPrice.ToString("f2")) * 100), store.strName);

    }

    public static void FailedBuyStore(StoreData store) {
        Dictionary<string, object> data = new Dictionary<string, object>();
        data["FailedBuy"] = store.strOpenGUIName;
        Statistics.OnEvent(store.strName, data);
    }

    public static void FinishGoogleBuy(string sku) {
        // The pending product wins. Otherwise the first catalog product with this sku is finished,
        // and an unknown sku does nothing.
        if (toBuyStore != null && toBuyStore.strProductId == sku) {
            FinishBuyStore(toBuyStore);
            return;
        }
        for (int i = 0; i < allStoreData.Count; i++) {
            if (allStoreData[i].strProductId == sku) {
                FinishBuyStore(allStoreData[i]);
                break;
            }
        }
    }

    public static void FinishBuyStore(StoreData store, int number = 1) {
        Dictionary<string, object> data = new Dictionary<string, object>();
        data["FinishBuy"] = store.strOpenGUIName;
        Statistics.OnEvent(store.strName, data);

        store.HandleGetGoods();
        // The new count exists only in memory until SaveHadStore writes it.
        store.iHadBuyTime += number;
        Statistics.OnPay(true, CurrOrderId, store.strName, store.FinalPrice, 1, "SMS");
        if (succeededBuy != null) {
            succeededBuy(store);
            // Cleared after one call, so a later purchase made without a callback can't fire this
            // one.
            succeededBuy = null;
        }
        PlayerManager.currRecord.CheckFirCharge(store);
        Statistics.OnReward(1, store.strName);
    }
}
