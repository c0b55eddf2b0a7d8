/*
 * Runs a game state: it creates the KupaoModeMgr module with the mode from Alloc, prepares it,
 * loads the scene and preloads sounds and effects. When the scene-loaded event names this state's
 * scene, it starts the mode, turns on fog and closes the leftover result window. OnExit undoes
 * this setup. Subclasses change the mode, the scene and the window list through the virtual
 * members.
 */
using System;

using System.Collections.Generic;
using UnityEngine;

public class GameState_Kupao : GameState
{
    public override string Name()
    {
        return "GameState_Kupao";
    }
    
    public override bool IsState(string name)
    {
        return "GameState_Kupao" == name;
    }
    /// <summary>
    /// Hook for subclasses; this state uses the infinite mode.
    /// </summary>
    protected virtual IKupaoMode Alloc()
    {
        return new KupaoModeInfinite();
    }

    protected virtual string sceneName { get { return SceneDef.Kupao; } }

    /// <summary>
    /// Window names this state adds to the base class's window_list_.
    /// </summary>
    protected override void AddWindowList()
    {
        window_list_.Add("HUDWindow");
        window_list_.Add("KupaoResultWindow");
        window_list_.Add("PurchaseWindow");
        window_list_.Add("ShopWindow");
        window_list_.Add("StrengthenWindow");
    }

    public override void OnEnter()
    {
        base.OnEnter();

        Logger.Debug("Enter {0} state.", Name());

        SingletonMonoBehaviour<CameraMgr>.Instance.SetDefaultModel_MidCamera();
        // The module must exist before Init, and Init must run before Prepare reads KupaoMode.
        Module<KupaoModeMgr>.Create();
        Module<KupaoModeMgr>.Instance.Init(Alloc());
        Module<KupaoModeMgr>.Instance.KupaoMode.Prepare();
        // Subscribed before LoadScene so the loaded event for this scene is not missed.
        Singleton<SceneMgr>.Instance.on_scene_loaded_event += OnSceneLoaded;
        LoadingWindow.Instance.Open();
        // The model camera stays off for the whole run; OnExit turns it back on.
        SingletonMonoBehaviour<CameraMgr>.Instance.ModelCamera.enabled = false;
        LoadingWindow.Instance.Open();
        Singleton<SceneMgr>.Instance.LoadScene(sceneName, progress =>
        {
            LoadingWindow.Instance.SetProgress(progress);
        });
        // Called right after the load request is issued, so preloading starts alongside the scene
        // load.
        CacheData();
    }



    void OnSceneLoaded(string scene_name)
    {
        // Events for other scenes are ignored; the handler removes itself so a later load of the
        // same scene does not start the mode again.
        if (scene_name.Equals(sceneName))
        {
            Singleton<SceneMgr>.Instance.on_scene_loaded_event -= OnSceneLoaded;
            InputController.Instance.EnableTouchInput(true);
            Module<KupaoModeMgr>.Instance.KupaoMode.Start();
            // Closes the result window that belongs to the current mode type.
            if (Module<KupaoModeMgr>.Instance.infiniteMode)
            {
                SingletonWindow<KupaoResultWindow>.Instance.Close();
            }
            else if (Module<KupaoModeMgr>.Instance.taskMode)
            {
                SingletonWindow<LevelResultWindow>.Instance.Close();
            }

            // Fog uses config entry 1 while in this state, and OnExit turns it off.
            Utils.SetFogData(true, ConfigFogDataMgr.Get(1));
        }
    }

    public override void OnExit()
    {
        Logger.Debug("Exit {0} state.", Name());
        // The module is destroyed first, so Update must not run after OnExit.
        Module<KupaoModeMgr>.Destroy();
        Singleton<CachePools>.Instance.Clear();
        InputController.Instance.EnableTouchInput(false);
        Utils.SetFogData(false, null);
        SingletonMonoBehaviour<CameraMgr>.Instance.ModelCamera.enabled = true;
        SoundManager.StopMusic();
        base.OnExit();
    }

    /// <summary>
    /// Forwards each frame to the module created in OnEnter.
    /// </summary>
    public override void Update()
    {
        Module<KupaoModeMgr>.Instance.Update();
    }

    /// <summary>
    /// Requests sixteen named sounds, then loads every distinct non-empty effect named by item and
    /// buff configs.
    /// </summary>
    void CacheData()
    {
        Singleton<AssetMgr>.Instance.LoadSound("yingbi1");
        Singleton<AssetMgr>.Instance.LoadSound("yingbi2");
        Singleton<AssetMgr>.Instance.LoadSound("yingbi3");
        Singleton<AssetMgr>.Instance.LoadSound("yingbi4");
        Singleton<AssetMgr>.Instance.LoadSound("yingbi5");
        Singleton<AssetMgr>.Instance.LoadSound("yingbi6");
        Singleton<AssetMgr>.Instance.LoadSound("yingbi7");
        Singleton<AssetMgr>.Instance.LoadSound("yingbi8");
        Singleton<AssetMgr>.Instance.LoadSound("defen1");
        Singleton<AssetMgr>.Instance.LoadSound("defen2");
        Singleton<AssetMgr>.Instance.LoadSound("defen3");
        Singleton<AssetMgr>.Instance.LoadSound("defen4");
        Singleton<AssetMgr>.Instance.LoadSound("defen5");
        Singleton<AssetMgr>.Instance.LoadSound("defen6");
        Singleton<AssetMgr>.Instance.LoadSound("defen7");
        Singleton<AssetMgr>.Instance.LoadSound("defen8");
        // One list is shared by both config loops, so an effect named by an item and by a buff is
        // loaded only once; FindIndex does a linear search.
        List<string> loadedPrefabs = new List<string>(100);
        ConfigItemDataMgr.Loop(cid =>
        {
            if (!string.IsNullOrEmpty(cid.hit_effect) && loadedPrefabs.FindIndex(s => s == cid.hit_effect) < 0)
            {
                loadedPrefabs.Add(cid.hit_effect);
                Singleton<AssetMgr>.Instance.LoadEffect(cid.hit_effect, prefab =>
                {
                    // Taking one instance from the pool and freeing it right away leaves a ready
                    // instance in the pool.
                    Singleton<CachePools>.Instance.Free(Singleton<CachePools>.Instance.Alloc(prefab));                       
                }, true);
            }
            if (!string.IsNullOrEmpty(cid.hit_ui_effect) && loadedPrefabs.FindIndex(s => s == cid.hit_ui_effect) < 0)
            {
                loadedPrefabs.Add(cid.hit_ui_effect);
                Singleton<AssetMgr>.Instance.LoadEffect(cid.hit_ui_effect, prefab =>
                {
                    Singleton<CachePools>.Instance.Free(Singleton<CachePools>.Instance.Alloc(prefab));
                }, true);
            }
            return false;
        });
        ConfigBuffDataMgr.Loop(cbd =>
        {
            if (!string.IsNullOrEmpty(cbd.effect) && loadedPrefabs.FindIndex(s => s == cbd.effect) < 0)
            {
                loadedPrefabs.Add(cbd.effect);
                Singleton<AssetMgr>.Instance.LoadEffect(cbd.effect, prefab =>
                {
                    Singleton<CachePools>.Instance.Free(Singleton<CachePools>.Instance.Alloc(prefab));
                }, true);
            }
            return false;
        });
    }
}
