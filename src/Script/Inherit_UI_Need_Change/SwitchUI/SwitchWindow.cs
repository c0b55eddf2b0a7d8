/*
 * Character selector that cycles through the configured player list and shows the chosen model
 * with an in or out transition. The arrow buttons, a horizontal swipe and the per-character
 * indicator dots all change curIndex and write the matching id to GameData.globalData.curPlayerId.
 * They then call Reflesh, which loads the model through MainManager and hands over from the old
 * model through CityPlayer. Reflesh then raises switchPlayerAction, whose handler here redraws the
 * indicator dots. Input is ignored while LoadDone or LoadDone2 is false; Reflesh clears LoadDone,
 * and nothing in this class sets it true again, though both have public setters.
 */
using System.Collections.Generic;
using UnityEngine;

public class SwitchWindow : SingletonWindow<SwitchWindow>
{
    /// <summary>
    /// Position in playerLists; stays 0 when the current player id is not in the config list.
    /// </summary>
    int curIndex;
    GameObject BtnLeft;
    GameObject BtnRight;
    GameObject Grid;
    GameObject Tmphl;
    /// <summary>
    /// Model currently on screen; null after Close, so the next load plays in fresh instead of
    /// replacing a previous model.
    /// </summary>
    GameObject obj;
    GameObject levelupEffect;
    Vector3 _dragStartPos;
    GameObject drag;
    /// <summary>
    /// Player ids in config order; the indicator clones under Grid are named with these same
    /// indices.
    /// </summary>
    List<int> playerLists = new List<int>();
    bool loadDone = true;

    public SwitchWindow() : base(WindowDef.LayerType.Panel1)
    {
    }

    public bool LoadDone
    {
        get
        {
            return loadDone;
        }
        set
        {
            loadDone = value;
        }
    }

    bool loadDone2 = true;
    public bool LoadDone2
    {
        get
        {
            return loadDone2;
        }
        set
        {
            loadDone2 = value;
        }
    }

    public override string Bundle
    {
        get
        {
            return "SwitchWindow";
        }
    }


    protected override void OnStart()
    {
        base.OnStart();
        BtnLeft = Find("AnchorC/BTN-Left");
        BtnRight = Find("AnchorC/BTN-Right");
        Grid = Find("AnchorC/grid");
        Tmphl = Find("AnchorC/tmphl");
        drag = Find("AnchorC/drag");
        Register(BtnLeft).onClick = OnClickLeft;
        Register(BtnRight).onClick = OnClickRight;
        Register(drag).onDragStart = OnDragStart;
        Register(drag).onDragEnd = OnDragEnd;
        List<ConfigPlayerData> playerDatas = ConfigPlayerDataMgr.PlayerLists;
        for (int i = 0; i < playerDatas.Count; ++i)
        {
            playerLists.Add(playerDatas[i].id);
            if (playerDatas[i].id == GameData.globalData.curPlayerId)
            {
                curIndex = i;
            }
        }
        Tmphl.SetActive(false);
        // One hidden indicator per player, named by its index so OnClick can parse the index back;
        // RefleshHulu makes them visible.
        for (int i = 0; i < playerLists.Count; ++i)
        {
            GameObject Hl = Utils.Instantiate(Tmphl, Grid.transform);
            Hl.SetActive(false);
            Hl.name = i.ToString();
            Register(Hl).onClick = OnClick;
            UISprite hlSprite = Hl.GetComponent<UISprite>();
        }
        // This component hosts the PlayButtonEffect coroutine started in OnActive.
        Wnd.AddComponent<SwitchWin>();
        // Removed again in OnDestroy.
        GameAction.switchPlayerAction += SwitchPlayerCb;
        GameAction.playerChangeAction += PlayerChangeCb;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        //各种回调取消绑定
        GameAction.switchPlayerAction -= SwitchPlayerCb;
        GameAction.playerChangeAction -= PlayerChangeCb;
    }

    public void OnDragClick(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();
        if (!CharacterWindow.Instance.IsOpened)
        {
            CharacterWindow.Instance.Open();
        }
    }

    private void OnClick(GameObject go)
    {
        if(!LoadDone || !LoadDone2)
            return;
        SoundManager.PlayBtnClickSnd();
        int index = int.Parse(go.name);
        if (index != curIndex)
        {
            curIndex = index;
            GameData.globalData.curPlayerId = playerLists[curIndex];
            Reflesh();
        }
    }

    void OnClickRight(GameObject go)
    {
        if (!LoadDone || !LoadDone2)
            return;
        SoundManager.PlayBtnClickSnd();
        // Wraps forward, e.g. with 3 players index 2 becomes 3 % 3 = 0; passing false makes the
        // old model use PlayOut2 instead of PlayOut.
        curIndex++;
        curIndex = curIndex % playerLists.Count;
        GameData.globalData.curPlayerId = playerLists[curIndex];
        Reflesh(false);
    }

