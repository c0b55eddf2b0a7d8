/*
 * Shows a leaderboard in a looping scroll list. Init turns GameData's rank list into RankItemData
 * rows and starts the list two rows above the player's own entry. It inserts one ghost row before
 * the eleventh entry unless lastRank is nonzero and at most 30. The scroll view calls OnInitItem
 * for each row, which hands the row's data to RankItem.Refresh, and the player's own row is found
 * by matching device_id with this device.
 */
using UnityEngine;using System.Collections;
using System.Collections.Generic;
using System;

public class RankItem : MonoBehaviour
{
    public GameObject container;
    public UISprite background;
    public UILabel white_point;
    public UISprite rank_icon;
    public UILabel rank_label;
    public UISprite player_icon;
    public UILabel player_name;
    public UILabel player_score;
    private RankItemData data_ = null;

    public void SetData(RankItemData data)
    {
        this.data_ = data;
        this.Refresh();
    }

    public void Refresh()
    {
        // A ghost row hides the whole entry and shows only white_point, marking the gap placed
        // after the first ten entries.
        if (data_.ghost == true)
        {
            white_point.enabled = true;
            container.SetActive(false);
        }
        else
        {
            white_point.enabled = false;
            container.SetActive(true);
            // The player's own row gets the bg_pmdk003 background and takes its name from
            // GameData.globalData rather than from the rank entry.
            if (data_.data.device_id == SystemInfo.deviceUniqueIdentifier)
            {
                background.spriteName = "bg_pmdk003";       
                player_name.text = GameData.globalData.name;
            }
            else
            {
                background.spriteName = "bg_pmdk001";
                player_name.text = data_.data.name;
            }
            // Ranks 1 to 3 get a medal sprite, so rank 2 gives ico-paim002; higher ranks show the
            // number as text.
            if (data_.data.rank > 3)
            {
                rank_icon.enabled = false;
                rank_label.enabled = true;
                rank_label.text = data_.data.rank.ToString();
            }
            else
            {
                rank_icon.enabled = true;
                rank_label.enabled = false;
                rank_icon.spriteName = "ico-paim00" + data_.data.rank.ToString();
            }
            // For example, image_id 5 gives icon_tx_10005.
            player_icon.spriteName = "icon_tx_1000" + data_.data.image_id;
            player_score.text = data_.data.score.ToString();
        }
    }
}

public class RankItemData : ScrollItemDataEx
{
    public bool ghost = false;
    public RankInfo data = null;

    public RankItemData(RankInfo data)
    {
        this.data = data;
        this.ghost = false;
    }

    public RankItemData()
    {
        this.ghost = true;
    }
}

public class RankWindow : SingletonWindow<RankWindow>
{
    private UIScrollView   scroll_view_;
    private UIPanel        scroll_panel_;
    private ScrollViewEx   loop_scroll_view_;
    private GameObject rank_item_prefab_ = null;
    private GameObject modify_name_btn_  = null;

    public RankWindow()
    : base(WindowDef.LayerType.Panel3)
    {}

    public override string Bundle { get { return "RankWindow"; } }

    protected override void OnStart()
    {
        base.OnStart();
       
        this.scroll_view_   = Find<UIScrollView>("AnchorCenter/RankList");
        this.loop_scroll_view_ = Find<ScrollViewEx>("AnchorCenter/RankList");
        this.scroll_panel_  = Find<UIPanel>("AnchorCenter/RankList");
        this.rank_item_prefab_ = Find("AnchorCenter/RankItem");
        this.modify_name_btn_ = Find("AnchorCenter/BTN-ChangeName");
        this.ShowModifyNameBtn(GameData.globalData.canModifyName==1);

        Register("AnchorCenter/BTN-ChangeName").onClick = OnModifyName;
        Register("AnchorCenter/BTN-Close").onClick = this.OnClose;
    }

    protected override void OnActive(bool active)
    {
        base.OnActive(active);
        if(active)
        {
            this.Init();
        }
    }
    
    public void SetLastRank(string rank)
    {
        SetUILabel("AnchorCenter/LastRank", rank);
    }

    public void ShowModifyNameBtn(bool show)
    {
        this.modify_name_btn_.SetActive(show);
    }
    
    public void Init()
    {
        // A lastRank of 0 shows fixed text instead of a number.
        this.SetLastRank((GameData.globalData.lastRank==0)?"未上榜":GameData.globalData.lastRank.ToString());
        
        this.loop_scroll_view_.scrollView.DisableSpring();
        // The panel position and clip offset are reset on every Init, so each opening starts from
        // the same scroll origin before initItemIndex is applied.
        this.scroll_panel_.transform.localPosition = new Vector3(0, 370, 0);
        this.scroll_panel_.clipOffset = new Vector2(-2, -318);
        
        List<RankInfo> rank_datas = GameData.GetRankDatas();
        List<ScrollItemDataEx> rank_item_datas = new List<ScrollItemDataEx>();
        Logger.Debug("rank_datas.Count:{0}", rank_datas.Count);

        int own_pos = 0;
        // With no last rank, the ghost row is added but own_pos stays 0, so the list opens at the
        // top.
        if (GameData.globalData.lastRank == 0)
        {
            for (var i=0; i<rank_datas.Count; i++)
            {
                if ( i== 10)
                {
                    rank_item_datas.Add(new RankItemData());
                }
                rank_item_datas.Add(new RankItemData(rank_datas[i]));
            }
        }
        else if (GameData.globalData.lastRank <= 30)
        {
            // Ranks up to 30 get no ghost row, so own_pos is the player's plain list index.
            for (var i = 0; i < rank_datas.Count; i++)
            {
                rank_item_datas.Add(new RankItemData(rank_datas[i]));
                if (rank_datas[i].device_id == SystemInfo.deviceUniqueIdentifier)
                {
                    own_pos = i;
                }
            }
        }
        else
        {
            for (var i = 0; i < rank_datas.Count; i++)
            {
                if (i == 10)
                {
                    rank_item_datas.Add(new RankItemData());
                }
                rank_item_datas.Add(new RankItemData(rank_datas[i]));
                if (rank_datas[i].device_id == SystemInfo.deviceUniqueIdentifier)
                {
                    own_pos = i;
                }
            }
            // Shifts past the ghost row inserted before index 10, so an own entry at index 14 ends
            // up in row 15. If no entry matches, own_pos becomes 1.
            own_pos++;
        }
        // Starts two rows above the player, clamped at 0: own_pos 15 gives row 13, and own_pos 1
        // gives row 0.
        loop_scroll_view_.initItemIndex = Mathf.Max(own_pos-2,0);
        loop_scroll_view_.Init(rank_item_datas, OnInitItem);
    }

    void OnInitItem(ScrollItemEx item, ScrollItemDataEx itemData)
    {
        // Any SpringPanel on the scroll view is destroyed as rows are filled, so no spring motion
        // moves the list away from the position set in Init.
        SpringPanel spring_panel = loop_scroll_view_.GetComponent<SpringPanel>();
        if (spring_panel != null)
        {
            UnityEngine.Object.Destroy(spring_panel);
        }

        RankItemData rankItem = itemData as RankItemData;
        item.widget.GetComponent<RankItem>().SetData(rankItem);
    }

    void OnModifyName(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();
        SetNameWindow.Instance.Open();
    }
    
    void OnClose(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();
        Close();
    }

}
