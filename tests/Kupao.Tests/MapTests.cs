using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Nodes;
using Xunit;

namespace Kupao.Tests
{
    public class MapTests
    {
        const string Grid = "MapWindow/AnchorCenter/LevelDetail/SCV_Items/Grid/";
        const string KupaoItem = "KupaoShopWindow/AnchorCenter/SCV_Items/Item/ShopItem";

        // A player who owns the first character, with the given gold, diamonds and dungeon stars.
        static void WriteSave(HostSession game, int gold, int diamonds, int cur, params (int id, int star)[] dungeons)
        {
            var subs = new List<object>();
            foreach (var d in dungeons)
                subs.Add(new { dung_id = d.id, dung_st = d.star });
            var strings = new Dictionary<string, string>
            {
                ["Player_PlayerDatasFlag"] = JsonSerializer.Serialize(new[] { new { id = 10001, level = 1 } }),
                ["Player_MainDataFlag"] = JsonSerializer.Serialize(new { tili = 30, curPlayerId = 10001 }),
                ["Player_ItemDatasFlag"] = JsonSerializer.Serialize(new[] { new { id = 1, num = diamonds }, new { id = 2, num = gold } }),
                ["Player_DungeonDataFlag"] = JsonSerializer.Serialize(new { cur }),
                ["Player_DungeonSubDatasFlag"] = JsonSerializer.Serialize(subs),
            };
            game.WriteSave(strings);
        }

        static int ItemNum(HostSession game, int id)
        {
            foreach (JsonNode item in game.Saved("Player_ItemDatasFlag").AsArray())
                if ((int)item["id"] == id)
                    return (int)item["num"];
            return 0;
        }

        // The run scenes are not written: after entering the run state the host logs the missing scene objects and goes on.
        static void AssertCleanUntil(string log, string mark)
        {
            int at = log.IndexOf(mark);
            Assert.True(at >= 0, "missing: " + mark);
            Assert.DoesNotContain("Exception", log.Substring(0, at));
        }

        [Fact]
        public void MapClaimsStarTierSelectsDungeonBuysStartItemsAndPlays()
        {
            using HostSession game = new HostSession();
            WriteSave(game, 1500, 0, 1001003, (1001001, 3), (1001002, 3));
            var (output, log) = game.Run("frames 30; click LoginWindow/AnchorBottom/BTN-Login; frames 10; " +
                "click MainWindow/AnchorBR/BTN-LevelStart; frames 10; show MapWindow; " +
                "click MapWindow/AnchorBR/panel/btn_star; frames 3; click StarRewardWindow/AnchorCenter/Btn_sure; frames 3; " +
                "show RewardWindow; show StarRewardWindow; " +
                "click RewardWindow/AnchorC/Center/Panel/BtnOk; click StarRewardWindow/AnchorCenter/btn_reback; " +
                "click MapWindow/AnchorCenter/MapScroll/Dungeon/1001/003; frames 3; " +
                $"click {Grid}ShopItemTmp1/BTN_Open; click {Grid}ShopItemTmp2/btn_buy; click {Grid}ShopItemTmp1/btn_buy; frames 3; " +
                "show MapWindow; show MessageBox; click MessageBox/btn_close; " +
                "click MapWindow/AnchorCenter/LevelDetail/Bg/BTN-Play; frames 60; show");

            string[] shows = output.Split("MapWindow\n");
            Assert.Contains("Label \"6/6\"", shows[1]);
            // the first tier (6 stars, 1000 gold) is claimed; the next needs 12 and cannot be claimed yet
            Assert.Contains("RewardWindow", output);
            Assert.Contains("name \"金币\"", output);
            Assert.Contains("领取当前奖励需要星星数：12", output);
            Assert.Contains("Btn_hasget", output);
            Assert.DoesNotContain("Btn_sure", output);
            Assert.Equal(1, (int)game.Saved("Player_DungeonDataFlag")["Cur_StarReward_Lv"]);

            // detail of the third dungeon; double score toggled on, shield bought for gold, no diamonds for double score
            string map = shows[2];
            Assert.Contains("levelname \"葫芦山第3关\"", map);
            string doubleScore = map.Substring(map.IndexOf("ShopItemTmp1"), map.IndexOf("ShopItemTmp2") - map.IndexOf("ShopItemTmp1"));
            Assert.Contains("BG", doubleScore);
            Assert.Contains("count \"1\"", map.Substring(map.IndexOf("ShopItemTmp2"), map.IndexOf("ShopItemTmp3") - map.IndexOf("ShopItemTmp2")));
            Assert.Contains("lab_title \"钻石不足\"", output);
            Assert.Equal(1500 + 1000 - 1000, ItemNum(game, 2));
            Assert.Equal(1, ItemNum(game, 21002));
            Assert.Equal(0, ItemNum(game, 21001));

            // Play spends one stamina and enters the level run; the host goes on
            Assert.Equal(29, (int)game.Saved("Player_MainDataFlag")["tili"]);
            Assert.Contains("关卡 1001003 开始", log);
            AssertCleanUntil(log, "Enter GameState_Task state.");
            Assert.Contains("LoadingWindow", output);
        }

