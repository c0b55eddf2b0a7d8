using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

namespace Kupao.Tests
{
    // The game booted once in this process on the engine stand-in, with the server stand-in on a loopback port.
    // Engine and game statics live for the whole process: every in-process test is in this one collection.
    public sealed class InProcessGame : IDisposable
    {
        public const float Step = 1f / 30f;

        public readonly StringWriter Log = new StringWriter();
        public readonly GameServer Server = new GameServer();
        public readonly string ServerUrl;
        public readonly HostSession Save = new HostSession();

        public InProcessGame()
        {
            int port = HostSession.FreePort();
            Server.Start(port);
            ServerUrl = "http://127.0.0.1:" + port + "/";
            Environment.SetEnvironmentVariable("KUPAO_SERVER", ServerUrl);

            Console.SetError(TextWriter.Synchronized(Log));
            Application.dataPath = Path.Combine(AppContext.BaseDirectory, "Assets");
            Application.persistentDataPath = Save.SaveFolder;
            // a player with the first character at level 3 and 10 diamonds, past the third level, so the endless run is open
            Save.WriteSave(new Dictionary<string, string>
            {
                ["Player_PlayerDatasFlag"] = JsonSerializer.Serialize(new[] { new { id = 10001, level = 3 } }),
                ["Player_MainDataFlag"] = JsonSerializer.Serialize(new { tili = 30, curPlayerId = 10001 }),
                ["Player_ItemDatasFlag"] = JsonSerializer.Serialize(new[] { new { id = 1, num = 10 } }),
                ["Player_DungeonDataFlag"] = JsonSerializer.Serialize(new { cur = 1001004 }),
                ["Player_DungeonSubDatasFlag"] = JsonSerializer.Serialize(new[] { new { dung_id = 1001001, dung_st = 3 }, new { dung_id = 1001002, dung_st = 3 }, new { dung_id = 1001003, dung_st = 1 } }),
            });

            // The run scenes' objects exist once their scene is loaded, before the game hears of it.
            Singleton<SceneMgr>.Instance.on_scene_loaded_event += scene =>
            {
                if (scene == "kupao" || scene == "task")
                    RunScene.Build();
            };
            new GameObject("Framework").AddComponent<Framework>();
            Until(() => Find("LoginWindow/AnchorBottom/BTN-Login") != null, "login screen");
            Click("LoginWindow/AnchorBottom/BTN-Login");
            Until(() => SingletonWindow<MainWindow>.Instance != null && SingletonWindow<MainWindow>.Instance.IsOpened, "main screen");
        }

        public void Frames(int count)
        {
            for (int i = 0; i < count; i++)
                Engine.Frame(Step);
        }

        // Runs frames until the condition holds (server replies come on other threads: a wall-clock limit).
        public void Until(Func<bool> condition, string what, double seconds = 60)
        {
            Stopwatch clock = Stopwatch.StartNew();
            while (!condition())
            {
                if (clock.Elapsed.TotalSeconds > seconds)
                    throw new TimeoutException("waited for " + what + "\n" + Tail());
                Engine.Frame(Step);
            }
        }

        // The log since a mark holds no exception.
        public void AssertNoException(int mark)
        {
            string log = Log.ToString().Substring(mark);
            Assert.False(log.Contains("Exception"), log);
        }

        public string Tail()
        {
            string log = Log.ToString();
            return log.Length > 6000 ? log.Substring(log.Length - 6000) : log;
        }

        // A window's object by bundle name and path, when it is on screen.
        public static GameObject Find(string path)
        {
            string[] parts = path.Split('/', 2);
            GameObject gui = GameObject.Find("GUI");
            foreach (Transform layer in Children(gui.transform))
                foreach (Transform window in Children(layer))
                {
                    if (window.name != parts[0] || !window.gameObject.activeInHierarchy)
                        continue;
                    Transform target = parts.Length > 1 ? window.Find(parts[1]) : window;
                    if (target != null && target.gameObject.activeInHierarchy)
                        return target.gameObject;
                }
            return null;
        }

