/*
 * Defines the binary layouts of the client's network packets as subclasses of Packet. Each class
 * pairs a nested Data struct with addData, which appends fields to the payload in a fixed order
 * through the base add* methods. Where present, readData pulls the fields back with the matching
 * read* methods. Constructors taking Data and a length build an outgoing packet, and constructors
 * taking a byte array parse an incoming one. Nothing on the wire tags a field, so each readData
 * must consume types in exactly the order its counterpart writes them, and strings travel as a
 * length prefix followed by the text.
 */
using Network;
using System.Collections.Generic;


namespace Network
{
	/// <summary>
	/// Outgoing-only score submission: the caller's Data is stored and serialized once, in the
	/// constructor.
	/// </summary>
	public class PacketSubmitHighscore : Packet
    {      
        public Data data;
		
		public PacketSubmitHighscore(Data createData, int dataLen) : base(PacketID.SubmitHighscore, dataLen)
		{
			data = createData;
			// addData must run after data is assigned, since it reads every value from that field.
			addData();
		}
		private void addData()
		{
			// Wire order is three int16 ids, then score, time and kills as floats, then the name
			// as an int16 length followed by the string.
			addInt16(data.themeID);
			addInt16(data.levelID); 
			addInt16(data.characterID); 
			addFloat(data.score); 
			addFloat(data.time); 
			addFloat(data.kills); 
			// The prefix is recomputed from name with getStringLen; data.nameLen is never sent, so
			// the caller need not set it.
			addInt16(getStringLen(data.name));
			addString(data.name);
			
		}
		public struct  Data
		{                
			public short themeID; 
			public short levelID; 
			public short characterID; 
			public float score; 
			public float time; 
			public float kills; 
			public short nameLen; 
			public string name;
		}
	}
                
	/// <summary>
	/// Request for one page of highscores for a theme and level; this class has no parsing
	/// constructor.
	/// </summary>
	public class PacketGetHighscores : Packet
    {      
        public Data data;
		
		public PacketGetHighscores(Data createData, int dataLen) : base(PacketID.GetHighscores, dataLen)
		{
			data = createData;
			addData();
		}
		private void addData()
		{
			// Layout is the int32 page number, then the int16 theme and level ids, 4 + 2 + 2 = 8
			// bytes in all.
			addInt32(data.pagenum);
			addInt16(data.themeID); 
			addInt16(data.levelID); 
			
		}
		public struct  Data
		{                
			public int pagenum; 
			public short themeID; 
			public short levelID;
		}
	}
	
	/// <summary>
	/// Response carrying a page of highscores; it can only be built from received bytes, so it has
	/// readData but no addData.
	/// </summary>
	public class PacketListHighscores : Packet
    {      
        public PacketListHighscores.Data data;
		
		public PacketListHighscores(byte[] fromData) : base(fromData)
		{    
            data = new Data();
            data.listHighscores = new List<Highscore>(25);
			readData();
		}
		private void readData()
		{
			// Header order is theme and level (int16), page number (int32), then the entry count
			// (int16); the page comes after the ids here, the reverse of PacketGetHighscores.
			data.themeID = readInt16(); 
			data.levelID = readInt16(); 
			data.pagenum = readInt32(); 
			data.numScores = readInt16(); 
            // The list is sized again from numScores, replacing the one created in the
            // constructor.
            data.listHighscores = new List<Highscore>(data.numScores);
            // Each entry is characterID, score, time, kills, then a length-prefixed name; a count
            // of 0 leaves the list empty.
            for (int i = 0; i < data.numScores; ++i)
            {
                Highscore hi = new Highscore();
                hi.characterID = readInt16();
                hi.score = readFloat();
                hi.time = readFloat();
                hi.kills = readFloat();
                hi.nameLen = readInt16();                
                // The name is read with the length consumed just before it, so the prefix and the
                // text must stay in this order.
                hi.name = readString(hi.nameLen);
                
                data.listHighscores.Add(hi);
            }
			
		}
		public struct  Data
		{                
			public short themeID; 
			public short levelID; 
			public int pagenum; 
			public short numScores; 
            public List<Highscore> listHighscores;
		}
		public struct  Highscore
		{
			public short characterID;
			public float score;
			public float time;
			public float kills;
			public short nameLen;
			public string name;
		}
	}
                
	/// <summary>
	/// Ping payload of two int64 tick values, ticks then ticksServer; the same layout is used to
	/// build and to parse it.
	/// </summary>
	public class PacketPing : Packet
	{
		public Data data;

