/*
 * Main-menu state. It creates the MainManager module and loads the main scene while reporting
 * progress to the loading window. Once loaded, it positions the model camera, opens the main,
 * top-frame and switch windows, plays background music and issues a plugin login. OnExit destroys
 * the module and stops the music.
 */
using System;

public class GameState_Main : GameState
{
    public override string Name()
    {
        return "GameState_Main";
    }
    
    public override bool IsState(string name)
    {
        return "GameState_Main" == name;
    }

    public override void OnEnter()
    {
        base.OnEnter();
        // Created before the scene load so it exists when the scene comes up; OnExit destroys it.
        Module<MainManager>.Create();
        Logger.Debug("Enter GameState_Main state.");
        Singleton<SceneMgr>.Instance.on_scene_loaded_event += OnSceneLoaded;
        LoadingWindow.Instance.Open();
        Singleton<SceneMgr>.Instance.LoadScene(SceneDef.Main, progress =>
        {
            LoadingWindow.Instance.SetProgress(progress);
        });
    }

    void OnSceneLoaded(string scene_name)
    {
        if (scene_name.Equals(SceneDef.Main))
        {
            // Removed on the first matching event so the windows and music are not set up twice.
            Singleton<SceneMgr>.Instance.on_scene_loaded_event -= OnSceneLoaded;
            SingletonMonoBehaviour<CameraMgr>.Instance.SetModelCamera(new UnityEngine.Vector3(0, 35, 125), new UnityEngine.Vector3(15, -180, 0), 4, 4, 200);
            SingletonWindow<MainWindow>.Instance.Open();
            SingletonWindow<MainFrameTopWindow>.Instance.Open();
            SingletonWindow<SwitchWindow>.Instance.Open();
            SoundManager.PlayMusic("bg_1");
			// An already logged-in session closes the loading window; otherwise the loading window
			// switches to its login display.
			if (LoadingWindow.Instance.Logined)
            {
                LoadingWindow.Instance.Close();
            }
            else
            {
                LoadingWindow.Instance.ShowLogin(true);
            }
            // The plugin login request is sent in both branches.
            PluginRequest.Instance.Login();
        }
    }

    public override void OnExit()
    {
        Module<MainManager>.Destroy();
        Logger.Debug("Exit GameState_Main state.");
        SoundManager.StopMusic();
        base.OnExit();
    }

    public override void Update()
    {
    }

    /// <summary>
    /// Window names this state adds to the base class's window_list_.
    /// </summary>
    protected override void AddWindowList()
    {
        window_list_.Add("MainWindow");
        window_list_.Add("MainFrameTopWindow");
        window_list_.Add("SignGiftWindow");
        window_list_.Add("TaskWindow");
        window_list_.Add("SettingWindow");
        window_list_.Add("SetNameWindow");
        window_list_.Add("ExchangeWindow");
        window_list_.Add("PurchaseWindow");
        window_list_.Add("ShopWindow");
        window_list_.Add("SwitchWindow");
        window_list_.Add("CharacterWindow");
        window_list_.Add("StrengthenWindow");
        window_list_.Add("MapWindow");
        window_list_.Add("TengWindow");
        window_list_.Add("KupaoShopWindow");
        window_list_.Add("BornWindow");
        window_list_.Add("StarRewardWindow");
        window_list_.Add("RankWindow");
    }
}
