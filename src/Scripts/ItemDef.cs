/*
 * Applies consumable items. Each Use overload resolves a config record and can spend one unit from
 * the player's stock before adding the record's buffs to the player. SubTypes numbering restarts
 * at 1 for several groups, so a sub-type number is only looked up together with a Types value.
 */
using UnityEngine;

public class ItemDef
{
	public enum Types
	{
		InitProp = 1,
		SceneProp,
		Obstacle,
		Trigger,
		Debris,
		Assets,
		VipCards,
	}

	public enum SubTypes
	{
		DoubleScore = 0x1,
		HpExtra,
		EnergyFill,
		CoinConv = 0x1,
		LotusConv = 0x2,
		Magnet = 0x3,
		Propeller = 0x4,
		SkillDrug = 0x5,
		GoldCoin = 0xb,
		GoldCoinBig,
		Lotus,
		LotusBig,
		TiLi,
		TiLiBig,
		Frog,
		GoldCoinBox,
		Role1 = 0x1f,
		Role2,
		Role3,
		Role4,
		Role5,
		Role6,
		Role7,
		Gift1,
		Gift2,
		Gif1,
		Gif4 = Gif1 + 3,
		Speedup = 0x1,
		BossPortal,
		RewardPortal,
		BossAttack,
		RoleDebris = 0x1,
	}

	/// <summary>
	/// Returns false only when deduction is requested and the stock is zero or less. The unit is
	/// deducted before buffs are applied, and true is returned even when addBuff skips the buffs.
	/// </summary>
	public static bool Use(ConfigItemData cid, bool checkDeduct = true, bool addBuff = true)
	{
		if (checkDeduct)
		{
			if (GameData.GetItemNum(cid.id) <= 0)
			{
				return false;
			}

			GameData.AddItem(cid.id, -1);
		}

		if (addBuff)
		{
			for (int i = 0; i < cid.buffs.Length; i++)
			{
				Player.Instance.AddBuff(cid.buffs[i]);
			}
		}

		return true;
	}

	public static bool Use(int itemId, bool checkDeduct = true, bool addBuff = true)
	{
		return Use(ConfigItemDataMgr.Get(itemId), checkDeduct, addBuff);
	}

	public static bool Use(Types type, SubTypes subType, bool checkDeduct = true, bool addBuff = true)
	{
		return Use(ConfigItemDataMgr.Get(type, subType), checkDeduct, addBuff);
	}

	public static int RoleTypeToId(SubTypes subType)
	{
		// Role1 is 0x1f (31) and Role2..Role7 follow as 32..37, so this range check rejects every
		// other sub-type; for example, Role3 maps to 10003.
		if (subType < SubTypes.Role1 || subType > SubTypes.Role7)
		{
			return 0;
		}

		switch (subType)
		{
			case SubTypes.Role1:
				return 10001;
			case SubTypes.Role2:
				return 10002;
			case SubTypes.Role3:
				return 10003;
			case SubTypes.Role4:
				return 10004;
			case SubTypes.Role5:
				return 10005;
			case SubTypes.Role6:
				return 10006;
			case SubTypes.Role7:
				return 10007;
			default:
				return 0;
		}
	}
}