		public PacketPing(Data createData, int dataLen) : base(PacketID.Ping, dataLen)
		{
			data = createData;
			addData();
		}
		/// <summary>
		/// Parsing constructor: data starts as the default struct and readData fills both fields.
		/// </summary>
		public PacketPing(byte[] fromData) : base(fromData)
		{
			readData();
		}
		private void readData()
		{
			data.ticks = readInt64();
            data.ticksServer = readInt64();
		}
		private void addData()
		{
			addInt64(data.ticks);
            addInt64(data.ticksServer);
		}
		public struct  Data
		{
			public long ticks;
            public long ticksServer;
		}
	}

	/// <summary>
	/// Carries a single int32, matching the 4 passed to the base by the parameterless constructor.
	/// </summary>
	public class PacketVersion : Packet
	{
		public Data data;
		public PacketVersion() : base(PacketID.Version, 4) // 4 size should resolve to sizeof(int32), 
		{      
			// data is left at its default here; the value sent is the constant written in addData,
			// not data.version.
			addData();
		}
        public PacketVersion(Data createData, int dataLen)
            : base(PacketID.Version, dataLen)
		{
			data = createData;
			// This constructor writes the version itself instead of calling addData, so the value
			// sent comes from createData.
			addInt32(createData.version);
		}
		public PacketVersion(byte[] fromData) : base(fromData)
		{
			readData();
		}
		private void readData()
		{
			data.version = readInt32();
		}
		private void addData()
		{
            // Fixed value sent by the parameterless constructor only.
            addInt32(14);
		}
		public struct  Data
		{
			public int version;
		}
	}
	
	/// <summary>
	/// Login message: an int16 action, four int64 values and two length-prefixed strings, read and
	/// written in the same order.
	/// </summary>
	public class PacketLogin : Packet
	{
		public Data data;

		public PacketLogin(Data createData, int dataLen) : base(PacketID.Login, dataLen)
		{
			data = createData;
			addData();
		}
		public PacketLogin(byte[] fromData) : base(fromData)
		{
			readData();
		}
		private void readData()
		{              
			// Order must match addData: action, val1 to val4, text, then text2.
			data.action = readInt16();
			data.val1 = readInt64();
			data.val2 = readInt64();
			data.val3 = readInt64();
			data.val4 = readInt64();
			        
			// Each string is read with the int16 length that precedes it, and that length is also
			// kept in textLen or text2Len.
			data.textLen = readInt16();
			data.text = readString(data.textLen);         
			data.text2Len = readInt16();
			data.text2 = readString(data.text2Len);
        }
		private void addData()
		{
			addInt16(data.action);
			addInt64(data.val1);
			addInt64(data.val2);
            addInt64(data.val3);
			addInt64(data.val4);


			// Lengths are recomputed from the strings, so textLen and text2Len in data are ignored
			// when sending.
			addInt16(getStringLen(data.text));                
			addString(data.text);                
			addInt16(getStringLen(data.text2));                
			addString(data.text2);
		}
		public struct  Data
		{                
			public short action;
			public long val1;
			public long val2;
			public long val3;
			public long val4;
			public short textLen;
			public string text;        
			public short text2Len;
			public string text2;
		}
	}

    /// <summary>
    /// Layout is int16 action, int16 network, int64 expiry, then id, token and newPass, each as an
    /// int16 length and its text.
    /// </summary>
    public class PacketSoMeAuth : Packet
    {
        public Data data;

        public PacketSoMeAuth(Data createData, int dataLen) : base(PacketID.SoMeAuth, dataLen)
        {
            data = createData;
            addData();
        }

        public PacketSoMeAuth(byte[] fromData) : base(fromData)
        {
            readData();
        }

        private void readData()
        {
            data.action = readInt16();
            data.network = readInt16();
            data.expiry = readInt64();

            data.idLen = readInt16();
            data.id = readString(data.idLen);

            data.tokenLen = readInt16();
            data.token = readString(data.tokenLen);

            data.newPassLen = readInt16();
            data.newPass = readString(data.newPassLen);
        }

        private void addData()
        {
            addInt16(data.action);
            addInt16(data.network);
            addInt64(data.expiry);

            // Prefixes come from getStringLen on each string, not from the stored idLen, tokenLen
            // or newPassLen.
            addInt16(getStringLen(data.id));
            addString(data.id);

            addInt16(getStringLen(data.token));
            addString(data.token);

            addInt16(getStringLen(data.newPass));
            addString(data.newPass);
        }
        public struct Data
        {
            public short action;
            public short network;
            public long expiry;
            public short idLen;
            public string id;
            public short tokenLen;
            public string token;
            public short newPassLen;
            public string newPass;
        }
    }
	
