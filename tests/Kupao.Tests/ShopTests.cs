using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Nodes;
using Xunit;

namespace Kupao.Tests
{
    public class ShopTests
    {
        const string Login = "frames 30; click LoginWindow/AnchorBottom/BTN-Login; frames 10; ";
        const string Row = "StrengthenWindow/AnchorCenter/SCV_Items/Item/StrengthenItem";
        const string AdRow = "PurchaseWindow/AnchorCenter/SCV_Items/PurchaseAdItem";
        const string ShopRow = "ShopWindow/AnchorCenter/SCV_Items/Item/ShopItem/btn_buy";
        const string GiftBag = "GiftBagWindow/AnchorCenter/Panel/";

        // A player past the newbie guide, with the given diamonds and gold, owning the first character or none.
        static void WriteSave(HostSession game, int diamonds, int gold, bool ownsFirst)
        {
            var strings = new Dictionary<string, string>
            {
                ["Player_GuideDataFlag"] = "{\"guide_id\":1300}",
                ["Player_ItemDatasFlag"] = JsonSerializer.Serialize(new[] { new { id = 1, num = diamonds }, new { id = 2, num = gold } }),
            };
            if (ownsFirst)
                strings["Player_PlayerDatasFlag"] = "[{\"id\":10001,\"level\":1}]";
            game.WriteSave(strings);
        }

        static int Find(JsonNode list, string idKey, int id, string valueKey)
        {
            foreach (JsonNode item in list.AsArray())
                if ((int)item[idKey] == id)
                    return (int)item[valueKey];
            return 0;
        }

        [Fact]
        public void StrengthenUpgradesAPropWithGoldAndRefusesLockedAndUnaffordableRows()
        {
            using HostSession game = new HostSession();
            WriteSave(game, 0, 600, true);
            // four levels passed with three stars: the second star tier (20 diamonds) waits on the map
            game.Save("Player_DungeonDataFlag", JsonNode.Parse("{\"cur\":1001005,\"Cur_StarReward_Lv\":1}"));
            game.Save("Player_DungeonSubDatasFlag", JsonNode.Parse("[{\"dung_id\":1001001,\"dung_st\":3},{\"dung_id\":1001002,\"dung_st\":3},{\"dung_id\":1001003,\"dung_st\":3},{\"dung_id\":1001004,\"dung_st\":3}]"));
            var (output, log) = game.Run(Login +
                "click MainWindow/AnchorTR/down/BTN-Skill; frames 3; click " + GiftBag + "btn_close; frames 3; " +
                "click " + Row + "1/btn_buy; frames 3; show StrengthenWindow; show MainFrameTopWindow; frames 65; " +
                "click " + Row + "2/btn_buy; frames 3; show MessageBox; click MessageBox/btn_close; frames 3; " +
                "click " + Row + "1/btn_buy; frames 3; show TipsWindow; " +
                // the bag of gold for diamonds: none yet, so the diamond pack offered for money comes back unpaid; then 20 diamonds from the stars pay 10
                "click " + Row + "2/btn_buy; frames 3; click MessageBox/btn_sure2; frames 3; click MessageBox/btn_sure2; frames 3; click MessageBox/btn_sure2; " +
                "click MainWindow/AnchorBR/BTN-LevelStart; frames 10; click MapWindow/AnchorBR/panel/btn_star; frames 3; click StarRewardWindow/AnchorCenter/Btn_sure; frames 3; " +
                "click RewardWindow/AnchorC/Center/Panel/BtnOk; click " + Row + "2/btn_buy; frames 3; click MessageBox/btn_sure2; frames 3");

            Assert.Contains("old_desc \"磁铁：持续6秒\"", output);
            Assert.Contains("num \"100\"", output);
            Assert.Contains("lab_title \"金币不足\"", output);
            Assert.Contains("lb_tip \"角色等级超过1级后开放\"", output);
            Assert.Contains("onPurchase(3, 600, 一袋钻石", log);
            Assert.Equal(1, Find(game.Saved("Player_PropStrengthenDatasFlag"), "prop_id", 21006, "prop_lv"));
            Assert.Equal(1, Find(game.Saved("Player_PropStrengthenDatasFlag"), "prop_id", 21007, "prop_lv"));
            Assert.Equal(100 + 10000 - 500, Find(game.Saved("Player_ItemDatasFlag"), "id", 2, "num"));
            Assert.Equal(20 - 10, Find(game.Saved("Player_ItemDatasFlag"), "id", 1, "num"));
            Assert.DoesNotContain("not on screen", output);
            Assert.DoesNotContain("Exception", log);
        }

