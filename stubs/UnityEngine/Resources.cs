// Stand-in for UnityEngine (Unity 4 engine API): Resources (blank placeholder assets) and WWW over local files.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> s_cache = new Dictionary<string, Object>();

        public static Object Load(string path) { return Load(path, typeof(GameObject)); }

        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        // 没有真实资源: 返回以路径末段命名的空白占位资源 (每个路径一个)
        public static Object Load(string path, Type type)
        {
            bool component = typeof(Component).IsAssignableFrom(type);
            bool wantGo = component || type == typeof(GameObject) || type == typeof(Object);
            string key = (wantGo ? "GameObject" : type.FullName) + ":" + path;
            Object asset;
            if (!s_cache.TryGetValue(key, out asset) || asset == null)
            {
                string name = path.Substring(path.LastIndexOf('/') + 1);
                if (wantGo)
                {
                    GameObject go = new GameObject(name, false);
                    go.m_asset = true;
                    go.m_placeholder = true;
                    string view = Path.Combine(Application.dataPath, "Resources", path + ".json");
                    if (File.Exists(view)) Dress(go, view);
                    asset = go;
                }
                else
                {
                    asset = (Object)Activator.CreateInstance(type, true);
                    asset.name = name;
                }
                s_cache[key] = asset;
            }
            if (component) return ((GameObject)asset).GetComponent(type);
            return asset;
        }

        // 预制体的最简描述 (Resources/<path>.json): 子节点路径 -> 它带的组件, 类型名或 {"type": 类型名, 字段: 值}
        // ("UnityEngine.Transform" 写节点自身的字段, 如 "localPosition": [x, y, z]);
        // "#complete": 子节点已全部写明的节点路径 (其下找不到的名字返回 null)
        static void Dress(GameObject go, string file)
        {
            using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file)))
            {
                foreach (JsonProperty node in doc.RootElement.EnumerateObject())
                {
                    if (node.Name == "#complete") continue;
                    GameObject target = node.Name == "" ? go : go.transform.Find(node.Name).gameObject;
                    foreach (JsonElement c in node.Value.EnumerateArray())
                    {
                        bool plain = c.ValueKind == JsonValueKind.String;
                        Type type = FindType(plain ? c.GetString() : c.GetProperty("type").GetString());
                        Component component = type == typeof(Transform) ? target.transform : target.AddComponent(type);
                        if (plain) continue;
                        foreach (JsonProperty f in c.EnumerateObject())
                        {
                            if (f.Name == "type") continue;
                            FieldInfo field = component.GetType().GetField(f.Name);
                            PropertyInfo property = field == null ? component.GetType().GetProperty(f.Name) : null;
                            Type t = field != null ? field.FieldType : property.PropertyType;
                            object value = Value(f.Value, t, target);
                            if (field != null) field.SetValue(component, value);
                            else property.SetValue(component, value);
                        }
                    }
                }
                JsonElement complete;
                if (doc.RootElement.TryGetProperty("#complete", out complete))
                    foreach (JsonElement path in complete.EnumerateArray())
                        go.transform.Find(path.GetString()).gameObject.m_complete = true;
            }
        }

        static Type FindType(string name)
        {
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type t = assembly.GetType(name);
                if (t != null) return t;
            }
            throw new ArgumentException("unknown component type " + name);
        }

        // 字段值; 引用 (GameObject 或组件) 写成从组件所在节点起的子节点路径 ("" 为自身), 数组写成 JSON 数组
        static object Value(JsonElement v, Type t, GameObject owner)
        {
            if (t.IsArray)
            {
                Array a = Array.CreateInstance(t.GetElementType(), v.GetArrayLength());
                for (int i = 0; i < a.Length; i++) a.SetValue(Value(v[i], t.GetElementType(), owner), i);
                return a;
            }
            if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t))
            {
                GameObject go = v.GetString() == "" ? owner : owner.transform.Find(v.GetString()).gameObject;
                return t == typeof(GameObject) ? go : (object)go.GetComponent(t);
            }
            if (t == typeof(Vector3)) return new Vector3(v[0].GetSingle(), v[1].GetSingle(), v[2].GetSingle());
            return t == typeof(string) ? v.GetString() : Convert.ChangeType(v.ToString(), t, System.Globalization.CultureInfo.InvariantCulture);
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            AsyncOperation op = new AsyncOperation();
            op.m_isDone = true;
            return op;
        }

        public static void UnloadAsset(Object assetToUnload) { }
    }

    public sealed class WWW : IDisposable
    {
        readonly string m_url;
        string m_error;
        Texture2D m_texture;

        // 只支持本机文件 (file:// 或普通路径), 立即打开
        public WWW(string url)
        {
            m_url = url;
            string path = url;
            if (path.StartsWith("file://")) path = path.Substring("file://".Length);
            try
            {
                if (path.Contains("://")) m_error = "unsupported URL: " + url;
                else using (File.OpenRead(path)) { }
            }
            catch (Exception e)
            {
                m_error = "Couldn't open file " + path + ": " + e.Message;
            }
        }

        public bool isDone { get { return true; } }
        public string error { get { return m_error; } }

        public Texture2D texture
        {
            get
            {
                if (m_texture == null)
                {
                    m_texture = new Texture2D();
                    m_texture.name = Path.GetFileNameWithoutExtension(m_url);
                }
                return m_texture;
            }
        }

        public void Dispose() { }
    }
}
