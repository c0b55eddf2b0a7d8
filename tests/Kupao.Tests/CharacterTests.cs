using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using Xunit;

namespace Kupao.Tests
{
    // The main screen, the characters: entering, switching, unlocking and levelling, and what a restart keeps.
    public class CharacterTests
    {
        const string Enter = "frames 30; click LoginWindow/AnchorBottom/BTN-Login; frames 40";

        [Fact]
        public void EnterShowsMainScreenAndStaminaComesBack()
        {
            using HostSession game = new HostSession();
            var (output, log) = game.Run(Enter + "; show; click GiftBagWindow/AnchorCenter/Panel/BtnOk; frames 5");
            Assert.Equal("葫芦小侠", Label(output, "MainFrameTopWindow/AnchorTL/Name"));
            Assert.Equal("0", Label(output, "MainFrameTopWindow/AnchorTL/gold/num"));
            Assert.Equal("0", Label(output, "MainFrameTopWindow/AnchorTL/fuhuo/num"));
            Assert.Equal("30", Label(output, "MainFrameTopWindow/AnchorTL/tili/num"));
            Assert.Equal("大娃", Label(output, "MainWindow/AnchorR/Name"));
            Assert.Equal("[bg-fy001]", Node(output, "SwitchWindow/AnchorC/grid/0"));
            Assert.DoesNotContain("Exception", log);

            // with a character and stamina below the cap, last restored 650 s ago: 1 point comes back every 300 s
            JsonObject main = game.Saved("Player_MainDataFlag").AsObject();
            main["tili"] = 20;
            main["lastAddTiliTime"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 650;
            game.Save("Player_MainDataFlag", main);
            (output, log) = game.Run(Enter + "; show MainFrameTopWindow; frames 70; show MainFrameTopWindow");
            Assert.Equal(new[] { "22", "22" }, Labels(output, "MainFrameTopWindow/AnchorTL/tili/num"));
            List<string> countdown = Labels(output, "MainFrameTopWindow/AnchorTL/tili/countdown");
            Assert.Equal(2, countdown.Count);
            Assert.True(string.CompareOrdinal(countdown[1], countdown[0]) < 0, string.Join(" ", countdown));
            Assert.Equal(22, (int)game.Saved("Player_MainDataFlag")["tili"]);
            Assert.DoesNotContain("Exception", log);
        }

        [Fact]
        public void SwitchChangesAndSavesTheCurrentCharacter()
        {
            using HostSession game = new HostSession();
            var (output, log) = game.Run(Enter + "; click GiftBagWindow/AnchorCenter/Panel/btn_close; frames 5"
                // the second click comes before the new character has come in: it does not count
                + "; click SwitchWindow/AnchorC/BTN-Right; frames 1; click SwitchWindow/AnchorC/BTN-Right; frames 70; show SwitchWindow; show MainWindow"
                + "; click SwitchWindow/AnchorC/grid/5; frames 70; click SwitchWindow/AnchorC/BTN-Left; frames 70; show SwitchWindow; show MainWindow");
            Assert.Equal(new[] { "二娃", "五娃" }, Labels(output, "MainWindow/AnchorR/Name"));
            Assert.Equal(new[] { "[bg-fy001]", "[bg-fy002]" }, Nodes(output, "SwitchWindow/AnchorC/grid/1"));
            Assert.Equal(new[] { "[bg-fy002]", "[bg-fy001]" }, Nodes(output, "SwitchWindow/AnchorC/grid/4"));
            Assert.Equal(10005, (int)game.Saved("Player_MainDataFlag")["curPlayerId"]);
            Assert.DoesNotContain("Exception", log);
        }

        [Fact]
        public void UnlockAndLevelUpSpendGold()
        {
            using HostSession game = new HostSession();
            var (output, log) = game.Run(Enter + "; click GiftBagWindow/AnchorCenter/Panel/btn_close; frames 5"
                + "; click MainWindow/AnchorR/BTN-Create; frames 5; show MessageBox");
            Assert.Equal("金币不足", Label(output, "MessageBox/lab_title"));
            Assert.Null(game.Saved("Player_PlayerDatasFlag"));
            Assert.DoesNotContain("Exception", log);

            // 6000 gold saved up and the first level passed
            game.Save("Player_ItemDatasFlag", JsonNode.Parse("[{\"id\":2,\"num\":6000}]"));
            game.Save("Player_DungeonSubDatasFlag", JsonNode.Parse("[{\"dung_id\":1001001,\"dung_st\":1}]"));
            (output, log) = game.Run(Enter + "; click MainWindow/AnchorR/BTN-Create; frames 5; show MessageBox"
                + "; click MessageBox/btn_sure; frames 80; show BornWindow; click BornWindow/AnchorCenter/Panel/mask; frames 40"
                + "; click MainWindow/AnchorR/BTN-Levelup; frames 40; show MainWindow; show MainFrameTopWindow"
                + "; click MainWindow/AnchorR/BTN-Maxlevelup; frames 5; show GiftBagWindow");
            Assert.Equal("是否花费5000金币购买？", Label(output, "MessageBox/lab_text"));
            Assert.Equal("恭喜获得新角色：大娃", Label(output, "BornWindow/AnchorCenter/Panel/Name"));
            Assert.Equal("Lv.2", Label(output, "MainWindow/AnchorR/Name/LV"));
            Assert.Equal("0", Label(output, "MainFrameTopWindow/AnchorTL/gold/num"));
            Assert.Equal("一键满级", Label(output, "GiftBagWindow/AnchorCenter/Panel/Sprite/lab_title"));
            Assert.Equal(2, (int)game.Saved("Player_PlayerDatasFlag")[0]["level"]);
            Assert.Equal(0, (int)game.Saved("Player_ItemDatasFlag")[0]["num"]);
            Assert.DoesNotContain("Exception", log);
        }

        [Fact]
        public void ProgressSurvivesRestart()
        {
            using HostSession game = new HostSession();
            // the newbie gift gives 大娃 and 2000 gold; no level-up before the first level is passed
            var (output, log) = game.Run(Enter + "; click GiftBagWindow/AnchorCenter/Panel/BtnOk; frames 80; click BornWindow/AnchorCenter/Panel/mask; frames 40"
                + "; click MainWindow/AnchorR/BTN-Levelup; frames 5; show TipsWindow; click SwitchWindow/AnchorC/BTN-Right; frames 70");
            Assert.Equal("通关葫芦山第1关后才能继续升级", Label(output, "TipsWindow/AnchorCenter/lb_tip"));
            Assert.DoesNotContain("Exception", log);

            game.Save("Player_DungeonSubDatasFlag", JsonNode.Parse("[{\"dung_id\":1001001,\"dung_st\":1}]"));
            (output, log) = game.Run(Enter + "; show MainFrameTopWindow; show MainWindow"
                + "; click SwitchWindow/AnchorC/BTN-Left; frames 70; click MainWindow/AnchorR/BTN-Levelup; frames 40");
            Assert.Equal("2000", Label(output, "MainFrameTopWindow/AnchorTL/gold/num"));
            Assert.Equal("二娃", Label(output, "MainWindow/AnchorR/Name"));
            Assert.DoesNotContain("Exception", log);

            (output, log) = game.Run(Enter + "; show MainFrameTopWindow; show MainWindow");
            Assert.Equal("1000", Label(output, "MainFrameTopWindow/AnchorTL/gold/num"));
            Assert.Equal("大娃", Label(output, "MainWindow/AnchorR/Name"));
            Assert.Equal("Lv.2", Label(output, "MainWindow/AnchorR/Name/LV"));
            Assert.Null(Node(output, "MainWindow/AnchorR/BTN-Create"));
            Assert.DoesNotContain("Exception", log);
        }

        // `show` prints one object a line, two spaces a level, then "label text" and/or [sprite]
        static List<(string path, string rest)> Tree(string output)
        {
            var result = new List<(string, string)>();
            var stack = new List<string>();
            foreach (string line in output.Split('\n'))
            {
                string content = line.TrimEnd('\r').TrimStart(' ');
                if (content.Length == 0) continue;
                int depth = (line.Length - line.TrimStart(' ').Length) / 2;
                int cut = content.IndexOf(" \"");
                int sprite = content.IndexOf(" [");
                if (cut < 0 || (sprite >= 0 && sprite < cut)) cut = sprite;
                string name = cut < 0 ? content : content.Substring(0, cut);
                stack.RemoveRange(Math.Min(depth, stack.Count), stack.Count - Math.Min(depth, stack.Count));
                stack.Add(name);
                result.Add((string.Join("/", stack), cut < 0 ? "" : content.Substring(cut + 1)));
            }
            return result;
        }

        static List<string> Nodes(string output, string path)
        {
            return Tree(output).FindAll(n => n.path == path).ConvertAll(n => n.rest);
        }

        static string Node(string output, string path)
        {
            List<string> all = Nodes(output, path);
            return all.Count == 0 ? null : all[all.Count - 1];
        }

        static List<string> Labels(string output, string path)
        {
            return Nodes(output, path).ConvertAll(rest => rest.StartsWith("\"") ? rest.Substring(1, rest.LastIndexOf('"') - 1) : null);
        }

        static string Label(string output, string path)
        {
            List<string> all = Labels(output, path);
            return all.Count == 0 ? null : all[all.Count - 1];
        }
    }
}
