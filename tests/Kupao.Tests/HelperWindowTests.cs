using System.Collections.Generic;
using System.Text.Json;
using System.Text.RegularExpressions;
using Xunit;

namespace Kupao.Tests
{
    // Settings, message boxes and helper windows, the newbie guide and quitting, played through the host.
    public class HelperWindowTests
    {
        const string EnterMain = "frames 30; click LoginWindow/AnchorBottom/BTN-Login; frames 10; click GiftBagWindow/AnchorCenter/Panel/btn_close; frames 3";
        const string Grid = "MainWindow/AnchorTL/Down/Sub/Grid/";

        static int Count(string text, string part)
        {
            return Regex.Matches(text, Regex.Escape(part)).Count;
        }

        [Fact]
        public void SettingsSwitchesAreKeptAcrossRestartAndAboutShowsVersion()
        {
            using HostSession game = new HostSession();
            var (output, log) = game.Run(EnterMain + "; click " + Grid + "BTN-Set; frames 2"
                + "; click SettingWindow/AnchorCenter/SetPanel/Music/BTN_Open; click SettingWindow/AnchorCenter/SetPanel/Shock/BTN_Open"
                + "; click SettingWindow/AnchorCenter/SetPanel/btn_about; frames 2; show SettingWindow"
                + "; click SettingWindow/AnchorCenter/BG/btn_close; frames 2; show SettingWindow");
            Assert.Contains("版本号：1.0.0", output);
            // closing About goes back to the switches instead of closing the window
            Assert.Contains("title \"设置\"", output);
            Assert.DoesNotContain("Exception", log);

            (output, log) = game.Run(EnterMain + "; click " + Grid + "BTN-Set; frames 2; show SettingWindow");
            Assert.Contains("Music\n        BTN_Close", output);
            Assert.Contains("MusicEffect\n        BTN_Open", output);
            Assert.Contains("Shock\n        BTN_Close", output);
            Assert.DoesNotContain("Exception", log);
        }

        [Fact]
        public void MessageBoxReopensWithNewText()
        {
            using HostSession game = new HostSession();
            var (output, log) = game.Run(EnterMain
                // a box re-opened while open shows the new text and buttons
                + "; click " + Grid + "BTN-Sign; frames 2; show MessageBox; click " + Grid + "BTN-Quit; frames 2; show MessageBox"
                + "; click MessageBox/btn_sure; frames 2; show MessageBox");
            Assert.Contains("lab_text \"通关葫芦山第2关后开放签到\"\n  btn_sure2", output);
            Assert.Contains("lab_title \"退出游戏\"", output);
            Assert.Contains("btn_sure\n    Label \"取消\"\n  btn_cancel\n    Label \"确定\"", output);
            Assert.Equal(1, Count(output, "退出游戏"));
            Assert.DoesNotContain("Exception", log);
        }

