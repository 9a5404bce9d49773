// Stand-in for the game's server, written from the client's code: one game connection. It reads the client's
// frames and answers each from what the client sent and what the store holds (src/PacketHandlerEscape.cs is the
// other side of every exchange).
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace GameServer
{
    public sealed class Session
    {
        public const int NetworkVersion = 14;                    // PacketHandlerEscape.NetworkVersion
        public const string PuzzlePrefix = "CrashingSeason_2015.12.05_Oulu_Finland_"; // PacketHandlerEscape.cs:865
        public const int PuzzleMax = 60000;                      // the client's solver limit (PacketHandlerEscape.cs:868)
        private const int ScoresPerPage = 25, MedalNamesPerPage = 20;

        private readonly Server server;
        private readonly Store store;
        private readonly Stream stream;
        private readonly int number;
        private readonly List<byte[]> output = new List<byte[]>();
        private long sessionToken;
        private long puzzleLevel;
        private int puzzleAnswer;
        private User user;

        public Session(Server server, int number, Stream stream)
        {
            this.server = server;
            this.store = server.Store;
            this.number = number;
            this.stream = stream;
        }

        public async Task Run(CancellationToken ct)
        {
            byte[] head = new byte[6];
            while (await ReadExact(head, ct))
            {
                int length = BinaryPrimitives.ReadInt32BigEndian(head);
                short id = BinaryPrimitives.ReadInt16BigEndian(head.AsSpan(4));
                if (length < 6 || length > 1048576) return;
                byte[] body = new byte[length - 6];
                if (!await ReadExact(body, ct)) return;
                bool close;
                lock (store.Lock)
                {
                    close = Handle(id, new PacketReader(body));
                }
                foreach (byte[] frame in output) await stream.WriteAsync(frame, ct);
                output.Clear();
                await stream.FlushAsync(ct);
                if (close) return;
            }
        }

        private async Task<bool> ReadExact(byte[] buf, CancellationToken ct)
        {
            for (int got = 0; got < buf.Length;)
            {
                int n = await stream.ReadAsync(buf, got, buf.Length - got, ct);
                if (n <= 0) return false;
                got += n;
            }
            return true;
        }

        private void Send(PacketWriter w) { output.Add(w.Finish()); }

        private void Log(string s) { server.Log("conn " + number + (user != null ? " user " + user.Id : "") + ": " + s); }

        /// <summary>Handles one packet; true closes the connection. Packets that don't parse exactly are dropped.</summary>
        private bool Handle(short id, PacketReader r)
        {
            if (id == PacketId.Ping)
            {
                long ticks = r.I64();
                r.I64();
                if (r.Ok) Send(new PacketWriter(PacketId.Ping).I64(ticks).I64(UnixTicks()));
                return false;
            }
            if (id == PacketId.Version)
            {
                int version = r.I32();
                if (!r.Ok) return false;
                Log("version " + version);
                Send(new PacketWriter(PacketId.Version).I32(NetworkVersion));
                if (version != NetworkVersion) return true;
                sessionToken = RandomNonZero();
                Send(new PacketWriter(PacketId.SessionToken).I64(sessionToken).I64(UnixTicks()));
                return false;
            }
            // Other packets are taken before the version too: the client's idle poll can ask for a registration
            // puzzle as soon as the socket is up, before its Connected message sends the version
            // (PacketHandlerEscape.checkLoginStatus, NetworkClient.OnAuthenticateCallback).
            switch (id)
            {
                case PacketId.Login: HandleLogin(r); break;
                case PacketId.SaveData: HandleSaveData(r); break;
                case PacketId.SubmitHighscore: HandleSubmitHighscore(r); break;
                case PacketId.GetHighscores: HandleGetHighscores(r); break;
                case PacketId.AddHeatmap: HandleAddHeatmap(r); break;
                case PacketId.GetBattle: HandleGetBattle(r); break;
                case PacketId.AddBattle: HandleAddBattle(r); break;
                case PacketId.UpdateMedals: HandleUpdateMedals(r); break;
                case PacketId.TopMedalList: HandleTopMedalList(r); break;
                case PacketId.ConfigList: HandleConfigList(r); break;
                case PacketId.GetConfig: HandleGetConfig(r); break;
                default: Log("packet " + id + " not handled"); break;
            }
            return false;
        }

        // ---------------- login (PacketLogin: action, val1..val4, text, text2) ----------------

        private void HandleLogin(PacketReader r)
        {
            short action = r.I16();
            long val1 = r.I64(), val2 = r.I64();
            r.I64();
            r.I64();
            string text = r.Str16();
            r.Str16();
            if (!r.Ok) return;
            Log("login action " + action);
            if (action == Actions.RequestPuzzle)
            {
                puzzleLevel = RandomNonZero() & long.MaxValue;
                puzzleAnswer = RandomNumberGenerator.GetInt32(1, PuzzleMax + 1);
                Send(Login(Actions.RequestPuzzle, puzzleLevel, 0, PuzzleChallenge(puzzleLevel, puzzleAnswer)));
            }
            else if (action == Actions.TryRegister)
            {
                bool solved = puzzleAnswer != 0 && val1 == puzzleAnswer && text.Length > 0;
                puzzleAnswer = 0; // a puzzle is good for one answer
                if (!solved)
                {
                    Send(Login(Actions.RegisterFail, 0, 0, ""));
                    return;
                }
                User u = new User { Id = store.Data.NextUserId++, Token = text };
                u.Nick = "PLAYER" + u.Id;
                for (int i = 1; store.NickTaken(u.Nick, u.Id); i++) u.Nick = "PLAYER" + u.Id + "_" + i;
                store.Data.Users.Add(u);
                store.Save();
                Log("registered user " + u.Id);
                Send(Login(Actions.RegisterSuccess, u.Id, 0, u.Nick));
                LoggedIn(u);
            }
            else if (action == Actions.TryLogin)
            {
                User u = store.FindUser(val1);
                if (u == null || u.Token != text)
                {
                    Log("login of user " + val1 + " refused: wrong password");
                    Send(Login(Actions.LoginFail, 2, 0, "")); // 2 = wrong password: the client registers anew
                }
                else if (val2 != sessionToken)
                    Send(Login(Actions.LoginFail, 1, 0, "")); // 1 = internal
                else
                    LoggedIn(u);
            }
            else if (action == Actions.TryChangeNick)
            {
                string nick = text.Trim().ToUpperInvariant();
                bool ok = user != null && nick.Length >= 4 && nick.Length <= 20 && !store.NickTaken(nick, user.Id);
                foreach (char c in nick) ok &= char.IsLetterOrDigit(c) || c == '_';
                if (ok)
                {
                    user.Nick = nick;
                    store.Save();
                }
                Send(Login(Actions.TryChangeNick, ok ? 1 : 0, 0, user?.Nick));
            }
        }

        private void LoggedIn(User u)
        {
            user = u;
            Log("logged in as " + u.Nick);
            Send(Login(Actions.LoginSuccess, u.Id, 0, u.Nick));
            if (u.Save != null) Send(SaveFrame(u));
            Send(ConfigListFrame());
        }

        private static PacketWriter Login(short action, long val1, long val2, string text)
        {
            return new PacketWriter(PacketId.Login).I16(action).I64(val1).I64(val2).I64(0).I64(0).Str16(text).Str16("");
        }

        /// <summary>Base64(SHA-512(ASCII(prefix + level + "_" + answer))): what DataUtils.solveSHA512Puzzle searches for.</summary>
        public static string PuzzleChallenge(long level, int answer)
        {
            return Convert.ToBase64String(SHA512.HashData(Encoding.ASCII.GetBytes(PuzzlePrefix + level + "_" + answer)));
        }

        // ---------------- save (PacketSaveData) ----------------

        private void HandleSaveData(PacketReader r)
        {
            long userId = r.I64();
            SaveRecord s = new SaveRecord { TimeStamp = r.I64(), Koins = r.I64(), Energy = r.F32(), NumPlays = r.I32(), Diamonds = r.I32(), ClaimedLevel = r.I32() };
            r.I32(); // medals: the server's own count wins
            string pass = r.Str16();
            s.IdFacebook = r.Str16();
            s.IdGoogle = r.Str16();
            s.Unlocks = r.Str16();
            s.NgsData = r.Str16();
            s.Achievements = r.Bytes(r.I16());
            if (!r.Ok) return;
            if (user == null || userId != user.Id || pass != user.Token)
            {
                Log("save refused");
                return;
            }
            if (user.Save != null && user.Save.TimeStamp > s.TimeStamp)
            {
                Log("save " + s.TimeStamp + " older than the stored " + user.Save.TimeStamp + ", stored one sent back");
                Send(SaveFrame(user));
                return;
            }
            user.Save = s;
            store.Save();
            Log("save " + s.TimeStamp + " stored");
        }

        private static PacketWriter SaveFrame(User u)
        {
            SaveRecord s = u.Save;
            return new PacketWriter(PacketId.SaveData).I64(u.Id).I64(s.TimeStamp).I64(s.Koins).F32(s.Energy).I32(s.NumPlays)
                .I32(s.Diamonds).I32(s.ClaimedLevel).I32(u.Medals).Str16("").Str16(s.IdFacebook).Str16(s.IdGoogle)
                .Str16(s.Unlocks).Str16(s.NgsData).I16((short)s.Achievements.Length).Bytes(s.Achievements);
        }

        // ---------------- highscores ----------------

        private void HandleSubmitHighscore(PacketReader r)
        {
            Score s = new Score { Theme = r.I16(), Level = r.I16(), CharacterId = r.I16(), Points = r.F32(), Time = r.F32(), Kills = r.F32() };
            r.Str16(); // the client's name for itself; the list shows the server's nickname
            if (!r.Ok || user == null) return;
            s.UserId = user.Id;
            Score best = store.Data.Scores.Find(x => x.UserId == s.UserId && x.Theme == s.Theme && x.Level == s.Level);
            if (best == null || s.Points > best.Points)
            {
                store.Data.Scores.Remove(best);
                store.Data.Scores.Add(s);
                store.Save();
            }
            Log("highscore theme " + s.Theme + " level " + s.Level + " score " + s.Points);
        }

        private void HandleGetHighscores(PacketReader r)
        {
            int page = r.I32();
            short theme = r.I16(), level = r.I16();
            if (!r.Ok) return;
            List<Score> list = store.Data.Scores.FindAll(x => x.Theme == theme && x.Level == level);
            list.Sort((a, b) => b.Points != a.Points ? b.Points.CompareTo(a.Points) : a.Time.CompareTo(b.Time));
            int first = Math.Max(0, page) * ScoresPerPage;
            int count = page < 0 ? 0 : Math.Clamp(list.Count - first, 0, ScoresPerPage);
            PacketWriter w = new PacketWriter(PacketId.ListHighscores).I16(theme).I16(level).I32(page).I16((short)count);
            for (int i = first; i < first + count; i++)
            {
                Score s = list[i];
                w.I16(s.CharacterId).F32(s.Points).F32(s.Time).F32(s.Kills).Str16(store.FindUser(s.UserId)?.Nick);
            }
            Send(w);
        }

        // ---------------- heatmaps ----------------

        private void HandleAddHeatmap(PacketReader r)
        {
            short scene = r.I16(), count = r.I16();
            r.Bytes(count * 12);
            if (!r.Ok) return;
            store.Data.HeatmapSnapshots.TryGetValue(scene, out long total);
            store.Data.HeatmapSnapshots[scene] = total + count;
            store.Data.HeatmapPackets++;
            store.Save();
            Log("heatmap scene " + scene + " +" + count + " snapshots, " + store.Data.HeatmapPackets + " packets in all");
        }

        // ---------------- ghost battles and medals ----------------

        /// <summary>Reads PacketGetBattle/PacketAddBattle (same layout).</summary>
        private static Battle ReadBattle(PacketReader r, out int medalCount, out int tolerance)
        {
            Battle b = new Battle { BattleType = r.I16() };
            r.I64(); // battleID: the server gives its own
            r.I64(); // battleTarget
            b.Theme = r.U8();
            b.Level = r.U8();
            b.CharId = r.I16();
            b.Score = r.F32();
            b.Kos = r.F32();
            b.Time = r.F32();
            r.Str8(); // playerName: empty from the client, the server uses its nickname
            b.PlayerLevel = r.U8();
            medalCount = r.I32();
            tolerance = r.I32();
            b.Snaps = new Snap[Math.Max(0, (int)r.I16())];
            for (int i = 0; i < b.Snaps.Length; i++) b.Snaps[i] = new Snap { Score = r.F32(), T = r.F32(), Knockouts = r.F32() };
            b.Events = new BattleEvent[Math.Max(0, (int)r.I16())];
            for (int i = 0; i < b.Events.Length; i++) b.Events[i] = new BattleEvent { Type = r.U8(), GlobalType = r.I16(), Time = r.F32(), Value = r.F32() };
            return b;
        }

        private PacketWriter BattleFrame(short id, Battle b, string name, int medals, int tolerance)
        {
            PacketWriter w = new PacketWriter(id).I16(b.BattleType).I64(b.Id).I64(0).U8(b.Theme).U8(b.Level).I16(b.CharId)
                .F32(b.Score).F32(b.Kos).F32(b.Time).Str8(name).U8(b.PlayerLevel).I32(medals).I32(tolerance).I16((short)b.Snaps.Length);
            foreach (Snap s in b.Snaps) w.F32(s.Score).F32(s.T).F32(s.Knockouts);
            w.I16((short)b.Events.Length);
            foreach (BattleEvent e in b.Events) w.U8(e.Type).I16(e.GlobalType).F32(e.Time).F32(e.Value);
            return w;
        }

        private void HandleAddBattle(PacketReader r)
        {
            Battle b = ReadBattle(r, out _, out _);
            // the client reads at most 200 snapshots and events back (NetworkPacketDefs.cs PacketGetBattle.readData)
            if (!r.Ok || user == null || b.Theme == 0 || b.Level == 0 || b.Snaps.Length < 2 || b.Snaps.Length > 200 || b.Events.Length > 200) return;
            b.Id = store.Data.NextBattleId++;
            b.UserId = user.Id;
            store.Data.Battles.Add(b);
            store.Save();
            Log("battle " + b.Id + " stored: theme " + b.Theme + " level " + b.Level + " score " + b.Score + ", " + b.Snaps.Length + " snapshots, " + b.Events.Length + " events");
            Send(BattleFrame(PacketId.AddBattle, b, user.Nick, user.Medals, 0));
        }

        private void HandleGetBattle(PacketReader r)
        {
            Battle want = ReadBattle(r, out _, out int tolerance);
            if (!r.Ok || user == null) return;
            tolerance = Math.Max(0, tolerance);
            Battle found = null;
            User owner = null;
            foreach (Battle b in store.Data.Battles)
            {
                User o = store.FindUser(b.UserId);
                // BattleController reads snapshot [1] and the event array, so a ghost needs 2 snapshots and 1 event
                if (o == null || o.Id == user.Id || b.Theme != want.Theme || b.Level != want.Level || b.Snaps.Length < 2 || b.Events.Length < 1) continue;
                int diff = Math.Abs(o.Medals - user.Medals);
                if (diff > tolerance) continue;
                if (found == null || diff < Math.Abs(owner.Medals - user.Medals) || (diff == Math.Abs(owner.Medals - user.Medals) && b.Id > found.Id))
                {
                    found = b;
                    owner = o;
                }
            }
            if (found == null)
            {
                Log("no opponent for theme " + want.Theme + " level " + want.Level + " within " + tolerance + " medals");
                want.Snaps = new Snap[0];
                want.Events = new BattleEvent[0];
                Send(BattleFrame(PacketId.GetBattle, want, "", 0, tolerance)); // battleID 0: the client tries again
                return;
            }
            // The stake is taken now; a win gives it back plus a reward that grows with the opponent's lead.
            int stake = Math.Min(user.Medals, 10);
            int reward = Math.Clamp(20 + (owner.Medals - user.Medals) / 10, 5, 40);
            user.Medals -= stake;
            user.PendingBattleId = found.Id;
            user.PendingGain = stake + reward;
            user.PendingOpponentScore = (int)found.Score;
            store.Save();
            Log("battle " + found.Id + " of user " + owner.Id + " handed out, stake " + stake + " reward " + reward);
            // must come before the battle: the client reads it only while the fetch is in flight (PacketHandlerEscape.cs:1963)
            Send(new PacketWriter(PacketId.UpdateMedals).U8(Actions.MedalsMatchFound).I32(user.Medals).I32(stake).I64(found.Id)
                .I32(user.PendingGain).I32(user.PendingOpponentScore).U8(0).U8(found.PlayerLevel));
            Send(BattleFrame(PacketId.GetBattle, found, owner.Nick, owner.Medals, tolerance));
        }

        private void HandleUpdateMedals(PacketReader r)
        {
            byte action = r.U8();
            r.I32();
            r.I32();
            r.I64();
            int scoreMe = r.I32();
            r.I32();
            r.U8();
            r.U8();
            if (!r.Ok || user == null) return;
            if (action == Actions.MedalsBattleWon)
            {
                bool won = user.PendingBattleId != 0 && scoreMe >= user.PendingOpponentScore;
                if (won) user.Medals += user.PendingGain;
                Log("battle " + user.PendingBattleId + (won ? " won, medals " : " not credited, medals ") + user.Medals);
                user.PendingBattleId = 0;
                store.Save();
                Send(new PacketWriter(PacketId.UpdateMedals).U8(Actions.MedalsBattleWon).I32(user.Medals).I32(0).I64(0).I32(0).I32(0).U8(0).U8(0));
            }
            else if (action == Actions.MedalsGetRank)
            {
                Send(new PacketWriter(PacketId.UpdateMedals).U8(Actions.MedalsGetRank).I32(user.Medals).I32(0).I64(0)
                    .I32(store.Rank(user.Medals)).I32(0).U8(0).U8(0));
            }
        }

        private void HandleTopMedalList(PacketReader r)
        {
            int page = r.I32();
            int n = r.U8();
            for (int i = 0; i < n; i++)
            {
                r.I64();
                r.I32();
                r.I32();
                r.Str8();
            }
            if (!r.Ok) return;
            List<User> list = new List<User>(store.Data.Users);
            list.Sort((a, b) => a.Medals != b.Medals ? b.Medals.CompareTo(a.Medals) : a.Id.CompareTo(b.Id));
            int first = Math.Max(0, page) * MedalNamesPerPage;
            int count = page < 0 ? 0 : Math.Clamp(list.Count - first, 0, MedalNamesPerPage);
            PacketWriter w = new PacketWriter(PacketId.TopMedalList).I32(page).U8((byte)count);
            for (int i = first; i < first + count; i++) w.I64(list[i].Id).I32(store.Rank(list[i].Medals)).I32(list[i].Medals).Str8(list[i].Nick);
            Send(w);
        }

        // ---------------- client configs ----------------

        private PacketWriter ConfigListFrame()
        {
            List<Server.Config> configs = server.LoadConfigs();
            PacketWriter w = new PacketWriter(PacketId.ConfigList).I16((short)configs.Count);
            foreach (Server.Config c in configs) w.U8(c.Version).I16(c.Id).Str8(c.Name);
            return w;
        }

        private void HandleConfigList(PacketReader r)
        {
            short n = r.I16();
            for (int i = 0; i < n; i++)
            {
                r.U8();
                r.I16();
                r.Str8();
            }
            if (r.Ok && n >= 0) Send(ConfigListFrame());
        }

        private void HandleGetConfig(PacketReader r)
        {
            byte version = r.U8();
            r.I16();
            string name = r.Str8();
            r.Str16();
            if (!r.Ok) return;
            Server.Config c = server.LoadConfigs().Find(x => x.Name == name);
            Log("config " + name + (c == null ? " unknown" : " id " + c.Id));
            // an unknown name gets id 0, which the client does not store (PacketHandlerEscape.cs:2083)
            Send(new PacketWriter(PacketId.GetConfig).U8(c?.Version ?? version).I16(c?.Id ?? 0).Str8(name).Str16(c?.Data ?? ""));
        }

        // ---------------- helpers ----------------

        /// <summary>100-ns ticks since the Unix epoch, the server time the client reads (PacketHandlerEscape.cs:744).</summary>
        private static long UnixTicks() { return DateTime.UtcNow.Ticks - DateTime.UnixEpoch.Ticks; }

        private static long RandomNonZero()
        {
            long v;
            do v = BinaryPrimitives.ReadInt64BigEndian(RandomNumberGenerator.GetBytes(8)); while (v == 0 || v == long.MinValue);
            return v;
        }
    }
}
