// Stand-in for the game's server, written from the client's code: the wire format of src/Network/S_Network.cs
// (frame = int32 total length incl. the 6-byte header | int16 packet id | body; every number big-endian,
// strings UTF-8 with a byte-count prefix) and the numbers the client gives its packets and actions.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.Text;

namespace GameServer
{
    /// <summary>Packet ids: src/Network/PacketID.cs counts up from Invalid = 0.</summary>
    public static class PacketId
    {
        public const short Ping = 1, Version = 2, Login = 3, SoMeAuth = 4, SaveData = 5, SubmitHighscore = 10,
            GetHighscores = 11, ListHighscores = 12, AddHeatmap = 13, GetBattle = 16, AddBattle = 17,
            SessionToken = 18, UpdateMedals = 19, TopMedalList = 20, ConfigList = 21, GetConfig = 22;
    }

    /// <summary>
    /// Action values. Login results come from src/Network/enums/Login.cs. The request actions and the two medal
    /// actions are named in the client by members that do not exist yet (network.md section 0); the values below
    /// are the members they most likely alias, kept in this one table so that a different choice is one edit.
    /// </summary>
    public static class Actions
    {
        public const short RegisterFail = 3, RegisterSuccess = 4, LoginSuccess = 5, LoginFail = 6;
        public const short TryLogin = 7;        // Login.LoginRequest    -> Login.TryLogin
        public const short RequestPuzzle = 8;   // Login.PuzzleRequest   -> Login.RequestPuzzle
        public const short TryRegister = 9;     // Login.RegisterRequest -> Login.TryRegister
        public const short TryChangeNick = 12;
        public const byte MedalsMatchFound = 1; // UpdateMedalAction.UpdateCount, read at PacketHandlerEscape.cs:1952
        public const byte MedalsBattleWon = 2;  // PacketUpdateMedals.Action.GameWon -> UpdateMedalAction.BattleWon
        public const byte MedalsGetRank = 3;    // Gval.UPDATE_MEDALS_TYPE.GETPLAYERRANKING -> UpdateMedalAction.GetRank
    }

    /// <summary>Builds one frame; Finish writes the length in front.</summary>
    public sealed class PacketWriter
    {
        private readonly List<byte> data = new List<byte>(64);
        private readonly byte[] tmp = new byte[8];

        public PacketWriter(short id)
        {
            I32(0);
            I16(id);
        }

        public PacketWriter U8(byte v) { data.Add(v); return this; }
        public PacketWriter I16(short v) { BinaryPrimitives.WriteInt16BigEndian(tmp, v); return Put(2); }
        public PacketWriter I32(int v) { BinaryPrimitives.WriteInt32BigEndian(tmp, v); return Put(4); }
        public PacketWriter I64(long v) { BinaryPrimitives.WriteInt64BigEndian(tmp, v); return Put(8); }
        public PacketWriter F32(float v) { BinaryPrimitives.WriteSingleBigEndian(tmp, v); return Put(4); }
        public PacketWriter Bytes(byte[] v) { if (v != null) data.AddRange(v); return this; }

        /// <summary>String with an int16 byte count in front.</summary>
        public PacketWriter Str16(string s)
        {
            byte[] b = Encoding.UTF8.GetBytes(s ?? string.Empty);
            I16((short)b.Length);
            return Bytes(b);
        }

        /// <summary>String with a byte-sized byte count in front (the caller keeps it under 256 bytes).</summary>
        public PacketWriter Str8(string s)
        {
            byte[] b = Encoding.UTF8.GetBytes(s ?? string.Empty);
            U8((byte)b.Length);
            return Bytes(b);
        }

        public byte[] Finish()
        {
            byte[] frame = data.ToArray();
            BinaryPrimitives.WriteInt32BigEndian(frame, frame.Length);
            return frame;
        }

        private PacketWriter Put(int n)
        {
            for (int i = 0; i < n; i++) data.Add(tmp[i]);
            return this;
        }
    }

    /// <summary>Reads one frame's body. Like the client it marks itself invalid on overrun instead of throwing.</summary>
    public sealed class PacketReader
    {
        private readonly byte[] buf;
        private int pos;
        public bool Valid = true;

        public PacketReader(byte[] body) { buf = body; }

        /// <summary>The client drops a packet that does not end exactly at its length (PacketHandlerEscape.cs:507).</summary>
        public bool Ok { get { return Valid && pos == buf.Length; } }

        public byte U8() { return Take(1) ? buf[pos - 1] : (byte)0; }
        public short I16() { return Take(2) ? BinaryPrimitives.ReadInt16BigEndian(buf.AsSpan(pos - 2)) : (short)0; }
        public int I32() { return Take(4) ? BinaryPrimitives.ReadInt32BigEndian(buf.AsSpan(pos - 4)) : 0; }
        public long I64() { return Take(8) ? BinaryPrimitives.ReadInt64BigEndian(buf.AsSpan(pos - 8)) : 0; }
        public float F32() { return Take(4) ? BinaryPrimitives.ReadSingleBigEndian(buf.AsSpan(pos - 4)) : 0f; }
        public byte[] Bytes(int n) { return Take(n) ? buf.AsSpan(pos - n, n).ToArray() : new byte[0]; }
        public string Str16() { return Text(I16()); }
        public string Str8() { return Text(U8()); }

        private string Text(int n) { return Take(n) ? Encoding.UTF8.GetString(buf, pos - n, n) : string.Empty; }

        private bool Take(int n)
        {
            if (!Valid || n < 0 || pos + n > buf.Length)
            {
                Valid = false;
                return false;
            }
            pos += n;
            return true;
        }
    }
}
