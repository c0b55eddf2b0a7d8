using System;
using System.IO;
using Xunit;

namespace Kupao.Tests
{
    public class ConfigTests
    {
        [Fact]
        public void TablesLoadedAtBootFillTheMainScreen()
        {
            using HostSession game = new HostSession();
            var (output, log) = game.Run("frames 30; click LoginWindow/AnchorBottom/BTN-Login; frames 10; show MainFrameTopWindow; show MainWindow");
            Assert.Contains("Name \"葫芦小侠\"", output);   // multilingual 31, the default player name
            Assert.Contains("num \"30\"", output);          // constant tili_max
            Assert.Contains("Name \"大娃\"", output);       // player 10001, main_default_player_id
            Assert.DoesNotContain("Exception", log);
            Assert.DoesNotContain("加载失败", log);
        }

        [Fact]
        public void LookupsAnswerFromTheTablesInFileOrder()
        {
            UnityEngine.Application.dataPath = Path.Combine(AppContext.BaseDirectory, "Assets");
            Assert.Null(ConfigMultilingualDataMgr.Get(999999));
            Assert.Null(ConfigPlayerLvDataMgr.GetData(10001, 999));
            Assert.Equal(5, ConfigPlayerLvDataMgr.GetMaxLv(10001));
            Assert.Equal(1001001, Singleton<ConfigManager>.Instance.GetAllConfig<ConfigDungeonData>()[0].id);
            Assert.Equal(1001002, ConfigDungeonDataMgr.GetNextDungeonId(1001001));
        }
    }
}
