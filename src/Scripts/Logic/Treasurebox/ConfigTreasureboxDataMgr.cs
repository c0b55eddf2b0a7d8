/*
 * Picks treasure boxes at random in stages that share static lists. GetAllTreasureBoxDatas filters
 * loaded rows by mode, conditionNum and player data into _treasureBoxList. GetFinalBoxList takes
 * one pick per item type, weighted by weight_1, then shuffles the picks into finalBoxlist and
 * clears _treasureBoxList so the next round filters again. GetDataByIndex draws from finalBoxlist
 * by weight_2, and RemoveData removes entries from it, so both need GetFinalBoxList called first.
 */
using System.Collections.Generic;
using System;
using System.Security.Cryptography;

public class ConfigTreasureboxDataMgr
{
	static Dictionary<int, ConfigTreasureboxData>	_treasureBoxDataDict;


	#region 增删改查
	public static void Add(ConfigTreasureboxData data)
	{
		if (null == _treasureBoxDataDict)
		{
			_treasureBoxDataDict = new Dictionary<int, ConfigTreasureboxData>();
		}

		if (_treasureBoxDataDict.ContainsKey(data.id))
		{
			_treasureBoxDataDict[data.id] = data;
		}
		else
		{
			_treasureBoxDataDict.Add(data.id, data);
		}
	}

	public static ConfigTreasureboxData Get(int id)
	{	
		if (_treasureBoxDataDict == null)
		{
			Load();
		}

		if (_treasureBoxDataDict.ContainsKey(id))
		{
			return _treasureBoxDataDict[id];
		}
		else
		{
			return null;
		}
	}

	static List<ConfigTreasureboxData> _treasureBoxList = new List<ConfigTreasureboxData>();
	public static void GetAllTreasureBoxDatas(int conditionNum)
	{
		if (_treasureBoxDataDict == null)
		{
			Load();
		}

		_treasureBoxList.Clear ();

		List<ConfigTreasureboxData> list = new List<ConfigTreasureboxData> (_treasureBoxDataDict.Values);

		for (int i = 0; i < list.Count; i++)
		{
			
			// Types 1 and 2 keep a row only in task or infinite mode respectively and only if
			// conditionNum >= condition: condition 5 with conditionNum 4 drops it.
			if (list [i].condition_type == 1 )
			{
				if(Module<KupaoModeMgr>.Instance.taskMode)
				{
					if(conditionNum >= list [i].condition)
					{
						_treasureBoxList.Add (list [i]);
					}
					else
					{
						continue;
					}
								   
				}
			}
			else if(list [i].condition_type == 2)
			{
				if(Module<KupaoModeMgr>.Instance.infiniteMode)
				{
					if(conditionNum >= list [i].condition)
					{
						_treasureBoxList.Add (list [i]);
					}
					else
					{
						continue;
					}
				}
			}
			else if(list [i].condition_type == 3)
			{
				// Type 3 keeps the row only while GameData.HasPlayer(condition) is false; any
				// other condition_type is always kept.
				if(!GameData.HasPlayer(list [i].condition))
				{
					_treasureBoxList.Add (list [i]);
				}
				else
				{
					continue;
				}
			}
			else
			{
				_treasureBoxList.Add (list [i]);
			}
		}
	}	

	public static bool HasTypeFourBox(int conditionNum)
	{
		bool typeBox = false;
		// Filters only when the list is empty; otherwise the existing list is reused and
		// conditionNum is ignored.
		if (_treasureBoxList.Count <= 0)
		{
			GetAllTreasureBoxDatas(conditionNum);
		}
		for (int i = 0; i < _treasureBoxList.Count; i++) 
		{
			if(_treasureBoxList [i].item_type == 4)
			{
				typeBox = true;
				break;
			}
		}

		return typeBox;
	}

	public static void RemoveData(ConfigTreasureboxData data)
	{
		if (_treasureBoxDataDict == null)
		{
			Load();
		}
		
		// Acts only on finalBoxlist: once an entry with data's id is found, data itself is passed
		// to Remove and the loop stops.
		if (finalBoxlist == null || finalBoxlist.Count <= 0)
		{
			return;
		}

		for (int i = 0; i < finalBoxlist.Count; i++) 
		{
			if (data.id == finalBoxlist[i].id)
			{
				finalBoxlist.Remove(data);
				break;
			}
		}
	}
	
