// Stand-in for CodeTitans.JSon (JSON reader library): parsing handed on to System.Text.Json.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json;

namespace CodeTitans.JSon
{
    public interface IJSonObject
    {
        IJSonObject this[string name] { get; }
        IJSonObject this[int index] { get; }
        bool Contains(string name);
        int Count { get; }
        int Int32Value { get; }
        float SingleValue { get; }
        string StringValue { get; }
        bool IsArray { get; }
        bool IsNull { get; }
    }

    public class JSonReader
    {
        static readonly JsonDocumentOptions s_options = new JsonDocumentOptions
        {
            AllowTrailingCommas = true,
            CommentHandling = JsonCommentHandling.Skip,
        };

        public IJSonObject ReadAsJSonObject(string input)
        {
            // 文档不释放: 元素一直引用它
            return new JSonElement(JsonDocument.Parse(input, s_options).RootElement);
        }
    }

    sealed class JSonElement : IJSonObject
    {
        readonly JsonElement m_e;

        public JSonElement(JsonElement e)
        {
            m_e = e;
        }

        public IJSonObject this[string name]
        {
            get
            {
                JsonElement v;
                if (m_e.ValueKind != JsonValueKind.Object || !m_e.TryGetProperty(name, out v))
                    throw new KeyNotFoundException("JSON key not found: " + name);
                return new JSonElement(v);
            }
        }

        public IJSonObject this[int index]
        {
            get
            {
                if (m_e.ValueKind != JsonValueKind.Array) throw new InvalidOperationException("JSON value is not an array");
                return new JSonElement(m_e[index]);
            }
        }

        public bool Contains(string name)
        {
            JsonElement v;
            return m_e.ValueKind == JsonValueKind.Object && m_e.TryGetProperty(name, out v);
        }

        public int Count
        {
            get
            {
                if (m_e.ValueKind == JsonValueKind.Array) return m_e.GetArrayLength();
                if (m_e.ValueKind != JsonValueKind.Object) return 0;
                int n = 0;
                foreach (JsonProperty p in m_e.EnumerateObject()) n++;
                return n;
            }
        }

        public bool IsArray { get { return m_e.ValueKind == JsonValueKind.Array; } }
        public bool IsNull { get { return m_e.ValueKind == JsonValueKind.Null; } }

        // 数字和数字字符串都可按整数读
        public int Int32Value
        {
            get
            {
                int i;
                switch (m_e.ValueKind)
                {
                    case JsonValueKind.Number:
                        return m_e.TryGetInt32(out i) ? i : (int)m_e.GetDouble();
                    case JsonValueKind.String:
                        string s = m_e.GetString();
                        return int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out i)
                            ? i : (int)double.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture);
                    case JsonValueKind.True: return 1;
                    case JsonValueKind.False: return 0;
                    case JsonValueKind.Null: return 0;
                }
                throw new FormatException("JSON value is not a number: " + m_e.GetRawText());
            }
        }

        public float SingleValue
        {
            get
            {
                switch (m_e.ValueKind)
                {
                    case JsonValueKind.Number: return (float)m_e.GetDouble();
                    case JsonValueKind.String: return float.Parse(m_e.GetString(), NumberStyles.Float, CultureInfo.InvariantCulture);
                    case JsonValueKind.True: return 1f;
                    case JsonValueKind.False: return 0f;
                    case JsonValueKind.Null: return 0f;
                }
                throw new FormatException("JSON value is not a number: " + m_e.GetRawText());
            }
        }

        public override string ToString()
        {
            return StringValue;
        }

        // 数字给出不随区域变化的文本
        public string StringValue
        {
            get
            {
                switch (m_e.ValueKind)
                {
                    case JsonValueKind.String: return m_e.GetString();
                    case JsonValueKind.Number:
                        long l;
                        return m_e.TryGetInt64(out l) ? l.ToString(CultureInfo.InvariantCulture) : m_e.GetDouble().ToString(CultureInfo.InvariantCulture);
                    case JsonValueKind.True: return "true";
                    case JsonValueKind.False: return "false";
                    case JsonValueKind.Null: return null;
                }
                return m_e.GetRawText();
            }
        }
    }
}