	/// <summary>
	/// Whole save record: three int64 values, a float, four int32 counters, five length-prefixed
	/// strings and a length-prefixed byte array, in that order both ways.
	/// </summary>
	public class PacketSaveData : Packet
	{
		public Data data;
		
		public PacketSaveData(Data createData, int dataLen) : base(PacketID.SaveData, dataLen)
		{
			data = createData;
			addData();
		}
		public PacketSaveData(byte[] fromData) : base(fromData)
		{
			readData();
		}
		private void readData()
		{            
			// Fixed-size head: 3 × 8 + 4 + 4 × 4 = 44 bytes before the first string prefix.
			data.rowid_user = readInt64();
			data.timeStamp = readInt64();
			data.koins = readInt64();
			data.energy = readFloat();
			data.numPlays = readInt32();
			data.diamonds = readInt32();
			data.claimedLevel = readInt32();
            data.medals = readInt32();

			data.passLen = readInt16();
			data.pass = readString(data.passLen);
			data.id_facebookLen = readInt16();
			data.id_facebook = readString(data.id_facebookLen);  
			data.id_googleLen = readInt16();
			data.id_google = readString(data.id_googleLen);  

			data.unlocksLen = readInt16();
			data.unlocks = readString(data.unlocksLen);            
			data.ngsDataLen = readInt16();
			data.ngsData = readString(data.ngsDataLen);                 


			// The trailing block is raw bytes rather than a string, read with readBytes using its
			// int16 count.
			data.achievementsLen = readInt16();
			data.achievements = readBytes(data.achievementsLen);
		}
		private void addData()
		{
			addInt64(data.rowid_user);
			addInt64(data.timeStamp);
			addInt64(data.koins);
			addFloat(data.energy);
			addInt32(data.numPlays);
			addInt32(data.diamonds);
			addInt32(data.claimedLevel);
            addInt32(data.medals);

			// String prefixes are recomputed from the text, so the string *Len fields are ignored
			// when sending.
			addInt16(getStringLen(data.pass));                
			addString(data.pass);                
			addInt16(getStringLen(data.id_facebook));                
			addString(data.id_facebook);                
			addInt16(getStringLen(data.id_google));                
			addString(data.id_google);

            addInt16(getStringLen(data.unlocks));                
			addString(data.unlocks);
            addInt16(getStringLen(data.ngsData));                
			addString(data.ngsData); 

			// Unlike the strings, this prefix is taken from achievementsLen as the caller set it,
			// so it has to agree with the length of achievements.
			addInt16(data.achievementsLen);
			addBytes(data.achievements);
            
		}
		public struct  Data
		{                
			public long rowid_user;
			public long timeStamp; 
			public long koins; 
			public float energy;
			public int numPlays;
            public int diamonds;
            public int claimedLevel;
            public int medals;
			public short passLen;
			public string pass;
			public short id_facebookLen;                
			public string id_facebook;
			public short id_googleLen;                
			public string id_google;

			public short unlocksLen;
			public string unlocks;
			public short ngsDataLen;
			public string ngsData;                
			public short achievementsLen;
			public byte[] achievements;   
		}
	}


    /// <summary>
    /// Heatmap upload for one scene: an int16 scene, an int16 count, then that many snapshots of
    /// three floats x, y, t.
    /// </summary>
    public class PacketAddHeatmap : Packet
    {
        public Data data;

        public PacketAddHeatmap(Data createData, int dataLen) : base(PacketID.AddHeatmap, dataLen)
        {
            data = createData;
            addData();
        }
        public PacketAddHeatmap(byte[] fromData) : base(fromData)
        {
            readData();
        }
        private void readData()
        {
            data.scene = readInt16();
            data.numSnapshots = readInt16();
            // The array is allocated from the count just read; each snapshot is 12 bytes, so 10
            // snapshots follow the 4-byte header as 120 bytes.
            int num = data.numSnapshots;
            data.arr = new Snapshot[num];
            for (int i = 0; i < num; i++)
            {
                data.arr[i].x = readFloat();
                data.arr[i].y = readFloat();
                data.arr[i].t = readFloat();
            }
        }
        private void addData()
        {
            addInt16(data.scene);
            addInt16(data.numSnapshots);
            // numSnapshots drives the loop, not arr.Length, so arr must hold at least numSnapshots
            // entries before sending.
            int num = data.numSnapshots;
            for (int i = 0; i < num; i++)
            {
                addFloat(data.arr[i].x);
                addFloat(data.arr[i].y);
                addFloat(data.arr[i].t);
            }
        }
        public struct Data
        {
            public short scene;
            public short numSnapshots;
            public Snapshot[] arr;
        }
        public struct Snapshot
        {
            public float x;
            public float y;
            public float t;
        }
    }

