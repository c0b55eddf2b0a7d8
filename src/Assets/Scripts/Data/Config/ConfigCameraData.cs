/*
 * Holds camera config rows, turns their pos and lookat strings into four-slot Vector3 arrays, and
 * caches the rows by id in a static dictionary. The manager's Load calls Init on each row before
 * Add, so pos_v3s and lookat_v3s are already filled when Get, Get(name) or Loop hands a row out.
 * Bit 0x0001 of motion marks pos as a Bezier path and bit 0x0002 does the same for lookat. Without
 * its bit, a field holds one point in slot 0 and zeros after it.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Globalization;

public class ConfigCameraData : ConfigBase
{
    public int id;
    public string name;
    public int type;
    public float transition;
    public int fov;
    public int motion;
    public float duration;
    public string pos;
    public string lookat;

    public Vector3[] pos_v3s = new Vector3[4];
    public Vector3[] lookat_v3s = new Vector3[4];

    public void Init()
    {
        ParsePos();
        ParseLookat();
    }

    /// <summary>
    /// Parses an "x,y,z" string with the invariant culture, so "1.5" reads the same under any
    /// device locale. It needs at least three comma parts and ignores any part after the third.
    /// </summary>
    Vector3 ParseVector(string str)
    {
        Vector3 v;
        string[] pos = str.Split(',');
        v.x = float.Parse(pos[0], CultureInfo.InvariantCulture);
        v.y = float.Parse(pos[1], CultureInfo.InvariantCulture);
        v.z = float.Parse(pos[2], CultureInfo.InvariantCulture);
        return v;
    }

    /// <summary>
    /// Expects one ";"-separated point per slot. For example, "0,1,2;3,4,5;6,7,8;9,10,11" fills all
    /// four entries. Any other count logs an error and leaves the array as it was.
    /// </summary>
    void ParseBezier(string str, Vector3[] vectors)
    {
        string[] bezier = str.Split(';');
        if (bezier.Length != vectors.Length)
        {
            Logger.Error("Invalid field '{0}', id is {1}", str, id);
            return;
        }

        for (int i = 0; i < bezier.Length; ++i)
        {
            vectors[i] = ParseVector(bezier[i]);
        }
    }

    void ParsePos()
    {
        if (string.IsNullOrEmpty(pos))
        {
            for (int i = 0; i < pos_v3s.Length; ++i)
            {
                pos_v3s[i] = Vector3.zero;
            }
            return;
        }
        // Example: motion 3 makes both pos and lookat Bezier paths, while motion 2 makes only
        // lookat one and leaves pos as a single point.
        if (0 != (motion & 0x0001))
        {
            ParseBezier(pos, pos_v3s);
        }
        else
        {
            pos_v3s[0] = ParseVector(pos);
            for (int i = 1; i < pos_v3s.Length; ++i)
            {
                pos_v3s[i] = Vector3.zero;
            }
        }
    }

    void ParseLookat()
    {
        if (string.IsNullOrEmpty(lookat))
        {
            for (int i = 0; i < lookat_v3s.Length; ++i)
            {
                lookat_v3s[i] = Vector3.zero;
            }
            return;
        }
        if (0 != (motion & 0x0002))
        {
            ParseBezier(lookat, lookat_v3s);
        }
        else
        {
            lookat_v3s[0] = ParseVector(lookat);
            for (int i = 1; i < lookat_v3s.Length; ++i)
            {
                lookat_v3s[i] = Vector3.zero;
            }
        }
    }
}

public class ConfigCameraDataMgr
{
    static Dictionary<int, ConfigCameraData> _cameraDataDict = null;
    public static void Add(ConfigCameraData data)
    {
        if (null == _cameraDataDict)
        {
            _cameraDataDict = new Dictionary<int, ConfigCameraData>();
        }

        // A duplicate id replaces the earlier row.
        if (_cameraDataDict.ContainsKey(data.id))
        {
            _cameraDataDict[data.id] = data;
        }
        else
        {
            _cameraDataDict.Add(data.id, data);
        }
    }

    public static ConfigCameraData Get(int id)
    {
        if (null == _cameraDataDict)
        {
            Load();
        }

        if (_cameraDataDict.ContainsKey(id))
        {
            return _cameraDataDict[id];
        }

        return null;
    }

    /// <summary>
    /// Scans linearly through Loop and returns the first row whose name matches in enumeration
    /// order, or null when none does.
    /// </summary>
    public static ConfigCameraData Get(string name)
    {
        ConfigCameraData cameraData = null;

        Loop((ConfigCameraData ccd) => {
            if (ccd.name == name)
            {
                cameraData = ccd;
                return true;
            }
            return false;
        });

        return cameraData;
    }

    public static void Loop(System.Predicate<ConfigCameraData> func)
    {
        if (null == _cameraDataDict)
        {
            Load();
        }

        foreach (KeyValuePair<int, ConfigCameraData> kvp in _cameraDataDict)
        {
            if (func(kvp.Value))
            {
                break;
            }
        }
    }

    public static void Load()
    {
        if (null == _cameraDataDict)
        {
            ConfigCameraData[] configs = Singleton<ConfigManager>.Instance.GetAllConfig<ConfigCameraData>();
            if (null != configs && configs.Length > 0)
            {
                for (int i = 0; i < configs.Length; i++)
                {
                    configs[i].Init();
                    Add(configs[i]);
                }
            }
            else
            {
                Logger.Debug("相机数据为null");
            }
        }
    }
}
