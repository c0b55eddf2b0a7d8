/*
 * Describes a gift bag's UI row. GetCost looks up the purchase record named by purchase_id and
 * returns its price, or 0 when no record exists. The position getters turn "x;y" strings into
 * two-element int arrays.
 */
using UnityEngine;
using CodeTitans.JSon;

public class ConfigGiftBagUIData : ConfigBase
{
	public int id;
	public int content_type;
	public int purchase_id;
	public int[] item;
	public string price;
	public string gift_name;
	public string tip1_list;
    public string tip1_tr;
	public string character_list;
    public string character_tr;
    public string tip2_tr;
	public string tip2_list;
    public string tip3_tr;
	public string tip3_list;
	public int free_flag;
    public int box_flag;
	public int bg_flag;
	public int cost_type;
	public int mainwindow_show;
	public int mainwindow_show_order;
	public string mainwindow_show_icon;

    public int GetCost()
    {
        // The cost comes from the purchase config, not from this row's price string.
        ConfigPurchaseData data = ConfigPurchaseDataMgr.Get(purchase_id);
        if (null == data)
        {
            return 0;
        }

        return data.price;
    }

    #region 获取位置

    /// <summary>
    /// The other three getters parse their own fields the same way, and every call returns a new
    /// array.
    /// </summary>
    public int[] GetTipPosition1()
    {
        // Example: "120;-40" gives [120, -40], while a string without ';' gives [0, 0]. Parts
        // after the second are ignored.
        string[] strs = tip1_tr.Split(';');
        int[] ret = new int[2];
        if (strs.Length >= 2)
        {
            ret[0] = int.Parse(strs[0]);
            ret[1] = int.Parse(strs[1]);
        }
        return ret;
    }

    public int[] GetCharacterPosition()
    {
        string[] strs = character_tr.Split(';');
        int[] ret = new int[2];
        if (strs.Length >= 2)
        {
            ret[0] = int.Parse(strs[0]);
            ret[1] = int.Parse(strs[1]);
        }
        return ret;
    }

    public int[] GetTipPosition2()
    {
        string[] strs = tip2_tr.Split(';');
        int[] ret = new int[2];
        if (strs.Length >= 2)
        {
            ret[0] = int.Parse(strs[0]);
            ret[1] = int.Parse(strs[1]);
        }
        return ret;
    }

    public int[] GetTipPosition3()
    {
        string[] strs = tip3_tr.Split(';');
        int[] ret = new int[2];
        if (strs.Length >= 2)
        {
            ret[0] = int.Parse(strs[0]);
            ret[1] = int.Parse(strs[1]);
        }
        return ret;
    }

    #endregion
}