    /// <summary>
    /// Heatmap query for a scene: the outgoing form carries only scene, count and offset, while the
    /// parsed form also reads snapshots in PacketAddHeatmap's 12-byte format.
    /// </summary>
    public class PacketGetHeatmaps : Packet
    {
        public Data data;

        public PacketGetHeatmaps(Data createData, int dataLen) : base(PacketID.GetHeatmaps, dataLen)
        {
            data = createData;
            addData();
        }
        public PacketGetHeatmaps(byte[] fromData) : base(fromData)
        {
            readData();
        }
        private void readData()
        {
            data.scene = readInt16();
            data.numSnapshots = readInt16();
            // offset is an int32 and sits between the count and the snapshot list.
            data.offset = readInt32();

            int num = data.numSnapshots;
            data.arr = new PacketAddHeatmap.Snapshot[num];
            for (int i = 0; i < num; i++)
            {
                data.arr[i].x = readFloat();
                data.arr[i].y = readFloat();
                data.arr[i].t = readFloat();
            }
        }
        /// <summary>
        /// No snapshots are written, so the outgoing payload is 8 bytes: two int16 fields and the
        /// int32 offset.
        /// </summary>
        private void addData()
        {
            addInt16(data.scene);
            addInt16(data.numSnapshots);
            addInt32(data.offset);
        }
        public struct Data
        {
            public short scene;
            public short numSnapshots;
            public int offset;
            public PacketAddHeatmap.Snapshot[] arr;
        }
    }

    //==================  battles start here:    ==================

    public class PacketBattleList : Packet
    {
        /// <summary>
        /// Data holds both the query (battleType, targetID, numWanted, theme, level, offset) and
        /// the BattleInfo list that comes with it.
        /// </summary>
        public Data data;

        public PacketBattleList(Data createData, int dataLen) : base(PacketID.BattleList, dataLen)
        {
            data = createData;
            addData();
        }
        public PacketBattleList(byte[] fromData) : base(fromData)
        {
            readData();
        }
        private void readData()
        {
            // Header order is battleType, targetID, numWanted, theme and level as single bytes,
            // offset, then numGot as the result count.
            data.battleType = readInt16();
            data.targetID = readInt64();
            data.numWanted = readInt16();
            
            data.themeID = readByte();
            data.levelID = readByte();

            data.offset = readInt32();
            data.numGot = readInt16();

            // numGot sizes the array, and each entry is read field by field in the order addData
            // writes them.
            int num = data.numGot;
            data.arrInfos = new BattleInfo[num];
            for (int i = 0; i < num; i++)
            {
                data.arrInfos[i].battleType = readInt16();
                data.arrInfos[i].battleID = readInt64();
                
                data.arrInfos[i].themeID = readByte();
                data.arrInfos[i].levelID = readByte();
                
                data.arrInfos[i].charID = readInt16();

                data.arrInfos[i].score = readFloat();
                data.arrInfos[i].kos = readFloat();
                data.arrInfos[i].time = readFloat();

                // Each player name has a one-byte length, read right before the name.
                data.arrInfos[i].nameLen = readByte();
                data.arrInfos[i].playerName = readString(data.arrInfos[i].nameLen);
            }
        }
        private void addData()
        {
            addInt16(data.battleType);
            addInt64(data.targetID);
            addInt16(data.numWanted);
            
            addByte(data.themeID);
            addByte(data.levelID);

            addInt32(data.offset);

            // The count written comes from arrInfos.Length, not from numGot; with arrInfos null a
            // count of 0 is written and no entries follow.
            short num = 0;
            if (data.arrInfos != null)
            {
                num = (short)data.arrInfos.Length;
                addInt16(num);

                for (int i = 0; i < num; i++)
                {
                    addInt16(data.arrInfos[i].battleType);
                    addInt64(data.arrInfos[i].battleID);
                    addByte(data.arrInfos[i].themeID);
                    addByte(data.arrInfos[i].levelID);
                    addInt16(data.arrInfos[i].charID);
                    addFloat(data.arrInfos[i].score);
                    addFloat(data.arrInfos[i].kos);
                    addFloat(data.arrInfos[i].time);

                    addInt16(getStringLen(data.arrInfos[i].playerName));
                    addString(data.arrInfos[i].playerName);                    
                }
            }
            else
            {
                addInt16(num);
            }
        }
        /// <summary>
        /// One listed battle; nameLen is only filled when parsing.
        /// </summary>
        public struct BattleInfo
        {
            public short battleType;
            public long battleID;
            public byte themeID;
            public byte levelID;
            public short charID;
            public float score;
            public float kos;
            public float time;

