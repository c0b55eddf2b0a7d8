using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace Kupao.Tests
{
    // Settings, message boxes and helper windows, the newbie guide and quitting, played through the host.
    public class HelperWindowTests
    {
        const string EnterMain = "frames 30; click LoginWindow/AnchorBottom/BTN-Login; frames 10; click GiftBagWindow/AnchorCenter/Panel/btn_close; frames 3";
        const string Grid = "MainWindow/AnchorTL/Down/Sub/Grid/";

        static string Prefs(HostSession game)
        {
            return File.ReadAllText(Path.Combine(game.SaveFolder, "playerprefs.json"));
        }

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
            Assert.Contains("\"sound_music_enable\":0", Prefs(game));
            Assert.Contains("\"sound_shock_enable\":0", Prefs(game));
            Assert.DoesNotContain("Exception", log);

            (output, log) = game.Run(EnterMain + "; click " + Grid + "BTN-Set; frames 2; show SettingWindow");
            Assert.Contains("Music\n        BTN_Close", output);
            Assert.Contains("MusicEffect\n        BTN_Open", output);
            Assert.Contains("Shock\n        BTN_Close", output);
            Assert.DoesNotContain("Exception", log);
        }

        [Fact]
        public void MessageBoxReopensWithNewTextAndBusyOverlayClosesWithoutServer()
        {
            using HostSession game = new HostSession();
            var (output, log) = game.Run(EnterMain
                // a box re-opened while open shows the new text and buttons
                + "; click " + Grid + "BTN-Sign; frames 2; show MessageBox; click " + Grid + "BTN-Quit; frames 2; show MessageBox"
                + "; click MessageBox/btn_sure; frames 2; show MessageBox"
                // unpaid purchase: its answer closes the never-opened busy overlay, then the failure box
                + "; click MainWindow/AnchorTR/up/BTN-SuperGift; frames 2; click GiftBagWindow/AnchorCenter/Panel/BtnOk; frames 3; show MessageBox"
                + "; click MessageBox/btn_sure2; frames 2"
                // rank with no server: the overlay opens, closes again on the error, the game goes on
                + "; click MainWindow/AnchorTR/up/BTN-Rank; show BusyWindow; frames 60; show BusyWindow"
                + "; click " + Grid + "BTN-Set; frames 2; show SettingWindow");
            Assert.Contains("lab_text \"通关葫芦山第2关后开放签到\"\n  btn_sure2", output);
            Assert.Contains("lab_title \"退出游戏\"", output);
            Assert.Contains("btn_sure\n    Label \"取消\"\n  btn_cancel\n    Label \"确定\"", output);
            Assert.Equal(1, Count(output, "退出游戏"));
            Assert.Contains("lab_text \"购买失败，请稍后再试\"", output);
            Assert.Equal(1, Count(output, "BusyWindow"));
            Assert.Contains("title \"设置\"", output);
            Assert.Contains("[activity] onPurchase(", log);
            Assert.Contains("getrank", log);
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
            Assert.Contains("点击「开始」，进入关卡吧！", output);
            Assert.Contains("levelname \"葫芦山第1关\"", output);
            Assert.Contains("guide_id\\\":1300", Prefs(game));
            Assert.DoesNotContain("Exception", log);
        }

        [Fact]
        public void QuitAsksAndOnlyTheCancelSideExits()
        {
            using HostSession game = new HostSession();
            var (output, log) = game.Run(EnterMain
                + "; key Escape; frames 2; show MessageBox; click MessageBox/btn_sure; frames 2; show MessageBox"
                + "; click " + Grid + "BTN-Quit; frames 2; click MessageBox/btn_cancel; frames 2; show MessageBox");
            Assert.Contains("lab_title \"退出游戏\"", output);
            Assert.Equal(1, Count(output, "MessageBox"));
            Assert.Equal(1, Count(log, "[activity] ExitGame()"));
            Assert.DoesNotContain("Exception", log);
        }
    }
}
