using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using Xunit;

namespace Kupao.Tests
{
    public class DailyTests
    {
        const string Login = "frames 30; click LoginWindow/AnchorBottom/BTN-Login; frames 10; click GiftBagWindow/AnchorCenter/Panel/btn_close; ";
        const string Sign = "click MainWindow/AnchorTL/Down/Sub/Grid/BTN-Sign; frames 60; ";
        // Levels 1 and 2 passed: sign-in opens from level 3 on (signgift_open_limit).
        const string Passed2 = "\"Player_DungeonDataFlag\": {\"cur\":1001003,\"Cur_StarReward_Lv\":0}, \"Player_DungeonSubDatasFlag\": [{\"dung_id\":1001001,\"dung_st\":3},{\"dung_id\":1001002,\"dung_st\":2}]";

        [Fact]
        public void SignInSyncsClockClaimsTodayOnceAndIsLockedForNewPlayers()
        {
            GameServer server = new GameServer();
            int port = HostSession.FreePort();
            server.Start(port);
            try
            {
                using HostSession fresh = new HostSession { Server = "http://127.0.0.1:" + port + "/" };
                var (locked, _) = fresh.Run(Login + "click MainWindow/AnchorTL/Down/Sub/Grid/BTN-Sign; frames 5; show MessageBox; show SignGiftWindow");
                Assert.Contains("通关葫芦山第2关后开放签到", locked);
                Assert.DoesNotContain("SignGiftWindow", locked);

                using HostSession game = new HostSession { Server = fresh.Server };
                WritePrefs(game, "{" + Passed2 + "}");
                // the window pops up on entering; closed, it comes back only through the server's clock
                var (output, log) = game.Run(Login + "click SignGiftWindow/AnchorCenter/Bg/Btn_close; frames 2; " + Sign
                    + "show SignGiftWindow; click SignGiftWindow/AnchorCenter/Btn_get; frames 3; show RewardWindow; show MainFrameTopWindow");
                Assert.Contains("第一天", output);
                Assert.Contains("Btn_get", output);
                Assert.Contains("恭喜获得", output);
                Assert.Contains("num \"1000\"", output.Substring(output.IndexOf("MainFrameTopWindow")));
                Assert.DoesNotContain("Exception", log);
                JsonNode sign = game.Saved("Player_SignDayFlag");
                Assert.Equal(1, (int)sign["Login_Reward_Day"]);
                Assert.Equal(2, (int)sign["Day_Reward_Flags"]);
                Assert.InRange((long)sign["Login_Reward_TimeStamp"], DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 120, DateTimeOffset.UtcNow.ToUnixTimeSeconds());

                // started again the same day: already claimed
                (output, log) = game.Run(Login + Sign + "show SignGiftWindow; click SignGiftWindow/AnchorCenter/Btn_get; frames 3; show RewardWindow; show MainFrameTopWindow");
                Assert.Contains("Btn_hasget", output);
                Assert.Contains("not on screen: SignGiftWindow/AnchorCenter/Btn_get", output);
                Assert.DoesNotContain("RewardWindow", output);
                Assert.Contains("num \"1000\"", output.Substring(output.IndexOf("MainFrameTopWindow")));
                Assert.DoesNotContain("Exception", log);
                Assert.Equal(sign.ToJsonString(), game.Saved("Player_SignDayFlag").ToJsonString());
            }
            finally
            {
                server.Stop();
            }
        }

