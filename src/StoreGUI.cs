using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Diamond store: one row per StoreManager ware with its icon, name, description and price; the buy
/// button starts a Google Play purchase, whose answer comes back through Control.DeviceCallback_GP.
/// </summary>
public class StoreGUI : IGUI
{
    private OnUIClose onStoreClose;
    private UILayoutGroup storeLayout;
    private Button btn_close;

    public StoreGUI(OnUIClose close_event = null)
    {
        onStoreClose = close_event;
    }

    public override void Init()
    {
        iUiId = GUIDef.GUI_StoreGUI;
        StoreManager.LoadIcons();
        storeLayout = GameTools.GetComponent<UILayoutGroup>(trans, "StoreList");
        for (int i = 0; i < StoreManager.AllStore.Count; i++)
        {
            AddStoreItem(StoreManager.AllStore[i]);
        }
        btn_close = GameTools.GetComponent<Button>(trans, "Btn_guanbi");
        btn_close.onClick.AddListener(() => GUIEvent(GData.EVENT_CLOSE_GUI));
    }

    /// <summary>
    /// The price from the store's SKU details is shown once it has arrived, the table's price
    /// before that.
    /// </summary>
    void AddStoreItem(StoreData store)
    {
        Transform item = storeLayout.AddItem().transform;
        GameTools.GetComponent<RawImage>(item, "RImg_icon").texture = store.texPhoto;
        GameTools.GetComponent<Text>(item, "Txt_name").text = store.strName;
        GameTools.GetComponent<Text>(item, "Txt_des").text = store.strDes;
        GameTools.GetComponent<Text>(item, "Txt_jiage").text =
            string.IsNullOrEmpty(store.strFinalPrice) ? store.Price.ToString("f2") : store.strFinalPrice;
        GameTools.GetComponent<Button>(item, "Btn_goumai").onClick.AddListener(() =>
        {
            Control.audioManager.PlaySound("ui/yx_anniu");
            StoreManager.StartBuyStore(store);
        });
    }

    public override void Open()
    {
        base.Open();
        Control.audioManager.PlaySound("ui/yx_jiemian");
    }

    public override void GUIEvent(int eventType)
    {
        Control.audioManager.PlaySound("ui/yx_anniu");
        switch (eventType)
        {
            case GData.EVENT_CLOSE_GUI:
                Control.guiManager.CloseGUI(iUiId);
                break;
        }
    }

    /// <summary>
    /// A purchase may have given a first-charge award, so the main screen's store badge is
    /// checked again; then the opener learns that the store is closed.
    /// </summary>
    public override void Close()
    {
        StoreManager.FreeIcons();
        Control.mainGUI.ModifyStoreAwardState();
        if (onStoreClose != null)
        {
            onStoreClose();
        }
    }
}
