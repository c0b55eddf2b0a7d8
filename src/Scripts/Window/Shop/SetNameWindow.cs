/*
 * Lets the player pick a new nickname, with the input pre-filled by a random name. On confirm it
 * rejects blank text, names containing stop words and names over 16 bytes, then clears
 * canModifyName. It then either applies the name locally through RefreshNewName when lastRank is
 * 0, or sends a modify request. new_name_ holds the pending name so RefreshNewName can apply it
 * whenever it is called.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public class SetNameWindow : SingletonWindow<SetNameWindow> {
    private UIInput _input;
    private UILabel lb_title;
    private string new_name_;
    public SetNameWindow() : base(WindowDef.LayerType.Panel4) {}
    public override string Bundle {
        get { return "SetNameWindow"; }
    }

    protected override void OnStart() {
        base.OnStart();
        _input = this.Find<UIInput>("AnchorCenter/Input");
        lb_title = Find("AnchorCenter/BG/title").GetComponent<UILabel>();
        Register("AnchorCenter/BtnOk").onClick = onModifyNickname;
        Register("AnchorCenter/BG/btn_close").onClick = onBtnClose;
        Register("AnchorCenter/BtnRandomName").onClick = onRandomName;
    }

    protected override void OnActive(bool active) {
        base.OnActive(active);
        if (active) {
            _input.value = ConfigNameDataMgr.GetRandomName();
            var data = ConfigMultilingualDataMgr.Get(6); //修改昵称
            lb_title.text = data.value;
        }

        // A fresh random name is set on both activation and deactivation.
        _input.value = ConfigNameDataMgr.GetRandomName();
    }

    private void onModifyNickname(GameObject go) {
        if (Utils.IsNullOrWhiteSpace(_input.label.text)) {
            return;
        }
        SoundManager.PlayBtnClickSnd();

        ConfigTipsData tips_data;
        //检查屏蔽词
        if (Singleton<StopWordFilter>.Instance.HasStopWord(_input.label.text)) {
            tips_data = ConfigTipsDataMgr.Get(10003); // 昵称包含敏感词汇
            MessageBox.Open(tips_data.caption, tips_data.content, MessageBox.Mode.Ok);
            return;
        }

        //检查昵称字符长度
        var byte_length = Utils.GetByteCount(_input.label.text);

        // The limit is 16 as counted by Utils.GetByteCount, not by characters.
        if (byte_length > 16) {
            tips_data = ConfigTipsDataMgr.Get(10004); // 昵称字数过多
            MessageBox.Open(tips_data.caption, tips_data.content, MessageBox.Mode.Ok);
            return;
        }

        // The modify right is cleared and the rank window's rename button hidden before the name
        // is applied or sent.
        GameData.globalData.canModifyName = 0;

        SingletonWindow<RankWindow>.Instance.ShowModifyNameBtn(false);
        new_name_ = _input.label.text;
        if (GameData.globalData.lastRank == 0) {
            RefreshNewName();
        } else {
            SendAgent.SendModifyNameReq(new_name_);
        }
    }

    /// <summary>
    /// Stores new_name_ as the player name, confirms with a tip that refreshes the top bar once
    /// closed, re-inits the rank window and closes this window.
    /// </summary>
    public void RefreshNewName() {
        Logger.Debug("改名成功");
        GameData.globalData.name = new_name_;
        var data = ConfigTipsDataMgr.Get(10005);
        MessageBox.Open(data.caption, data.content, MessageBox.Mode.Ok, args => {
            SingletonWindow<MainFrameTopWindow>.Instance.Reflesh(); //更新顶部玩家数据
        });
        SingletonWindow<RankWindow>.Instance.Init(); //刷新玩家数据
        Close();
    }

    private void onRandomName(GameObject go) {
        SoundManager.PlayBtnClickSnd();
        _input.value = ConfigNameDataMgr.GetRandomName();
    }

    private void onBtnClose(GameObject go) {
        SoundManager.PlayBtnClickSnd();
        Close();
    }
}
