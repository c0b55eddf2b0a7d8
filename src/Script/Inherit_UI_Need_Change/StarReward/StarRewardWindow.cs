/*
 * Shows the next dungeon star reward tier and lets the player claim it. It picks the config row
 * for the current reward level plus one, or the last row once every tier is claimed, and lays out
 * one StarRewardItem per reward. Items sit on a grid whose start point and spacing depend on the
 * reward count. It shows the claim button, the not-enough button or the all-claimed label by
 * comparing total dungeon stars with the row's star cost. OnActive rebuilds this each time the
 * window shows, and claiming bumps Cur_StarReward_Lv, then clears and rebuilds the items.
 */
using System.Collections.Generic;
using UnityEngine;

public class StarRewardWindow : SingletonWindow<StarRewardWindow>
{
    private GameObject itemTemplate;
    GameObject itemTarget;
    GameObject btn_sure;
    GameObject btn_hasget;
    UILabel lb_allget;
    UILabel lb_needstar;
    UILabel lb_curstar;
    public ConfigDungeonStarRewardData data;
    int m_type = 0;
    List<StarRewardItem> itemList = new List<StarRewardItem>();

    /// <summary>
    /// First-item position, picked by min(count, 4) - 1, so one to three rewards centre on a single
    /// row and four or more start further left and higher.
    /// </summary>
    readonly Vector3[] initPos =
    {
        new Vector3(0f, 80f, 0f),
        new Vector3(-100f, 80f, 0f),
        new Vector3(-180f, 80f, 0f),
        new Vector3(-240f, 150f, 0f)
    };

    /// <summary>
    /// Per-column and per-row step for the same index; x advances by column (i % 4) and y by row (i
    /// / 4). With six rewards (index 3), item 5 lands at x = -240 + 160 = -80, y = 150 - 170 = -20.
    /// </summary>
    readonly Vector2[] interval =
    {
        new Vector2(0f, 0f),
        new Vector2(180f, 0f),
        new Vector2(180f, 0f),
        new Vector2(160f, -170f)
    };

    public override string Bundle
    {
        get { return "StarRewardWindow"; }
    }

    protected override void OnStart()
    {
        base.OnStart();
        itemTarget = Find("AnchorCenter/ItemList");
        itemTemplate = Find("AnchorCenter/Item");
        lb_allget = Find<UILabel>("AnchorCenter/lb_allget");
        lb_needstar = Find<UILabel>("AnchorCenter/lb_needstar");
        lb_curstar = Find<UILabel>("AnchorCenter/lb_curstar");
        btn_sure = Find("AnchorCenter/Btn_sure");
        btn_hasget = Find("AnchorCenter/Btn_hasget");
        Register("AnchorCenter/btn_reback").onClick = OnClickClose;
        Register(btn_sure).onClick = OnClickGet;
    }

    public StarRewardWindow() : base(WindowDef.LayerType.Panel3)
    {
    }

    public override void Open()
    {
        base.Open();
    }

    protected override void OnActive(bool active)
    {
        base.OnActive(active);
        if (active)
        {
            InitData();
        }
    }

    void InitData()
    {
        // Levels are looked up 1-based, so the next tier is level + 1; once the level reaches the
        // row count, e.g. level 5 of 5 rows, row 5 is shown again instead of a row past the end.
        if (GameData.dungeonData.Cur_StarReward_Lv >= ConfigDungeonStarRewardDataMgr.GetCount())
            data = ConfigDungeonStarRewardDataMgr.Get(ConfigDungeonStarRewardDataMgr.GetCount());
        else
            data = ConfigDungeonStarRewardDataMgr.Get(GameData.dungeonData.Cur_StarReward_Lv + 1);
        if (data != null)
        {
            List<ItemData> itemDatas = data.GetRewardList();
            if (itemDatas != null)
            {
                int count = itemDatas.Count;
                // With zero rewards this is -1, but the loop body never runs, so the arrays are
                // not indexed.
                int index = count >= 4 ? 3 : count - 1;
                for (int i = 0; i < count; i++)
                {
                    // Only indices without an existing item get a new clone; items already in
                    // itemList are kept as they are, so new rewards appear only after RemoveAll
                    // has emptied the list, as Refresh does.
                    if (i >= itemList.Count)
                    {
                        GameObject go = Utils.Instantiate(itemTemplate, itemTarget.transform);
                        go.name = string.Format("Item_{0}", i + 1);
                        go.transform.localPosition = new Vector3(initPos[index].x + interval[index].x * (i % 4),
                            initPos[index].y + interval[index].y * (i / 4), initPos[index].z);
                        go.SetActive(true);
                        StarRewardItem item = new StarRewardItem(go, itemDatas[i]);
                        itemList.Add(item);
                    }
                }
                // The template is hidden after cloning; clones are switched on explicitly, so they
                // are unaffected.
                itemTemplate.SetActive(false);
            }
            lb_curstar.text = string.Format("当前拥有星星数：{0}", GameData.GetAllDungeonStar());
            lb_needstar.text = string.Format("领取当前奖励需要星星数：{0}", data.star);
            // All tiers claimed: both buttons are hidden and only the all-claimed label remains.
            if (GameData.dungeonData.Cur_StarReward_Lv >= ConfigDungeonStarRewardDataMgr.GetCount())
            {
                btn_sure.SetActive(false);
                btn_hasget.SetActive(false);
                lb_allget.gameObject.SetActive(true);
            }
            else
            {
                if (GameData.GetAllDungeonStar() >= data.star)
                {
                    btn_sure.SetActive(true);
                    btn_hasget.SetActive(false);
                    lb_allget.gameObject.SetActive(false);
                }
                else
                {
                    btn_sure.SetActive(false);
                    btn_hasget.SetActive(true);
                    lb_allget.gameObject.SetActive(false);
                }
            }
        }
    }

    void Refresh()
    {
        // Clearing first matters because InitData skips indices that already have items, so the
        // new tier's rewards would not be built otherwise.
        RemoveAll();
        InitData();
    }


    public void RemoveAll()
    {
        if (itemList.Count > 0)
        {
            for (int i = 0; i < itemList.Count; i++)
            {
                itemList[i].Destroy();
            }
            itemList.Clear();
            // Runs only when items were actually destroyed.
            Resources.UnloadUnusedAssets();
        }
    }

    void OnClickClose(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();
        Close();
    }

    void OnClickGet(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();

        RewardWindow.Instance.Open(5, null, string.Empty);
        // The level goes up before Refresh so InitData reads the following tier.
        GameData.dungeonData.Cur_StarReward_Lv += 1;
        Refresh();
        // Lets an open map window update its own star reward display.
        if (MapWindow.Instance != null && MapWindow.Instance.IsOpened)
        {
            MapWindow.Instance.RefleshStarReward();
        }
    }
}
