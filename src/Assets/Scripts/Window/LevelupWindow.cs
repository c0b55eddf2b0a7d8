/*
 * Shows a player's stat panel (life, fruit points, item-effect time and skill buff duration) and
 * can animate it from one level to another. ShowLevelUp stores the player and levels and opens the
 * window, and OnActive(true) then starts the OnShowLevelUp coroutine through Reflesh. If either
 * level is 0, the panel shows a static view of the player's max level. Otherwise it shows the
 * gains and interpolates the bars and labels over 20 short steps. isLevelUping blocks the close
 * click while the animation runs; the click then restores the other windows that were hidden.
 */
using System.Collections;
using UnityEngine;
using System;
using DG.Tweening;

public class LevelupWindow : SingletonWindow<LevelupWindow>
{
    GameObject levelup;
    GameObject levelupMask;
    /// <summary>
    /// start and end are level numbers; 0 in either one selects the static max-level view.
    /// </summary>
    int start;
    int end;
    int m_playerId;
    /// <summary>
    /// Set to true only during an animated run and cleared after the final frame;
    /// OnClickLevelupMask ignores clicks while it is true.
    /// </summary>
    bool isLevelUping = false;

    public LevelupWindow() : base(WindowDef.LayerType.Panel3)
    {
    }

    public override string Bundle
    {
        get { return "LevelupWindow"; }
    }

    protected override void OnActive(bool active)
    {
        base.OnActive(active);
        if (active)
        {
            Reflesh();
        }
    }

    public void Reflesh()
    {
        // Each call starts a fresh coroutine that uses the currently stored start and end.
        StartCoroutine(OnShowLevelUp(start, end));
    }

    public override void Close()
    {
        base.Close();
    }

    protected override void OnStart()
    {
        base.OnStart();
        levelup = Find("AnchorC/levelup");
        levelupMask = Find("AnchorC/levelup/mask");

        Register(levelupMask).onClick = OnClickLevelupMask;
    }

    /// <summary>
    /// The levels are stored before Open so they are in place when OnActive(true) starts the
    /// coroutine.
    /// </summary>
    public void ShowLevelUp(int playerId, int start = 0, int end = 0)
    {
        m_playerId = playerId;
        this.start = start;
        this.end = end;

        Open();

        if (LevelResultWindow.Instance != null)
        {
            LevelResultWindow.Instance.ShowTopPanel(false);
        }
    }