            public byte nameLen;
            public string playerName;
        }
        public struct Data
        {
            public short battleType;
            public long targetID;
            public short numWanted;
            
            public byte themeID;
            public byte levelID;

            public int offset;

            public short numGot;
            public BattleInfo[] arrInfos;
        }
    }

    /// <summary>
    /// A full recorded battle: header fields, the player name and stats, then a list of score
    /// snapshots and a list of battle events. PacketAddBattle reuses this Data and this exact
    /// layout.
    /// </summary>
    public class PacketGetBattle : Packet
    {
        public Data data;

        public PacketGetBattle(Data createData, int dataLen) : base(PacketID.GetBattle, dataLen)
        {
            data = createData;
            addData();
        }
        public PacketGetBattle(byte[] fromData) : base(fromData)
        {
            readData();
        }
        private void readData()
        {
            // The fixed part before the name is an int16, two int64, two bytes, an int16 and three
            // floats.
            data.battleType = readInt16();
            data.battleID = readInt64();
            data.battleTarget = readInt64();
            
            data.themeID = readByte();
            data.levelID = readByte();
            
            data.charID = readInt16();
            data.score = readFloat();
            data.kos = readFloat();
            data.time = readFloat();

            // The player name uses a one-byte length prefix here, not int16.
            data.nameLen = readByte();
            data.playerName = readString(data.nameLen);

            data.playerLevel = readByte();
            data.medalCount = readInt32();
            data.tolerance = readInt32();

            data.numSnapshots = readInt16();
            int numSnaps = data.numSnapshots;
            // Snapshots are only read for counts from 1 to 200; for 0 or a negative count no
            // floats are read, and arrSnaps stays null while numSnapshots keeps the value read.
            if (numSnaps > 0 && numSnaps <= 200)
            {
                data.arrSnaps = new Snapshot[numSnaps];
                for (int i = 0; i < numSnaps; i++)
                {
                    data.arrSnaps[i].score = readFloat();
                    data.arrSnaps[i].t = readFloat();
                    data.arrSnaps[i].knockouts = readFloat();
                }
            }

            data.numEvents = readInt16();
            int numEvents = data.numEvents;
            // Same 1 to 200 rule as the snapshots, applied to events.
            if (numEvents > 0 && numEvents <= 200)
            {
                data.arrSnapsEvents = new SnapShotBattleEvent[numEvents];
                for (int i = 0; i < numEvents; i++)
                {
                    // Each event is a byte type and an int16 global type, cast to the Gval enums,
                    // then time and value floats: 1 + 2 + 4 + 4 = 11 bytes.
                    data.arrSnapsEvents[i].battleEventType = (Gval.BATTLEEVENTTYPE)readByte();
                    data.arrSnapsEvents[i].globalType = (Gval.GLOBALTYPE)readInt16();
                    data.arrSnapsEvents[i].time = readFloat();
                    data.arrSnapsEvents[i].value = readFloat();
                }
            }
        }
        private void addData()
        {
            addInt16(data.battleType);
            addInt64(data.battleID);
            addInt64(data.battleTarget);

            addByte(data.themeID);
            addByte(data.levelID);

            addInt16(data.charID);
            addFloat(data.score);
            addFloat(data.kos);
            addFloat(data.time);

            // The name prefix is one byte computed from playerName, matching readByte in readData;
            // nameLen is not used.
            addByte((byte)getStringLen(data.playerName));
            addString(data.playerName);

            addByte(data.playerLevel);
            addInt32(data.medalCount);
            addInt32(data.tolerance);


            // The loops run to numSnapshots and numEvents, so both arrays must be at least that
            // long; with a count of 0 the array may be null.
            addInt16(data.numSnapshots);
            int numSnaps = data.numSnapshots;
            for (int i = 0; i < numSnaps; i++)
            {
                addFloat(data.arrSnaps[i].score);
                addFloat(data.arrSnaps[i].t);
                addFloat(data.arrSnaps[i].knockouts);
            }
            addInt16(data.numEvents);
            numSnaps = data.numEvents;
            for (int i = 0; i < numSnaps; i++)
            {
                addByte((byte)data.arrSnapsEvents[i].battleEventType);
                addInt16((short)data.arrSnapsEvents[i].globalType);
                addFloat(data.arrSnapsEvents[i].time);
                addFloat(data.arrSnapsEvents[i].value);
            }
        }
        /// <summary>
        /// One score sample, 12 bytes on the wire in the order score, t, knockouts.
        /// </summary>
        public struct Snapshot
        {
            public float score;
            public float t;
            public float knockouts;
            public Snapshot(float score, float t, float knockouts)
            {
                this.score = score;
                this.t = t;
                this.knockouts = knockouts;
            }
        }