        [Fact]
        public void EndlessShopIsLockedThenBuysStartItemsAndStarts()
        {
            using HostSession game = new HostSession();
            WriteSave(game, 0, 7, 1001003, (1001001, 3), (1001002, 3));
            var (locked, _) = game.Run("frames 30; click LoginWindow/AnchorBottom/BTN-Login; frames 10; " +
                "click MainWindow/AnchorBL/BTN-WuJingStart; frames 3; show");
            Assert.Contains("通关葫芦山第3关后开放无尽模式", locked);
            Assert.DoesNotContain("KupaoShopWindow", locked);

            WriteSave(game, 1000, 7, 1001004, (1001001, 3), (1001002, 3), (1001003, 1));
            var (output, log) = game.Run("frames 30; click LoginWindow/AnchorBottom/BTN-Login; frames 10; " +
                "click MainWindow/AnchorBL/BTN-WuJingStart; frames 3; " +
                $"click {KupaoItem}/btn_buy; click {KupaoItem}/BTN_Open; click {KupaoItem}#2/btn_buy; frames 3; show KupaoShopWindow; " +
                $"click {KupaoItem}/btn_buy; frames 3; show MessageBox; click MessageBox/btn_close; " +
                "click KupaoShopWindow/AnchorBottom/btn_start; frames 60; show");

            // the first item (double score, 5 diamonds): bought once (which flags it for use), then toggled off; a second buy lacks diamonds
            string first = output.Substring(output.IndexOf("ShopItem"), output.IndexOf("ShopItem", output.IndexOf("ShopItem") + 1) - output.IndexOf("ShopItem"));
            Assert.Contains("name \"双倍得分\"", first);
            Assert.Contains("count \"1\"", first);
            Assert.DoesNotContain("BG", first);
            Assert.Contains("lab_title \"钻石不足\"", output);
            Assert.Equal(2, ItemNum(game, 1));
            Assert.Equal(1, ItemNum(game, 21001));
            // the second (shield, 1000 gold) bought once
            int shield = output.IndexOf("name \"护盾\"");
            Assert.Contains("count \"1\"", output.Substring(shield, output.IndexOf("name \"开局冲刺\"") - shield));
            Assert.Equal(0, ItemNum(game, 2));
            Assert.Equal(1, ItemNum(game, 21002));

            // Start spends one stamina and enters the endless run; the host goes on
            Assert.Equal(29, (int)game.Saved("Player_MainDataFlag")["tili"]);
            AssertCleanUntil(log, "Enter GameState_Kupao state.");
            Assert.Contains("LoadingWindow", output);
        }
    }
}
