/*
 * Stores piece rows (group, scheme array and model) in a static dictionary keyed by id, loaded
 * from ConfigManager the first time Get finds it null. Add is the only place the dictionary is
 * created, and it keeps the last row for a duplicate id.
 */
using UnityEngine;
using System.Collections.Generic;

public class ConfigPieceData : ConfigBase
{  
    public int id;
    public int group;
    public int[] scheme;
    public string model;
}

public static class ConfigPieceDataMgr
{  
    private static Dictionary<int, ConfigPieceData> _pieceDataDict = null;

    public static void Add(ConfigPieceData data)
    {
        if (_pieceDataDict == null)
            _pieceDataDict = new Dictionary<int, ConfigPieceData>();

        if (_pieceDataDict.ContainsKey(data.id))
        {
            _pieceDataDict[data.id] = data;
        }
        else
        {
            _pieceDataDict.Add(data.id, data);
        }
    }

    public static ConfigPieceData Get(int id)
    {
        if (_pieceDataDict == null)
            Load();

        // Unknown ids return null rather than throwing, so callers must check the result.
        if (_pieceDataDict.ContainsKey(id))
            return _pieceDataDict[id];

        return null;
    }

    public static void Load()
    {
        if (_pieceDataDict == null)
        {
            ConfigPieceData[] pieceDatas = Singleton<ConfigManager>.Instance.GetAllConfig<ConfigPieceData>();
            if (pieceDatas != null && pieceDatas.Length > 0)
            {
                for (int i = 0; i < pieceDatas.Length; ++i)
                {
                    Add(pieceDatas[i]);
                }
            }
            else
            {
                Logger.Debug("Piece列表数据为null。");
            }
        }
    }
}
