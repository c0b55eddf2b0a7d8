using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

namespace Kupao.Tests
{
    // The game's server exchanges (getrank, sendrank, modifyname) against the server stand-in.
    public class ServerTests : IDisposable
    {
        const string Enter = "frames 30; click LoginWindow/AnchorBottom/BTN-Login; frames 10; ";
        const string Rank = "click MainWindow/AnchorTR/up/BTN-Rank; frames 60; ";

        readonly GameServer server = new GameServer();
        readonly string url;
        readonly HttpClient http = new HttpClient();

        public ServerTests()
        {
            int port = HostSession.FreePort();
            server.Start(port);
            url = "http://127.0.0.1:" + port + "/";
        }

        public void Dispose()
        {
            server.Stop();
            http.Dispose();
        }

        // Other players' scores, sent straight to the server.
        async Task SendScores(params (string id, string name, int score)[] rows)
        {
            foreach (var r in rows)
                await http.GetStringAsync(url + "sendrank?id=" + r.id + "&score=" + r.score + "&name=" + Uri.EscapeDataString(r.name) + "&image_id=1");
        }

        [Fact]
        public async Task RankWithoutBestScoreFetchesRanking()
        {
            await SendScores(("a", "一号", 500));
            using HostSession game = new HostSession { Server = url };
            var (output, log) = game.Run(Enter + Rank + "show RankWindow");
            Assert.Contains("player_name \"一号\"", output);
            Assert.Contains("LastRank \"未上榜\"", output);
            Assert.DoesNotContain("Exception", log);
        }

        [Fact]
        public async Task RankWithBestScoreSendsItAndShowsOwnPlace()
        {
            // 30 players ahead: the top 10, a separator row, then the player's neighbours
            await SendScores(Enumerable.Range(1, 30).Select(i => ("p" + i, "玩家" + i, 1000 + i)).ToArray());
            using HostSession game = new HostSession { Server = url };
            game.WriteSave(new Dictionary<string, string> { ["Player_ResultDataFlag"] = "{\"LastKuapoHighScore\":350}" });
            var (output, log) = game.Run(Enter + Rank + "show RankWindow");
            Assert.Contains("RankItem10\n        white_point\n      RankItem11", output);
            Assert.Contains("background [bg_pmdk003]\n          rank_icon\n          rank_label \"31\"", output);
            Assert.Contains("LastRank \"31\"", output);
            string ranking = await http.GetStringAsync(url + "getrank?id=" + UnityEngine.SystemInfo.deviceUniqueIdentifier);
            Assert.Contains("\"score\":350", ranking);
            Assert.Contains("\\u846B\\u82A6\\u5C0F\\u4FA0", ranking); // 葫芦小侠, as the game sent it
            Assert.DoesNotContain("Exception", log);
        }

        [Fact]
        public async Task RenameRefusesBadNamesThenRenamesThroughServer()
        {
            await SendScores((UnityEngine.SystemInfo.deviceUniqueIdentifier, "旧名", 50));
            using HostSession game = new HostSession { Server = url };
            var (output, log) = game.Run(Enter + Rank +
                "click RankWindow/AnchorCenter/BTN-ChangeName; frames 3; " +
                "type SetNameWindow/AnchorCenter/Input 大蛇精; click SetNameWindow/AnchorCenter/BtnOk; frames 3; show MessageBox; click MessageBox/btn_sure2; frames 2; " +
                "type SetNameWindow/AnchorCenter/Input 一二三四五六七八九; click SetNameWindow/AnchorCenter/BtnOk; frames 3; show MessageBox; click MessageBox/btn_sure2; frames 2; " +
                "click SetNameWindow/AnchorCenter/BtnRandomName; frames 2; show SetNameWindow; " +
                "type SetNameWindow/AnchorCenter/Input 小&明; click SetNameWindow/AnchorCenter/BtnOk; frames 60; show MessageBox; " +
                "click MessageBox/btn_sure2; frames 3; show MainFrameTopWindow");
            int banned = output.IndexOf("昵称包含敏感词汇");
            int tooLong = output.IndexOf("昵称字数过多");
            Assert.True(banned >= 0 && tooLong > banned);
            string random = Regex.Match(output.Substring(tooLong), "SetNameWindow\\n(?:.*\\n)*?      Label \"(.*)\"").Groups[1].Value;
            Assert.NotEqual("", random);
            Assert.NotEqual("一二三四五六七八九", random);
            Assert.Contains("修改昵称成功", output);
            Assert.Contains("Name \"小&明\"", output.Substring(output.LastIndexOf("MainFrameTopWindow")));
            Assert.Equal("小&明", (string)game.Saved("Player_MainDataFlag")["name"]);
            Assert.Contains("\\u5C0F\\u0026\\u660E", await http.GetStringAsync(url + "getrank?id=a")); // the server stored it whole
            Assert.DoesNotContain("Exception", log);
        }

        [Fact]
        public void RenameWhileUnrankedStaysLocal()
        {
            using HostSession game = new HostSession { Server = url };
            var (output, log) = game.Run(Enter + Rank +
                "click RankWindow/AnchorCenter/BTN-ChangeName; frames 3; " +
                "type SetNameWindow/AnchorCenter/Input 小明; click SetNameWindow/AnchorCenter/BtnOk; frames 3; show MessageBox");
            Assert.Contains("修改昵称成功", output);
            Assert.Equal("小明", (string)game.Saved("Player_MainDataFlag")["name"]);
            Assert.DoesNotContain("Exception", log);
        }

        [Fact]
        public void NoServerClosesBusyOverlayAndGoesOn()
        {
            using HostSession game = new HostSession(); // nothing listens on its address
            var (output, log) = game.Run(Enter + Rank + "show BusyWindow; " + Rank + "show");
            Assert.Equal(2, Regex.Matches(log, "http .*getrank.* failed").Count);
            Assert.DoesNotContain("BusyWindow", output);
            Assert.DoesNotContain("RankWindow", output);
            Assert.Contains("MainWindow", output);
            Assert.DoesNotContain("Exception", log);
        }
    }
}
