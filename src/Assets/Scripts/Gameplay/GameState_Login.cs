/*
 * Login state: it initializes the resource config, then closes the loading window and loads the
 * login scene. Once that scene reports loaded, it opens LoginWindow.
 */
using System;
using CodeTitans.JSon;

/**
 * 游戏登录界面状态 */
public class GameState_Login : GameState
{
    public override string Name()
    {
        return "GameState_Login";
    }
    
    public override bool IsState(string name)
    {
        return "GameState_Login" == name;
    }

    public override void OnEnter()
    {
        base.OnEnter();

        Singleton<SceneMgr>.Instance.on_scene_loaded_event += OnSceneLoaded;
        // The scene load starts only inside the callback, after the resource config has finished
        // initializing.
        Singleton<AssetMgr>.Instance.InitResourceCfg(() =>
        {
            LoadingWindow.Instance.Close();
            Singleton<SceneMgr>.Instance.LoadScene(SceneDef.Login);
        });
    }

    void OnSceneLoaded(string scene_name)
    {
        if (scene_name.Equals(SceneDef.Login))
        {
            // Unsubscribes on the matching scene so the window is opened once per entry.
            Singleton<SceneMgr>.Instance.on_scene_loaded_event -= OnSceneLoaded;
            SingletonWindow<LoginWindow>.Instance.Open();
        }
    }

    public override void OnExit()
    {
        base.OnExit();
    }

    public override void Update()
    {
    }

    protected override void AddWindowList()
    {
        window_list_.Add("LoginWindow");

    }
}
