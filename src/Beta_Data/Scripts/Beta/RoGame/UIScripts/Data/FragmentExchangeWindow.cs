/*
 * Shows a popup for a fragment-for-item exchange, filling the fragment's name and icon and the
 * item's icon, count and tip text from config tables when the window becomes active. A call to
 * Open while the window is already showing is saved as a closure in a queue instead of replacing
 * the content. Each Close runs the oldest queued entry, so queued popups appear one after another.
 * AddCloseHandle appends callers' callbacks to the same queue.
 */
using UnityEngine;
using System.Collections.Generic;
public class FragmentExchangeWindow : SingletonWindow<FragmentExchangeWindow>
{
    private GameObject item;
    private UILabel _tipLabel;
    /// <summary>
    /// First-in, first-out queue shared by deferred Open calls and AddCloseHandle callbacks; each
    /// Close takes at most one entry.
    /// </summary>
    private List<Utils.VoidHandle> closeHandle = new List<Utils.VoidHandle>();
    private int fragmentId;
    private int fragmentNum;
    private int itemId;
    private int itemNum;
    private GameObject itemExchange;

    public FragmentExchangeWindow()
        : base(WindowDef.LayerType.Panel5)
    {
    }
    public override string Bundle
    {
        get
        {
            return "FragmentExchangeWindow";
        }
    }
    protected override void OnStart()
    {
        base.OnStart();
        _tipLabel = Find<UILabel>("AnchorC/Center/ItemExchange/tip");
        item = Find("AnchorC/Center/Item");
        itemExchange = Find("AnchorC/Center/ItemExchange");
        Register("AnchorC/Center/BtnOk").onClick = OnClickClose;
        Register("AnchorC/Center/mask").onClick = OnClickClose;
    }
    public void Open(int fragmentId, int fragmentNum, int itemId, int itemNum)
    {
        if (this.IsOpened)
        {
            // The closure captures the four arguments and re-enters this method later, so if the
            // window is open again at that point the request is queued once more.
            closeHandle.Add(() =>
            {
                Open(fragmentId, fragmentNum, itemId, itemNum);
            });
            return;
        }
        // Stored before Open() because OnActive reads these fields to fill the UI.
        this.fragmentId = fragmentId;
        this.fragmentNum = fragmentNum;
        this.itemId = itemId;
        this.itemNum = itemNum;
        Open();
    }
    protected override void OnActive(bool active)
    {
        base.OnActive(active);
        if (active)
        {
            _tipLabel.text = string.Empty;
            ConfigPlayerData configPlayerData = ConfigPlayerDataMgr.GetByFragmentId(fragmentId);
            itemExchange.transform.Find("name").gameObject.GetComponent<UILabel>().text = configPlayerData.name;

            itemExchange.transform.Find("icon").gameObject.GetComponent<UISprite>().spriteName = configPlayerData.icon;
            // Multilingual entry 49 is used as a format string whose placeholder receives the
            // item's name.
            _tipLabel.text = string.Format(ConfigMultilingualDataMgr.Get(49).value, ConfigItemDataMgr.Get(itemId).name);

            item.transform.Find("num").gameObject.GetComponent<UILabel>().text = itemNum + string.Empty;
            item.transform.Find("icon").gameObject.GetComponent<UISprite>().spriteName = ConfigItemDataMgr.Get(itemId).icon;
        }
    }
    public override void Close()
    {
        base.Close();
        if (closeHandle != null && closeHandle.Count > 0)
        {
            // The entry is removed before it is invoked, so a handler that closes the window again
            // moves on to the next entry rather than repeating itself.
            Utils.VoidHandle handle = closeHandle[0];
            closeHandle.RemoveAt(0);
            handle();
        }
    }
    public void AddCloseHandle(Utils.VoidHandle handle)
    {
        // Null handles are skipped so the queue holds only callable entries.
        if (handle == null)
        {
            return;
        }
        closeHandle.Add(handle);
    }
    void OnClickClose(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();
        Close();
    }
}