        /// <summary>
        /// Marked System.Serializable so serializers that honor the attribute can store it; on the
        /// wire its fields go out as byte, int16, float, float.
        /// </summary>
        [System.Serializable]
        public struct SnapShotBattleEvent
        {
            public Gval.BATTLEEVENTTYPE battleEventType;
            public Gval.GLOBALTYPE globalType;
            public float time;
            public float value;
            public SnapShotBattleEvent(Gval.BATTLEEVENTTYPE battleEventType, Gval.GLOBALTYPE globalType, float time, float value)
            {
                this.battleEventType = battleEventType;
                this.globalType = globalType;
                this.time = time;
                this.value = value;
            }
        }

        public struct Data
        {
            public short battleType;
            public long battleID;
            public long battleTarget;
            
            public byte themeID;
            public byte levelID;

            public short charID;
            public float score;
            public float kos;
            public float time;

            public byte nameLen;
            public string playerName;
            public byte playerLevel;
            public int medalCount;
            public int tolerance;

            public short numSnapshots;
            public Snapshot[] arrSnaps;

            public short numEvents;
            public SnapShotBattleEvent[] arrSnapsEvents;
        }
    }

    /// <summary>
    /// Uploads a battle using PacketGetBattle.Data; the byte layout, including the 1 to 200 limits
    /// when parsing, is identical and only the packet id differs, so a change to one class must be
    /// mirrored in the other.
    /// </summary>
    public class PacketAddBattle : Packet
    {
        public PacketGetBattle.Data data; //share data

        public PacketAddBattle(PacketGetBattle.Data createData, int dataLen)
            : base(PacketID.AddBattle, dataLen)
        {
            data = createData;
            addData();
        }
        public PacketAddBattle(byte[] fromData) : base(fromData)
        {
            readData();
        }
        private void readData()
        {
            data.battleType = readInt16();
            data.battleID = readInt64();
            data.battleTarget = readInt64();
            
            data.themeID = readByte();
            data.levelID = readByte();
            
            data.charID = readInt16();
            data.score = readFloat();
            data.kos = readFloat();
            data.time = readFloat();

            data.nameLen = readByte();
            data.playerName = readString(data.nameLen);
            data.playerLevel = readByte();
            data.medalCount = readInt32();
            data.tolerance = readInt32();

            // Same bounds as PacketGetBattle.readData: the arrays are built only for counts from 1
            // to 200.
            data.numSnapshots = readInt16();
            int numSnaps = data.numSnapshots;
            if (numSnaps > 0 && numSnaps <= 200)
            {
                data.arrSnaps = new PacketGetBattle.Snapshot[numSnaps];
                for (int i = 0; i < numSnaps; i++)
                {
                    data.arrSnaps[i].score = readFloat();
                    data.arrSnaps[i].t = readFloat();
                    data.arrSnaps[i].knockouts = readFloat();
                }
            }

            data.numEvents = readInt16();
            int numEvents = data.numEvents;
            if (numEvents > 0 && numEvents <= 200)
            {
                data.arrSnapsEvents = new PacketGetBattle.SnapShotBattleEvent[numEvents];
                for (int i = 0; i < numEvents; i++)
                {
                    data.arrSnapsEvents[i].battleEventType = (Gval.BATTLEEVENTTYPE)readByte();
                    data.arrSnapsEvents[i].globalType = (Gval.GLOBALTYPE)readInt16();
                    data.arrSnapsEvents[i].time = readFloat();
                    data.arrSnapsEvents[i].value = readFloat();
                }
            }
        }
        private void addData()
        {
            addInt16(data.battleType);
            addInt64(data.battleID);
            addInt64(data.battleTarget);
            
            addByte(data.themeID);
            addByte(data.levelID);
            
            addInt16(data.charID);
            addFloat(data.score);
            addFloat(data.kos);
            addFloat(data.time);

            addByte((byte)getStringLen(data.playerName));
            addString(data.playerName);

            addByte(data.playerLevel);
            addInt32(data.medalCount);
            addInt32(data.tolerance);

            addInt16(data.numSnapshots);
            int numSnaps = data.numSnapshots;
            for (int i = 0; i < numSnaps; i++)
            {
                addFloat(data.arrSnaps[i].score);
                addFloat(data.arrSnaps[i].t);
                addFloat(data.arrSnaps[i].knockouts);
            }
            addInt16(data.numEvents);
            numSnaps = data.numEvents;
            for (int i = 0; i < numSnaps; i++)
            {
                addByte((byte)data.arrSnapsEvents[i].battleEventType);
                addInt16((short)data.arrSnapsEvents[i].globalType);
                addFloat(data.arrSnapsEvents[i].time);
                addFloat(data.arrSnapsEvents[i].value);
            }
        }
    }

