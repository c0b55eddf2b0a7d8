using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// 启动入口：启动场景里的对象。创建常驻的启动对象，加载配置和存档，进入登录状态，并每帧驱动各管理器
/// </summary>
public class Framework : MonoBehaviour
{
    public static Framework Instance;

    void Awake()
    {
        Instance = this;
        DontDestroyOnLoad(gameObject);
        new GameObject("PluginRequest").AddComponent<PluginRequest>().transform.parent = transform;
        // Java 端按这个名字回调
        new GameObject("PluginResponse").AddComponent<PluginResponse>().transform.parent = transform;
        new GameObject("InputController").AddComponent<InputController>().transform.parent = transform;
        GameObject gui = new GameObject("GUI");
        gui.AddComponent<UICamera>();
        gui.transform.parent = transform;
        Singleton<AssetMgr>.Instance.LoadUI("LoadingWindow", prefab => Utils.Instantiate<LoadingWindow>(prefab, gui.transform));
        StartCoroutine(Boot());
    }

    private IEnumerator Boot()
    {
        // 等一帧，LoadingWindow.Start 设置 Instance
        yield return null;
        Singleton<ConfigManager>.Instance.LoadAll();
        ConfigGiftDefaultDataMgr.ClassifySystemConfig();
        ConfigNameFilterDataMgr.Load();
        GameData.Init();
        GiftBagWindow.Init();
        Singleton<HttpSession>.Instance.BaseUrl = Environment.GetEnvironmentVariable("KUPAO_SERVER") ?? "http://127.0.0.1:8800/";
        Singleton<GameStateMgr>.Instance.ChangeState("GameState_Login");
    }

    void Update()
    {
        Scheduler.Update(Time.deltaTime * 1000);
        Singleton<SceneMgr>.Instance.Update();
        Singleton<WindowManager>.Instance.Update();
        Singleton<GameStateMgr>.Instance.Update();
        // 存档里的单个对象被直接修改，每帧写回改动
        Data.DataMgr.Save();
    }

    // 第一轮签到还没有完成
    public bool FirstLogin()
    {
        return GameData.signData.Login_First_Flag == 0;
    }
}