        static System.Collections.Generic.IEnumerable<Transform> Children(Transform t)
        {
            for (int i = 0; i < t.childCount; i++)
                yield return t.GetChild(i);
        }

        public void Click(string path)
        {
            GameObject go = Find(path);
            Assert.True(go != null, "not on screen: " + path + "\n" + Tail());
            UICamera.Notify(go, "OnClick", null);
        }

        public string Label(string path)
        {
            GameObject go = Find(path);
            Assert.True(go != null, "not on screen: " + path);
            return go.GetComponent<UILabel>().text;
        }

        public void Dispose()
        {
            Server.Stop();
            Save.Dispose();
        }
    }

    [CollectionDefinition("InProcess")]
    public class InProcessCollection : ICollectionFixture<InProcessGame> { }

    [Collection("InProcess")]
    public class RunTests
    {
        readonly InProcessGame game;

        public RunTests(InProcessGame game)
        {
            this.game = game;
        }

        [Fact]
        public void LevelRun()
        {
            int gold = GameData.gold;
            // the map, the fourth level's detail, Play
            game.Click("MainWindow/AnchorBR/BTN-LevelStart");
            game.Click("MapWindow/AnchorCenter/MapScroll/Dungeon/1001/004");
            int mark = game.Log.ToString().Length;
            game.Click("MapWindow/AnchorCenter/LevelDetail/Bg/BTN-Play");
            game.Until(() => InProcessGame.Find("HUDWindow") != null, "HUD after the intro");
            KupaoModeTask mode = Module<KupaoModeMgr>.Instance.To<KupaoModeTask>();
            Assert.Equal(1001004, mode.dungeonData.id);
            Assert.Equal(mode.dungeonData.BaseSpeed, Player.Instance.speed);

            // a swipe left to the left lane's coins, back to the centre before its fence
            Engine.PressKey(KeyCode.LeftArrow);
            game.Until(() => Singleton<KupaoData>.Instance.GetTotalCoins() > 0, "coins");
            Engine.PressKey(KeyCode.RightArrow);

            // the centre lane's fruit and the distance reach the first star before the life runs out
            game.Until(() => mode.numStars == 1, "first star", 120);
            game.Until(() => InProcessGame.Find("HUDWindow/Panel_Center/ReviveDialog/btn_exit") != null, "death", 120);
            int score = Singleton<KupaoData>.Instance.GetTotalScore();
            int coins = Singleton<KupaoData>.Instance.GetTotalCoins();
            game.Click("HUDWindow/Panel_Center/ReviveDialog/btn_exit");

            // the level result: one star, the chests' countdown runs out, the summary shows the score and coins
            game.Until(() => InProcessGame.Find("LevelResultWindow") != null, "level result");
            Assert.Equal(1, SingletonWindow<LevelResultWindow>.Instance.CurDungeonStar);
            Assert.Equal(gold + coins, GameData.gold);
            game.Until(() => InProcessGame.Find("LevelResultWindow/AnchorTop/ResultPanel") != null, "summary", 30);
            game.Until(() => InProcessGame.Find("RewardWindow") != null, "first pass reward", 30);
            Assert.Equal(score.ToString(), game.Label("LevelResultWindow/AnchorTop/ResultPanel/LB_Score"));
            Assert.Equal(coins.ToString(), game.Label("LevelResultWindow/AnchorTop/ResultPanel/LB_GoldNum"));
            GameObject stars = InProcessGame.Find("LevelResultWindow/AnchorTop/Background/pass_star");
            Assert.Equal("ICO-star001", stars.transform.Find("star_1").GetComponent<UISprite>().spriteName);
            Assert.Equal("ICO-star002", stars.transform.Find("star_2").GetComponent<UISprite>().spriteName);

            // the star is kept, with the first pass reward
            Assert.Equal(1, GameData.GetDungeonStar(1001004));
            Assert.Contains("{\"dung_id\":1001004,\"dung_st\":1}", game.Save.Saved("Player_DungeonSubDatasFlag").ToJsonString());
            Assert.Equal(gold + coins + 350, GameData.gold);
            game.Click("RewardWindow/AnchorC/Center/Panel/BtnOk");

            // Restart returns to the main screen with the map open on the level's detail
            game.Until(() => InProcessGame.Find("LevelResultWindow/AnchorTop/Background/BTN_Restart") != null, "Restart");
            game.Click("LevelResultWindow/AnchorTop/Background/BTN_Restart");
            game.Until(() => InProcessGame.Find("MapWindow/AnchorCenter/LevelDetail") != null, "level detail");
            Assert.True(SingletonWindow<MainWindow>.Instance.IsOpened);
            Assert.Equal("main", Singleton<SceneMgr>.Instance.CurrentSceneName);
            Assert.Equal(ConfigDungeonDataMgr.Get(1001004).name, game.Label("MapWindow/AnchorCenter/LevelDetail/Bg/levelname"));
            game.Click("MapWindow/AnchorBL/panel/BTN-Return");
            game.AssertNoException(mark);
        }

