/*
 * Shows the stats of one player character and runs its level-up, max-level-up and unlock
 * purchases. The constructor subscribes to GameAction.switchPlayerAction, which sets the static
 * playerId. OnStart binds the widgets and click handlers, and Reflesh fills them from the level,
 * item and skill config. The click handlers either spend gold or diamonds directly or start an SDK
 * purchase through PluginRequest.Purchase, after tagging PluginResponse.purchaseAction. The static
 * Refresh methods then grant the bought items and apply the level change, using the shared static
 * playerId and curPurchase and ConfigPurchaseDataMgr.CurPurchaseData. OnStart must run before
 * Reflesh or OnActive, because those read the bound fields.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// 角色界面
/// </summary>
public class CharacterWindow : SingletonWindow<CharacterWindow>
{
    /// <summary>
    /// The subscription happens in the constructor, not in OnStart, so playerId follows switches
    /// even before the window is first shown; OnDestroy removes it again.
    /// </summary>
    public CharacterWindow()
        : base(WindowDef.LayerType.Panel1)
    {
        GameAction.switchPlayerAction += SwitchPlayerCb;
    }
    public override string Bundle { get { return "CharacterWindow"; } }
    // 返回按钮
    private GameObject BtnReturn;
    // 当前玩家id
    private static int playerId;
    public static int CurPlayerId { get { return playerId; } }
    // 等级
    private UILabel LabLevel;
    // 名字
    private UILabel LabName;
    // 生命
    private UISlider SliCurLife;
    private UISlider SliNextLife;
    // 权杖
    private UISlider SliCurFruit;
    private UISlider SliNextFruit;
    // 描述
    private UILabel LabCurLife;
    private UILabel LabAddLife;
    private UILabel LabCurFruit;
    private UILabel LabAddFruit;
    // 升级按钮
    private GameObject BtnLevelup;
    // 最大升级按钮
    private GameObject BtnMaxLevelup;
    // 解锁按钮
    private GameObject BtnCreate;
    // 技能按钮
    private GameObject BtnTeng;
    // 徽章按钮
    private GameObject BtnSkill;
    // 技能描述
    private UILabel LabSkillDesc;
    // 技能图标
    private UISprite TexSkill;
    // 星星
    private GameObject Star;
    private UILabel LabItemDes;
    /// <summary>
    /// The underscore labels repeat the current life and fruit values. Reflesh shows them only when
    /// the character is locked or at max level, and shows the plain labels otherwise.
    /// </summary>
    private UILabel _LabCurLife;
    private UILabel _LabCurFruit;
    // 碎片id
    private int suipianId;
    /// <summary>
    /// Holds the diamond top-up purchase chosen when diamonds run short. The Refresh methods grant
    /// its gift items, take the original purchase's price in diamonds, then set it back to null.
    /// </summary>
    private static ConfigPurchaseData curPurchase;

    /// <summary>
    /// Every path is relative to the window root. The two tip labels get fixed multilingual texts
    /// 24 and 26 once here, not in each Reflesh.
    /// </summary>
    protected override void OnStart()
    {
        base.OnStart();

        BtnReturn = Find("AnchorBL/BTN-return");
        LabLevel = Find<UILabel>("AnchorTL/level");
        LabName = Find<UILabel>("AnchorTL/name");
        SliCurLife = Find<UISlider>("AnchorTL/life/curSlider");
        SliNextLife = Find<UISlider>("AnchorTL/life/nextSlider");
        SliCurFruit = Find<UISlider>("AnchorTL/fruit/curSlider");
        SliNextFruit = Find<UISlider>("AnchorTL/fruit/nextSlider");
        LabCurLife = Find<UILabel>("AnchorTL/life/cur");
        LabAddLife = Find<UILabel>("AnchorTL/life/add");
        LabCurFruit = Find<UILabel>("AnchorTL/fruit/cur");
        LabAddFruit = Find<UILabel>("AnchorTL/fruit/add");
        _LabCurLife = Find<UILabel>("AnchorTL/life/_cur");
        _LabCurFruit = Find<UILabel>("AnchorTL/fruit/_cur");
        Find<UILabel>("AnchorBR/BTN-Levelup/tip").text = ConfigMultilingualDataMgr.Get(24).value;
        Find<UILabel>("AnchorBR/BTN-MaxLevelup/tip").text = ConfigMultilingualDataMgr.Get(26).value;
        BtnLevelup = Find("AnchorBR/BTN-Levelup");
        BtnMaxLevelup = Find("AnchorBR/BTN-MaxLevelup");
        BtnCreate = Find("AnchorBR/BTN-Create");
        BtnTeng = Find("AnchorTR/BTN-Teng");
        BtnSkill = Find("AnchorTR/BTN-Skill");
        LabSkillDesc = Find<UILabel>("AnchorTL/skill/desc");
        TexSkill = Find<UISprite>("AnchorTL/skill/icon");
		LabItemDes = Find<UILabel>("AnchorTL/skill/item");
        Star = Find("AnchorTL/star");

        Register(BtnReturn).onClick = OnClickReturn;
        Register(BtnLevelup).onClick = OnClickLevelup;
        Register(BtnMaxLevelup).onClick = OnClickMaxLevelup;
        // Wrapped in a lambda to match the click signature. It passes useMoney false, so the
        // unlock ways 1, 3 and 5 only show their tip, while ways 2, 4 and 6 can still spend.
        Register(BtnCreate).onClick = (go) => { OnClickCreate(false); };
        Register(BtnTeng).onClick = OnClickTeng;
        Register(BtnSkill).onClick = OnClickSkill;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        GameAction.switchPlayerAction -= SwitchPlayerCb;
    }

    /// <summary>
    /// Only stores the id. The panel keeps showing the old character until Reflesh is called.
    /// </summary>
    private void SwitchPlayerCb(int p)
    {
        playerId = p;
    }

    private void PlayerChangeCb(int id, int level)
    {
    }

    private void DungeonChangeCb()
    {
    }

    private void ItemChangeCb(int itemId, int num)
    {
    }

    private void OnClickReturn(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();
        Close();
    }

    /// <summary>
    /// Instance wrapper so the button passes the current playerId. The static OnMaxLevelup below
    /// can be called with any character id.
    /// </summary>
    public void OnClickMaxLevelup(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();
        OnMaxLevelup(playerId);
    }
    /// <summary>
    /// Returns at once when the character is already at or above max level. Otherwise it looks up
    /// the max-level-fast gift default, then the purchase id of that gift's bundle.
    /// </summary>
    public static void OnMaxLevelup(int playerId)
    {
        int level = GameData.GetPlayerLevel(playerId);
        int maxLevel = ConfigPlayerLvDataMgr.GetMaxLv(playerId);
        if (level >= maxLevel)
            return;
		GiftBagWindow.GiftDefaultData data = ConfigGiftDefaultDataMgr.GetGiftDefaultData (GiftBagWindow.GiftBagType.GiftBagType_SY_MaxLvFast);
		int purchaseId = ConfigGiftBagUIDataMgr.Get(data.BundleId).purchase_id;
		Logger.Debug("purchaseId == " + purchaseId + " ConfigGiftDefaultDataMgr.GetSdkLogicByPurchaseId(purchaseId) = " +  ConfigGiftDefaultDataMgr.GetSdkLogicByPurchaseId(purchaseId));
		ConfigPurchaseData purData = ConfigPurchaseDataMgr.Get(purchaseId);
		// With SDK logic 1 for this purchase, it skips the gift window and buys directly, tagged
		// Action_LevelUpMax so the response side knows what to apply. Otherwise the gift bag opens
		// only if CheckOpen accepts the gift data.
		if (ConfigGiftDefaultDataMgr.GetSdkLogicByPurchaseId(purchaseId) == 1)
		{
			ConfigPurchaseDataMgr.CurPurchaseData = purData;
			PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_LevelUpMax;
			PluginRequest.Instance.Purchase(purData,string.Empty);
		}
		else
		{
			if(SingletonWindow<GiftBagWindow>.Instance.CheckOpen(data))
			{
				SingletonWindow<GiftBagWindow>.Instance.Open(null);
			}
		}
    }

    /// <summary>
    /// Checks the max level, then the dungeon condition, then the gold. It levels up with gold it
    /// already holds, or otherwise offers a bound purchase or the gold shop.
    /// </summary>
    public void OnClickLevelup(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();
        
        int level = GameData.GetPlayerLevel(playerId);
        int maxLevel = ConfigPlayerLvDataMgr.GetMaxLv(playerId);
        // Above max returns silently. At exactly max, LevelupWindow is shown with 0 and 0 as the
        // from and to levels, and nothing is spent.
        if (level > maxLevel)
            return;
        if (level == maxLevel)
        {
            if (SingletonWindow<LevelupWindow>.Instance != null)
                SingletonWindow<LevelupWindow>.Instance.ShowLevelUp(playerId, 0, 0);
            return;
        }
        // The row for the current level holds the cost and the condition for going to the next
        // level. For example, the row for level 3 gives the gold needed for 3 to 4.
        ConfigPlayerLvData data = ConfigPlayerLvDataMgr.GetData(playerId, level);
        // The dungeon named by condition_levelid must already be passed. Tip 10010 gets that
        // dungeon's name as its format argument.
        if (!ConfigPlayerLvDataMgr.hasPassLevel(data.condition_levelid))
        {
            ConfigTipsData tip = ConfigTipsDataMgr.Get(10010);
            TipsWindow.Open(string.Format(tip.content, ConfigDungeonDataMgr.Get(data.condition_levelid).name), 0f, 0f);
            return;
        }
        int gold = GameData.gold;
        // The lookup uses the shortfall, not the full cost. For example, with a cost of 500 and
        // 320 held, GetPurchaseId(2, 180) is asked. Item id 2 is what this file treats as gold
        // elsewhere.
        if (gold < data.gold)
        {
            int purchaseId = ConfigPurchaseBindInfoDataMgr.GetPurchaseId(2, data.gold - gold);
            ConfigPurchaseData purData = ConfigPurchaseDataMgr.Get(purchaseId);
            // The purchase is offered only inside the bind time window, with a nonzero id and
            // existing purchase data. Failing any of these falls to tip 10008 and the gold shop.
            if (ConfigConstantDataMgr.IsInPurchaseBindTime((int)Clock.Instance.seconds)&& purchaseId != 0 && (purData != null))
            {
                ConfigTipsData tip = ConfigTipsDataMgr.Get(10025);
				// price / 100 is the amount the dialogs show with 元. The sdk_logic 0 path also
				// charges that same number in diamonds.
				string content = string.Format(tip.content, purData.name, purData.price / 100, purData.GetFirstItemNum()).Replace("\\n", "\n");
				// sdk_logic 0 sells the gold pack for in-game diamonds. Values other than 0, 1 and
				// 2 do nothing in this branch.
				if (ConfigGiftDefaultDataMgr.sdk_logic == 0)
				{
					MessageBox.Open(tip.caption, content, ConfigMultilingualDataMgr.Get(20).value
					                , null, MessageBox.Mode.Ok, arr =>
               		 		{
              		  			// With enough diamonds, CurPurchaseData is set before
              		  			// RefreshLevelUp grants the pack and levels up. The diamonds are
              		  			// deducted after that, and the spend is reported.
              		  			if(GameData.GetItemNum(Constant.DIAMOND_ITEM_BASE_ID) >= (purData.price / 100))
              		  			{
									ConfigPurchaseDataMgr.CurPurchaseData = purData;
									RefreshLevelUp(purData);
									GameData.SetItemNum(Constant.DIAMOND_ITEM_BASE_ID, GameData.GetItemNum(Constant.DIAMOND_ITEM_BASE_ID)- (purData.price / 100));
									GameData.AddSpeedDiamond(purData.price / 100);
									PluginRequest.Instance.ConsumeItem("1", "钻石",purData.price / 100,"购买金币");
               		 			} else {
			                        // Not enough diamonds: a diamond top-up is looked up for the
			                        // diamond shortfall. For example, a price of 600 means 6
			                        // diamonds; with 2 held, GetPurchaseId(1, 4) is asked.
			                        ConfigTipsData tip1 = ConfigTipsDataMgr.Get(10024);
			                        Logger.Debug("price  === " + (purData.price / 100));
			                        int purchaseId2 = ConfigPurchaseBindInfoDataMgr.GetPurchaseId(1,purData.price / 100 - GameData.diamond);
			                        ConfigPurchaseData purData2 = ConfigPurchaseDataMgr.Get(purchaseId2);
			                        MessageBox.Open(tip1.caption, string.Format(tip1.content, purData2.name, purData2.name, purData2.GetFirstItemNum()).Replace("\\n", "\n"), string.Format("￥ {0}元", purData2.price / 100), null,
			                                        MessageBox.Mode.Ok, arrs =>
			                                        {
			                            				// Confirming keeps the gold pack as CurPurchaseData
			                            				// and the top-up as curPurchase, then buys only the
			                            				// top-up, tagged Action_LevelUp.
			                            				ConfigPurchaseDataMgr.CurPurchaseData = purData;
						                                curPurchase = purData2;
						                                PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_LevelUp;
						                                PluginRequest.Instance.Purchase(purData2, string.Empty);
			                                        });
               		 			}
               		 		});
				}
				else if(ConfigGiftDefaultDataMgr.sdk_logic == 1)
				{
					// sdk_logic 1 shows the yuan price on the button, and confirming starts the
					// SDK purchase.
					MessageBox.Open(tip.caption, string.Format(tip.content, purData.name, purData.name, purData.GetFirstItemNum()).Replace("\\n", "\n"), string.Format("￥ {0}元", purData.price / 100), null,
						MessageBox.Mode.Ok, arr =>
					{
		                ConfigPurchaseDataMgr.CurPurchaseData = purData;
		                PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_LevelUp;
		                PluginRequest.Instance.Purchase(purData, string.Empty);
					});
					// These two steps run as soon as the dialog opens, without waiting for the
					// player to confirm.
					ConfigPurchaseDataMgr.CurPurchaseData = purData;
					//回调触发物品添加
					SingletonWindow<MainWindow>.Instance.DelayClickLevelUp();
				}
				else if(ConfigGiftDefaultDataMgr.sdk_logic == 2)
				{//回调触发物品添加
					// sdk_logic 2 starts the SDK purchase directly, with no dialog.
					ConfigPurchaseDataMgr.CurPurchaseData = purData;
	                PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_LevelUp;
	                PluginRequest.Instance.Purchase(purData, string.Empty);
				}
            }
            else
            {
                ConfigTipsData tip = ConfigTipsDataMgr.Get(10008);

                MessageBox.Open(tip.caption, tip.content, MessageBox.Mode.OkCancel, arr =>
                {
	                SingletonWindow<ShopWindow>.Instance.OpenByType(ConfigPurchaseDataMgr.PurchaseType.Gold);
                });
            }
        }
        else
        {
            // Enough gold: the gold is deducted, the level rises by one, the spend is recorded and
            // reported. The effect goes to SwitchWindow if it exists, otherwise to LevelupWindow.
            SoundManager.PlayAudio ("shengji");
            GameData.gold = gold - data.gold;
            GameData.SetPlayerLevel(playerId, level + 1);
			GameData.AddSpeedGold(data.gold);
			PluginRequest.Instance.ConsumeItem("2", "金币", data.gold, "角色升级");
            if (SingletonWindow<SwitchWindow>.Instance != null)
                SingletonWindow<SwitchWindow>.Instance.ShowLevelupEffect();
            else
            {
                if (SingletonWindow<LevelupWindow>.Instance != null)
                    SingletonWindow<LevelupWindow>.Instance.ShowLevelUp(playerId, level, level + 1);
            }            
        }
    }

    /// <summary>
    /// The gift bag is shown first only when useMoney is true, CheckOpen passes and curPlayerId is
    /// not 10005. In that case BuyPlayer runs as the gift window's callback; otherwise it runs at
    /// once.
    /// </summary>
    public void OnClickCreate(bool useMoney = false)
    {
        SoundManager.PlayBtnClickSnd();
        GiftBagWindow.GiftDefaultData data = ConfigGiftDefaultDataMgr.GetGiftDefaultData (GiftBagWindow.GiftBagType.GiftBagType_SY_SuperJueSe);
		if (SingletonWindow<GiftBagWindow>.Instance.CheckOpen(data) && GameData.globalData.curPlayerId != 10005 && useMoney)
		{
			SingletonWindow<GiftBagWindow>.Instance.Open(()=>
          	{
	            BuyPlayer(useMoney);
          	});
		}
		else
		{
			BuyPlayer(useMoney);
		}
    }
	//购买角色并领取奖励
    public void BuyPlayer(bool useMoney = false)
    {
        ConfigPlayerData playerCfg = ConfigPlayerDataMgr.Get(playerId);
		ConfigTipsData tip;
		//解锁所需数量
		int costItemNum = 0;
		//需要解锁所需金额
		int purchasePrice = 0;
		//需要解锁商品数量
		int purchaseNum = 0;
        switch (playerCfg.get_way)
        {
            // Way 1 can only be bought with useMoney; otherwise tip 10006 is shown.
            case 1:
                if (useMoney)
                {
					purchasePrice = playerCfg.cost[0];
					purchaseNum = playerCfg.cost[1];
					PurchaseBuy(purchasePrice, purchaseNum);
                }
                else
                {
                    tip = ConfigTipsDataMgr.Get(10006);
                    MessageBox.Open(tip.caption, tip.content, MessageBox.Mode.Ok);
                }
                break;
            // Way 2 always goes to PurchaseBuy, whatever useMoney is.
            case 2:
                {
					purchasePrice = playerCfg.cost[0];
					purchaseNum = playerCfg.cost[1];
					PurchaseBuy(purchasePrice, purchaseNum);
                }
                break;
            case 3:
                if (useMoney)
                {
                    {
						purchasePrice = playerCfg.cost[1];
						purchaseNum = playerCfg.cost[2];
						PurchaseBuy(purchasePrice, purchaseNum);
                    }
                }
                else
                {
                    tip = ConfigTipsDataMgr.Get(10007);
                    MessageBox.Open(tip.caption, tip.content, MessageBox.Mode.Ok);
                }
                break;
            // Way 4 buys the missing fragments in currency cost[2], at cost[3] each. For example,
            // needing 30 fragments with 18 held and a price of 10 gives (30-18)*10 = 120.
            case 4:
				costItemNum = GameData.GetItemNum(playerCfg.cost[0]);
                if (costItemNum < playerCfg.cost[1])
                {//数量不足
                    if (useMoney)
                    {
						purchasePrice = playerCfg.cost[2];
						purchaseNum = (playerCfg.cost[1]-costItemNum) * playerCfg.cost[3];
						PurchaseBuy(purchasePrice, purchaseNum);
                    }
                    else
                    {
                        tip = ConfigTipsDataMgr.Get(10033);
                        MessageBox.Open(tip.caption, tip.content.Replace("\\n", "\n"), MessageBox.Mode.Ok);
                    }
                }
                else
                {
                    // With enough fragments, they are spent and the character unlocks at level 1,
                    // with no dialog.
                    GameData.SetItemNum(playerCfg.cost[0], costItemNum - playerCfg.cost[1]);
                    GameData.SetPlayerLevel(playerId, 1);
		            PluginRequest.Instance.OnEvent("角色购买","购买" + playerCfg.name + "成功");
                }
                break;
            case 5:
                if (useMoney)
                {
                    {
						purchasePrice = playerCfg.cost[1];
						purchaseNum = playerCfg.cost[2];
						PurchaseBuy(purchasePrice, purchaseNum);
                    }
                }
                else
                {
                    // Tip 10023 names the character and the dungeon whose id is in cost[0].
                    tip = ConfigTipsDataMgr.Get(10023);
                    MessageBox.Open(tip.caption, string.Format(tip.content, playerCfg.name, ConfigDungeonDataMgr.Get(playerCfg.cost[0]).name), MessageBox.Mode.Ok);
                }
                break;
            case 6:
			    costItemNum = GameData.GetItemNum(playerCfg.cost[0]);
                if (costItemNum < playerCfg.cost[1])
                {//数量不足
                    // Way 6 never buys fragments with money; when short, it opens
                    // MainWindow.OpenShuiWaGiftBag instead.
                    MainWindow.OpenShuiWaGiftBag();
                }
                else
                {
                    GameData.SetItemNum(playerCfg.cost[0], costItemNum - playerCfg.cost[1]);
                    GameData.SetPlayerLevel(playerId, 1);
		            PluginRequest.Instance.OnEvent("角色购买","购买" + playerCfg.name + "成功");
                }
                break;
        }
    }

	/// <summary>
	/// If the held amount covers the cost, a confirm dialog spends it. Otherwise the shortfall is
	/// handled only for the gold and diamond ids; a shortfall in any other item does nothing.
	/// </summary>
	private void PurchaseBuy(int costItemId, int costItemNum)
	{
		int num = 0;
		ConfigTipsData tip;
		num = GameData.GetItemNum(costItemId);
		if(num < costItemNum)
		{
			if(costItemId == Constant.GOLD_ITEM_BASE_ID)
			{
				// The purchase is looked up by the missing amount. For example, needing 1000 with
				// 400 held asks for 600.
				int purchaseId = ConfigPurchaseBindInfoDataMgr.GetPurchaseId(costItemId, costItemNum - num);
				ConfigPurchaseData purData = ConfigPurchaseDataMgr.Get(purchaseId);
				if (ConfigConstantDataMgr.IsInPurchaseBindTime((int)Clock.Instance.seconds)&& purchaseId != 0 && (purData != null))
				{
					string popContent = string.Empty;
					string popContent2 = string.Empty;
					// ReplaceItemId writes into the ref strings the text used for the granted item
					// and for diamonds. Both become format arguments of tip 10040.
					TextPicture_UILabel.ReplaceItemId(purData.GetFirstItemId(), ref popContent);
					TextPicture_UILabel.ReplaceItemId(Constant.DIAMOND_ITEM_BASE_ID, ref popContent2);
					tip = ConfigTipsDataMgr.Get(10040);//角色购买专用
					if(ConfigGiftDefaultDataMgr.sdk_logic == 0)
					{
						MessageBox.Open(tip.caption, string.Format(tip.content, purData.name, string.Format("{0}{1}", purData.price / 100, popContent2),purData.GetFirstItemNum(), popContent).Replace("\\n", "\n"), ConfigMultilingualDataMgr.Get(20).value, null,
					                MessageBox.Mode.Ok, arr =>
					    {
							// This mirrors the level-up diamond path, but RefreshCreatePlayer
							// applies the unlock and the action tag is Action_BuyPlayer.
							if(GameData.GetItemNum(Constant.DIAMOND_ITEM_BASE_ID) >= (purData.price / 100))
							{
								ConfigPurchaseDataMgr.CurPurchaseData = purData;
								RefreshCreatePlayer(purData);
								GameData.SetItemNum(Constant.DIAMOND_ITEM_BASE_ID, GameData.GetItemNum(Constant.DIAMOND_ITEM_BASE_ID) - (purData.price / 100));
								GameData.AddSpeedDiamond(purData.price / 100);
								PluginRequest.Instance.ConsumeItem("1", "钻石", purData.price / 100, "购买金币");
							}
							else
							{
								ConfigTipsData tip1 = ConfigTipsDataMgr.Get(10024);
								Logger.Debug("price  === " + (purData.price / 100));
								int purchaseId2 = ConfigPurchaseBindInfoDataMgr.GetPurchaseId(1, purData.price / 100 - GameData.diamond);
								ConfigPurchaseData purData2 = ConfigPurchaseDataMgr.Get(purchaseId2);
								MessageBox.Open(tip1.caption, string.Format(tip1.content, purData2.name, purData2.name, purData2.GetFirstItemNum()).Replace("\\n", "\n"), string.Format("￥ {0}元", purData2.price / 100), null,
					                    MessageBox.Mode.Ok, arrs =>
					                    {
						                    curPurchase = purData2;
											ConfigPurchaseDataMgr.CurPurchaseData = purData;
						                    PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_BuyPlayer;
						                    PluginRequest.Instance.Purchase(purData2, string.Empty);
					                    });
							}
						});
					}
					else if(ConfigGiftDefaultDataMgr.sdk_logic == 1)
					{
						MessageBox.Open(tip.caption, string.Format(tip.content, purData.name, purData.name, purData.GetFirstItemNum(), popContent).Replace("\\n", "\n"), string.Format("￥ {0}元", purData.price / 100), null,
							MessageBox.Mode.Ok, arr =>
						{
		                    ConfigPurchaseDataMgr.CurPurchaseData = purData;
		                    PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_BuyPlayer;
		                    PluginRequest.Instance.Purchase(purData, string.Empty);
		                });
						ConfigPurchaseDataMgr.CurPurchaseData = purData;
						//回调触发物品添加
						SingletonWindow<MainWindow>.Instance.DelayClickBuyPlayer();
					}
					else if(ConfigGiftDefaultDataMgr.sdk_logic == 2)
					{//回调触发物品添加
						ConfigPurchaseDataMgr.CurPurchaseData = purData;
		                PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_BuyPlayer;
		                PluginRequest.Instance.Purchase(purData, string.Empty);
					}
				}
				else
				{
					tip = ConfigTipsDataMgr.Get(10008);

					MessageBox.Open(tip.caption, tip.content, MessageBox.Mode.OkCancel, arr =>
					                {
						                SingletonWindow<ShopWindow>.Instance.OpenByType(ConfigPurchaseDataMgr.PurchaseType.Gold);
					                });
				}
			}
			else if(costItemId == Constant.DIAMOND_ITEM_BASE_ID)
			{
				int purchaseId = ConfigPurchaseBindInfoDataMgr.GetPurchaseId(costItemId, costItemNum - num);
				ConfigPurchaseData purData = ConfigPurchaseDataMgr.Get(purchaseId);
				if (ConfigConstantDataMgr.IsInPurchaseBindTime((int)Clock.Instance.seconds)&& purchaseId != 0 && (purData != null))
				{
					string popContent = string.Empty;
					TextPicture_UILabel.ReplaceItemId(purData.GetFirstItemId(), ref popContent);

					tip = ConfigTipsDataMgr.Get(10040);
					if(ConfigGiftDefaultDataMgr.sdk_logic == 0)
					{
						MessageBox.Open(tip.caption, string.Format(tip.content, purData.name, string.Format("{0}元", purData.price / 100),purData.GetFirstItemNum(), popContent).Replace("\\n", "\n"), string.Format("￥ {0}元", purData.price / 100), null,
							MessageBox.Mode.Ok, arr =>
							{
							ConfigPurchaseDataMgr.CurPurchaseData = purData;
							PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_BuyPlayer;
							PluginRequest.Instance.Purchase(purData, string.Empty);
						});
					}
					else if(ConfigGiftDefaultDataMgr.sdk_logic == 1)
					{
						MessageBox.Open(tip.caption, string.Format(tip.content, purData.name, purData.name, purData.GetFirstItemNum(), popContent).Replace("\\n", "\n"), string.Format("￥ {0}元", purData.price / 100), null,
							MessageBox.Mode.Ok, arr =>
						{
							ConfigPurchaseDataMgr.CurPurchaseData = purData;
							PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_BuyPlayer;
							PluginRequest.Instance.Purchase(purData, string.Empty);
						});
						ConfigPurchaseDataMgr.CurPurchaseData = purData;
						//回调触发物品添加
						SingletonWindow<MainWindow>.Instance.DelayClickBuyPlayer();
					}
					else if(ConfigGiftDefaultDataMgr.sdk_logic == 2)
					{//回调触发物品添加
						ConfigPurchaseDataMgr.CurPurchaseData = purData;
						PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_BuyPlayer;
						PluginRequest.Instance.Purchase(purData, string.Empty);
					}
				}
				else
				{
					// Outside the bind window, or with no purchase found, tip 10013 is shown and
					// the diamond shop can be opened.
					tip = ConfigTipsDataMgr.Get(10013);

					MessageBox.Open(tip.caption, tip.content, MessageBox.Mode.OkCancel, arr =>
					                {
						                SingletonWindow<ShopWindow>.Instance.OpenByType(ConfigPurchaseDataMgr.PurchaseType.Diamond);
					                });
				}
			}
		}
		else
		{
			// Enough held: tip 10039 shows the amount together with the item text. The deduction
			// uses num as it was read before the dialog opened.
			string content = string.Empty;
			TextPicture_UILabel.ReplaceItemId(costItemId, ref content);
			tip = ConfigTipsDataMgr.Get(10039);
			
			MessageBox.Open(tip.caption, string.Format(tip.content,costItemNum, content).Replace("\\n", "\n"),ConfigMultilingualDataMgr.Get(20).value, ConfigMultilingualDataMgr.Get(21).value, MessageBox.Mode.OkCancel, arr =>
			{
				
				GameData.SetItemNum(costItemId, num - costItemNum);
				GameData.SetPlayerLevel(playerId, 1);
				ConfigPlayerData playerCfg = ConfigPlayerDataMgr.Get(playerId);
				PluginRequest.Instance.OnEvent("角色购买","购买" + playerCfg.name + "成功");
				// Only ids 2 and 1 are recorded as gold and diamond spends; other cost items are
				// deducted without a report.
				if (costItemId == 2)
				{
					GameData.AddSpeedGold(costItemNum);
					PluginRequest.Instance.ConsumeItem("2","金币",costItemNum,"角色购买");
				}
				else if (costItemId == 1)
				{
					GameData.AddSpeedDiamond(costItemNum);
					PluginRequest.Instance.ConsumeItem("1","钻石",costItemNum,"角色购买");
				}
				// The buy flag is set when any login reward row of type 1 names this character id.
				List<ConfigLoginRewardData> datas = ConfigLoginRewardDataMgr.GetPlayerOrPetReward();
				for(int i = 0; i < datas.Count; i++)
				{
					if(datas[i].type == 1 && datas[i].item_id == playerId)
					{
						GameData.signData.Buy_Player_Flag = 1;
						break;
					}
				}
			});
		}
	}

    private void OnClickSkill(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();
        SingletonWindow<StrengthenWindow>.Instance.Open();
    }

    private void OnClickTeng(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();

        SingletonWindow<TengWindow>.Instance.Show();
    }

    /// <summary>
    /// Opening this panel closes MainWindow, and Close reopens it. BtnCreate's colour follows its
    /// collider, which Reflesh disables at max level.
    /// </summary>
    protected override void OnActive(bool active)
    {
        base.OnActive(active);

        if (active)
        {
            SingletonWindow<MainWindow>.Instance.Close();
            bool enabled = BtnCreate.GetComponent<BoxCollider>().enabled;
            BtnCreate.GetComponent<UISprite>().color = (enabled ? Color.white : Color.black);
            BtnCreate.GetComponent<UIButtonColor>().defaultColor = (enabled ? Color.white : Color.black);
        }
    }

    /// <summary>
    /// Does nothing until a character id has been set. A locked character (level 0 or below) is
    /// looked up as level 1 for every config read.
    /// </summary>
    public void Reflesh()
    {
        if (playerId == 0)
            return;
        int level = GameData.GetPlayerLevel(playerId);
		int displayLevel = level <= 0 ? 1 : level;
        int maxLevel = ConfigPlayerLvDataMgr.GetMaxLv(playerId);
		int allPlayerAddLife = GameData.globalData.allPlayerAddLife;
        ConfigPlayerData playerCfg = ConfigPlayerDataMgr.Get(playerId);
        ConfigPlayerLvData data = ConfigPlayerLvDataMgr.GetData(playerId, displayLevel);
        // Clamped to maxLevel, so at max level the next row is the same as the current one.
        ConfigPlayerLvData dataNext = ConfigPlayerLvDataMgr.GetData(playerId, Mathf.Clamp(displayLevel + 1, 1, maxLevel));
        ConfigPlayerLvData dataMax = ConfigPlayerLvDataMgr.GetData(playerId, maxLevel);
        ConfigPlayerLvData.ItemAddTime itemAddTime = data.GetItemChange();
        ConfigPlayerLvData.ItemAddTime itemAddTime2 = dataNext.GetItemChange();
        LabLevel.text = ("Lv." + (level <= 0 ? 1 : level));        
        LabName.text = ConfigPlayerDataMgr.Get(playerId).name;
        int maxLifeLevel = ConfigPlayerLvDataMgr.GetMaxLife();
        int maxPointLevel = ConfigPlayerLvDataMgr.GetMaxPoint();
        int maxlifeTeng = ConfigTengDataMgr.GetMaxAddLife();
        // The base point comes from the score_add of the item named by the constant
        // default_get_score_item, and it is added to both the value and the scale of the fruit
        // bar.
        int basePoint = ConfigItemDataMgr.Get(ConfigConstantDataMgr.GetInt("default_get_score_item")).score_add;
        SliNextFruit.GetComponent<UISprite>().spriteName = "bg-xuecao001";
		if(level > 0 && level < maxLevel)
		{
	        // The 1.0f forces float division. For example, life 200 plus 50 from all players, over
	        // a max of 800 plus 200 from teng, gives 250 / 1000 = 0.25.
	        SliCurLife.value = (data.life + allPlayerAddLife) * 1.0f / (maxLifeLevel + maxlifeTeng);
	        SliCurFruit.value = (basePoint + data.point) * 1.0f / (maxPointLevel + basePoint);
	        SliNextLife.value = (dataNext.life + allPlayerAddLife) * 1.0f / (maxLifeLevel + maxlifeTeng);
	        SliNextFruit.value = (basePoint + dataNext.point) * 1.0f / (maxPointLevel + basePoint);
		}
		else
		{
			// When locked or at max, only the next bars are shown. They get the current values and
			// a different sprite, and the current bars are hidden below.
			SliNextFruit.GetComponent<UISprite>().spriteName = "bg_xuecao003_normal";
	        SliNextLife.value = (data.life + allPlayerAddLife) * 1.0f / (maxLifeLevel + maxlifeTeng);
	        SliNextFruit.value = (basePoint + data.point) * 1.0f / (basePoint + maxPointLevel);
		}
		
        SliCurLife.gameObject.SetActive(level > 0 && level < maxLevel);
        SliCurFruit.gameObject.SetActive(level > 0 && level < maxLevel);
        LabCurLife.text = (data.life + allPlayerAddLife).ToString();
        _LabCurLife.text = (data.life + allPlayerAddLife).ToString();
        LabCurFruit.text = (basePoint + data.point).ToString();
        _LabCurFruit.text = (basePoint + data.point).ToString();
        // These differences are 0 at max level because of the clamp; they are hidden outside the
        // levelling range anyway.
        LabAddLife.text = ("+" + (dataNext.life - data.life));
        LabAddFruit.text = ("+" + (dataNext.point - data.point));
        LabAddLife.gameObject.SetActive(level > 0 && level < maxLevel);
        LabAddFruit.gameObject.SetActive(level > 0 && level < maxLevel);
        LabCurLife.gameObject.SetActive(level > 0 && level < maxLevel);
        _LabCurLife.gameObject.SetActive(!(level > 0 && level < maxLevel));
        LabCurFruit.gameObject.SetActive(level > 0 && level < maxLevel);
        _LabCurFruit.gameObject.SetActive(!(level > 0 && level < maxLevel));
        BtnLevelup.SetActive(level > 0 && level < maxLevel);
        BtnMaxLevelup.SetActive(level > 0 && level < maxLevel);
        // BtnCreate is reset to enabled and white on every refresh, and only the max-level branch
        // below turns it black and disables it again.
        BtnCreate.SetActive(level <= 0 || (level >= maxLevel));
        BtnCreate.GetComponent<UISprite>().color = Color.white;
        BtnCreate.GetComponent<BoxCollider>().enabled = true;
        BtnCreate.GetComponent<UIButtonColor>().defaultColor = Color.white;
		suipianId = 0;
        if (level <= 0)
        {
            // Way 6 has no case here, so its Cost and tip children keep whatever state they had
            // before.
            switch (playerCfg.get_way)
            {
                case 1:
                    BtnCreate.transform.Find("Cost").gameObject.SetActive(false);
                    BtnCreate.transform.Find("tip").gameObject.SetActive(true);
                    BtnCreate.transform.Find("tip").gameObject.GetComponent<UILabel>().text = ConfigMultilingualDataMgr.Get(28).value;
                    break;
                case 2:
                    BtnCreate.transform.Find("Cost").gameObject.SetActive(true);
                    BtnCreate.transform.Find("Cost/tip").gameObject.GetComponent<UILabel>().text = ConfigMultilingualDataMgr.Get(23).value;
                    BtnCreate.transform.Find("tip").gameObject.SetActive(false);
                    BtnCreate.transform.Find("Cost/icon").gameObject.GetComponent<UISprite>().spriteName = ConfigItemDataMgr.Get(playerCfg.cost[0]).icon;
                    BtnCreate.transform.Find("Cost/cur").gameObject.GetComponent<UILabel>().text = playerCfg.cost[1].ToString();
                    break;
                case 3:
                    BtnCreate.transform.Find("Cost").gameObject.SetActive(false);
                    BtnCreate.transform.Find("tip").gameObject.SetActive(true);
                    BtnCreate.transform.Find("tip").gameObject.GetComponent<UILabel>().text = ConfigMultilingualDataMgr.Get(29).value;
                    break;
                case 4:
                    BtnCreate.transform.Find("Cost").gameObject.SetActive(true);
                    BtnCreate.transform.Find("Cost/tip").gameObject.GetComponent<UILabel>().text = ConfigMultilingualDataMgr.Get(27).value;
                    BtnCreate.transform.Find("tip").gameObject.SetActive(false);
                    BtnCreate.transform.Find("Cost/icon").gameObject.GetComponent<UISprite>().spriteName = ConfigItemDataMgr.Get(playerCfg.cost[0]).icon;
                    // Shows held over needed fragments, for example "18/30".
                    int num = GameData.GetItemNum(playerCfg.cost[0]);
                    BtnCreate.transform.Find("Cost/cur").gameObject.GetComponent<UILabel>().text = string.Format("{0}/{1}", num, playerCfg.cost[1]);
					suipianId = playerCfg.cost[0];
                    break;
                case 5:
                    BtnCreate.transform.Find("Cost").gameObject.SetActive(false);
                    BtnCreate.transform.Find("tip").gameObject.SetActive(true);
                    BtnCreate.transform.Find("tip").gameObject.GetComponent<UILabel>().text = ConfigMultilingualDataMgr.Get(51).value;
                    break;

            }
        }
        else if (level > 0 && level < maxLevel)
        {            
            BtnLevelup.transform.Find("cur").gameObject.GetComponent<UILabel>().text = "" + data.gold; 
            // Of the callback's values only cost is used: the gold for the largest level-up that
            // is currently possible.
            ConfigPlayerLvDataMgr.GetCanMaxLevelupLevelAndGold(playerId, level, (maxlevel, cost, condition_leveld) =>
                {
                    BtnMaxLevelup.transform.Find("cur").gameObject.GetComponent<UILabel>().text = "" + cost;
                });
        }
        else
        {
            BtnCreate.transform.Find("Cost").gameObject.SetActive(false);
            BtnCreate.transform.Find("tip").gameObject.SetActive(true);
            BtnCreate.transform.Find("tip").gameObject.GetComponent<UILabel>().text = ConfigMultilingualDataMgr.Get(46).value;
            BtnCreate.GetComponent<UISprite>().color = Color.black;
            BtnCreate.GetComponent<BoxCollider>().enabled = false;
            BtnCreate.GetComponent<UIButtonColor>().defaultColor = Color.black;
        }
        // The skill is chosen by character id and display level, so a locked character shows its
        // level 1 skill.
        ConfigSkillData skillData = ConfigSkillDataMgr.GetByJob_Lv(playerId, displayLevel);
        TexSkill.spriteName = skillData.icon;
        LabSkillDesc.text = skillData.desc;
		// Turns on the first data.star children. For example, 3 stars with 5 children shows
		// indices 0 to 2.
		for (int i = 0; i < Star.transform.childCount; i++)
		{
			Star.transform.GetChild(i).gameObject.SetActive(i < data.star);
		}
		
		// The multilingual text id is chosen by the item change type; an unknown type keeps 36.
		int tipDes = 36;
		switch(itemAddTime.type)
		{
		case 0:
			tipDes = 36;
			break;
		case 1:
			tipDes = 32;
			break;
		case 2:
			tipDes = 33;
			break;
		case 3:
			tipDes = 34;
			break;
		case 4:
			tipDes = 35;
			break;
		}
		// A gain is shown in red only when the next level raises the value by more than 0.1. For
		// example, 1.5 rising to 2.0 shows "1.5([FF0000]+0.5[-])" in NGUI colour markup.
		if(level > 0 && level < maxLevel && itemAddTime2.value - itemAddTime.value > 0.1f)
		{
			LabItemDes.text = string.Format(ConfigMultilingualDataMgr.Get(tipDes).value, string.Format("{0}([FF0000]+{1}[-])", itemAddTime.value, (itemAddTime2.value - itemAddTime.value).ToString("0.0")));
		}
		else
		{
			LabItemDes.text = string.Format(ConfigMultilingualDataMgr.Get(tipDes).value, string.Format("{0}", itemAddTime.value));
		}
    }

    /// <summary>
    /// First grants the purchased first item, then deducts the unlock cost following the get_way
    /// layout. It then unlocks CurPlayerId at level 1 and grants any pending curPurchase gifts.
    /// </summary>
    public static void RefreshCreatePlayer(ConfigPurchaseData purData)
    {
		Logger.Debug("RefreshCreatePlayer");
        ConfigPlayerData playerData = ConfigPlayerDataMgr.Get(CurPlayerId);
        GameData.AddItem(purData.GetFirstItemId(), purData.GetFirstItemNum());
		ConfigItemData itemCfg = ConfigItemDataMgr.Get(purData.GetFirstItemId());
		if(itemCfg != null)
			PluginRequest.Instance.GetItem(purData.GetFirstItemId().ToString(),itemCfg.name,purData.GetFirstItemNum(),"充值获得");
        if (playerData.get_way == 1 || playerData.get_way == 2)
        {
			Logger.Debug("GameData.GetItemNum(data.cost[0]) = " + GameData.GetItemNum(playerData.cost[0]) + " last num = " + (GameData.GetItemNum(playerData.cost[0]) - playerData.cost[1]));
            GameData.SetItemNum(playerData.cost[0], GameData.GetItemNum(playerData.cost[0]) - playerData.cost[1]);
            if (playerData.cost[0] == 2)
            {
				PluginRequest.Instance.ConsumeItem("2","金币",playerData.cost[1],"角色购买");
                GameData.AddSpeedGold(playerData.cost[1]);
            }
            else if (playerData.cost[0] == 1)
            {
                GameData.AddSpeedDiamond(playerData.cost[1]);
				PluginRequest.Instance.ConsumeItem("1","钻石",playerData.cost[1],"角色购买");
            }
        }
        else if (playerData.get_way != 4)
        {
			Logger.Debug("GameData.GetItemNum(data.cost[0]) = " + GameData.GetItemNum(playerData.cost[1]) + " last num = " + (GameData.GetItemNum(playerData.cost[1]) - playerData.cost[2]));
            GameData.SetItemNum(playerData.cost[1], GameData.GetItemNum(playerData.cost[1]) - playerData.cost[2]);
			if (playerData.cost[1] == 2)
			{
				GameData.AddSpeedGold(playerData.cost[2]);
				PluginRequest.Instance.ConsumeItem("2","金币",playerData.cost[2],"角色购买");
			}
			else if (playerData.cost[1] == 1)
			{
			
				GameData.AddSpeedDiamond(playerData.cost[2]);
				PluginRequest.Instance.ConsumeItem("1","钻石",playerData.cost[2],"角色购买");
			}
        }
        else if (playerData.get_way == 4)
        {
			Logger.Debug("GameData.GetItemNum(data.cost[0]) = " + GameData.GetItemNum(playerData.cost[2]) + " last num = " + (GameData.GetItemNum(playerData.cost[2]) - playerData.cost[3] * (playerData.cost[1] - GameData.GetItemNum(playerData.cost[0]))));
	        // The paid amount is computed from the fragments still held. For example, needing 30
	        // with 18 held at 10 each gives 120. This must come before the fragments are zeroed
	        // below, or the shortfall would become the full count.
	        GameData.SetItemNum(playerData.cost[2], GameData.GetItemNum(playerData.cost[2]) - playerData.cost[3] * (playerData.cost[1] - GameData.GetItemNum(playerData.cost[0])));       
			if (playerData.cost[2] == 2)
			{
				GameData.AddSpeedGold(playerData.cost[3] * (playerData.cost[1] - GameData.GetItemNum(playerData.cost[0])));
				PluginRequest.Instance.ConsumeItem("2","金币",playerData.cost[3] * (playerData.cost[1] - GameData.GetItemNum(playerData.cost[0])),"角色购买");
			}
			else if (playerData.cost[2] == 1)
			{
			
				GameData.AddSpeedDiamond(playerData.cost[3] * (playerData.cost[1] - GameData.GetItemNum(playerData.cost[0])));
				PluginRequest.Instance.ConsumeItem("1","钻石",playerData.cost[3] * (playerData.cost[1] - GameData.GetItemNum(playerData.cost[0])),"角色购买");
			}
        }
		// After buying, the way-4 fragment count is set to 0 rather than reduced.
		if(playerData.get_way == 4)
		{
			GameData.SetItemNum(playerData.cost[0], 0);
		}
        GameData.SetPlayerLevel(CurPlayerId, 1);
		PluginRequest.Instance.OnEvent("角色购买","购买" + playerData.name + "成功");
        List<ConfigLoginRewardData> datas = ConfigLoginRewardDataMgr.GetPlayerOrPetReward();
		for(int i = 0; i < datas.Count; i++)
		{
			if(datas[i].type == 1 && datas[i].item_id == playerId)
			{
				GameData.signData.Buy_Player_Flag = 1;
				break;
			}
		}
        if (curPurchase != null)
        {
            List<ConfigPurchaseData.GiftData> giftData = curPurchase.GetGiftItems();
            if (giftData != null)
            {
                    for (int i = 0; i < giftData.Count; i++)
                    {
                        // A gift id that is a character unlocks it at level 1 if it is locked. An
                        // owned character is skipped, since neither branch matches it.
                        if (ConfigPlayerDataMgr.IsPlayer(giftData[i].base_id) && GameData.GetPlayerLevel(giftData[i].base_id) <= 0)
                        {
                            GameData.SetPlayerLevel(giftData[i].base_id, 1);
                            continue;
                        }
                        if (!ConfigPlayerDataMgr.IsPlayer(giftData[i].base_id))
                        {
                            GameData.AddItem(giftData[i].base_id, giftData[i].num);
                            ConfigItemData itemCfg1 = ConfigItemDataMgr.Get(giftData[i].base_id);
                            PluginRequest.Instance.GetItem(giftData[i].base_id.ToString(),itemCfg1.name,giftData[i].num,"充值获得");
                        }
                    }
            }
			// This deducts the diamond price of purData. It runs only when a top-up had been
			// recorded in curPurchase.
			GameData.SetItemNum(Constant.DIAMOND_ITEM_BASE_ID, GameData.GetItemNum(Constant.DIAMOND_ITEM_BASE_ID)- (purData.price / 100));
			GameData.AddSpeedDiamond(purData.price / 100);
			PluginRequest.Instance.ConsumeItem("1", "钻石", purData.price / 100, "购买金币");
            curPurchase = null;
        }
    }

    /// <summary>
    /// Grants the purchased gold pack, then levels up CurPlayerId by one. The gold is read back
    /// after the grant, so the pack counts. For example, 320 held plus a 500 pack minus a 500 cost
    /// leaves 320.
    /// </summary>
    public static void RefreshLevelUp(ConfigPurchaseData purData)
    {
		GameData.AddItem(purData.GetFirstItemId(), purData.GetFirstItemNum());
		ConfigItemData itemCfg = ConfigItemDataMgr.Get(purData.GetFirstItemId());
		if(itemCfg != null)
			PluginRequest.Instance.GetItem(purData.GetFirstItemId().ToString(),itemCfg.name,purData.GetFirstItemNum(),"充值获得");
        int num = GameData.GetPlayerLevel(CurPlayerId);
        ConfigPlayerLvData data = ConfigPlayerLvDataMgr.GetData(CurPlayerId, num);
        GameData.gold = GameData.GetItemNum(2) - data.gold;
        GameData.SetPlayerLevel(CurPlayerId, num + 1);
		GameData.AddSpeedGold(data.gold);
		PluginRequest.Instance.ConsumeItem("2","金币",data.gold,"角色升级");
        if (SingletonWindow<SwitchWindow>.Instance != null)
            SingletonWindow<SwitchWindow>.Instance.ShowLevelupEffect();
        else
        {
            if (SingletonWindow<LevelupWindow>.Instance != null)
                SingletonWindow<LevelupWindow>.Instance.ShowLevelUp(CurPlayerId, num, num + 1);
        }
        if (curPurchase != null)
        {
            List<ConfigPurchaseData.GiftData> giftData = curPurchase.GetGiftItems();
            if (giftData != null)
            {
                    for (int i = 0; i < giftData.Count; i++)
                    {
                        if (ConfigPlayerDataMgr.IsPlayer(giftData[i].base_id) && GameData.GetPlayerLevel(giftData[i].base_id) <= 0)
                        {
                            GameData.SetPlayerLevel(giftData[i].base_id, 1);
                            continue;
                        }
                        if (!ConfigPlayerDataMgr.IsPlayer(giftData[i].base_id))
                        {
                            GameData.AddItem(giftData[i].base_id, giftData[i].num);
                            ConfigItemData itemCfg1 = ConfigItemDataMgr.Get(giftData[i].base_id);
                            PluginRequest.Instance.GetItem(giftData[i].base_id.ToString(),itemCfg1.name,giftData[i].num,"充值获得");
                        }
                    }
            }
			GameData.SetItemNum(Constant.DIAMOND_ITEM_BASE_ID, GameData.GetItemNum(Constant.DIAMOND_ITEM_BASE_ID)- (purData.price / 100));
			GameData.AddSpeedDiamond(purData.price / 100);
			PluginRequest.Instance.ConsumeItem("1", "钻石", purData.price / 100, "购买金币");
            curPurchase = null;
        }
    }

    /// <summary>
    /// Grants the purchase and any pending top-up gifts, then jumps to max level. LevelResultWindow
    /// is refreshed only when it exists and is open.
    /// </summary>
    public static void RefreshLevelMaxUp(ConfigPurchaseData purData)
    {
        GameData.AddItem(purData.GetFirstItemId(), purData.GetFirstItemNum());
		ConfigItemData itemCfg = ConfigItemDataMgr.Get(purData.GetFirstItemId());
		if(itemCfg != null)
			PluginRequest.Instance.GetItem(purData.GetFirstItemId().ToString(),itemCfg.name,purData.GetFirstItemNum(),"充值获得");
		Logger.Debug("RefreshLevelMaxUp == " + purData.name + " curPurchase = " + curPurchase);
        if (curPurchase != null)
        {
            List<ConfigPurchaseData.GiftData> giftData = curPurchase.GetGiftItems();
            if (giftData != null)
            {
                    for (int i = 0; i < giftData.Count; i++)
                    {
                        if (ConfigPlayerDataMgr.IsPlayer(giftData[i].base_id) && GameData.GetPlayerLevel(giftData[i].base_id) <= 0)
                        {
                            GameData.SetPlayerLevel(giftData[i].base_id, 1);
                            continue;
                        }
                        if (!ConfigPlayerDataMgr.IsPlayer(giftData[i].base_id))
                        {
                            GameData.AddItem(giftData[i].base_id, giftData[i].num);
							ConfigItemData itemCfg1 = ConfigItemDataMgr.Get(giftData[i].base_id);
                            PluginRequest.Instance.GetItem(giftData[i].base_id.ToString(),itemCfg1.name,giftData[i].num,"充值获得");
                        }
                    }
            }
			GameData.SetItemNum(Constant.DIAMOND_ITEM_BASE_ID, GameData.GetItemNum(Constant.DIAMOND_ITEM_BASE_ID)- (purData.price / 100));
			GameData.AddSpeedDiamond(purData.price / 100);
			PluginRequest.Instance.ConsumeItem("1", "钻石", purData.price / 100, "购买金币");
            curPurchase = null;
        }
        RefreshPlayerLvMax();
        if (SingletonWindow<LevelResultWindow>.Instance != null && SingletonWindow<LevelResultWindow>.Instance.IsOpened)
            SingletonWindow<LevelResultWindow>.Instance.RefreshLvMax();
    }

    /// <summary>
    /// Sets the level straight to max without deducting anything. The old level is read first, so
    /// the effect can show the jump from it.
    /// </summary>
    public static void RefreshPlayerLvMax()
    {
        int num = GameData.GetPlayerLevel(playerId);
        int maxLevel = ConfigPlayerLvDataMgr.GetMaxLv(playerId);
        GameData.SetPlayerLevel(playerId, maxLevel);
        if (SingletonWindow<SwitchWindow>.Instance != null)
            SingletonWindow<SwitchWindow>.Instance.ShowLevelupEffect();
        else
        {
            if (SingletonWindow<LevelupWindow>.Instance != null)
                SingletonWindow<LevelupWindow>.Instance.ShowLevelUp(playerId, num, maxLevel);
        }
    }

    /// <summary>
    /// Reopens MainWindow, which OnActive closed when this panel became active.
    /// </summary>
    public override void Close()
    {
        base.Close();
        SingletonWindow<MainWindow>.Instance.Open();
    }
}