    void OnClickLeft(GameObject go)
    {
        if (!LoadDone || !LoadDone2)
            return;
        SoundManager.PlayBtnClickSnd();
        // Wraps backward, e.g. index 0 becomes -1, then -1 + 3 = 2 with 3 players.
        curIndex--;
        if (curIndex < 0)
            curIndex += playerLists.Count;
        curIndex = curIndex % playerLists.Count;
        GameData.globalData.curPlayerId = playerLists[curIndex];
        Reflesh();
    }

    void OnDragStart(GameObject go)
    {
        _dragStartPos = Input.mousePosition;
    }

    void OnDragEnd(GameObject go)
    {
        float deltaX = Input.mousePosition.x - _dragStartPos.x;
        // Movement of 20 pixels or less counts as no swipe; a leftward swipe acts as the left
        // button. The handlers ignore their argument, so passing null is fine.
        if (Mathf.Abs(deltaX) > 20f)
        {
            if (deltaX < 0f)
                OnClickLeft(null);
            else
                OnClickRight(null);
        }
    }

    protected override void OnActive(bool active)
    {
        base.OnActive(active);
        if (active)
        {
            Reflesh();
            if (levelupEffect != null)
            {
                levelupEffect.SetActive(false);
            }
            // Stopping first keeps repeated activations from running several copies of the loop.
            Wnd.GetComponent<SwitchWin>().StopAllCoroutines();
            Wnd.GetComponent<SwitchWin>().StartCoroutine("PlayButtonEffect");
        }
    }

    public void Reflesh(bool left = true)
    {
        LoadDone = false;
        Module<MainManager>.Instance.LoadPlayer(playerLists[curIndex], (GameObject go) =>
        {
            // No model yet, as on first open or after Close, so the new one simply plays in.
            if (obj == null)
            {
                obj = go;
                obj.SetActive(true);
                obj.GetComponent<CityPlayer>().PlayIn();
            }
            else
            {
                // The old model is told its successor before playing out, and obj then points at
                // the new model.
                obj.GetComponent<CityPlayer>().nextCityPlayer = go.GetComponent<CityPlayer>();
                if (left)
                {
                    obj.GetComponent<CityPlayer>().PlayOut();
                }
                else
                {
                    obj.GetComponent<CityPlayer>().PlayOut2();
                }
                obj = go;
            }
            // Subscribed in OnStart, so this delegate has at least this window's handler while the
            // window exists.
            GameAction.switchPlayerAction(playerLists[curIndex]);
        });
    }

    public void RefleshHulu()
    {
        for (var i = 0; i < playerLists.Count; i++)
        {
            // Assumes Grid's children are the indicators in playerLists order.
            UISprite hl = Grid.transform.GetChild(i).gameObject.GetComponent<UISprite>();
            hl.gameObject.SetActive(true);
            hl.spriteName = curIndex == i ? "bg-fy001" : "bg-fy002";
        }
    }

    void SwitchPlayerCb(int playerId)
    {
        RefleshHulu();
    }

    void PlayerChangeCb(int playerId, int level)
    {
        RefleshHulu();
    }

    public override void Close()
    {
        base.Close();
        obj = null;
        Module<MainManager>.Instance.HideAllPlayer();
    }

    public void PlayButtonEffect()
    {
        BtnLeft.animation.Play();
        BtnRight.animation.Play();
    }

    /// <summary>
    /// Attaches the MainManager level-up effect to the current model and also plays a window-level
    /// effect. When that effect is already cached, toggling it off and on restarts it. On the first
    /// call it is loaded asynchronously, parented to the window and cached in levelupEffect.
    /// Nothing happens when no model is shown.
    /// </summary>
    public void ShowLevelupEffect()
    {
        if (obj == null) return;
        Module<MainManager>.Instance.LoadLevelupEffect((GameObject go) =>
        {
            go.transform.parent = obj.transform;
            go.transform.localPosition = Vector3.zero;
            go.SetActive(true);
        });
        if (levelupEffect != null)
        {
            levelupEffect.SetActive(false);
            levelupEffect.SetActive(true);
        }
        else
        {
            Singleton<AssetMgr>.Instance.LoadEffect("ui_huluwalvupui_effect001", o =>
            {
                GameObject go = Utils.Instantiate(o, null);
                go.SetActive(true);
                go.transform.parent = Wnd.transform;
                go.transform.localPosition = Vector3.zero;
                go.transform.localScale = Vector3.one;
                levelupEffect = go;
            }, false);
        }
    }
}