	public static List<ConfigTreasureboxData> GetTreasureBoxByType(int item_type, int count, int conditionNum)
	{
		Logger.Debug ("conditionNum = " + conditionNum);
		// Filters again when the list holds count rows or fewer, or when count is not positive;
		// otherwise the earlier result is reused even for a different conditionNum.
		if (_treasureBoxList == null || _treasureBoxList.Count <= count || count <= 0)
		{
			GetAllTreasureBoxDatas(conditionNum);
		}

		List<ConfigTreasureboxData> boxDatas = new List<ConfigTreasureboxData>();
		for (int i = 0; i < _treasureBoxList.Count; i++)
		{
			if (item_type == 1 && _treasureBoxList[i].item_type == item_type)
			{
				boxDatas.Add(_treasureBoxList[i]);
			}
			else if (item_type == 2 && _treasureBoxList[i].item_type == item_type)
			{
				boxDatas.Add(_treasureBoxList[i]);
			}
			else if (item_type == 3 && _treasureBoxList[i].item_type == 3)
			{
				// Types 3 and 4 exclude each other: type-3 rows are offered only when no type-4
				// row passed the filter.
				if (HasTypeFourBox(conditionNum))
				{
					continue;
				}
				boxDatas.Add(_treasureBoxList[i]);
			}
			else if (item_type == 4 && _treasureBoxList[i].item_type == 4)
			{
				if (!HasTypeFourBox(conditionNum))
				{
					continue;
				}
				boxDatas.Add(_treasureBoxList[i]);
			}
		}

		int sum = 0;
		for (int i = 0; i < boxDatas.Count; i++) 
		{
			Logger.Debug ("boxDatas["+i+"] id == " + boxDatas[i].id + " weight_1 = " + boxDatas[i].weight_1);
			sum += boxDatas [i].weight_1+1;

		}
		
		System.Random rd = new System.Random (GetRandomSeed ());
		List<KeyValuePair<int, int>> AllWeights = new List<KeyValuePair<int, int>>();
		for (int i = 0; i < boxDatas.Count; i++) 
		{
			// Score is weight_1+1 plus a random value below the weight sum; weights 0 and 9 give
			// sum 11 and scores 1+r and 10+r' with r and r' in 0..10, so the heavier row usually
			// ranks first.
			int rdValue = boxDatas[i].weight_1+1 + rd.Next (0, sum);
			AllWeights.Add(new KeyValuePair<int, int>(i,rdValue));
		}
		
		AllWeights.Sort(delegate(KeyValuePair<int, int> kvp1, KeyValuePair<int, int> kvp2)
           	 {
				return kvp2.Value - kvp1.Value;
            });
		
		List<ConfigTreasureboxData> finalDatas = new List<ConfigTreasureboxData>();
		// Keeps at most count top-scoring rows, fewer when too few matched, and none when count is
		// 0 or below.
		for (int i = 0; i < count && i < AllWeights.Count; i++)
		{
			finalDatas.Add(boxDatas [AllWeights[i].Key]);
		}
		
		return finalDatas;
	}

	public static ConfigTreasureboxData GetDataByIndex()
	{
		// Stays null until GetFinalBoxList has filled the list, or after RemoveData has emptied
		// it.
		if (finalBoxlist == null || finalBoxlist.Count <=0 )
		{
			return null;
		}

		int sum = 0;
		for (int i = 0; i < finalBoxlist.Count; i++) 
		{
			sum += finalBoxlist [i].weight_2+1;
		}
		
		System.Random rd = new System.Random (GetRandomSeed ());
		List<KeyValuePair<int, int>> AllWeights = new List<KeyValuePair<int, int>>();
		for (int i = 0; i < finalBoxlist.Count; i++) 
		{
			// Same scoring as GetTreasureBoxByType but using weight_2; only the top entry is
			// returned.
			int rdValue = finalBoxlist [i].weight_2 + 1 + rd.Next(0, sum);
			
			AllWeights.Add(new KeyValuePair<int, int>(i,rdValue));
		}
		
		AllWeights.Sort(delegate(KeyValuePair<int, int> kvp1, KeyValuePair<int, int> kvp2)
           	 {
				return kvp2.Value - kvp1.Value;
            });
		
		return finalBoxlist [AllWeights [0].Key];
	}

	private static int GetRandomSeed()
	{
		// Seeds System.Random from four cryptographically random bytes read as an int, so seeds do
		// not follow the clock.
		byte[] bytes =new byte[4];
		RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider();
		rng.GetBytes(bytes);
		rng.Dispose();
		return BitConverter.ToInt32(bytes, 0);
	}
	
	static List<ConfigTreasureboxData> finalBoxlist = new List<ConfigTreasureboxData>();
	public static List<ConfigTreasureboxData> GetFinalBoxList(int conditionNum)
	{
		finalBoxlist.Clear ();
		// Loops over item types 1 to 4 but uses only three: type 3 is skipped when a type-4 box
		// passed the filter, and type 4 is skipped otherwise.
		for (int i = 1; i < 5; i++)	
		{
			if (HasTypeFourBox(conditionNum))
			{
				if(i == 3)
				{
					continue;
				}
			}
			else
			{
				if(i == 4)
				{
					continue;
				}
			}
			
			List<ConfigTreasureboxData> dataList = GetTreasureBoxByType (i, 1, conditionNum);

			if (dataList != null && dataList.Count > 0)
			{
				finalBoxlist.Add(dataList [0]);
			}
		}
		
		finalBoxlist = RandomSortList<ConfigTreasureboxData> (finalBoxlist);
		// Clearing here makes the next round filter again with its own conditionNum.
		_treasureBoxList.Clear ();
		return finalBoxlist;
	}
	
	public static List<T> RandomSortList<T>(List<T> ListT)
	{  
  		System.Random random = new System.Random();  
  		List<T> newList = new List<T>();  
        foreach (T item in ListT)
		{
			// Inserting each item at a random index from 0 to the current length builds a shuffled
			// copy and leaves the input list unchanged.
			newList.Insert(random.Next(newList.Count + 1), item); 
		}
        return newList;
	}
	#endregion
	
	#region 加载内存
	public static void Load()
	{
		if (null == _treasureBoxDataDict)
		{						
			ConfigTreasureboxData[]	configs = Singleton<ConfigManager>.Instance.GetAllConfig<ConfigTreasureboxData>();			
			
			if (null != configs && configs.Length > 0)
			{
				for (int i = 0; i < configs.Length; ++i)
				{
					Add(configs[i]);
				}
			}
			else
			{
				Logger.Debug("宝箱信息配置表数据为null。");
			}
		}
	}
	#endregion
}
