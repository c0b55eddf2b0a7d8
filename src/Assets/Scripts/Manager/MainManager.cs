/*
 * Lazily loads and caches scene objects: one instance per player id, a single hulu item and a
 * single level-up effect. Each loader hands back the cached object at once when it has one.
 * Otherwise it asks AssetMgr to load the asset asynchronously, then instantiates it with no
 * parent, deactivates it, caches it and calls back, so callers must activate what they receive.
 * The cache is filled only inside the load callback, so an entry appears only after the
 * asynchronous load completes.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 主界面管理器
/// </summary>
class MainManager : IDisposable
{
    /// <summary>
    /// Keyed by player id; the model path comes from that player's city_model config entry.
    /// </summary>
    private Dictionary<int, GameObject> playerList = new Dictionary<int, GameObject>();
    GameObject hulu = null;
    GameObject levelupEffect = null;

    private MainManager() { }

    public void LoadPlayer(int playerId, Action<GameObject> cb)
    {
        if (playerList.ContainsKey(playerId))
        {
            cb(playerList[playerId]);
            return;
        }
        string resPath = ConfigPlayerDataMgr.Get(playerId).city_model;
        Singleton<AssetMgr>.Instance.LoadCharacter(resPath, (o) =>
        {
            GameObject go = Utils.Instantiate(o, null);
            go.SetActive(false);
            playerList[playerId] = go;
            cb(go);
        });
    }

    public void LoadHulu(Action<GameObject> cb)
    {
        if (hulu != null)
        {
            cb(hulu);
            return;
        }

        Singleton<AssetMgr>.Instance.LoadItem("item_hulu", (o) =>
        {
            GameObject go = Utils.Instantiate(o, null);
            go.SetActive(false);
            hulu = go;
            cb(go);
        });
    }

    public void LoadLevelupEffect(Action<GameObject> cb)
    {
        if (levelupEffect != null)
        {
            // Unlike the other two loaders, this one deactivates the cached effect before
            // returning it, so every caller receives it inactive, just as on first load.
            levelupEffect.SetActive(false);
            cb(levelupEffect);
            return;
        }

        Singleton<AssetMgr>.Instance.LoadEffect("role_huluwalvup_effect01", (o) =>
        {
            GameObject go = Utils.Instantiate(o, null);
            go.SetActive(false);
            levelupEffect = go;
            cb(go);
        });
    }

    public void HideAllPlayer()
    {
        // The values are copied into a list before the loop runs.
        List<GameObject> list = new List<GameObject>(playerList.Values);
        for (int i = 0; i < list.Count; ++i)
        {
            list[i].SetActive(false);
        }
    }

    public static void SetCharacterCamera()
    {
    }

    public void Dispose()
    {
        // Only the references are dropped; the instantiated GameObjects are not destroyed here,
        // and hulu and levelupEffect stay cached.
        playerList.Clear();
    }
}