    IEnumerator OnShowLevelUp(Int32 start, Int32 end)
    {
        levelup.SetActive(true);

        if (MainWindow.Instance != null)
        {
            MainWindow.Instance.UpdateAllUI(false);
        }

        if (SwitchWindow.Instance != null)
        {
            SwitchWindow.Instance.Close();
        }

        int playerMaxLife = ConfigPlayerLvDataMgr.GetMaxLife();
        int playerMaxPoint = ConfigPlayerLvDataMgr.GetMaxPoint();

        int tengMaxAddLife = ConfigTengDataMgr.GetMaxAddLife();
        Int32 allPlayerAddLife = GameData.globalData.allPlayerAddLife;
        Int32 itemScore_add = ConfigItemDataMgr.Get(ConfigConstantDataMgr.GetInt("default_get_score_item")).score_add;

        int startLevel = 0;
        
        // Static mode hides the four "+" delta labels and uses text 72 as the title; animated mode
        // shows them and uses text 71.
        if (start == 0 || end == 0)
        {            
            isLevelUping = false;

            levelup.transform.Find("life/add").gameObject.SetActive(false);           
            levelup.transform.Find("fruit/add").gameObject.SetActive(false);
            levelup.transform.Find("effect/add").gameObject.SetActive(false);
            levelup.transform.Find("skill/add").gameObject.SetActive(false);
            levelup.transform.Find("title").gameObject.GetComponent<UILabel>().text = ConfigMultilingualDataMgr.Get(72).value;

            // In static mode the starting level is the player's max level from the level config.
            startLevel = ConfigPlayerLvDataMgr.GetMaxLv(m_playerId);
        }
        else
        {
            isLevelUping = true;

            levelup.transform.Find("life/add").gameObject.SetActive(true);
            levelup.transform.Find("fruit/add").gameObject.SetActive(true);
            levelup.transform.Find("effect/add").gameObject.SetActive(true);
            levelup.transform.Find("skill/add").gameObject.SetActive(true);
            levelup.transform.Find("title").gameObject.GetComponent<UILabel>().text = ConfigMultilingualDataMgr.Get(71).value;

            startLevel = start;
        }

        ConfigPlayerLvData startLvdata = ConfigPlayerLvDataMgr.GetData(m_playerId, startLevel);

        ConfigSkillData startSkillData = ConfigSkillDataMgr.GetByJob_Lv(m_playerId, startLevel);

        ConfigPlayerLvData.ItemAddTime startCuritemAddTime = startLvdata.GetItemChange();

        // Only the first buff of the skill at this level supplies the displayed duration.
        ConfigBuffData startBuffData = ConfigBuffDataMgr.Get(startSkillData.buffs[0]);

        // Maps the item-change type 0–4 to a multilingual text id. Any other type keeps the
        // default 36.
        int multilingualDataId = 36;
        switch (startCuritemAddTime.type)
        {
            case 0:
                multilingualDataId = 36;
                break;
            case 1:
                multilingualDataId = 32;
                break;
            case 2:
                multilingualDataId = 33;
                break;
            case 3:
                multilingualDataId = 34;
                break;
            case 4:
                multilingualDataId = 35;
                break;
        }
        string effectStr = ConfigMultilingualDataMgr.Get(multilingualDataId).value;
        string skillStr = ConfigMultilingualDataMgr.Get(74).value;

        // Bar fill = stat / cap. For example, life 50 with allPlayerAddLife 10, max life 100 and
        // tengMaxAddLife 20 gives 60/120 = 0.5. The fruit bar adds itemScore_add to both the value
        // and the cap.
        RefleshLevelup((startLvdata.life + allPlayerAddLife) * 1.0f / (playerMaxLife + tengMaxAddLife), startLvdata.life + allPlayerAddLife,
                        (itemScore_add + startLvdata.point) * 1.0f / (playerMaxPoint + itemScore_add), itemScore_add + startLvdata.point,
                        effectStr, startCuritemAddTime.value, skillStr, startBuffData.duration);
       
        // Static mode stops after the first draw; isLevelUping is already false.
        if (start == 0 || end == 0)
        {            
            yield break;
        }

        ConfigPlayerLvData endLvdata = ConfigPlayerLvDataMgr.GetData(m_playerId, end);

        ConfigSkillData endSkillData = ConfigSkillDataMgr.GetByJob_Lv(m_playerId, end);
        ConfigPlayerLvData.ItemAddTime endCuritemAddTime = endLvdata.GetItemChange();

        ConfigBuffData endBuffData = ConfigBuffDataMgr.Get(endSkillData.buffs[0]);

        // The delta labels show end minus start, for example life 50→70 shows "+20". The two time
        // deltas are shown with one decimal.
        levelup.transform.Find("life/add").gameObject.GetComponent<UILabel>().text = "+" + (endLvdata.life - startLvdata.life);
        levelup.transform.Find("fruit/add").gameObject.GetComponent<UILabel>().text = "+" + (endLvdata.point - startLvdata.point);
        levelup.transform.Find("effect/add").gameObject.GetComponent<UILabel>().text = "+" + (endCuritemAddTime.value - (startCuritemAddTime.value)).ToString("0.0");
        levelup.transform.Find("skill/add").gameObject.GetComponent<UILabel>().text = "+" + (endBuffData.duration - startBuffData.duration).ToString("0.0");

        // 20 steps of 0.033 s take about 0.66 s. Step i uses fraction (i+1)/20, so for life 50→70
        // at i=4 it gives 50 + 20×5/20 = 55. The bars get the float value, while the number labels
        // are truncated to int.
        const int step = 20;
        for (int i = 0; i < step; ++i)
        {
            yield return new WaitForSeconds(0.033f);

            RefleshLevelup((startLvdata.life + (endLvdata.life - startLvdata.life) * 1.0f * (i + 1) / step + allPlayerAddLife) * 1.0f / (playerMaxLife + tengMaxAddLife), 
                            startLvdata.life + (int)((endLvdata.life - startLvdata.life) * 1.0f * (i + 1) / step) + allPlayerAddLife,
                            (itemScore_add + startLvdata.point + (endLvdata.point - startLvdata.point) * 1.0f * (i + 1) / step) * 1.0f / (playerMaxPoint + itemScore_add),
                            itemScore_add + startLvdata.point + (int)((endLvdata.point - startLvdata.point) * 1.0f * (i + 1) / step), 
                            effectStr, 
                            startCuritemAddTime.value + (endCuritemAddTime.value - startCuritemAddTime.value) * (i + 1) / step, 
                            skillStr, 
                            startBuffData.duration + (endBuffData.duration - startBuffData.duration) * (i + 1) / step);
        }

        // One more frame then redraws the exact end values, so no interpolation rounding is left
        // showing, and the close click is then allowed again.
        yield return new WaitForSeconds(0.033f);

        RefleshLevelup((endLvdata.life + allPlayerAddLife) * 1.0f / (playerMaxLife + tengMaxAddLife), endLvdata.life + allPlayerAddLife, 
                        (itemScore_add + endLvdata.point) * 1.0f / (playerMaxPoint + itemScore_add), itemScore_add + endLvdata.point, 
                        effectStr, endCuritemAddTime.value, skillStr, endBuffData.duration);

        isLevelUping = false;
        
    }

