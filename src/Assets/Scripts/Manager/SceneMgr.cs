using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 场景管理：异步加载场景，报告进度 0-100，加载完成后通知；加载中的请求排队
/// </summary>
public class SceneMgr : Singleton<SceneMgr>
{
    public event Action<string> on_scene_loaded_event;

    public string CurrentSceneName = SceneDef.Start;

    private Queue<KeyValuePair<string, Action<int>>> m_requests = new Queue<KeyValuePair<string, Action<int>>>();
    private bool m_loading;

    public void LoadScene(string name, Action<int> progress = null)
    {
        m_requests.Enqueue(new KeyValuePair<string, Action<int>>(name, progress));
        Update();
    }

    public void Update()
    {
        if (m_loading || m_requests.Count == 0)
            return;
        KeyValuePair<string, Action<int>> request = m_requests.Dequeue();
        m_loading = true;
        Framework.Instance.StartCoroutine(Load(request.Key, request.Value));
    }

    private IEnumerator Load(string name, Action<int> progress)
    {
        AsyncOperation op = Application.LoadLevelAsync(name);
        while (!op.isDone)
        {
            if (progress != null)
                progress((int)(op.progress * 100));
            yield return null;
        }
        if (progress != null)
            progress(100);
        CurrentSceneName = name;
        m_loading = false;
        if (on_scene_loaded_event != null)
            on_scene_loaded_event(name);
    }
}