    /// <summary>
    /// Two int64 values, 16 bytes, the size the parameterless constructor passes to the base.
    /// </summary>
    public class PacketSessionToken : Packet
    {
        public Data data;

        public PacketSessionToken() : base(PacketID.SessionToken, 16) // 8 bytes + 8 bytes
        {
            addData();
        }
        public PacketSessionToken(byte[] fromData) : base(fromData)
        {
            readData();
        }
        /// <summary>
        /// Parsing reads val1 then val2, the same order addData writes them.
        /// </summary>
        private void readData()
        {
            data.val1 = readInt64();
            data.val2 = readInt64();
        }
        private void addData()
        {
            addInt64(data.val1);
            addInt64(data.val2);
        }
        public struct Data
        {
            public long val1;
            public long val2;
        }
    }
	
	/// <summary>
	/// Medal update: a byte action, medals for both sides, an int64 id, scores for both sides and a
	/// level byte for each, in the same order both ways.
	/// </summary>
	public class PacketUpdateMedals : Packet
    {
        public Data data;

        public PacketUpdateMedals(Data data) : base(PacketID.UpdateMedals, 1 + 4 + 4 + 8 + 1 + 1)
        {
			this.data = data;
			addData();
        }
        public PacketUpdateMedals(byte[] fromData) : base(fromData)
        {
            readData();
        }
        private void readData()
        {
            // Reads mirror addData field by field, with each Me value preceding its Opponent
            // value.
            data.action = readByte();
			data.medalsMe = readInt32();
            data.medalsOpponent = readInt32();
            data.id = readInt64();
			data.scoreMe = readInt32();
            data.scoreOpponent = readInt32();
            data.levelMe = readByte();
			data.levelOpponent = readByte();
        }
        private void addData()
        {         
			addByte(data.action);
			addInt32(data.medalsMe);
			addInt32(data.medalsOpponent);
			addInt64(data.id);
			addInt32(data.scoreMe);
			addInt32(data.scoreOpponent);
			addByte(data.levelMe);
			addByte(data.levelOpponent);
        }
        public struct  Data
		{                
			public byte action;
			public int medalsMe; 
			public int medalsOpponent; 
			public long id;
			public int scoreMe;
			public int scoreOpponent;
			public byte levelMe;
			public byte levelOpponent;
		}
    }

    /// <summary>
    /// One page of the medal ranking: an int32 page index, a byte count, then entries of user id,
    /// rank, medals and a name with a one-byte length.
    /// </summary>
    public class PacketTopMedalList : Packet
    {
        public Data data;
        public const int numNamesPerPage = 20;

        public PacketTopMedalList(Data data) : base(PacketID.TopMedalList, 20)
        {
            this.data = data;
            addData();
        }
        public PacketTopMedalList(byte[] fromData) : base(fromData)
        {
            readData();
        }
        private void readData()
        {
            data.pageIndex = readInt32();
            // The count is a single byte, so a page can hold at most 255 entries on the wire.
            data.numMedalNames = readByte();
            data.listMedalName = new MedalName[data.numMedalNames];
            for (int i = 0; i < data.numMedalNames; i++)
            {
                data.listMedalName[i].userid = readInt64();
                data.listMedalName[i].rank = readInt32();
                data.listMedalName[i].medals = readInt32();
                data.listMedalName[i].nameLen = readByte();
                data.listMedalName[i].name = readString(data.listMedalName[i].nameLen);
            }
        }
        private void addData()
        {
            addInt32(data.pageIndex);
            // numMedalNames is overwritten from listMedalName.Length before writing, so the
            // caller's value is ignored; a null list sends a count of 0.
            if (data.listMedalName != null)
            {
                data.numMedalNames = (byte)data.listMedalName.Length;
            }
            else
            {
                data.numMedalNames = 0;
            }
            addByte(data.numMedalNames);

            for (int i = 0; i < data.numMedalNames; i++)
            {
                addInt64(data.listMedalName[i].userid);
                addInt32(data.listMedalName[i].rank);
                addInt32(data.listMedalName[i].medals);                
                addByte((byte)getStringLen(data.listMedalName[i].name));
                addString(data.listMedalName[i].name);     
            }
        }
        public struct Data
        {
            public int pageIndex;
            public byte numMedalNames;
            public MedalName[] listMedalName;
        }
        public struct MedalName
        {
            public long userid;
            public int rank;
            public int medals;
            public byte nameLen;
            public string name;
        }
    }

