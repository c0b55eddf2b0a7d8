using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using CodeTitans.JSon;
using UnityEngine;

/// <summary>
/// 配置表管理: StreamingAssets/config/类名.json, 按字段名反射赋值
/// </summary>
public class ConfigManager : Singleton<ConfigManager>
{
    private Dictionary<Type, Array> _tables = new Dictionary<Type, Array>();

    public T[] GetAllConfig<T>() where T : ConfigBase, new()
    {
        return (T[])GetTable(typeof(T));
    }

    // 启动时加载全部配置表
    public void LoadAll()
    {
        foreach (Type type in typeof(ConfigBase).Assembly.GetTypes())
        {
            if (type.IsSubclassOf(typeof(ConfigBase)) && !type.IsAbstract)
            {
                GetTable(type);
            }
        }
    }

    private Array GetTable(Type type)
    {
        Array table;
        if (_tables.TryGetValue(type, out table))
        {
            return table;
        }

        string path = Application.streamingAssetsPath + "/config/" + type.Name + ".json";
        try
        {
            IJSonObject rows = new JSonReader().ReadAsJSonObject(File.ReadAllText(path));
            table = Array.CreateInstance(type, rows.Count);
            FieldInfo[] fields = type.GetFields(BindingFlags.Public | BindingFlags.Instance);
            for (int i = 0; i < rows.Count; ++i)
            {
                object record = Activator.CreateInstance(type);
                IJSonObject row = rows[i];
                foreach (FieldInfo field in fields)
                {
                    if (row.Contains(field.Name))
                    {
                        field.SetValue(record, ReadValue(field.FieldType, row[field.Name]));
                    }
                }
                table.SetValue(record, i);
            }
        }
        catch (Exception e)
        {
            Logger.Error("配置表{0}加载失败: {1}", type.Name, e.Message);
            return null;
        }

        _tables[type] = table;
        return table;
    }

    private static object ReadValue(Type type, IJSonObject value)
    {
        if (type == typeof(int)) return value.Int32Value;
        if (type == typeof(float)) return value.SingleValue;
        if (type == typeof(string)) return value.IsNull ? null : value.StringValue;
        if (type.IsArray && value.IsArray)
        {
            Type elementType = type.GetElementType();
            Array array = Array.CreateInstance(elementType, value.Count);
            for (int i = 0; i < value.Count; ++i)
            {
                array.SetValue(ReadValue(elementType, value[i]), i);
            }
            return array;
        }
        throw new NotSupportedException(type.Name);
    }
}
