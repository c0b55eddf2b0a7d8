using UnityEngine;
using System.Collections.Generic;

// 飘字：每条文字停留 duration 秒后上浮淡出，然后移除
public class HUDText2 : MonoBehaviour
{
    private const float FadeTime = 1f;
    private const float RiseHeight = 40f;

    private class Entry
    {
        public UILabel label;
        public float stay;
        public float time;
    }

    private List<Entry> m_entries = new List<Entry>();

    public void Add(string text, Color color, float duration)
    {
        GameObject go = new GameObject("HUDText");
        go.transform.parent = transform;
        go.transform.localPosition = Vector3.zero;
        go.transform.localScale = Vector3.one;

        Entry entry = new Entry();
        entry.label = go.AddComponent<UILabel>();
        entry.label.text = text;
        entry.label.color = color;
        entry.stay = duration;
        m_entries.Add(entry);
    }

    void Update()
    {
        for (int i = m_entries.Count - 1; i >= 0; i--)
        {
            Entry entry = m_entries[i];
            entry.time += Time.deltaTime;
            float t = Mathf.Clamp((entry.time - entry.stay) / FadeTime, 0f, 1f);
            entry.label.alpha = 1f - t;
            entry.label.transform.localPosition = new Vector3(0f, RiseHeight * t, 0f);
            if (t >= 1f)
            {
                Destroy(entry.label.gameObject);
                m_entries.RemoveAt(i);
            }
        }
    }
}
