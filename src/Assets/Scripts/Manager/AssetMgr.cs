using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// 资源管理：按类别从 Resources 加载资源，通过回调交给调用者（调用者自己实例化）
/// </summary>
public class AssetMgr : Singleton<AssetMgr>
{
    public string ResourceVersion = "0";

    // 准备资源，完成后在之后的一帧回调
    public void InitResourceCfg(Action done)
    {
        Framework.Instance.StartCoroutine(NextFrame(done));
    }

    private IEnumerator NextFrame(Action done)
    {
        yield return null;
        done();
    }

    public void LoadUI(string name, Action<GameObject> callback, bool preload = false)
    {
        Load("UI/", name, callback);
    }

    public void LoadCharacter(string name, Action<GameObject> callback, bool preload = false)
    {
        Load("Character/", name, callback);
    }

    public void LoadMap(string name, Action<GameObject> callback, bool preload = false)
    {
        Load("Map/", name, callback);
    }

    public void LoadItem(string name, Action<GameObject> callback, bool preload = false)
    {
        Load("Item/", name, callback);
    }

    public void LoadEffect(string name, Action<GameObject> callback, bool preload = false)
    {
        Load("Effect/", name, callback);
    }

    public void LoadSound(string name, Action<AudioClip> callback = null)
    {
        Load("Sound/", name, callback);
    }

    public void LoadTexture(string name, Action<Texture> callback, bool preload = false)
    {
        Load("Texture/", name, callback);
    }

    private void Load<T>(string folder, string name, Action<T> callback) where T : UnityEngine.Object
    {
        T asset = Resources.Load<T>(folder + name);
        if (asset == null)
            Logger.Error("AssetMgr: {0}{1} not found", folder, name);
        else if (callback != null)
            callback(asset);
    }
}
