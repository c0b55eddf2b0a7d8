using System.Collections.Generic;

/// <summary>
/// 屏蔽字过滤（不区分大小写）
/// </summary>
public class StopWordFilter : Singleton<StopWordFilter>
{
    private List<string> m_words = new List<string>();

    public void Init(List<string> words)
    {
        m_words.Clear();
        for (int i = 0; i < words.Count; i++)
        {
            if (words[i] == null)
            {
                continue;
            }
            string word = words[i].Trim();
            if (word.Length > 0)
            {
                m_words.Add(word.ToLowerInvariant());
            }
        }
    }

    public bool HasStopWord(string text)
    {
        if (string.IsNullOrEmpty(text))
        {
            return false;
        }
        string lower = text.ToLowerInvariant();
        for (int i = 0; i < m_words.Count; i++)
        {
            if (lower.Contains(m_words[i]))
            {
                return true;
            }
        }
        return false;
    }
}
