using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

namespace Data
{
    /// <summary>
    /// 存档: 每个键的数据以 JSON 文本存于 PlayerPrefs
    /// </summary>
    public static class DataMgr
    {
        private static readonly JsonSerializerOptions s_options = new JsonSerializerOptions { IncludeFields = true, IgnoreReadOnlyProperties = true };

        // 取出的单个对象, 调用者直接改字段, 由 Save 写回
        private static Dictionary<string, object> s_datas = new Dictionary<string, object>();
        private static bool s_dirty;

        public static T GetData<T>(string key) where T : new()
        {
            string json = PlayerPrefs.GetString(key);
            T data = string.IsNullOrEmpty(json) ? new T() : JsonSerializer.Deserialize<T>(json, s_options);
            s_datas[key] = data;
            return data;
        }

        public static List<T> GetDatas<T>(string key)
        {
            string json = PlayerPrefs.GetString(key);
            return string.IsNullOrEmpty(json) ? new List<T>() : JsonSerializer.Deserialize<List<T>>(json, s_options);
        }

        public static void SetDatas<T>(string key, List<T> list)
        {
            PlayerPrefs.SetString(key, JsonSerializer.Serialize(list, s_options));
            s_dirty = true;
            Save();
        }

        // 写回改过的单个对象 (每帧及暂停/退出时调用)
        public static void Save()
        {
            foreach (KeyValuePair<string, object> pair in s_datas) {
                string json = JsonSerializer.Serialize(pair.Value, pair.Value.GetType(), s_options);
                if (json != PlayerPrefs.GetString(pair.Key)) {
                    PlayerPrefs.SetString(pair.Key, json);
                    s_dirty = true;
                }
            }
            if (s_dirty) {
                PlayerPrefs.Save();
                s_dirty = false;
            }
        }
    }
}