    /// <summary>
    /// List of config entries: an int16 count followed by version, id and a name with a one-byte
    /// length for each entry.
    /// </summary>
    public class PacketConfigList : Packet
    {
        public Data data;

        /// <summary>
        /// With data at its default, arrConfigInfos is null, so addData writes only the int16 count
        /// 0, which is the sizeof(short) passed to the base.
        /// </summary>
        public PacketConfigList () : base(PacketID.ConfigList, sizeof(short))
        {
			addData();
        }
        public PacketConfigList(byte[] fromData) : base(fromData)
        {
            readData();
        }
        private void readData()
        {
            data.numConfigInfos = readInt16();
            // A negative count sets bd.m_valid to false, resets the count to 0 and returns with
            // arrConfigInfos left unassigned.
            if (data.numConfigInfos < 0)
            {
                bd.m_valid = false;
                data.numConfigInfos = 0;
                return;
            }
            data.arrConfigInfos = new ConfigInfo[data.numConfigInfos];
            for (int i = 0; i < data.numConfigInfos; i++)
            {
                data.arrConfigInfos[i].version = readByte();
                data.arrConfigInfos[i].id = readInt16();
                data.arrConfigInfos[i].nameLen = readByte();
                data.arrConfigInfos[i].name = readString(data.arrConfigInfos[i].nameLen);
                // bd.m_valid is checked after each entry and the loop stops at the first false,
                // leaving the remaining entries at their defaults.
                if (!bd.m_valid)
                {
                    break;
                }
            }
        }
        private void addData()
		{
			// The count sent is taken from the array length, overwriting numConfigInfos; a null
			// array sends 0.
			data.numConfigInfos = data.arrConfigInfos != null ? (short)data.arrConfigInfos.Length : (short)0;
			addInt16(data.numConfigInfos);

			for (int i = 0; i < data.numConfigInfos; i++)
			{
				addByte(data.arrConfigInfos[i].version);
				addInt16(data.arrConfigInfos[i].id);
				addByte((byte)getStringLen(data.arrConfigInfos[i].name));
				addString(data.arrConfigInfos[i].name);
			}
        }
        public struct ConfigInfo
        {
            public byte version;
            public short id;
            public byte nameLen;
            public string name;
        }
        public struct Data
        {
            public short numConfigInfos;
            public ConfigInfo[] arrConfigInfos;
        }
    }

    /// <summary>
    /// Fetches one config by its ConfigInfo; the parsed form carries the same info followed by the
    /// config text with an int16 length.
    /// </summary>
    public class PacketGetConfig : Packet
    {
        public Data data;
        public long timestampSent;
        public PacketGetConfig (Data data) : base(PacketID.GetConfig, 10 + 6)
        {
            this.data = data;
            addData();
        }
        public PacketGetConfig(byte[] fromData) : base(fromData)
        {
            readData();
        }
        private void readData()
        {
            data.info.version = readByte();
            data.info.id = readInt16();
            data.info.nameLen = readByte();
            data.info.name = readString(data.info.nameLen);
            data.dataLen = readInt16();
            // A negative length sets bd.m_valid to false and is reset to 0, so readString is then
            // called with 0.
            if (data.dataLen < 0)
            {
                data.dataLen = 0;
                bd.m_valid = false;
            }
            data.data = readString(data.dataLen);
        }
        private void addData()
		{
			addByte(data.info.version);
			addInt16(data.info.id);
			addByte((byte)getStringLen(data.info.name));
			addString(data.info.name);
			// dataLen is set from the string right before writing, so the prefix sent matches the
			// text that follows.
			data.dataLen = getStringLen(data.data);
			addInt16(data.dataLen);
			addString(data.data);	
        }  
        public struct Data
        {
            public PacketConfigList.ConfigInfo info;
            public short dataLen;
            public string data;
        }
    }
}