        [Fact]
        public void ShopsBuyWithDiamondsAndRealMoneyComesBackUnpaid()
        {
            using HostSession game = new HostSession();
            WriteSave(game, 100, 0, true);
            var (output, log) = game.Run(Login +
                // PurchaseWindow: a real-money gift pack on the gold tab
                "click MainWindow/AnchorTR/up/BTN-Shop; frames 3; click " + AdRow + "0/btn_buy; frames 3; show MessageBox; " +
                "click MessageBox/btn_sure2; click PurchaseWindow/AnchorCenter/BG/btn_back; frames 2; " +
                // ShopWindow: a bag of gold for diamonds, a real-money diamond pack, then infinite stamina for real money
                "click MainFrameTopWindow/AnchorTL/gold/BTN-Add; frames 2; click " + ShopRow + "; frames 2; " +
                "click RewardWindow/AnchorC/Center/Panel/BtnOk; frames 2; show MainFrameTopWindow; " +
                "click MainFrameTopWindow/AnchorTL/fuhuo/BTN-Add; frames 2; click " + ShopRow + "; frames 3; show MessageBox; click MessageBox/btn_sure2; " +
                "click MainFrameTopWindow/AnchorTL/tili/BTN-Add; frames 2; click " + GiftBag + "btn_close; frames 2; click " + ShopRow + "; frames 2; show MessageBox; " +
                // and a basket of peaches (5 stamina) for 5 diamonds
                "click MessageBox/btn_sure2; click " + ShopRow.Replace("ShopItem", "ShopItem#2") + "; frames 2");

            Assert.Contains("lab_text \"购买失败，请稍后再试\"", output);
            Assert.Contains("num \"10000\"", output);
            Assert.Contains("num \"90\"", output);
            Assert.Contains("onPurchase(6, 3000, 无限体力", log);
            Assert.Contains("onPurchase(7, 1000, 五娃礼包", log);
            Assert.Contains("onPurchase(3, 600, 一袋钻石", log);
            JsonNode items = game.Saved("Player_ItemDatasFlag");
            Assert.Equal(85, Find(items, "id", 1, "num"));
            Assert.Equal(5, (int)game.Saved("Player_MainDataFlag")["tili"]);
            Assert.Equal(10000, Find(items, "id", 2, "num"));
            Assert.Equal(0, Find(game.Saved("Player_PlayerDatasFlag"), "id", 10005, "level"));
            Assert.DoesNotContain("not on screen", output);
            Assert.DoesNotContain("Exception", log);
        }

        [Fact]
        public void GiftBagsGrantTheNewPlayerGiftSellForMoneyUnpaidAndRunOnCloseWhenClosed()
        {
            using HostSession game = new HostSession();
            WriteSave(game, 10, 0, false);
            var (output, log) = game.Run(Login +
                "show GiftBagWindow; click " + GiftBag + "BtnOk; frames 70; click BornWindow/AnchorCenter/Panel/mask; frames 3; " +
                "click MainWindow/AnchorTR/up/BTN-SuperGift; frames 2; show GiftBagWindow; click " + GiftBag + "BtnOk; frames 3; " +
                "show MessageBox; click MessageBox/btn_sure2; click " + GiftBag + "btn_close; frames 2; " +
                "click MainFrameTopWindow/AnchorTL/tili/BTN-Add; frames 2; click " + GiftBag + "btn_close; frames 2; show ShopWindow; " +
                "click ShopWindow/AnchorCenter/BG/btn_close; frames 2; click MainWindow/AnchorTR/up/BTN-CharacterGift; frames 2; click " + GiftBag + "BtnOk; frames 3");

            Assert.Contains("lab_title \"新手礼包\"", output);
            Assert.Contains("lab_title \"无限体力\"", output);
            Assert.Contains("lab_text \"购买失败，请稍后再试\"", output);
            Assert.Contains("title \"体力商城\"", output);
            Assert.Contains("onPurchase(16, 600, 无限体力", log);
            Assert.Equal(1, Find(game.Saved("Player_PlayerDatasFlag"), "id", 10001, "level"));
            Assert.Equal(2000, Find(game.Saved("Player_ItemDatasFlag"), "id", 2, "num"));
            Assert.Equal(0, (int)game.Saved("Player_MainDataFlag")["tili_infinite"]);
            Assert.Equal(1, Find(game.Saved("Player_PlayerDatasFlag"), "id", 10005, "level"));   // 五娃礼包 for 10 diamonds
            Assert.Equal(0, Find(game.Saved("Player_ItemDatasFlag"), "id", 1, "num"));
            Assert.DoesNotContain("not on screen", output);
            Assert.DoesNotContain("Exception", log);
        }
    }
}