        [Fact]
        public void TasksShowProgressAndClaimChestAndMultiplierWhenDone()
        {
            GameServer server = new GameServer();
            int port = HostSession.FreePort();
            server.Start(port);
            try
            {
                using HostSession game = new HostSession { Server = "http://127.0.0.1:" + port + "/" };
                long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
                WritePrefs(game, "{" + Passed2 + ", \"Player_TaskDataFlag\": {\"HaveAddScoringMultiple\":0,\"Reflesh_Task_TimeStamp\":" + now + "}, "
                    + "\"Player_TaskSubDatasFlag\": [{\"id\":1,\"num\":3000,\"max\":3000,\"getTask\":0},{\"id\":2,\"num\":500,\"max\":500,\"getTask\":0},{\"id\":4,\"num\":10,\"max\":50,\"getTask\":0}]}");
                // claims need the server's clock: the sign button syncs it
                var (output, log) = game.Run(Login + "click SignGiftWindow/AnchorCenter/Bg/Btn_close; " + Sign + "click SignGiftWindow/AnchorCenter/Bg/Btn_close; "
                    + "click MainWindow/AnchorTL/Down/Sub/Grid/BTN-Task; frames 3; show TaskWindow; "
                    + "click TaskWindow/AnchorCenter/Slider/Btn3/scale/icon; frames 3; show RewardWindow; "
                    + "click TaskWindow/AnchorCenter/Slider/Btn1/scale/icon; frames 3; show RewardWindow; click RewardWindow/AnchorC/Center/Panel/BtnOk; frames 2; "
                    + "click TaskWindow/AnchorCenter/Slider/Btn2/scale/icon; frames 3; show RewardWindow");
                Assert.Contains("单局得分达到3000分", output);
                Assert.Contains("num \"3000/3000\"", output);
                Assert.Contains("num \"10/50\"", output);
                string[] rewards = output.Split("RewardWindow\n"); // none for the unfinished third chest
                Assert.Equal(3, rewards.Length);
                Assert.Contains("name \"金币\"", rewards[1]);
                Assert.Contains("name \"得分加倍\"", rewards[2]);
                Assert.DoesNotContain("Exception", log);
                JsonNode tasks = game.Saved("Player_TaskSubDatasFlag");
                Assert.Equal(new[] { 1, 1, 0 }, new[] { (int)tasks[0]["getTask"], (int)tasks[1]["getTask"], (int)tasks[2]["getTask"] });
                Assert.Equal(1, (int)game.Saved("Player_TaskDataFlag")["HaveAddScoringMultiple"]);
                Assert.Equal("[{\"id\":2,\"num\":1000}]", game.Saved("Player_ItemDatasFlag").ToJsonString());
            }
            finally
            {
                server.Stop();
            }
        }

        [Fact]
        public void TengUnlocksEighthWithSevenOwnedAndBornShowsIt()
        {
            using HostSession game = new HostSession();
            string owned = "{\"id\":10001,\"level\":1},{\"id\":10002,\"level\":1},{\"id\":10003,\"level\":1},{\"id\":10004,\"level\":1},{\"id\":10005,\"level\":1},{\"id\":10006,\"level\":1}";
            WritePrefs(game, "{\"Player_GuideDataFlag\": {\"guide_id\":1300}, \"Player_PlayerDatasFlag\": [" + owned + "]}");
            string teng = "frames 30; click LoginWindow/AnchorBottom/BTN-Login; frames 10; click MainWindow/AnchorTR/down/BTN-Teng; frames 3; click TengWindow/AnchorCenter/hulu/8; frames 3; ";
            var (output, log) = game.Run(teng + "show MessageBox; show BornWindow");
            Assert.Contains("召唤七个葫芦娃后，即可解锁葫芦小金刚", output);
            Assert.DoesNotContain("BornWindow", output);

            WritePrefs(game, "{\"Player_GuideDataFlag\": {\"guide_id\":1300}, \"Player_PlayerDatasFlag\": [" + owned + ",{\"id\":10007,\"level\":1}]}");
            (output, log) = game.Run(teng + "show BornWindow; frames 75; click BornWindow/AnchorCenter/Panel/mask; frames 3; show; "
                + "click TengWindow/AnchorCenter/hulu/8; frames 3; show MessageBox");
            Assert.Contains("恭喜获得新角色：葫芦小金刚", output);
            string after = output.Substring(output.IndexOf("MainWindow"));
            Assert.DoesNotContain("BornWindow", after);
            Assert.Contains("8 [hulu_10008]\n        effect", after);
            Assert.Contains("葫芦小金刚已经解锁", after);
            Assert.DoesNotContain("Exception", log);
            Assert.Contains("{\"id\":10008,\"level\":1}", game.Saved("Player_PlayerDatasFlag").ToJsonString());
        }

        // Saved data as the game keeps it: each key's JSON text in the PlayerPrefs file.
        static void WritePrefs(HostSession game, string keys)
        {
            Dictionary<string, string> strings = new Dictionary<string, string>();
            foreach (KeyValuePair<string, JsonNode> key in JsonNode.Parse(keys).AsObject())
                strings[key.Key] = key.Value.ToJsonString();
            game.WriteSave(strings);
        }
    }
}