        [Fact]
        public void RewardsQueuedAreShownOneAfterAnotherAndSurplusFragmentsAreExchanged()
        {
            using HostSession game = new HostSession();
            // a player past the guide owning 大娃 and 五娃, with 100 diamonds and 24 stars, three star tiers claimed
            var subs = new List<object>();
            foreach (int id in new[] { 1001001, 1001002, 1001003, 1001004, 1001005, 1001006, 1002001, 1002002 })
                subs.Add(new { dung_id = id, dung_st = 3 });
            var strings = new Dictionary<string, string>
            {
                ["Player_GuideDataFlag"] = "{\"guide_id\":1300}",
                ["Player_PlayerDatasFlag"] = "[{\"id\":10001,\"level\":1},{\"id\":10005,\"level\":1}]",
                ["Player_ItemDatasFlag"] = "[{\"id\":1,\"num\":100}]",
                ["Player_DungeonDataFlag"] = "{\"cur\":1002003,\"Cur_StarReward_Lv\":3}",
                ["Player_DungeonSubDatasFlag"] = JsonSerializer.Serialize(subs),
            };
            game.WriteSave(strings);
            const string Buy = "click PurchaseWindow/AnchorCenter/SCV_Items/PurchaseAdItem1/btn_buy; frames 2";
            const string Ok = "click RewardWindow/AnchorC/Center/Panel/BtnOk; frames 2; show RewardWindow";

            var (output, log) = game.Run("frames 30; click LoginWindow/AnchorBottom/BTN-Login; frames 10"
                // energy drinks bought twice: the second reward waits for the first to close
                + "; click MainWindow/AnchorTR/up/BTN-Shop; frames 3; click PurchaseWindow/AnchorBottom/btn_prop; frames 2"
                + "; " + Buy + "; " + Buy + "; show RewardWindow; " + Ok
                // peaches bought in the stamina shop meanwhile are shown after it, then the shop comes back
                + "; click MainFrameTopWindow/AnchorTL/tili/BTN-Add; frames 2; click GiftBagWindow/AnchorCenter/Panel/btn_close; frames 2"
                + "; click ShopWindow/AnchorCenter/SCV_Items/Item/ShopItem#2/btn_buy; frames 2; " + Ok + "; " + Ok + "; show ShopWindow"
                + "; click PurchaseWindow/AnchorCenter/BG/btn_back; frames 2");
            Assert.Equal(2, Count(output, "name \"能量药水\"\n          num \"5\""));
            Assert.Contains("\"id\":21005,\"num\":10", game.Saved("Player_ItemDatasFlag").ToJsonString());
            Assert.Contains("name \"体力\"\n          num \"5\"", output);
            Assert.Contains("title \"体力商城\"", output);
            Assert.Equal(5, (int)game.Saved("Player_MainDataFlag")["tili"]);
            Assert.DoesNotContain("Exception", log);

            // the fourth star tier gives 五娃's fragments, owned already: they turn into gold
            (output, log) = game.Run("frames 30; click LoginWindow/AnchorBottom/BTN-Login; frames 10"
                + "; click MainWindow/AnchorBR/BTN-LevelStart; frames 10; click MapWindow/AnchorBR/panel/btn_star; frames 3"
                + "; click StarRewardWindow/AnchorCenter/Btn_sure; frames 3; show RewardWindow; show FragmentExchangeWindow"
                + "; click RewardWindow/AnchorC/Center/Panel/BtnOk; click FragmentExchangeWindow/AnchorC/Center/BtnOk; frames 2"
                + "; show FragmentExchangeWindow; show MainFrameTopWindow");
            Assert.Contains("name \"五娃碎片\"\n          num \"10\"", output);
            Assert.Contains("tip \"碎片已集齐，多余的碎片已转换成金币\"", output);
            Assert.Contains("Item\n        num \"1000\"", output);
            Assert.Equal(1, Count(output, "FragmentExchangeWindow"));
            Assert.Contains("num \"1000\"", output.Substring(output.IndexOf("MainFrameTopWindow")));
            Assert.Contains("\"id\":22105,\"num\":0", game.Saved("Player_ItemDatasFlag").ToJsonString());
            Assert.DoesNotContain("Exception", log);
        }

        [Fact]
        public void GuideStepsInvokeTheirTargetsOnTheirWindows()
        {
            using HostSession game = new HostSession();
            var (output, log) = game.Run("frames 30; click LoginWindow/AnchorBottom/BTN-Login; frames 10"
                + "; click GiftBagWindow/AnchorCenter/Panel/BtnOk; frames 70; click BornWindow/AnchorCenter/Panel/mask; frames 5"
                + "; show GuideWindow; click GuideWindow/Center/Background; frames 2; show GuideWindow"
                + "; click GuideWindow/Center/Cursor; frames 30; show MapWindow; show GuideWindow"
                + "; click GuideWindow/Center/Cursor; frames 5; show GuideWindow; show MapWindow");
            Assert.Contains("欢迎来到葫芦娃跑酷！", output);
            Assert.Contains("点击「冒险」按钮，开始闯关吧！", output);
            // the cursor's target opened the map, whose own step follows
            Assert.Contains("MapWindow\n", output);
            Assert.Contains("点击第一关，看看关卡目标。", output);
            // the last step's target showed the first level's detail and the guide is over
            Assert.Contains("levelname \"葫芦山第1关\"", output);
            Assert.Equal(3, Count(output, "GuideWindow\n"));
            Assert.Equal(1300, (int)game.Saved("Player_GuideDataFlag")["guide_id"]);
            Assert.DoesNotContain("Exception", log);
        }

        [Fact]
        public void QuitAsksAndOnlyTheCancelSideExits()
        {
            using HostSession game = new HostSession();
            var (output, log) = game.Run(EnterMain
                + "; key Escape; frames 2; show MessageBox; click MessageBox/btn_sure; frames 2; show MessageBox"
                + "; click " + Grid + "BTN-Quit; frames 2; click MessageBox/btn_cancel; frames 2; show MessageBox; show MainWindow");
            Assert.Contains("lab_title \"退出游戏\"", output);
            Assert.Equal(1, Count(output, "MessageBox"));
            Assert.Equal(1, Count(log, "[activity] ExitGame()"));
            // the player ends there: what follows is not read
            Assert.Contains("Application.Quit", log);
            Assert.DoesNotContain("MainWindow", output);
            Assert.DoesNotContain("Exception", log);
        }
    }
}
