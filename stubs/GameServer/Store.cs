// Stand-in for the game's server, written from the client's code: what the server keeps (users, saves,
// highscores, ghost battles, medals, heatmap counts), in memory and in one JSON file of its own.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace GameServer
{
    /// <summary>The fields of a SaveData packet the server keeps (NetworkPacketDefs.cs PacketSaveData); medals live on the user.</summary>
    public sealed class SaveRecord
    {
        public long TimeStamp, Koins;
        public float Energy;
        public int NumPlays, Diamonds, ClaimedLevel;
        public string IdFacebook, IdGoogle, Unlocks, NgsData;
        public byte[] Achievements;
    }

    public sealed class User
    {
        public long Id;
        public string Token, Nick;
        public int Medals;
        public SaveRecord Save;
        /// <summary>The battle handed out by the last GetBattle, whose medals a won-battle update may claim.</summary>
        public long PendingBattleId;
        public int PendingGain, PendingOpponentScore;
    }

    /// <summary>A user's best run on one theme and level.</summary>
    public sealed class Score
    {
        public long UserId;
        public short Theme, Level, CharacterId;
        public float Points, Time, Kills;
    }

    public struct Snap { public float Score, T, Knockouts; }

    public struct BattleEvent { public byte Type; public short GlobalType; public float Time, Value; }

    /// <summary>A stored ghost run (PacketGetBattle.Data without the per-request fields).</summary>
    public sealed class Battle
    {
        public long Id, UserId;
        public short BattleType, CharId;
        public byte Theme, Level, PlayerLevel;
        public float Score, Kos, Time;
        public Snap[] Snaps;
        public BattleEvent[] Events;
    }

    public sealed class StoreData
    {
        public long NextUserId = 2; // 0 and 1 mean "no account" to the client (PacketHandlerEscape.cs:2276)
        public long NextBattleId = 1;
        public List<User> Users = new List<User>();
        public List<Score> Scores = new List<Score>();
        public List<Battle> Battles = new List<Battle>();
        public Dictionary<short, long> HeatmapSnapshots = new Dictionary<short, long>();
        public long HeatmapPackets;
    }

    public sealed class Store
    {
        private static readonly JsonSerializerOptions json = new JsonSerializerOptions
        {
            IncludeFields = true,
            NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals
        };

        /// <summary>Every read or change of Data happens under this lock.</summary>
        public readonly object Lock = new object();
        public readonly string Path;
        public StoreData Data;

        public Store(string path)
        {
            Path = path;
            Data = File.Exists(path) ? JsonSerializer.Deserialize<StoreData>(File.ReadAllText(path), json) : new StoreData();
        }

        public void Save()
        {
            lock (Lock)
            {
                Directory.CreateDirectory(System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(Path)));
                File.WriteAllText(Path + ".tmp", JsonSerializer.Serialize(Data, json));
                File.Move(Path + ".tmp", Path, true);
            }
        }

        public User FindUser(long id)
        {
            return Data.Users.Find(u => u.Id == id);
        }

        public bool NickTaken(string nick, long exceptUserId)
        {
            return Data.Users.Exists(u => u.Id != exceptUserId && string.Equals(u.Nick, nick, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>1 + the number of users with more medals.</summary>
        public int Rank(int medals)
        {
            return 1 + Data.Users.FindAll(u => u.Medals > medals).Count;
        }
    }
}
