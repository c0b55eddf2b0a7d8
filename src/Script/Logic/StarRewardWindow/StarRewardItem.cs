/*
 * Fills one cloned reward item from ItemData by finding its child widgets by name. Icon and name
 * come from the item config, or, when the id is a player instead, from the player config with the
 * ItemBG texture shown. The count is always written. Destroy removes the GameObject through
 * Utils.SafeDestroy by reference.
 */
using UnityEngine;

public class StarRewardItem
{
    public GameObject mGO;
    UISprite icon;
    UILabel lbName;
    UILabel lbNum;
    ItemData m_data;
    UITexture itemBG;
    UISprite petInfor;
    public StarRewardItem(GameObject go, ItemData data)
    {
        mGO = go;
        m_data = data;
        icon = mGO.transform.Find("icon").GetComponent<UISprite>();
        lbName = mGO.transform.Find("name").GetComponent<UILabel>();
        lbNum = mGO.transform.Find("num").GetComponent<UILabel>();
        itemBG = mGO.transform.Find("ItemBG").GetComponent<UITexture>();
        petInfor = mGO.transform.Find("PetInfor").GetComponent<UISprite>();
        Init();
    }

    void Init()
    {
        itemBG.gameObject.SetActive(false);
        petInfor.gameObject.SetActive(false);
        // Item rows take priority; player ids are checked only when no item row exists, and if
        // neither matches, the icon and name keep the template's values.
        var itemData = ConfigItemDataMgr.Get(m_data.id);

        if (itemData != null)
        {
            icon.spriteName = itemData.icon;
            lbName.text = itemData.name;
        }
        else if (ConfigPlayerDataMgr.IsPlayer(m_data.id))
        {
            ConfigPlayerData player = ConfigPlayerDataMgr.Get(m_data.id);
            icon.spriteName = player.icon;
            lbName.text = player.name;
            itemBG.gameObject.SetActive(true);
        }
        lbNum.text = m_data.num.ToString();
    }

    public void Destroy()
    {
        Utils.SafeDestroy(ref mGO);
    }
}
