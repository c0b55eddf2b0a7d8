/*
 * Drives a settings window with three on/off toggles (music, sound effects, shock) and an about
 * page, which share one title label. OnStart looks up the widgets once and binds the click
 * handlers, and every activation runs InitData. InitData shows the settings panel, syncs each
 * toggle's button pair from SoundManager and sets the localized labels. Each toggle is a pair of
 * buttons with one visible at a time; clicking the visible one flips the flag through the matching
 * Open* helper, which swaps the buttons and writes the flag back to SoundManager. The about panel
 * replaces the settings panel, and the close button first returns from it before closing the
 * window.
 */
using System;
using UnityEngine;
using CodeTitans.JSon;
using DG.Tweening;

public class SettingWindow : SingletonWindow<SettingWindow>
{
    private GameObject m_musicOpen;
    private GameObject m_musicClose;
    private GameObject m_musicEffOpen;
    private GameObject m_musicEffClose;
    private GameObject m_shockOpen;
    private GameObject m_shockClose;
    private UILabel lb_music;
    private UILabel lb_musicEffect;
    private UILabel lb_title;
    private GameObject m_SetPanel;
    private GameObject m_AboutPanel;
    /// <summary>
    /// Tracks whether the about panel is showing, so the close button knows whether to go back to
    /// the settings panel or close the window.
    /// </summary>
    private bool isOpenAbout = false;

    public SettingWindow() : base(WindowDef.LayerType.Panel2)
    {
    }

    public override string Bundle
    {
        get { return "SettingWindow"; }
    }

    public override void Open()
    {
        base.Open();
    }

    protected override void OnStart()
    {
        base.OnStart();
        m_musicOpen = Find("AnchorCenter/SetPanel/Music/BTN_Open");
        m_musicClose= Find("AnchorCenter/SetPanel/Music/BTN_Close");
        m_musicEffOpen = Find("AnchorCenter/SetPanel/MusicEffect/BTN_Open");
        m_musicEffClose = Find("AnchorCenter/SetPanel/MusicEffect/BTN_Close");
        m_shockOpen = Find("AnchorCenter/SetPanel/Shock/BTN_Open");
        m_shockClose = Find("AnchorCenter/SetPanel/Shock/BTN_Close");

        lb_music = Find("AnchorCenter/SetPanel/Music/Label").GetComponent<UILabel>();
        lb_musicEffect = Find("AnchorCenter/SetPanel/MusicEffect/Label").GetComponent<UILabel>();
        lb_title = Find("AnchorCenter/BG/title").GetComponent<UILabel>();

        m_SetPanel = Find("AnchorCenter/SetPanel");
        m_AboutPanel = Find("AnchorCenter/AboutPanel");

        Register("AnchorCenter/BG/btn_close").onClick = OnClickClose;
        Register("AnchorCenter/SetPanel/btn_about").onClick = OnClickAbout;
        Register(m_musicOpen).onClick = OnClickMusicOpen;
        Register(m_musicClose).onClick = OnClickMusicClose;
        Register(m_musicEffOpen).onClick = OnClickMusicEffOpen;
        Register(m_musicEffClose).onClick = OnClickMusicEffClose;
        Register(m_shockOpen).onClick = OnClickShockOpen;
        Register(m_shockClose).onClick = OnClickShockClose;
    }

    protected override void OnActive(bool active)
    {
        base.OnActive(active);
        // InitData runs on every activation, so the window always reopens on the settings panel
        // with toggles matching SoundManager, even if it last closed on the about page.
        if (active)
        {
            InitData();
        }
    }

    private void InitData()
    {
        m_SetPanel.SetActive(true);
        m_AboutPanel.SetActive(false);
        isOpenAbout = false;
        OpenMusic(SoundManager.MusicEnable);
        OpenMusicEff(SoundManager.AudioEnable);
        OpenShock(SoundManager.ShockEnable);

        ConfigMultilingualData config = ConfigMultilingualDataMgr.Get(15);
        lb_music.text = config.value;
        config = ConfigMultilingualDataMgr.Get(16);
        lb_musicEffect.text = config.value;

        config = ConfigMultilingualDataMgr.Get(5);
        lb_title.text = config.value;
    }

    /// <summary>
    /// Shows the Open button when enabled and the Close button otherwise, then writes the flag to
    /// SoundManager; when InitData calls it with the current value, the same value is written back.
    /// The other two helpers follow the same pattern.
    /// </summary>
    private void OpenMusic(bool isActive)
    {
        m_musicOpen.gameObject.SetActive(isActive);
        m_musicClose.gameObject.SetActive(!isActive);
        SoundManager.MusicEnable = isActive;
    }

    private void OpenMusicEff(bool isActive)
    {
        m_musicEffOpen.gameObject.SetActive(isActive);
        m_musicEffClose.gameObject.SetActive(!isActive);
        SoundManager.AudioEnable = isActive;
    }

    private void OpenShock(bool isActive)
    {
        m_shockOpen.gameObject.SetActive(isActive);
        m_shockClose.gameObject.SetActive(!isActive);
        SoundManager.ShockEnable = isActive;
    }

    private void OnClickClose(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();
        // On the about page the close button acts as a back button: InitData restores the settings
        // panel and its title and clears isOpenAbout.
        if (isOpenAbout)
        {
            InitData();
        }
        else
        {
            Close();    
        }
    }

    /// <summary>
    /// The Open button is only visible while music is on, so clicking it turns music off;
    /// OnClickMusicClose does the reverse, and the effect and shock handlers mirror this.
    /// </summary>
    private void OnClickMusicOpen(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();
        OpenMusic(false);
    }

    private void OnClickMusicClose(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();
        OpenMusic(true);
    }
    private void OnClickMusicEffOpen(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();
        OpenMusicEff(false);
    }
    private void OnClickMusicEffClose(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();
        OpenMusicEff(true);
    }
    private void OnClickShockOpen(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();
        OpenShock(false);
    }
    private void OnClickShockClose(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();
        OpenShock(true);
    }

    private void OnClickAbout(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();
        OpenAbout();
    }

    private void OpenAbout()
    {
        m_SetPanel.SetActive(false);
        m_AboutPanel.SetActive(true);
        isOpenAbout = true;

        ConfigMultilingualData config = ConfigMultilingualDataMgr.Get(73);
        lb_title.text = config.value;

        // Looks up about data for the current channel and falls back to entry 1 when the channel
        // has none.
        ConfigAboutData d = ConfigAboutDataMgr.GetAboutData(GameDef.ChannelId);
        if (d == null)
        {
            d = ConfigAboutDataMgr.Get(1);
        }
        // The content's {0} receives "version.channel.resourceVersion", and every '^' becomes a
        // line break, so the config stores multi-line text on a single line.
        string info = string.Format( d.content, GameDef.GetVersion() + "." + GameDef.ChannelId + "." + AssetMgr.Instance.ResourceVersion).Replace('^', '\n');
        UILabel label = Find<UILabel>("AnchorCenter/AboutPanel/Label" );
        label.text = info;
        // Spacing and vertical offset come from the same about entry, so each channel can tune the
        // layout of its own text.
        label.spacingX = d.Xspacing;
        label.spacingY = d.Yspacing;
        label.transform.localPosition = new Vector3(0 ,d.initY ,0);
    }
}
