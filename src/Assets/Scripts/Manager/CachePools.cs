using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 预设实例缓存池
/// 回收的实例隐藏在常驻的根节点下，下次分配同一预设时复用
/// </summary>
public class CachePools : Singleton<CachePools>
{
    // 预设 -> 空闲实例
    private Dictionary<GameObject, Queue<GameObject>> m_freeObjects = new Dictionary<GameObject, Queue<GameObject>>();
    // 实例 -> 预设
    private Dictionary<GameObject, GameObject> m_prefabs = new Dictionary<GameObject, GameObject>();
    private HashSet<GameObject> m_freeSet = new HashSet<GameObject>();
    private Transform m_root;

    private Transform Root
    {
        get
        {
            if (m_root == null)
            {
                GameObject go = new GameObject("CachePools");
                go.SetActive(false);
                Object.DontDestroyOnLoad(go);
                m_root = go.transform;
            }
            return m_root;
        }
    }

    public GameObject Alloc(GameObject prefab, Transform parent = null)
    {
        if (prefab == null)
        {
            return null;
        }

        GameObject go = null;
        Queue<GameObject> queue;
        if (m_freeObjects.TryGetValue(prefab, out queue))
        {
            // 跳过已被销毁的实例
            while (go == null && queue.Count > 0)
            {
                go = queue.Dequeue();
                m_freeSet.Remove(go);
            }
        }

        if (go == null)
        {
            go = Utils.Instantiate(prefab, parent);
            m_prefabs[go] = prefab;
        }
        else
        {
            go.transform.parent = parent;
            go.transform.localPosition = prefab.transform.localPosition;
            go.transform.localRotation = prefab.transform.localRotation;
            go.transform.localScale = prefab.transform.localScale;
        }
        go.SetActive(true);
        return go;
    }

    public T Alloc<T>(GameObject prefab, Transform parent) where T : Component
    {
        GameObject go = Alloc(prefab, parent);
        return go != null ? go.GetComponent<T>() : null;
    }

    public void Free(GameObject go)
    {
        if (go == null || m_freeSet.Contains(go))
        {
            return;
        }

        GameObject prefab;
        if (!m_prefabs.TryGetValue(go, out prefab))
        {
            // 不是池中分配的
            Object.Destroy(go);
            return;
        }

        go.SetActive(false);
        go.transform.parent = Root;
        Queue<GameObject> queue;
        if (!m_freeObjects.TryGetValue(prefab, out queue))
        {
            queue = new Queue<GameObject>();
            m_freeObjects.Add(prefab, queue);
        }
        queue.Enqueue(go);
        m_freeSet.Add(go);
    }

    public void Free<T>(T component) where T : Component
    {
        if (component != null)
        {
            Free(component.gameObject);
        }
    }

    /// <summary>
    /// 销毁所有空闲实例
    /// </summary>
    public void Clear()
    {
        foreach (GameObject go in m_freeSet)
        {
            if (go != null)
            {
                Object.Destroy(go);
            }
        }
        m_freeObjects.Clear();
        m_prefabs.Clear();
        m_freeSet.Clear();
    }
}
