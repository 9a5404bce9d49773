using System;
using System.Collections.Generic;
using System.IO;
using GameServer;
using Start;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Tests
{
    // The online start against the stand-in server (stubs/GameServer) run in the test: the game's own client
    // (NetworkClient, PacketHandlerEscape, SendDataWaiter, OnlineBattleData, HeatmapSender) over TLS 1.0.
    public class NetworkTests : GameTest
    {
        // the certificate the client trusts: SSL_CERT_FILE must name this file before the test process starts
        static readonly string certPem = Path.Combine(Path.GetTempPath(), "game-server-tests", "server-cert.pem");
        readonly Server server;
        readonly string serverPath;

        public NetworkTests()
        {
            string conf = Environment.GetEnvironmentVariable("OPENSSL_CONF"), trusted = Environment.GetEnvironmentVariable("SSL_CERT_FILE");
            if (string.IsNullOrEmpty(conf) || !File.Exists(conf) || string.IsNullOrEmpty(trusted) || Path.GetFullPath(trusted) != certPem)
                throw new InvalidOperationException("The network tests need TLS 1.0 and the test server's certificate, set before the test process starts: "
                    + "OPENSSL_CONF=<repo>/stubs/GameServer/openssl-tls1.cnf SSL_CERT_FILE=" + certPem + " (.ci/run sets both; see README.md, Network)");
            serverPath = dataPath + "-server";
            Directory.CreateDirectory(Path.Combine(serverPath, "configs"));
            server = new Server(new ServerOptions
            {
                TcpPort = 0, StatePath = Path.Combine(serverPath, "state.json"), ConfigDir = Path.Combine(serverPath, "configs"),
                CertPath = Path.ChangeExtension(certPem, ".pfx"), CertPemPath = certPem, Log = null,
            });
            server.Start();
            Environment.SetEnvironmentVariable("GAME_NETWORK", "1");
            Environment.SetEnvironmentVariable("GAME_SERVER_HOST", "127.0.0.1");
            Environment.SetEnvironmentVariable("GAME_SERVER_PORT", server.TcpPort.ToString());
        }

        public override void Dispose()
        {
            base.Dispose();
            server.Stop();
            foreach (string v in new[] { "GAME_NETWORK", "GAME_SERVER_HOST", "GAME_SERVER_PORT" }) Environment.SetEnvironmentVariable(v, null);
            try { Directory.Delete(serverPath, true); } catch (IOException) { }
        }

        static DatabaseEscape.Account Account { get { return Settings.instance.currentAccount; } }

        User ServerUser(long id) { lock (server.Store.Lock) return server.Store.FindUser(id); }

        [Fact]
        public void RegistersOnTheFirstStartLogsInWithTheTokenOnTheNextAndRegistersAnewAfterAWrongPassword()
        {
            StartToMenu();
            Assert.True(RunUntil(() => Account.logged_in));
            User user = ServerUser(Account.userID);
            Assert.True(user.Id >= 2);
            Assert.Equal(user.Nick, Account.name);
            Assert.Equal(user.Token, Account.loginToken);
            Game.Quit();

            StartToMenu();
            Assert.Equal(user.Id, Settings.instance.currentUserID);
            Assert.True(RunUntil(() => Account.logged_in));
            Assert.Single(server.Store.Data.Users);

            // the server no longer takes the token: the client drops the account and registers a new one
            lock (server.Store.Lock) user.Token = "changed";
            Network.NetworkClient.instance.shutdownSocket(Network.NetworkClient.State.Disconnected);
            Assert.True(RunUntil(() => Settings.instance.currentUserID != user.Id && PacketHandlerEscape.instance.canSendPackets(), 30));
            User second = ServerUser(Settings.instance.currentUserID);
            Assert.NotEqual(user.Id, second.Id);
            Assert.Equal(second.Token, Account.loginToken);
            Assert.Empty(PlayerLoop.Exceptions);
        }

        [Fact]
        public void SendsTheSaveWhenPausedAndRestoresANewerSaveFromTheServer()
        {
            StartToMenu();
            Assert.True(RunUntil(() => PacketHandlerEscape.instance.canSendPackets()));
            long id = Account.userID;
            ScoreCounter.instance.playerCoins = 1234;
            PlayerLoop.SendToAll("OnApplicationPause", true); // the app goes to the background: ProgressPanelsV2 sends the save
            Assert.True(RunUntil(() => ServerUser(id).Save != null));
            SaveRecord save = ServerUser(id).Save;
            Assert.Equal(1234, save.Koins);
            Assert.Equal(4, save.Unlocks.Split('|').Length);
            Assert.Equal(save.TimeStamp.ToString(), Settings.getSettingUser(DatabaseEscape.KeyValueUser.saveTimeStamp));

            Game.Quit();

            // another device saved later: the next start's login gets that save, restores it and reloads while the
            // map's nodes still reveal their stars
            lock (server.Store.Lock) { save.Koins = 98765; save.Diamonds = 55; save.TimeStamp = DateTime.UtcNow.Ticks; }
            Game.Load();
            Assert.True(RunUntil(() => ApplicationReloader.instance != null));
            Assert.True(RunUntil(() => ApplicationReloader.instance == null && Game.MenuShown(), 60));
            Assert.Equal(98765, ScoreCounter.instance.playerCoins);
            Assert.Equal(55, ScoreCounter.instance.playerDiamonds);
            Assert.Equal(id, Settings.instance.currentUserID);
            Assert.Empty(PlayerLoop.Exceptions);
        }

        static void Tap(Component c)
        {
            Assert.True(c.gameObject.activeInHierarchy, c.name);
            ExecuteEvents.Execute(c.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
        }

        [Fact]
        public void ARunsHighscoreGoesUpBackInTheMenuAndTheHighscoresButtonBringsBackTheOnlineList()
        {
            User other;
            lock (server.Store.Lock)
            {
                other = new User { Id = server.Store.Data.NextUserId++, Nick = "RIVAL", Token = "t" };
                server.Store.Data.Users.Add(other);
                server.Store.Data.Scores.Add(new Score { UserId = other.Id, Theme = 1, Level = 1, CharacterId = 80, Points = 500f, Time = 90f, Kills = 3f });
            }
            StartToMenu();
            Assert.True(RunUntil(() => PacketHandlerEscape.instance.canSendPackets()));
            PlayAndFall(4f);
            var level = new KeyValuePair<ThemeInfo.THEME, short>(ThemeInfo.THEME.FOREST, 1);
            DatabaseEscape.LocalScore record = DatabaseEscape.instance.dictLocalScores[level][0];
            Assert.True(record.score > 0f);

            // queued, the record goes up while the player is back in the menu, once the connection shows life (the next ping)
            Func<Score> mine = () => { lock (server.Store.Lock) return server.Store.Data.Scores.Find(x => x.UserId == Account.userID); };
            Assert.True(RunUntil(() => mine() != null, 40));
            Assert.True(GloFu.isMenuScene);
            Assert.Equal(record.score, mine().Points);
            Assert.Equal((short)Gval.GLOBALTYPE.Character_Bear, mine().CharacterId);

            // from the results to the map, where the highscores button asks for the selected level's online list;
            // generated as the screen shows it: the rival's better score, then the player's own (its local copy
            // merged into the uploaded one)
            Assert.True(RunUntil(() => MenuPanels.instance.getInstance(Gval.MENUPANEL.GameOverPanel) != null));
            Tap(((GameOverPanel)MenuPanels.instance.getInstance(Gval.MENUPANEL.GameOverPanel)).infoView.continueButton);
            Assert.True(RunUntil(() => ProgressPanelsV2.instance.currentMenuScreen == ProgressPanelsV2.MenuScreen.LevelSelect));
            PlayerLoop.Run(5);
            Tap(Array.Find(UnityEngine.Object.FindObjectsOfType<MouseDownMethodCall>(), b => b.arg2 == Loc.ID.button_highscores));
            Assert.Equal(ProgressPanelsV2.MenuScreen.Highscore, ProgressPanelsV2.instance.currentMenuScreen);
            Assert.True(RunUntil(() => DatabaseEscape.instance.dictOnlineScores.TryGetValue(level, out var online) && online.numScores == 2));
            PacketHandlerEscape.HighscoreList list = PacketHandlerEscape.instance.getHighscoreList(ThemeInfo.THEME.FOREST, 1);
            list.generateList(true, true);
            Assert.Equal(new[] { "RIVAL", Account.name }, list.listHighscores.ConvertAll(h => h.name).ToArray());
            Assert.Equal(new[] { 500f, record.score }, list.listHighscores.ConvertAll(h => h.score).ToArray());
            Assert.Empty(PlayerLoop.Exceptions);
            Assert.True(RunUntil(() => DatabaseEscape.instance.allWritesDone));
            Game.Quit();

            // the next start loads the saved online list back with the local scores, before any request
            StartToMenu();
            Assert.True(RunUntil(() => DatabaseEscape.instance.dictOnlineScores.ContainsKey(level)));
            Assert.Equal(2, DatabaseEscape.instance.dictOnlineScores[level].numScores);
            Assert.Empty(PlayerLoop.Exceptions);
        }

        [Fact]
        public void AGhostRunGoesUpAndAnotherPlayerGetsItAndWinsMedals()
        {
            StartToMenu();
            Assert.True(RunUntil(() => PacketHandlerEscape.instance.canSendPackets()));
            long first = Account.userID;
            PlayAndFall(31f); // a run of more than 30 s is uploaded as a ghost
            Func<Battle> ghost = () => { lock (server.Store.Lock) return server.Store.Data.Battles.Find(b => b.UserId == first); };
            Assert.True(RunUntil(() => ghost() != null));
            Assert.Equal(new byte[] { 1, 1 }, new[] { ghost().Theme, ghost().Level });
            Assert.True(ghost().Snaps.Length >= 7 && ghost().Events.Length >= 1); // a snapshot every 5 s; the fall
            Game.Quit();

            // another player, on another device, searches an opponent as the multiplayer panel does
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", dataPath + "-second");
            try
            {
                StartToMenu();
                Assert.True(RunUntil(() => PacketHandlerEscape.instance.canSendPackets()));
                Assert.NotEqual(first, Account.userID);
                ProgressPanelsV2.instance.selectedThemeIndex = 0;
                ProgressPanelsV2.instance.selectedLevelIndex = 0;
                GlobalController.selectedCharacter = ResLoad.instance.themeInfos[0].characters[0];
                OnlineBattleData battle = ScoreCounter.instance.onlineBattleData;
                Assert.True(battle.getFromServer());
                Assert.True(RunUntil(() => !battle.loadingData));
                Assert.Equal(ghost().Id, battle.getData.battleID);
                Assert.Equal(ServerUser(first).Nick, battle.getData.playerName);
                Assert.Equal(ghost().Snaps.Length, battle.getData.numSnapshots);
                Assert.Equal(new[] { 20, 0 }, new[] { battle.medalsIfWon, battle.medalsIfLost }); // the stake (none yet) and the reward

                // the battle is won (GloFu.StartWatch); the result goes up with the save when the app is paused
                PacketHandlerEscape.instance.sendWonBattle((int)ghost().Score + 1);
                PlayerLoop.SendToAll("OnApplicationPause", true);
                Assert.True(RunUntil(() => ServerUser(Account.userID).Medals == 20));
                Assert.True(RunUntil(() => ScoreCounter.instance.playerMedals == 20)); // back from the server at the next login
                Assert.Equal(0, ServerUser(first).Medals);
                Assert.Empty(PlayerLoop.Exceptions);
            }
            finally
            {
                Game.Quit();
                try { Directory.Delete(dataPath + "-second", true); } catch (IOException) { }
            }
        }

        [Fact]
        public void AppliesTheServersConfigsInTheMenuAfterLoginAndAgainWhenOneChanges()
        {
            string configs = Path.Combine(serverPath, "configs");
            File.WriteAllText(Path.Combine(configs, "DailyEvent.json"), "{\"events\":[]}");
            File.WriteAllText(Path.Combine(configs, "SpecialEvent.json"), "{\"events\":[{\"eventId\":7,\"eventType\":3,\"timestamp1\":\"2000-01-01\",\"timestamp2\":\"2000-01-02\"}]}");
            StartToMenu();
            Assert.True(RunUntil(() => DatabaseEscape.instance.getConfig("SpecialEvent") != null && DatabaseEscape.instance.getConfig("DailyEvent") != null));
            ClientConfig special = DatabaseEscape.instance.getConfig("SpecialEvent");
            Assert.Equal(server.LoadConfigs().Find(c => c.Name == "SpecialEvent").Id, special.id);
            // a special event of type 3 runs from the server's day for three days
            ClientSideEventsBase.ClientSideEvent ev = JsonUtility.FromJson<ClientSideEventCreatorAsset.Events>(special.data).events[0];
            DateTime day = PacketHandlerEscape.instance.dateTimeServer;
            Assert.Equal(new[] { day.ToString("yyyy-MM-dd"), day.AddDays(3).ToString("yyyy-MM-dd") }, new[] { ev.timestamp1, ev.timestamp2 });

            // applied in the menu: the special event runs
            Func<int[]> events = () => ClientSideEvents.instance.registeredEvents.ConvertAll(e => e.eventId).ToArray();
            Assert.True(RunUntil(() => Array.IndexOf(events(), 7) >= 0));

            // edited on the server: a new revision, fetched at the next login and applied in the menu
            File.WriteAllText(Path.Combine(configs, "SpecialEvent.json"), "{\"events\":[{\"eventId\":9,\"eventType\":3}]}");
            Network.NetworkClient.instance.shutdownSocket(Network.NetworkClient.State.Disconnected);
            Assert.True(RunUntil(() => Array.IndexOf(events(), 9) >= 0));
            Assert.DoesNotContain(7, events());
            Assert.Equal(server.LoadConfigs().Find(c => c.Name == "SpecialEvent").Id, DatabaseEscape.instance.getConfig("SpecialEvent").id);
            Assert.True(GloFu.isMenuScene);
            Assert.Empty(PlayerLoop.Exceptions);
        }

        [Fact]
        public void SendsTheMenuTapsAsAHeatmapAtTheNextScreenChange()
        {
            StartToMenu();
            Assert.True(RunUntil(() => PacketHandlerEscape.instance.canSendPackets()));
            int taps = ScoreCounter.instance.heatmapSenderClicks.count;   // the intro cartoon's
            for (int i = 0; i < 25; i++)
            {
                Input.SetTouches(new Touch { fingerId = 0, position = new Vector2(10f + i, 20f), phase = TouchPhase.Began });
                PlayerLoop.Run(1);
                Input.SetTouches();
                PlayerLoop.Run(1);
            }
            Assert.Equal(taps + 25, ScoreCounter.instance.heatmapSenderClicks.count);
            foxGuide.instance.foxGuideEventReceived(Loc.ID.button_select_level, "0,0"); // the player taps the first level
            Assert.True(RunUntil(() => { lock (server.Store.Lock) return server.Store.Data.HeatmapPackets == 1; }));
            lock (server.Store.Lock) Assert.Equal(taps + 25L, server.Store.Data.HeatmapSnapshots[1]); // scene 1: the menu
            Assert.Equal(0, ScoreCounter.instance.heatmapSenderClicks.count);
            Assert.Empty(PlayerLoop.Exceptions);
        }

        // The map's multiplayer button: the panel shows the server's medal ranking; its start searches an opponent,
        // finds another player's ghost and starts the battle against it (the online start enables the battles).
        [Fact]
        public void TheMapsMultiplayerButtonShowsTheMedalRankingAndStartsABattleAgainstAnotherPlayersGhost()
        {
            User rival;
            lock (server.Store.Lock)
            {
                rival = new User { Id = server.Store.Data.NextUserId++, Nick = "RIVAL", Token = "t", Medals = 50 };
                server.Store.Data.Users.Add(rival);
            }
            StartToMenu();
            Assert.True(RunUntil(() => PacketHandlerEscape.instance.canSendPackets()));
            // the rival's ghost on each level the search may pick
            lock (server.Store.Lock)
                foreach (KeyValuePair<ThemeInfo.THEME, short> level in DatabaseEscape.instance.listUnlockedLevels)
                    server.Store.Data.Battles.Add(new Battle
                    {
                        Id = server.Store.Data.NextBattleId++, UserId = rival.Id, Theme = (byte)level.Key, Level = (byte)level.Value, CharId = 1, Score = 120f, Kos = 3f, Time = 12f,
                        Snaps = new[] { new Snap { Score = 0f, T = 0f }, new Snap { Score = 40f, T = 5f, Knockouts = 1f }, new Snap { Score = 100f, T = 10f, Knockouts = 3f } },
                        Events = new[] { new BattleEvent { Type = (byte)Gval.BATTLEEVENTTYPE.BattleEvent_Combo, Time = 3f, Value = 2f } },
                    });

            Tap(ProgressPanelsV2.instance.ButtonMap_Multiplayer);
            Assert.True(RunUntil(() => MenuPanels.instance.getInstance(Gval.MENUPANEL.MultiPlayerPanel) != null));
            MultiPlayerBattlePanel panel = (MultiPlayerBattlePanel)MenuPanels.instance.getInstance(Gval.MENUPANEL.MultiPlayerPanel);
            Assert.True(RunUntil(() => panel.leaderboardLayouter.childCount == 2));
            Func<int, string> rankAndName = i => panel.leaderboardLayouter.GetChild(i).GetChild(0).GetComponent<UnityEngine.UI.Text>().text;
            Assert.Equal(new[] { "1. RIVAL", "2. " + Account.name }, new[] { rankAndName(0), rankAndName(1) });
            Assert.True(panel.startButton.gameObject.activeSelf);

            // start: the opponent found is shown, then its ghost runs beside the player
            Tap(panel.startButton);
            Assert.True(RunUntil(() => panel.opponentFoundRect.gameObject.activeSelf));
            Assert.Equal("RIVAL", panel.opponentName.text);
            Assert.True(Levels.RunUntilRunning());
            Assert.Equal(GlobalController.GAMEMODE.GAMEMODE_MULTIPLAYER_BATTLE, GlobalController.currentGameMode);
            BattleController bar = Gval.mainCamScript.icons.battleBar.GetComponent<BattleController>();
            Assert.Equal("RIVAL", bar.opponentPlayer.playerName.GetComponent<LocalizationUIElement>().text);
            Assert.Empty(PlayerLoop.Exceptions);
        }
    }
}