    /// <summary>
    /// effectStr and skillStr are format strings whose {0} is filled with the time wrapped in NGUI
    /// red color tags, for example 2.5 becomes "[FF0000]2.5[-]".
    /// </summary>
    void RefleshLevelup(float lifeSli, int life, float fruitSli, int fruit, string effectStr, float effectTime, string skillStr, float skillTime)
    {
        levelup.transform.Find("life/curSlider").gameObject.GetComponent<UISlider>().value = lifeSli;
        levelup.transform.Find("life/cur").gameObject.GetComponent<UILabel>().text = string.Empty + life;
        
        levelup.transform.Find("fruit/curSlider").gameObject.GetComponent<UISlider>().value = fruitSli;
        levelup.transform.Find("fruit/cur").gameObject.GetComponent<UILabel>().text = string.Empty + fruit;
        levelup.transform.Find("effect").gameObject.GetComponent<UILabel>().text = string.Format(effectStr, "[FF0000]" + effectTime.ToString("0.0") + "[-]");
        levelup.transform.Find("skill").gameObject.GetComponent<UILabel>().text = string.Format(skillStr, "[FF0000]" + skillTime.ToString("0.0") + "[-]");
    }

    /// <summary>
    /// Ignored while the animation runs. Otherwise it undoes what the level-up display did: it
    /// shows MainWindow's UI again, reopens SwitchWindow and restores LevelResultWindow's top
    /// panel.
    /// </summary>
    private void OnClickLevelupMask(GameObject go)
    {
        if (isLevelUping)
        {
            return;
        }

        levelup.SetActive(false);
        Close();

        if (MainWindow.Instance != null)
        {
            MainWindow.Instance.UpdateAllUI(true);
        }

        if (SwitchWindow.Instance != null)
        {
            SwitchWindow.Instance.Open();
        }

        if (LevelResultWindow.Instance != null)
        {
            LevelResultWindow.Instance.ShowTopPanel(true);
        }

        // Resumes the newbie guide for the main window only when a guide is pending and none is
        // already active.
        if (MainWindow.Instance != null && GuideWindow.HasNewbieGuide && !GuideWindow.isActive)
        {
            GuideWindow.DoGuiGuide(MainWindow.Instance.Bundle);
        }
    }
}