        [Fact]
        public void RunQuitFromPause()
        {
            int mark = game.Log.ToString().Length;
            int gold = GameData.gold;
            int best = GameData.resultData.LastKuapoHighScore;
            game.Click("MainWindow/AnchorBL/BTN-WuJingStart");
            game.Click("KupaoShopWindow/AnchorBottom/btn_start");
            game.Until(() => InProcessGame.Find("HUDWindow") != null, "HUD after the intro");

            // quitting asks first; its cancel side leaves the run for the main screen, nothing counted
            game.Click("HUDWindow/Panel_BottomLeft/btn_pause");
            game.Click("HUDWindow/Panel_Center/PauseDialog/btn_quit");
            game.Click("MessageBox/btn_cancel");
            game.Frames(2);
            Assert.Equal(1f, Time.timeScale);
            Assert.True(SingletonWindow<MainWindow>.Instance.IsOpened);
            Assert.Equal("main", Singleton<SceneMgr>.Instance.CurrentSceneName);
            Assert.Null(SingletonWindow<HUDWindow>.Instance);
            Assert.Equal(gold, GameData.gold);
            Assert.Equal(best, GameData.resultData.LastKuapoHighScore);
            game.AssertNoException(mark);
        }

        [Fact]
        public async Task EndlessRun()
        {
            int mark = game.Log.ToString().Length;
            int gold = GameData.gold;
            // the save's diamonds (and a level's first pass reward) are enough for the second chest only
            Assert.InRange(GameData.diamond, ConfigConstantDataMgr.GetInt("box_cost_2"), ConfigConstantDataMgr.GetInt("box_cost_2") + ConfigConstantDataMgr.GetInt("box_cost_3") - 1);
            game.Click("MainWindow/AnchorBL/BTN-WuJingStart");
            game.Click("KupaoShopWindow/AnchorBottom/btn_start");

            // the intro plays, then the HUD opens and the player runs under the God buff, shown on the HUD
            game.Until(() => UnityEngine.Object.FindObjectOfType<AppearTitles>() != null, "intro");
            game.Until(() => InProcessGame.Find("HUDWindow") != null, "HUD after the intro");
            Player player = Player.Instance;
            string buff = "HUDWindow/Panel_TopLeft/BuffStatus/buff1";
            Assert.True(player.HasBuffs(Buff.Types.God));
            Assert.Equal("buff_god", InProcessGame.Find(buff + "/spr_icon").GetComponent<UISprite>().spriteName);
            game.Until(() => UnityEngine.Object.FindObjectOfType<AppearTitles>() == null, "intro gone");

            // swipes: left changes lane, up jumps, down rolls
            Engine.PressKey(KeyCode.LeftArrow);
            game.Frames(20);
            Assert.Equal(-4f, player.cachedTr.position.x, 1);
            Engine.PressKey(KeyCode.UpArrow);
            game.Frames(10);
            Assert.True(player.isJump && player.cachedTr.position.y > 2f, "jumping");
            game.Until(() => !player.isJump, "landing");
            Engine.PressKey(KeyCode.DownArrow);
            game.Frames(2);
            Assert.True(player.isRoll, "rolling");
            game.Until(() => !player.isRoll, "roll end");
            Assert.Equal(1, Singleton<KupaoData>.Instance.numJumps);
            Assert.Equal(1, Singleton<KupaoData>.Instance.numRolls);

            // the God buff expires and leaves the HUD
            game.Until(() => !player.HasBuffs(Buff.Types.God), "God buff expiry", 10);
            Assert.Null(InProcessGame.Find(buff));

            // the left lane's coins are picked up as the player runs into them
            game.Until(() => Singleton<KupaoData>.Instance.GetTotalCoins() > 0, "coins");
            game.Frames(1);
            Assert.Equal(Singleton<KupaoData>.Instance.GetTotalCoins().ToString(), game.Label("HUDWindow/Panel_TopRight/lab_gold"));

            // pause stops the run, resume counts down and goes on
            game.Click("HUDWindow/Panel_BottomLeft/btn_pause");
            game.Frames(1);
            Assert.Equal(0f, Time.timeScale);
            float z = player.cachedTr.position.z;
            game.Frames(30);
            Assert.Equal(z, player.cachedTr.position.z);
            game.Click("HUDWindow/Panel_Center/PauseDialog/btn_resume");
            Assert.NotNull(InProcessGame.Find("HUDWindow/Panel_Center/ReadyDialog"));
            game.Until(() => Time.timeScale == 1f, "resume", 10);
            game.Frames(5);
            Assert.True(player.cachedTr.position.z > z);

            // the fences of the left lane wear the life down: death offers a revive, paid here
            game.Until(() => InProcessGame.Find("HUDWindow/Panel_Center/ReviveDialog") != null, "revive offer");
            Assert.True(player.isDead);
            AndroidJavaObject.AnswerPaid = true;
            try
            {
                game.Click("HUDWindow/Panel_Center/ReviveDialog/btn_tehui");
                game.Until(() => InProcessGame.Find("HUDWindow/Panel_Center/ReviveDialog") == null, "revive");
            }
            finally
            {
                AndroidJavaObject.AnswerPaid = false;
            }
            game.Until(() => Player.Instance != null && Player.Instance != player, "revived player");
            player = Player.Instance;
            Assert.False(player.isDead);

            // dying again, the offer runs out and the exit leads to the result
            game.Until(() => InProcessGame.Find("HUDWindow/Panel_Center/ReviveDialog/btn_exit") != null, "revive exit");
            int score = Singleton<KupaoData>.Instance.GetTotalScore();
            int coins = Singleton<KupaoData>.Instance.GetTotalCoins();
            game.Click("HUDWindow/Panel_Center/ReviveDialog/btn_exit");
            game.Until(() => InProcessGame.Find("KupaoResultWindow") != null, "result window");
            Assert.Equal(gold + coins, GameData.gold);

            // the first chest opens free; its prize comes after the score
            string chest = "KupaoResultWindow/AnchorCenter/RewardPanel/ItemList/box_item_1/box_close";
            game.Until(() => InProcessGame.Find(chest) != null && InProcessGame.Find(chest).GetComponent<BoxCollider>().enabled, "chests");
            int diamonds = GameData.diamond;
            game.Click(chest);
            Assert.Equal(1, SingletonWindow<KupaoResultWindow>.Instance.ClickTime);
            Assert.Equal(diamonds - ConfigConstantDataMgr.GetInt("box_cost_1"), GameData.diamond);

            // the second costs diamonds: they are spent and its prize is added and saved
            // (no diamond prize: the missing character's fragments take that chest's place)
            string box2 = "KupaoResultWindow/AnchorCenter/RewardPanel/ItemList/box_item_2/";
            game.Until(() => InProcessGame.Find(box2 + "box_close").GetComponent<BoxCollider>().enabled, "second chest");
            ConfigItemData[] items = Singleton<ConfigManager>.Instance.GetAllConfig<ConfigItemData>();
            int[] held = Array.ConvertAll(items, item => GameData.GetItemNum(item.id));
            game.Click(box2 + "box_close");
            Assert.Equal(2, SingletonWindow<KupaoResultWindow>.Instance.ClickTime);
            diamonds -= ConfigConstantDataMgr.GetInt("box_cost_2");
            Assert.Equal(diamonds, GameData.diamond);
            game.Until(() => InProcessGame.Find(box2 + "sp/lb_name") != null, "second prize shown");
            int prize = Array.FindIndex(items, item => item.name == game.Label(box2 + "sp/lb_name"));
            int prizeNum = held[prize] + int.Parse(game.Label(box2 + "sp/icon/lb_num"));
            Assert.Equal(prizeNum, GameData.GetItemNum(items[prize].id));
            string savedItems = game.Save.Saved("Player_ItemDatasFlag").ToJsonString();
            Assert.Contains("{\"id\":1,\"num\":" + diamonds + "}", savedItems);
            Assert.Contains("{\"id\":" + items[prize].id + ",\"num\":" + prizeNum + "}", savedItems);

            // the third, with too few diamonds, offers diamonds for money; closing it spends nothing
            string box3 = "KupaoResultWindow/AnchorCenter/RewardPanel/ItemList/box_item_3/box_close";
            game.Until(() => InProcessGame.Find(box3).GetComponent<BoxCollider>().enabled, "third chest");
            game.Click(box3);
            Assert.StartsWith("￥", game.Label("MessageBox/btn_sure2/Label"));
            game.Click("MessageBox/btn_close");
            Assert.Equal(2, SingletonWindow<KupaoResultWindow>.Instance.ClickTime);
            Assert.Equal(diamonds, GameData.diamond);
            Assert.NotNull(InProcessGame.Find(box3));

            // the summary shows the score and the coins; the new best is kept and sent to the server
            game.Until(() => InProcessGame.Find("KupaoResultWindow/AnchorCenter/RewardPanel/Panel/btn_left") != null, "chest opened");
            game.Click("KupaoResultWindow/AnchorCenter/RewardPanel/Panel/btn_left");
            game.Until(() => InProcessGame.Find("RewardWindow") != null, "chest prize");
            string summary = "KupaoResultWindow/AnchorTop/Background/SCV_Items/ResultPanel/";
            Assert.Equal(score.ToString(), game.Label(summary + "Panel/LB_Score"));
            Assert.Equal(coins.ToString(), game.Label(summary + "LB_GoldNum"));
            Assert.Equal(score, GameData.resultData.LastKuapoHighScore);
            game.Click("RewardWindow/AnchorC/Center/Panel/BtnOk");
            game.Frames(1);
            game.Click("RewardWindow/AnchorC/Center/Panel/BtnOk");
            game.Until(() => GameData.globalData.lastRank > 0, "rank from the server");
            Assert.Contains(InProcessGame.Find("KupaoResultWindow/AnchorTop/Background/SCV_Items/RankPanel/RankBg/rankInfo").GetComponentsInChildren<UILabel>(), label => label.text == GameData.globalData.name);
            Assert.Equal(score, (int)game.Save.Saved("Player_ResultDataFlag")["LastKuapoHighScore"]);
            using (HttpClient http = new HttpClient())
            {
                string rank = await http.GetStringAsync(game.ServerUrl + "getrank?id=" + SystemInfo.deviceUniqueIdentifier);
                Assert.Contains("\"rank\":1", rank);
            }

            // Back returns to the main screen
            game.Until(() => InProcessGame.Find("KupaoResultWindow/AnchorTop/Background/SCV_Items/BTN_Back") != null, "Back");
            game.Click("KupaoResultWindow/AnchorTop/Background/SCV_Items/BTN_Back");
            game.Frames(2);
            Assert.True(SingletonWindow<MainWindow>.Instance.IsOpened);
            Assert.Equal("main", Singleton<SceneMgr>.Instance.CurrentSceneName);
            game.AssertNoException(mark);
        }
    }
}
