using Xunit;

namespace Kupao.Tests
{
    public class BootTests
    {
        [Fact]
        public void BootReachesLoginAndLoginEntersMain()
        {
            using HostSession game = new HostSession();
            var (output, log) = game.Run("frames 30; show; click LoginWindow/AnchorBottom/BTN-Login; frames 5");
            Assert.Contains("LoginWindow", output);
            Assert.Contains("BTN-Login", output);
            Assert.DoesNotContain("LoadingWindow", output);
            Assert.Contains("Enter GameState_Main state.", log);
        }
    }
}
