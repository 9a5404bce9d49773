/*
 * Runs the client side of the game protocol on Unity's main thread. buildPacket turns received
 * bytes into typed packets, and Update then drains the queued connection messages and packets and
 * sends each one to its handler. Login is a state machine in currentLoginStatus that
 * checkLoginStatus advances every frame: a version check first, then either puzzle-based
 * registration or a token login, with timeouts that reset state and drop the socket. A newer
 * server save is written back into local progress through batched database jobs, and the app then
 * reloads; the getSave_ methods build the matching strings for sendSettingsToServer. Highscore
 * lists merge local and online scores for each theme and level, and remote configs are fetched by
 * name and handed to GlobalController once no fetch is still pending.
 */
using UnityEngine;
using System;
using System.IO.Compression;
using System.Collections;
using System.Collections.Generic;

public class PacketHandlerEscape : Network.NetworkPacketHandler
{
	/// <summary>
	/// Describes one gateway server candidate. pingMS starts at 5000 until a measured value is
	/// stored, and triedConnecting starts false.
	/// </summary>
	public class GatewayServerInfo
	{
		public string ip;
		public string ipv6;
		public ushort port;
		public float usage;
		public short version;
		
		public int pingMS;
		public bool triedConnecting = false;
		
		public GatewayServerInfo( string ip, ushort port, float usage, short version, string ipv6 )
		{
			this.ip = ip;
			this.port = port;
			this.usage = usage;
			this.version = version;
			this.ipv6 = ipv6;
			this.pingMS = 5000;
			this.triedConnecting = false;
		}
	};
	
	/// <summary>
	/// Holds the merged top list for one theme and level key. generateList rebuilds listHighscores
	/// from the database's local and online score dictionaries and stops at scoresInList (30)
	/// entries.
	/// </summary>
	public sealed class HighscoreList
	{
		public KeyValuePair< ThemeInfo.THEME, short > kvp;
		public List< DatabaseEscape.LocalScore > localScores;
		public Network.PacketListHighscores.Data onlineScores;
		public List< Network.PacketListHighscores.Highscore > listHighscores;
		
		/// <summary>
		/// secondsSinceUpdate measures elapsed UTC time from this value, which callers store after
		/// a refresh.
		/// </summary>
		public DateTime lastUpdate;
		
		private const int scoresInList = 30;

		public HighscoreList( ThemeInfo.THEME theme, short levelID )
		{
			this.kvp = new KeyValuePair< ThemeInfo.THEME, short >( theme, levelID );
			this.listHighscores = new List< Network.PacketListHighscores.Highscore >( scoresInList );
		}
		
		public int secondsSinceUpdate()
		{
			// Casting TotalSeconds to int truncates, so 1.9 seconds elapsed returns 1.
			int sinceLastUpdateMS = (int) ( DateTime.UtcNow - lastUpdate ).TotalSeconds;
			return sinceLastUpdateMS;
		}
		
		/// <summary> Call this when you get a new list of highscores
		/// </summary>
		public void generateList( bool showLocal, bool showOnline )
		{
			// Starts from empty collections so a disabled source adds nothing. When showLocal or
			// showOnline is false, short-circuit evaluation skips the TryGetValue and the empty
			// default stays.
			this.listHighscores.Clear();
			localScores = new List< DatabaseEscape.LocalScore >();
			this.onlineScores = new Network.PacketListHighscores.Data();
			onlineScores.numScores = 0;
			
			// On a miss TryGetValue writes null into the out variable, so the fallback puts back
			// an empty list; without it, localScores.Count below would throw.
			if ( showLocal == true && DatabaseEscape.instance.dictLocalScores.TryGetValue( this.kvp, out localScores ) == false )
			{
				localScores = new List< DatabaseEscape.LocalScore >();
			}
			// On a miss TryGetValue writes the type's default, so the fallback recreates an empty
			// Data whose numScores is zero.
			if ( showOnline == true && DatabaseEscape.instance.dictOnlineScores.TryGetValue( this.kvp, out onlineScores ) == false )
			{
				onlineScores = new Network.PacketListHighscores.Data();
			}
			
			int localScoresNum = localScores.Count;
			int onlineScoresNum = onlineScores.numScores;
			int curLocal = 0;
			int curOnline = 0;
			
			float scoreLocal = 0.0f;
			float scoreOnline = 0.0f;

			DatabaseEscape.LocalScore localScoreData = new DatabaseEscape.LocalScore();
			Network.PacketListHighscores.Highscore onlineScoreData = new Network.PacketListHighscores.Highscore();

			
			// Two-pointer merge that gives a descending list when both inputs are descending. Each
			// pass loads the head of every source that still has entries and emits the higher one;
			// a consumed head is reset to 0. Example, local [900, 500] and online [700]: 900
			// local, then 700 online, then 500 local (online is exhausted and stays 0), then both
			// are zero and the loop breaks.
			for ( int i = 0 ; i < scoresInList ; i++ )
			{
				// A head that wasn't emitted is reloaded with the same value on the next pass. An
				// exhausted source keeps 0, so it never wins a comparison.
				if ( localScoresNum > curLocal )
				{
					localScoreData = localScores[ curLocal ];
					scoreLocal = localScoreData.score;
				}
				
				if ( onlineScoresNum > curOnline )
				{
					onlineScoreData = onlineScores.listHighscores[ curOnline ];
					scoreOnline = onlineScoreData.score;
				}

				if ( scoreLocal > scoreOnline )
				{
					this.addLocal( ref localScoreData );
					curLocal++;
					scoreLocal = 0.0f;
				}
				else if( scoreOnline > scoreLocal )
				{
					this.addOnline( ref onlineScoreData );
					curOnline++;
					scoreOnline = 0.0f;
				}
				else // scoreLocal == scoreOnline
				{
					// Both at zero means both sources are used up. A real score of exactly 0 also
					// ends the merge at this point.
					if ( scoreOnline == 0.0f && scoreLocal == 0.0f ) // no more highscores
					{
						break;
					}
					else if ( scoreOnline == scoreLocal ) // both are the same, but double checking the rest of the values shouldn't hurt
					{
						// Equal scores count as one entry when kills, time and the local owner's
						// name all match the online row. Both cursors then advance and only the
						// online copy is added, so a score already uploaded is not listed twice.
						// Otherwise only the online entry is emitted this pass, and the local one
						// is compared again on the next.
						if ( localScoreData.kills == onlineScoreData.kills &&
						     localScoreData.time == onlineScoreData.time &&
						     DatabaseEscape.instance.accountIdToName( localScoreData.userID ) == onlineScoreData.name ) // these two are the same...
						{
							curLocal++;
							curOnline++;
							scoreLocal = 0.0f;
							scoreOnline = 0.0f;
							this.addOnline( ref onlineScoreData );
						}
						else
						{
							this.addOnline( ref onlineScoreData );
							curOnline++;
							scoreOnline = 0.0f;
						}
					}
					else
					{
						break;
					}
				}
			}
		}
		
		/// <summary>
		/// Converts a local database row to the online highscore shape so the list holds one
		/// element type. The name comes from the account ID lookup, and nameLen is its character
		/// count.
		/// </summary>
		private void addLocal( ref DatabaseEscape.LocalScore score )
		{
			Network.PacketListHighscores.Highscore item = new Network.PacketListHighscores.Highscore();
			item.characterID = score.characterID;
			item.kills = score.kills;
			item.score = score.score;
			item.time = score.time;
			item.name = DatabaseEscape.instance.accountIdToName( score.userID );
			item.nameLen = (short) item.name.Length;
			this.listHighscores.Add( item );
		}
		
		private void addOnline( ref Network.PacketListHighscores.Highscore score )
		{
			this.listHighscores.Add( score );
		}
	} // end of HighscoreList class
	
	/// <summary>
	/// States of the login machine that checkLoginStatus drives. The groups follow the registration
	/// path: nick selection, puzzle, register, then token login.
	/// </summary>
	public enum LoginStatus : int
	{
		None = 0,
		OldVersion,
		
		SelectingNick,
		NickCheckRequested,
		NickCheckFailed,
		NickCheckOK,
		
		PuzzleRequested,
		SolvingPuzzle,
		RegisterRequested,
		RegisterFailed,
		RegisterOK,
		
		LoginRequested,
		LoginFailed,
		LoginOK
	}
	
	/// <summary> Bump this when breaking changes occur with the server
	/// </summary>
	public const int NetworkVersion = 14;
	
	/// <summary>
	/// Set from the Version packet and cleared to 0 by reset. versionCheckOK compares it with
	/// NetworkVersion, so canSendPackets and someAuth refuse until a matching reply has arrived.
	/// </summary>
	[NonSerialized] public int serverVersion;
	/// <summary>
	/// The account network that a registration or social login is running for. None means no
	/// attempt is in progress; startCreatingNewAccount and someAuth refuse to start while it holds
	/// any other value.
	/// </summary>
	[NonSerialized] public Network.enums.SoMeNetworks networkRegisteringTo = Network.enums.SoMeNetworks.None;
	[NonSerialized] public string currentNick;
	/// <summary>
	/// Random password generated for a pending registration. On success it moves into the new
	/// account's loginToken; it is wiped on failure, success or reset.
	/// </summary>
	[NonSerialized] public string currentPass;
	
	/// <summary>
	/// Server-issued session token, where 0 means none yet. checkAccount waits for it before
	/// logging in, startLoggingIn sends it, and config notifications are held back while it is 0.
	/// </summary>
	[NonSerialized] public long currentSessionToken = 0;
	
	/// <summary>
	/// nickChangeSend is the pending rename request, whose val1 carries the send time in ticks;
	/// while it is set, another rename is refused. nickChangeReceive keeps the last reply for
	/// callers to read.
	/// </summary>
	[NonSerialized] public Network.PacketLogin nickChangeSend = null;
	[NonSerialized] public Network.PacketLogin nickChangeReceive = null;
	[NonSerialized] public Network.PacketSoMeAuth currentSomeAuth;
	/// <summary>
	/// Won-battle medal update waiting to go out. It is cleared only after a send succeeds, so it
	/// survives a send that fails.
	/// </summary>
	[NonSerialized] Network.PacketUpdateMedals currentUpdateMedals;
	
	/// <summary>
	/// GetConfig requests that were sent but not yet answered. Changed configs are announced only
	/// once this list is empty.
	/// </summary>
	[NonSerialized] public List< Network.PacketGetConfig > getConfigsWaiting;
	/// <summary>
	/// Configs received since the last announcement. handleConfigList also adds a null entry so
	/// that an announcement happens even when nothing was fetched.
	/// </summary>
	[NonSerialized] public List< ClientConfig > changedConfigsList;
	
	/// <summary>
	/// Last server time, as UTC, taken from ping or session-token packets.
	/// </summary>
	[NonSerialized] public DateTime dateTimeServer;
	/// <summary>
	/// Local-minus-UTC offset in ticks. sendSettingsToServer sets it and getAdjustedServerDate adds
	/// it.
	/// </summary>
	[NonSerialized] public long timezoneDiff;

	
	/// <summary>
	/// Backing field; assignments go through currentLoginStatus so that timeEnterLoginState follows
	/// state changes.
	/// </summary>
	private LoginStatus _currentLoginStatus = LoginStatus.None;
	private PerfCounter perfCounter;
	[NonSerialized] public DataUtils.AsyncPuzzleSolver solver;
	/// <summary>
	/// Earliest Time.time for the next idle check in the None state. Failure paths push it 5 or 10
	/// seconds ahead.
	/// </summary>
	private float timeWait;
	/// <summary>
	/// Time.time when the current login state was entered. The 10- and 20-second timeouts in
	/// checkLoginStatus and checkAccount are measured from here.
	/// </summary>
	private float timeEnterLoginState;
	/// <summary>
	/// Caches one HighscoreList per theme and level, created on first request; the capacity of 9 is
	/// only an initial size.
	/// </summary>
	private Dictionary< KeyValuePair< ThemeInfo.THEME, short >, HighscoreList > dictHighscores = new Dictionary< KeyValuePair< ThemeInfo.THEME, short >, HighscoreList >( 3*3 );

	/// <summary>
	/// Set by every Awake, so a second instance replaces the first with no other handling.
	/// </summary>
	public static PacketHandlerEscape instance = null;
	
	/// <summary>
	/// m_handleMessages receives a locked snapshot of the base class's message list each frame.
	/// m_waitForMessages holds pings a caller is waiting for, and m_unhandledMessages holds those
	/// whose reply has arrived but not yet been collected.
	/// </summary>
	List< Message > m_handleMessages = new List< Message >( 5 );
	List< Message > m_unhandledMessages = new List< Message >( 5 );
	List< Message > m_waitForMessages = new List< Message >( 5 );

	public LoginStatus currentLoginStatus
	{
		get
		{
			return _currentLoginStatus;
		}
		set
		{
			// Only a real change restarts the state timer, so assigning the same state again does
			// not extend a timeout.
			if ( _currentLoginStatus != value )
			{
				timeEnterLoginState = Time.time;
			}
			_currentLoginStatus = value;
		}
	}

	void Awake()
	{
		// perfCounter times the registration puzzle solve between handleLogin_puzzle and
		// handleLogin_solverFinished.
		this.perfCounter = new PerfCounter();
		if( instance != null )
		{
			//error -> two instances
		}
		instance = this;
		
		this.getConfigsWaiting = new List< Network.PacketGetConfig >( 5 );
		
		this.changedConfigsList = new List< ClientConfig >( 3 );
	}
	
	void Update()
	{
		// Per-frame order: take in connection messages, dispatch packets, then advance the login
		// machine. Sending queued packets and announcing configs waits until the game is done
		// loading.
		this.checkMessages();
		this.checkUnhandledPackets();
		this.checkLoginStatus();
		if( DatabaseEscape.instance != null && DatabaseEscape.instance.databaseIsLoaded ) // if not done loading yet, table doesn't exist and send requests will fail and spam
		{
			this.checkUnsentPackets();
			this.checkNotifyClientSettingsChanged();
		}
		
		// The solver is polled last. Once its Update reports done, the iteration count starts the
		// register request, and solver is set to null so the result is handled only once.
		if( this.solver != null && this.solver.Update() == true )
		{
			this.handleLogin_solverFinished( this.solver.iters );
			this.solver = null;
		}
	}
	
	public HighscoreList getHighscoreList( short themeID, short levelID )
	{
		// Casts the numeric theme ID to the enum without a range check, so an unknown value still
		// gets its own cached list.
		return this.getHighscoreList( (ThemeInfo.THEME) themeID, levelID );
	}
	
	public HighscoreList getHighscoreList( ThemeInfo.THEME theme, short levelID )
	{
		KeyValuePair< ThemeInfo.THEME, short > kvp = new KeyValuePair< ThemeInfo.THEME, short >( theme, levelID );
		HighscoreList hs = null;

		if ( dictHighscores.TryGetValue( kvp, out hs ) == false )
		{
			hs = new HighscoreList( theme, levelID );
			dictHighscores.Add( kvp, hs );
		}
		
		return hs;
	}
	
	public bool versionCheckOK
	{
		get
		{
			return this.serverVersion == NetworkVersion;
		}
	}

	public override Network.Packet buildPacket( ref byte[] buff, int len, short packetID )
	{
		Network.PacketID id = (Network.PacketID) packetID;
		
		Network.Packet packet = null;
		
		// Copies exactly len bytes so the packet keeps its own array even if the caller reuses
		// buff.
		byte[] buffCopy = new byte[ len ];
		Array.Copy( buff, 0, buffCopy, 0, len );
		switch ( id )
		{
		case Network.PacketID.ListHighscores:
		{
			packet = new Network.PacketListHighscores( buffCopy );
		} break;
		case Network.PacketID.Ping:
		{
			packet = new Network.PacketPing( buffCopy );
		} break;
		case Network.PacketID.Version:
		{
			packet = new Network.PacketVersion( buffCopy );
		} break;
		case Network.PacketID.Login:
		{
			packet = new Network.PacketLogin( buffCopy );
		} break;
		case Network.PacketID.SoMeAuth:
		{
			packet = new Network.PacketSoMeAuth( buffCopy );
		} break;	
		case Network.PacketID.SaveData:
		{
			packet = new Network.PacketSaveData( buffCopy );
		} break;	
		case Network.PacketID.BattleList:
		{
			packet = new Network.PacketBattleList( buffCopy );
		} break;
		case Network.PacketID.GetBattle:
		{
			packet = new Network.PacketGetBattle( buffCopy );
		} break;
		case Network.PacketID.AddBattle:
		{
			packet = new Network.PacketAddBattle( buffCopy );
		} break;
		case Network.PacketID.SessionToken:
		{
			packet = new Network.PacketSessionToken( buffCopy );
		} break;
		case Network.PacketID.UpdateMedals:
		{
			packet = new Network.PacketUpdateMedals( buffCopy );
		} break;
		case Network.PacketID.TopMedalList:
		{
			packet = new Network.PacketTopMedalList( buffCopy );
		} break;
		case Network.PacketID.ConfigList:
		{
			packet = new Network.PacketConfigList( buffCopy );
		} break;
		case Network.PacketID.GetConfig:
		{
			packet = new Network.PacketGetConfig( buffCopy );
		} break;
		// An unknown ID yields null. After parsing, a packet is also dropped when isValid fails or
		// when its parse position m_pos doesn't land exactly on len; for example, a 40-byte buffer
		// whose fields consume only 36 bytes is rejected.
		default:
			break;
		}
		
		if ( packet != null )
		{
			if ( packet.isValid() == false )
			{
				return null;
			}
			
			if ( packet.bd.m_pos != len )
			{
				return null;
			}
		}
		
		return packet;
	}
	
	private void checkMessages()
	{
		// Count is read without the lock as a cheap check. The copy and clear run under the same
		// lock that handleVersion takes when it adds VersionOk.
		if ( this.listMessages.Count > 0 )
		{
			lock( listMessages )
			{
				this.m_handleMessages.AddRange( listMessages );
				this.listMessages.Clear();
			}
		}
		
		int numMessages = this.m_handleMessages.Count;
		for ( int i = 0 ; i < numMessages ; i++ )
		{
			Message msg = this.m_handleMessages[ i ];
			MessageType type = msg.myType;
			switch( type )
			{
			case MessageType.None:
				break;
			// On connect the version goes out first. The login flow waits for VersionOk, which
			// handleVersion posts and which leads to checkAccount.
			case MessageType.Connected:
				this.sendVersion();
				this.timeEnterLoginState = Time.time;
				break;
			case MessageType.VersionOk:
				this.timeEnterLoginState = Time.time;
				this.checkAccount();
				break;
			// Disconnected resets everything, including m_handleMessages. Setting i to numMessages
			// ends the loop, since continuing would index into the list that was just emptied, so
			// later messages in this batch are skipped.
			case MessageType.Disconnected:
				// the rest of the batch may be a new connection's (its Connected sends the version): kept for the next frame
				List< Message > later = this.m_handleMessages.GetRange( i + 1, numMessages - i - 1 );
				this.reset();
				lock( listMessages ) { this.listMessages.InsertRange( 0, later ); }
				i = numMessages;
				break;
			// A Ping message moves to the unhandled list only if a caller registered it with
			// waitForMessage, and checkMessageReceived then reports it as received. Pings nobody
			// waits for are dropped.
			case MessageType.Ping:
				if ( this.m_waitForMessages.Contains( msg ) == true )
				{
					this.m_unhandledMessages.Add( msg );
					this.m_waitForMessages.Remove( msg );
				}
				break;
			}
		}

		this.m_handleMessages.Clear();
	}
	
	/// <summary>
	/// Returns to a logged-out idle state. It clears login, registration, rename, version and
	/// session data plus every message queue and pending config request, but keeps
	/// changedConfigsList and currentUpdateMedals. If the login panel is open, okPressed is called
	/// on it.
	/// </summary>
	public void reset()
	{
		Settings.instance.currentAccount.logged_in = false;
		this.currentLoginStatus = LoginStatus.None;
		this.networkRegisteringTo = Network.enums.SoMeNetworks.None;
		
		this.nickChangeSend = null;
		this.nickChangeReceive = null;

		this.currentPass = string.Empty;
		
		serverVersion = 0;
		currentSessionToken = 0;

		this.m_handleMessages.Clear();
		this.m_unhandledMessages.Clear();
		this.m_waitForMessages.Clear();
		this.getConfigsWaiting.Clear();
		
		if ( MenuPanels.instance.isPanelActive( Gval.MENUPANEL.LoginPanel ) == true )
		{
			Component go = MenuPanels.instance.getInstance( Gval.MENUPANEL.LoginPanel );
			LoginPanel loginPanel = go.GetComponent< LoginPanel >();
			loginPanel.okPressed();
		}
	}
	
	private void checkUnhandledPackets()
	{
		// Drains from the front so packets are handled in arrival order.
		while ( unhandledPackets.Count > 0 )
		{
			Network.Packet packet = unhandledPackets[ 0 ];
			unhandledPackets.RemoveAt( 0 );

			Network.PacketID id = packet.id();
			switch( id )
			{
			case Network.PacketID.ListHighscores:
			{
				this.handleListHighscores( packet );
			} break;
			case Network.PacketID.Version:
			{
				this.handleVersion( packet );
			} break;
			case Network.PacketID.Ping:
			{
				this.handlePing( packet );
			} break;
			case Network.PacketID.Login:
			{
				this.handleLogin( packet );
			} break;
			case Network.PacketID.SoMeAuth:
			{
				// server does not send this packet
			} break;
			case Network.PacketID.SaveData:
			{
				this.handleSaveData( packet );
			} break;
			// Battle replies are not handled here; they are passed with their ID to
			// SendDataWaiter.sendFinished.
			case Network.PacketID.AddBattle:
			{
				SendDataWaiter.instance.sendFinished( id, packet );
			} break;
			case Network.PacketID.GetBattle:
			{
				SendDataWaiter.instance.sendFinished( id, packet );
			} break;
			case Network.PacketID.SessionToken:
			{
				this.handleSessionToken( (Network.PacketSessionToken) packet );
			} break;
			case Network.PacketID.UpdateMedals:
			{
				this.handleUpdateMedals( (Network.PacketUpdateMedals) packet );
			} break;
			case Network.PacketID.TopMedalList:
			{
				// i don't want to make a class for a single instance...
				MultiPlayerBattlePanel mpp = (MultiPlayerBattlePanel) MenuPanels.instance.getInstance( Gval.MENUPANEL.MultiPlayerPanel );
				if ( mpp != null )
				{
					mpp.topMedalListReceived( (Network.PacketTopMedalList) packet );
				}
			} break;
			case Network.PacketID.ConfigList:
			{
				this.handleConfigList( (Network.PacketConfigList) packet );
			} break;
			case Network.PacketID.GetConfig:
			{
				this.handleGetConfig( (Network.PacketGetConfig) packet );
			} break;
			}
		}
	}
	
	private void handleListHighscores( Network.Packet packet )
	{
		Network.PacketListHighscores cp = (Network.PacketListHighscores) packet;
		
		// Online scores are stored asynchronously, so a HighscoreList shows them only after the
		// job has run and generateList is called again.
		Database.Job job = DatabaseEscape.instance.addOnlineScores( cp.data );
		DatabaseEscape.instance.executeAsync( job );
	}
	
	private void handleVersion( Network.Packet packet )
	{
		Network.PacketVersion v = (Network.PacketVersion) packet;
		serverVersion = v.data.version;
		
		// A match posts VersionOk through the same locked list the network side fills, so
		// checkAccount runs on the next message pass. Any mismatch, older or newer, shuts the
		// socket, stops network checks and parks the machine in OldVersion, which checkLoginStatus
		// never leaves.
		if ( serverVersion == NetworkVersion )
		{
			lock( this.listMessages )
			{
				this.listMessages.Add( new Message( MessageType.VersionOk ) );
			}
		}
		else
		{
			if ( serverVersion > NetworkVersion )
			{
				//main menu? 'please update your client'
			}
			else
			{
				//main menu? 'game server going down soon, please come back later'
			}
			
			Network.NetworkClient.instance.shutdownSocket( Network.NetworkClient.State.Disconnected );
			Network.NetworkClient.instance.stopCheckingNetwork();
			this.currentLoginStatus = LoginStatus.OldVersion;
		}
	}
	
	private void handlePing( Network.Packet packet )
	{
		Network.PacketPing ping = (Network.PacketPing) packet;
		handleServerDateTime( ping.data.ticksServer );
	}
	
	private void handleServerDateTime( long ticks )
	{
		// ticks counts 100 ns units since the Unix epoch, so adding the epoch's own Ticks gives an
		// absolute UTC time. For example, 864000000000 ticks is one day after the epoch.
		DateTime jsStart = new DateTime( 1970, 1, 1, 0, 0, 0, DateTimeKind.Utc );
		dateTimeServer = new DateTime( ticks + jsStart.Ticks, DateTimeKind.Utc );
	}
	
	private void handleLogin( Network.Packet packet )
	{
		Network.PacketLogin cp = (Network.PacketLogin) packet;
		
		// Branches on the action echoed by the server. Each branch sets the state that
		// checkLoginStatus acts on in the next frame.
		Network.enums.Login action = (Network.enums.Login) cp.data.action;
		if ( action == Network.enums.Login.RequestPuzzle )
		{
			handleLogin_puzzle( cp );
			// SolvingPuzzle holds until Update sees the solver finish; there is no timeout on this
			// state.
			this.currentLoginStatus = LoginStatus.SolvingPuzzle;
		}
		else if ( action == Network.enums.Login.RegisterFail )
		{
			this.currentPass = string.Empty;
			this.currentLoginStatus = LoginStatus.RegisterFailed;
			this.currentSomeAuth = null;
		}
		else if ( action == Network.enums.Login.RegisterSuccess )
		{
			handleLogin_RegisterSuccess( cp );
		}
		else if ( action == Network.enums.Login.LoginFail )
		{
			Settings.instance.currentAccount.logged_in = false;
			this.currentLoginStatus = LoginStatus.LoginFailed;
			
			string reason = "unknown";
			// val1 carries the failure reason: 1 is internal and 2 is a wrong password. On a wrong
			// password the user falls back to ID 1 unless that ID is already selected.
			if ( cp.data.val1 == 1 )
			{
				reason = "internal";
			}
			else if ( cp.data.val1 == 2 )
			{
				reason = "wrong pass";
				
				if( Settings.instance.currentUserID != 1 )
				{
					DatabaseEscape.instance.selectUser( 1 );
				}
			}
		}
		else if ( action == Network.enums.Login.LoginSuccess )
		{
			// val1 is the user ID. A value of 0 means nobody was logged in, so the machine idles
			// in None for 10 seconds before checkAccount tries again.
			long userID = cp.data.val1;
			if ( userID == 0 )
			{
				this.currentLoginStatus = LoginStatus.None;
				this.timeWait = Time.time + 10.0f;
			}
			else
			{
				// Switches the local user when the server's ID differs. This happens before the
				// logged-in flag and name are written to Settings.instance.currentAccount and
				// stored under currentUserID.
				if ( Settings.instance.currentUserID != cp.data.val1 )
				{
					DatabaseEscape.instance.selectUser( cp.data.val1 );
				}
				
				Settings.instance.currentAccount.logged_in = true;
				this.currentLoginStatus = LoginStatus.LoginOK;
				Settings.instance.currentAccount.name = cp.data.text;

				Database.Job job = DatabaseEscape.instance.updateAccount( Settings.instance.currentUserID, Settings.instance.currentAccount );
				DatabaseEscape.instance.execute( job );

				// When Init.instance exists, it is told that AccountCreated is done.
				if ( Init.instance != null )
				{
					Init.instance.loadDone( Init.LoadProgress.AccountCreated );
				}
			}
		}
		
		else if ( action == Network.enums.Login.TryChangeNick )
		{
			// A reply with no pending request is ignored and leaves nickChangeReceive unchanged.
			if ( nickChangeSend == null )
			{
				return;
			}
			
			// Round-trip time from the ticks stored in the request's val1; for example, 20,000,000
			// ticks is 2000 ms.
			long ticksNow = DateTime.UtcNow.Ticks;
			long ticks = ticksNow - nickChangeSend.data.val1;
			float ms = ((float)ticks) / TimeSpan.TicksPerMillisecond;
			if ( ms == 0.0f )
			{
				
			}
			
			// val1 of 1 means the server accepted the rename. The stored name is taken from the
			// server's text, not from the nick that was sent.
			bool nickChangeSuccess = cp.data.val1 == 1;
			if( nickChangeSuccess == true )
			{
				Settings.instance.currentAccount.name = cp.data.text;

				Database.Job job = DatabaseEscape.instance.updateAccount( Settings.instance.currentUserID, Settings.instance.currentAccount );
				DatabaseEscape.instance.execute( job );
			}
			else // nick change fail
			{
				
			}
			
			nickChangeSend = null;
			nickChangeReceive = cp;
		}
		else
		{
		}
	}
	
	/// <summary>
	/// Builds the solver input from a fixed prefix, the level from val1 plus an underscore, and the
	/// server's puzzle text, then starts it with 60000 as the last argument. perfCounter is reset
	/// so the solve time can be read when the solver finishes.
	/// </summary>
	private void handleLogin_puzzle( Network.PacketLogin packet )
	{
		string puzzleString = packet.data.text;
		string puzzleConstant = "CrashingSeason_2015.12.05_Oulu_Finland_";
		string puzzleLevel = packet.data.val1.ToString() + "_";

		this.solver = new DataUtils.AsyncPuzzleSolver( puzzleConstant, puzzleLevel, puzzleString, 60000 );
		this.solver.Start();
		this.perfCounter.reset();
	}
	
	private void handleLogin_solverFinished( int iters )
	{
		// dt falls back to 1 second when the counter reads zero, which avoids dividing by zero in
		// the rate.
		float dt = this.perfCounter.seconds();
		if ( dt == 0.0f ) dt = 1.0f;
		float itersPerSecond = iters / dt;
		if ( itersPerSecond == 0.0f )
		{
			// 1.45 sec
			// 80k * 20
			// 1.6M iters per second
		}
		
		// Zero iterations counts as a failed solve. A new puzzle is requested while the state
		// stays as it was.
		if ( iters == 0 )
		{
			this.requestPuzzle();
			return;
		}
		
		// A fresh 32-character random string becomes the account password. It is sent with the
		// iteration count and kept in currentPass until the server confirms.
		string password = DataUtils.randomString( 32 );
		this.currentPass = password;
		
		Network.PacketLogin.Data data = new Network.PacketLogin.Data();
		data.action = (short) Network.enums.Login.TryRegister;
		data.val1 = iters;
		data.text = password;
		data.textLen = (short) data.text.Length;
		
		Network.PacketLogin register = new Network.PacketLogin( data, 20 );
		Network.NetworkClient.instance.sendPacket( register );
		
		this.currentLoginStatus = LoginStatus.RegisterRequested;
	}
	
	private void handleLogin_RegisterSuccess( Network.PacketLogin packet )
	{
		// Handles a successful register for the network stored in networkRegisteringTo. On the
		// path that startCreatingNewAccount starts, the server returns the new user ID and
		// nickname. For Facebook and Google Play, val1 is a new ID, val2 the existing user bound
		// to that social account, and text2 its social ID.
		if ( this.networkRegisteringTo == Network.enums.SoMeNetworks.Prirarix )
		{
			string nickname = packet.data.text;
			long userID = packet.data.val1;
			
			// The selected-account device setting is written out at once, before the account rows
			// are added.
			Settings.setSettingDevice( DatabaseEscape.KeyValueDevice.selectedAccount , userID.ToString() );
			Settings.saveSettingsDeviceBlocking();
			
			Settings.instance.currentAccount.logged_in = false;
			
			DatabaseEscape.Account userAccount = new DatabaseEscape.Account();
			userAccount.logged_in = false;
			userAccount.loginToken = this.currentPass;
			userAccount.name = nickname;
			userAccount.userID = userID;
			this.currentPass = string.Empty;
			// An existing local row with the same ID is forgotten first, so addAccount inserts a
			// fresh one.
			if ( DatabaseEscape.instance.dictAccounts.ContainsKey( userAccount.userID ) )
			{
				Database.Job forgetAccount = DatabaseEscape.instance.forgetAccount( userAccount.userID );
				DatabaseEscape.instance.execute( forgetAccount );
			}
			bool selectAfter = false;
			// Users 0 and 1 are treated as having no registered account, as in checkAccount and
			// canSendPackets, so in that case the new account is selected right after it is added.
			if ( Settings.instance.currentUserID == 0 || Settings.instance.currentUserID == 1 )
			{
				selectAfter = true;
			}
			List< Database.Job > jobAddAccount = DatabaseEscape.instance.addAccount( userID, userAccount, selectAfter );
			DatabaseEscape.instance.execute( jobAddAccount.ToArray() );

			DatabaseEscape.instance.selectUser( userID );
			
			this.currentLoginStatus = LoginStatus.RegisterOK;
		}
		else if( this.networkRegisteringTo == Network.enums.SoMeNetworks.Facebook )
		{
			// Without the pending auth packet there is no new password to store, so the attempt
			// ends as LoginFailed.
			if( this.currentSomeAuth == null )
			{
				this.currentLoginStatus = LoginStatus.LoginFailed;
				return;
			}
			
			long userid_new = packet.data.val1;
			long userid_old = packet.data.val2;			
			if ( userid_new == 0 )
			{
				// server rejects existing login
				// merge case?
			}
			
			// A non-zero val2 means the social account already belongs to a user. If that is the
			// current user, the login is simply confirmed. Otherwise the device switches to that
			// user, logs the other social network out and updates the login panel's nick. A val2
			// of zero keeps the current user and links the social ID.
			if( userid_old != 0 )
			{
				if( userid_old == Settings.instance.currentUserID ) // we already have the token
				{
					this.currentLoginStatus = LoginStatus.LoginOK;
					Settings.instance.currentAccount.logged_in = true;
				}
				else
				{
					if ( DatabaseEscape.instance.dictAccounts.ContainsKey( userid_old ) )
					{
						Database.Job forgetAccount = DatabaseEscape.instance.forgetAccount( userid_old );
						DatabaseEscape.instance.execute( forgetAccount );
					}
					
					Settings.setSettingDevice( DatabaseEscape.KeyValueDevice.selectedAccount , userid_old.ToString() );
					Settings.saveSettingsDeviceBlocking();
					
					DatabaseEscape.Account acc = null;
					if ( DatabaseEscape.instance.dictAccounts.TryGetValue( userid_old, out acc ) == false )
					{
						acc = null;
					}
					// A user not known locally gets an empty Account added before its fields are
					// filled in.
					if ( acc == null )
					{
						acc = new DatabaseEscape.Account();
						List< Database.Job > jobAddAccount = DatabaseEscape.instance.addAccount( userid_old, acc, false );
						DatabaseEscape.instance.execute( jobAddAccount.ToArray() );
					}
					acc.userID = userid_old;
					acc.name = packet.data.text;
					acc.logged_in = false;
					
					if ( SocialMediaManager.instance.gplay.loggedIn() == true )
					{
						SocialMediaManager.instance.gplay.logOut();
					}
					
					DatabaseEscape.instance.selectUser( userid_old );
					LoginPanel loginPanel = (LoginPanel) MenuPanels.instance.getInstance( Gval.MENUPANEL.LoginPanel );
					if( loginPanel != null )
					{
						loginPanel.updateDisplayNick( Settings.instance.currentAccount.name );
					}
					
					this.currentLoginStatus = LoginStatus.RegisterOK;
				}
			}
			else
			{
				this.currentLoginStatus = LoginStatus.LoginOK;
			}
			
			// In every branch the social auth's new password replaces the current account's
			// loginToken and the social ID is stored. currentSomeAuth is then cleared, so the
			// LoginOK step in checkLoginStatus does not send it again.
			Settings.instance.currentAccount.loginToken = currentSomeAuth.data.newPass;
			Settings.instance.currentAccount.facebookId = packet.data.text2;
			Database.Job job = DatabaseEscape.instance.updateAccount( Settings.instance.currentAccount.userID, Settings.instance.currentAccount );
			DatabaseEscape.instance.execute( job );
			
			this.currentSomeAuth = null;
		}
		else if( this.networkRegisteringTo == Network.enums.SoMeNetworks.GooglePlay )
		{
			if( this.currentSomeAuth == null )
			{
				// Here a missing auth ends as RegisterFailed, which checkLoginStatus resets
				// without shutting the socket.
				this.currentLoginStatus = LoginStatus.RegisterFailed;
				return;
			}
			
			long userid_new = packet.data.val1;
			long userid_old = packet.data.val2;			
			if ( userid_new == 0 )
			{
				// server rejects existing login
				// merge case?
			}
			
			if( userid_old != 0 )
			{
				if( userid_old == Settings.instance.currentUserID ) // we already have the token
				{
					this.currentLoginStatus = LoginStatus.LoginOK;
					Settings.instance.currentAccount.logged_in = true;
				}
				else
				{
					if ( DatabaseEscape.instance.dictAccounts.ContainsKey( userid_old ) )
					{
						Database.Job forgetAccount = DatabaseEscape.instance.forgetAccount( userid_old );
						DatabaseEscape.instance.execute( forgetAccount );
					}
					
					Settings.setSettingDevice( DatabaseEscape.KeyValueDevice.selectedAccount , userid_old.ToString() );
					Settings.saveSettingsDeviceBlocking();
					
					DatabaseEscape.Account acc = null;
					if ( DatabaseEscape.instance.dictAccounts.TryGetValue( userid_old, out acc ) == false )
					{
						acc = null;
					}
					if ( acc == null )
					{
						acc = new DatabaseEscape.Account();
						List< Database.Job > jobAddAccount = DatabaseEscape.instance.addAccount( userid_old, acc, false );
						DatabaseEscape.instance.execute( jobAddAccount.ToArray() );
					}
					
					if ( SocialMediaManager.instance.facebook.loggedIn() == true )
					{
						SocialMediaManager.instance.facebook.logOut();
					}
					
					DatabaseEscape.instance.selectUser( userid_old );
					Settings.instance.currentAccount.userID = userid_old;
					Settings.instance.currentAccount.name = packet.data.text;
					Settings.instance.currentAccount.logged_in = false;
					
					LoginPanel loginPanel = (LoginPanel) MenuPanels.instance.getInstance( Gval.MENUPANEL.LoginPanel );
					if( loginPanel != null )
					{
						loginPanel.updateDisplayNick( Settings.instance.currentAccount.name );
					}
					
					this.currentLoginStatus = LoginStatus.RegisterOK;
				}
			}
			else
			{
				this.currentLoginStatus = LoginStatus.LoginOK;
			}
			
			Settings.instance.currentAccount.loginToken = currentSomeAuth.data.newPass;
			Settings.instance.currentAccount.googlePlayId = packet.data.text2;
			Database.Job job = DatabaseEscape.instance.updateAccount( Settings.instance.currentAccount.userID, Settings.instance.currentAccount );
			DatabaseEscape.instance.execute( job );
			
			this.currentSomeAuth = null;
		}
		else
		{
			// Any other network value just drops the pending auth.
			this.currentSomeAuth = null;
		}
	}
	
	private void handleSaveData( Network.Packet packet )
	{
		// got one from server :)
		
		Network.PacketSaveData sdpacket = (Network.PacketSaveData) packet;

		
		// Parses the stored save time. A missing or bad value leaves 0, so any server save with a
		// positive stamp is applied.
		string lastSaveTimeStampStr = Settings.getSettingUser( DatabaseEscape.KeyValueUser.saveTimeStamp );
		long lastSaveTimeStamp = 0;
		Int64.TryParse( lastSaveTimeStampStr, out lastSaveTimeStamp );
		
		// Social IDs and medals are always taken from the server, even when the progress below is
		// older and skipped.
		Settings.instance.currentAccount.facebookId = sdpacket.data.id_facebook;
		
		if ( string.IsNullOrEmpty( Settings.instance.currentAccount.googlePlayId ) == false )
		{
			// If the stored Google Play ID carries the logged-out prefix, the prefix is kept in
			// front of the server's ID.
			if ( Settings.instance.currentAccount.googlePlayId.StartsWith( SocialMediaGooglePlay.loggedOutPrefix ) == true )
			{
				Settings.instance.currentAccount.googlePlayId = SocialMediaGooglePlay.loggedOutPrefix + sdpacket.data.id_google;
			}
			else
			{
				Settings.instance.currentAccount.googlePlayId = sdpacket.data.id_google;
			}
		}
		else
		{
			Settings.instance.currentAccount.googlePlayId = sdpacket.data.id_google;
		}

		ScoreCounter.instance.playerMedals = sdpacket.data.medals;
		Settings.setSettingUser( DatabaseEscape.KeyValueUser.medals, DataUtils.intToString( sdpacket.data.medals ) );
		Database.Job job = DatabaseEscape.instance.updateAccount( Settings.instance.currentUserID, Settings.instance.currentAccount );
		DatabaseEscape.instance.execute( job );
		
		// Progress is restored only when the server stamp is strictly newer than the local one;
		// equal stamps skip it.
		if ( lastSaveTimeStamp >= sdpacket.data.timeStamp )
		{
			return;
		}
		
		string[] savedData = sdpacket.data.unlocks.Split( '|' );
		
		// characters | levels | boosts | accessorys
		if ( savedData.Length != 4 )
		{
			return;
		}
		
		// The stamp is stored before restoring, so the same server save is not applied a second
		// time.
		Settings.setSettingUser( DatabaseEscape.KeyValueUser.saveTimeStamp, sdpacket.data.timeStamp.ToString() );
		
		float energy = 0;
		energy = sdpacket.data.energy;
		// Negative energy from the server is clamped to 0.
		if ( energy < 0.0f )
		{
			energy = 0.0f;
		}
		ScoreCounter.instance.playerEnergy = energy;
		ScoreCounter.instance.numPlays = sdpacket.data.numPlays;
		Settings.setSettingUser( DatabaseEscape.KeyValueUser.numPlays, ScoreCounter.instance.numPlays.ToString() );
		
		ScoreCounter.instance.playerCoins = sdpacket.data.koins;
		Settings.setSettingUser( DatabaseEscape.KeyValueUser.koins, ScoreCounter.instance.playerCoins.ToString() );
		ScoreCounter.instance.playerDiamonds = sdpacket.data.diamonds;
		Settings.setSettingUser( DatabaseEscape.KeyValueUser.diamonds, ScoreCounter.instance.playerDiamonds.ToString() );
		Settings.setSettingUser( DatabaseEscape.KeyValueUser.claimedLevel, DataUtils.intToString( sdpacket.data.claimedLevel ) );

		Settings.setSettingUser( DatabaseEscape.KeyValueUser.cartoonWatched, "1" ); // already watched
		
		// Each restorer queues its own asynchronous transaction; none of them is awaited here.
		restoreSave_characters( savedData[ 0 ] );
		restoreSave_levels( savedData[ 1 ] );
		restoreSave_boosts( savedData[ 2 ] );
		restoreSave_accessorys( savedData[ 3 ] );
		restoreSave_ngsData( sdpacket.data.ngsData );
		
		restoreSave_achievements( sdpacket.data.achievements );
		
		ProgressPanelsV2.instance.updateCoinValue();
		ProgressPanelsV2.instance.updateDiamondValue();
		ProgressPanelsV2.instance.updateEnergyValue();
		
		Settings.saveSettingsUserAsync();

		// Blocks the main thread, sleeping 10 ms at a time, until the database reports all writes
		// done or 10 seconds pass. The application then reloads, so everything starts again from
		// the restored data.
		PerfCounter saveThread = new PerfCounter();
		while ( DatabaseEscape.instance.allWritesDone == false )
		{
			System.Threading.Thread.Sleep(10);
			
			if ( saveThread.seconds() > 10.0f )
			{
				break;
			}
		}
		GlobalController.instance.ApplicationReload();
	}
	
	/// <summary> Call after receiving SaveData or ScoreCounter load from database.
	/// </summary>
	public void safetyCheckGoals()
	{
		// Marks level goals complete when the database already shows them met. A boost unlock
		// counts if the boost ID is in the key-0 boost list. An upgrade counts if the stored boost
		// level reaches the highest level index the player's level allows. A character unlock
		// counts if the character is unlocked. Null indexes means no goals are loaded, and nothing
		// is done.
		ThemeInfo.Challenge[] goals = ResLoad.instance.levelAchievements.achievements;
		List< int > indexes = ScoreCounter.instance.levelGoalIndexes;
		
		if ( indexes == null )
		{
			return;
		}
		
		int count = indexes.Count;
		for ( int i = 0 ; i < count ; i++ )
		{
			int index = indexes[ i ];
			if ( goals[ index ].challengeType == Gval.CHALLENGETYPE.UnlockBoost )
			{
				/*
				 * Check if we are allowed to see this goal from the database. If the boost is not unlocked,
				 * do not check it (and do not mark complete)
				 * 
				 */
				List< DatabaseEscape.BoostData > listBoosts;
				// Unlock goals consult only the boost list stored under key 0.
				if ( DatabaseEscape.instance.dictUnlockedBoosts.TryGetValue( 0, out listBoosts ) == false )
				{
					continue;
				}

				int num = listBoosts.Count;
				for( int k = num-1 ; k >= 0 ; k-- )
				{
					if ( listBoosts[ k ].id == goals[ index ].targetID )
					{
						ScoreCounter.instance.markLevelGoalCompleted( index );
						break;
					}
				}
			}
			else if ( goals[ index ].challengeType == Gval.CHALLENGETYPE.UpgradeBoost )
			{
				/* level check
				 * Same as the boost case.
				 */
				BoostInfoAsset boosts = ResLoad.instance.findBoostInfoAsset( goals[ index ].charRestriction );
				if ( boosts == null )
				{
					continue;
				}
				int boostIndex = boosts.globalTypeToIndex( goals[ index ].targetID );
				if ( boostIndex == -1 || boostIndex > boosts.boosts.Length )
				{
					continue;
				}
				int GLOBTYPE = (int) (goals[ index ].charRestriction);
				int num = boosts.boosts[ boostIndex ].boostLevels.Length;
				int levelIndex = -1;
				// Finds the last boost level whose player-level requirement is met. For example,
				// requirements [1, 5, 10] at player level 7 give index 1.
				for ( int j = 0 ; j < num ; j++ )
				{
					if ( boosts.boosts[ boostIndex ].boostLevels[ j ].restrictionValues.playerLevel <= ScoreCounter.instance.playerLevel.level ) // yes works
					{
						levelIndex = j;
					}
				}
				if ( levelIndex < 0 )
				{
					continue;
				}
				List< DatabaseEscape.BoostData > listBoosts;
				// For upgrades, the boost list is looked up by the goal's charRestriction cast to
				// int.
				if ( DatabaseEscape.instance.dictUnlockedBoosts.TryGetValue( GLOBTYPE, out listBoosts ) == false )
				{
					continue;
				}
				int boostCount = listBoosts.Count;
				for( int k = boostCount-1 ; k >= 0 ; k-- )
				{
					if ( listBoosts[ k ].id == goals[ index ].targetID )
					{
						// A stored level at or above that index completes the goal. Either way,
						// the search stops at the first matching boost counted from the end.
						if ( listBoosts[ k ].level >= levelIndex )
						{
							ScoreCounter.instance.markLevelGoalCompleted( index );
						}
						break;
					}
				}
			}
			else if ( goals[ index ].challengeType == Gval.CHALLENGETYPE.UnlockCharacter )
			{
				if ( DatabaseEscape.instance.listUnlockedCharacters.Contains( goals[ index ].targetID ) == true )
				{
					ScoreCounter.instance.markLevelGoalCompleted( index );
				}
			}
		}
	}
	
	private void restoreSave_characters( string unlockedChars )
	{
		List< Database.Job > jobs = new List< Database.Job >(5);
		jobs.Add( DatabaseEscape.instance.begin() );
		// Parses a comma list: empty entries are dropped, unparsable values become 0 and are
		// skipped, and characters already unlocked get no job. For example, "3,,x,5" queues 3 and
		// 5. All jobs run as one asynchronous begin/commit batch.
		string[] chars = unlockedChars.Split( new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries );
		int len = chars.Length;
		for( int i = 0 ; i < len ; i++ )
		{
			int globtypeInt;
			if ( Int32.TryParse( chars[ i ], out globtypeInt ) == false )
			{
				globtypeInt = 0; // default
			}
			
			if ( globtypeInt == 0 )
			{
				continue;
			}
			
			Gval.GLOBALTYPE globType = (Gval.GLOBALTYPE) globtypeInt;
			if ( DatabaseEscape.instance.listUnlockedCharacters.Contains( globType ) == false )
			{
				Database.Job job = DatabaseEscape.instance.markCharacterlUnlocked( Settings.instance.currentUserID, globType );
				jobs.Add( job );
			}
		}
		jobs.Add( DatabaseEscape.instance.commit() );
		DatabaseEscape.instance.executeAsync( jobs.ToArray() );
	}
	
	private void restoreSave_levels( string unlockedLevels )
	{
		List< Database.Job > jobs = new List< Database.Job >(5);
		jobs.Add( DatabaseEscape.instance.begin() );
		KeyValuePair< ThemeInfo.THEME, short > kvp = new KeyValuePair< ThemeInfo.THEME, short >(); // needed for perf
		string[] levels = unlockedLevels.Split( new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries );
		int len = levels.Length;
		for( int i = 0 ; i < len ; i++ )
		{
			// Each entry is theme_level; for example, "2_4" unlocks level 4 of theme 2. Entries
			// like "2" or "2_4_1", or any part that parses to 0, are skipped.
			string[] str = levels[ i ].Split( new char[] { '_' }, StringSplitOptions.RemoveEmptyEntries );
			if ( str.Length != 2 )
			{
				continue;
			}
			int themeInt;
			int levelInt;
			if ( Int32.TryParse( str[ 0 ], out themeInt ) == false )
			{
				themeInt = 0; // default
			}
			if ( Int32.TryParse( str[ 1 ], out levelInt ) == false )
			{
				levelInt = 0; // default
			}


			if ( themeInt == 0 || levelInt == 0 )
			{
				continue;
			}
			
			ThemeInfo.THEME theme = (ThemeInfo.THEME) themeInt;
			kvp = new KeyValuePair< ThemeInfo.THEME, short >( theme, (short) levelInt );
			if ( DatabaseEscape.instance.listUnlockedLevels.Contains( kvp ) == false )
			{
				Database.Job job = DatabaseEscape.instance.markLevelUnlocked( Settings.instance.currentUserID, theme, levelInt );
				jobs.Add( job );
			}
		}
		jobs.Add( DatabaseEscape.instance.commit() );
		DatabaseEscape.instance.executeAsync( jobs.ToArray() );
	}
	
	private void restoreSave_boosts( string boostsLevels )
	{
		List< Database.Job > jobs = new List< Database.Job >(5);
		jobs.Add( DatabaseEscape.instance.begin() );
		DatabaseEscape.BoostData bD = new DatabaseEscape.BoostData(); // for checking to see if exist already
		string[] boosts1 = boostsLevels.Split( new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries );
		int len1 = boosts1.Length;
		for( int i1 = 0 ; i1 < len1 ; i1++ )
		{
			// Each entry is character_boost_level, the format getSave_boostsLevels writes, for
			// example "7_12_3". A parse failure becomes -1 and skips the entry.
			string[] boosts2 = boosts1[ i1 ].Split( new char[] { '_' }, StringSplitOptions.RemoveEmptyEntries );
			if ( boosts2.Length != 3 )
			{
				continue;
			}
			int characterInt;
			int boostInt;
			int levelInt;
			
			if ( Int32.TryParse( boosts2[ 0 ], out characterInt ) == false )
			{
				characterInt = -1; // default
			}
			if ( Int32.TryParse( boosts2[ 1 ], out boostInt ) == false )
			{
				boostInt = -1; // default
			}
			if ( Int32.TryParse( boosts2[ 2 ], out levelInt ) == false )
			{
				levelInt = -1; // default
			}
			
			if ( characterInt == -1 || boostInt == -1 || levelInt == -1 )
			{
				continue;
			}

			List< DatabaseEscape.BoostData > listBD = null;
			if ( DatabaseEscape.instance.dictUnlockedBoosts.TryGetValue( characterInt, out listBD ) == false )
			{
				listBD = null;
			}
			if ( listBD == null || listBD.Contains( bD ) == false )
			{
				Database.Job job = DatabaseEscape.instance.updateBoostUnlocked( Settings.instance.currentUserID, characterInt, (Gval.GLOBALTYPE) boostInt, levelInt );
				jobs.Add( job );
			}
		}
		jobs.Add( DatabaseEscape.instance.commit() );
		DatabaseEscape.instance.executeAsync( jobs.ToArray() );
	}
	
	private void restoreSave_accessorys( string accessorys )
	{
		List< Database.Job > jobs = new List< Database.Job >(5);
		jobs.Add( DatabaseEscape.instance.begin() );
		string[] accs = accessorys.Split( new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries );
		int len = accs.Length;
		for( int i = 0 ; i < len ; i++ )
		{
			int locint;
			if ( Int32.TryParse( accs[ i ], out locint ) == false )
			{
				locint = 0; // default
			}
			
			if ( locint == 0 )
			{
				continue;
			}
			
			// Every non-zero parsed ID gets a markAccessoryUnlocked job in the batch.
			Database.Job job = DatabaseEscape.instance.markAccessoryUnlocked( Settings.instance.currentUserID, (Loc.ID) locint );
			jobs.Add( job );
		}
		jobs.Add( DatabaseEscape.instance.commit() );
		DatabaseEscape.instance.executeAsync( jobs.ToArray() );
	}
	
	/// <returns> true when both fields were restored </returns>
	private bool restoreSave_ngsData( string json )
	{
		if ( string.IsNullOrEmpty( json ) )
		{
			return false;
		}
		// Null, empty or shorter-than-4 strings are rejected before JSON parsing.
		if ( json.Length < 4 )
		{
			return false;
		}
		JSONDict dict = JsonUtility.FromJson( json, typeof( JSONDict ) ) as JSONDict;

		if ( dict == null )
		{
			return false;
		}
		if ( dict.list == null )
		{
			return false; 
		}

		List< Database.Job > jobs = new List< Database.Job >(30);
		jobs.Add( DatabaseEscape.instance.begin() );
		
		// Both helpers share one transaction, and a helper that stops early still has its queued
		// jobs committed. For example, if the challenge-set string fails on its second entry, the
		// delete and the first entry's update still commit.
		byte N = 0; // number of successfully parsed fields

		JSONDict.JSONKeyValue jkv = dict.find( "chal_sets" );
		if ( jkv != null )
		{
			if ( restoreSave_challengeSets( jkv.value, jobs ) == true )
			{
				N++;
			}
		}

		jkv = dict.find( "char_levels" );
		if ( jkv != null )
		{
			if ( restoreSave_charLevels( jkv.value, jobs ) == true )
			{
				N++;
			}
		}

		jobs.Add( DatabaseEscape.instance.commit() );
		DatabaseEscape.instance.executeAsync( jobs.ToArray() );
		
		// Returns true only when both keys were found and both parsed completely.
		return N == 2;
	}
	
	/// <summary>
	/// restoreSave_ngsData helper 1
	/// </summary>
	private bool restoreSave_challengeSets( string raw, List< Database.Job > jobs )
	{
		string[] stringNumsStar = raw.Split( new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries );
		
		int lengthStar = 0;
		if ( stringNumsStar != null )
		{
			lengthStar = stringNumsStar.Length;
		}
		
		// Deletes every stored set and clears the in-memory list before re-adding, so the server's
		// list replaces the local one entirely. Entries look like "1_2_3" (theme, level, set).
		// Sets are restored inactive and with no challenges array.
		jobs.Add( DatabaseEscape.instance.deleteAllChallengeSets( Settings.instance.currentUserID ) );
		DatabaseEscape.instance.listChallengeSets.Clear();

		for ( int i = 0 ; i < lengthStar ; i++ )
		{
			string[] stringNumsSet = stringNumsStar[ i ].Split( new char[] { '_' }, StringSplitOptions.RemoveEmptyEntries );
			
			// A malformed entry ends parsing with false; the jobs queued for earlier entries stay.
			if ( stringNumsSet.Length != 3 )
			{
				return false;
			}
			
			int themeID = 0;
			int levelID = 0;
			int setID = 0;
			byte parsed = 0; // just a good practice, overkill
			
			if ( Int32.TryParse( stringNumsSet[0], out themeID ) == true )
			{
				parsed += 1;
			}
			if ( Int32.TryParse( stringNumsSet[1], out levelID ) == true )
			{
				parsed += 1;
			}
			if ( Int32.TryParse( stringNumsSet[2], out setID ) == true )
			{
				parsed += 1;
			}
			if ( parsed == 3 )
			{
				ThemeInfo.Challenge[] challenges = null;
				ResLoad.MapLevelChallengeSet challengeSet = new ResLoad.MapLevelChallengeSet( themeID, levelID, setID, challenges );
				bool setActive = false;
				Database.Job job = DatabaseEscape.instance.updateChallengeSet( Settings.instance.currentUserID, challengeSet, setActive ); // adds to list if not already initialized
				jobs.Add( job );
			}
			else
			{
				return false;
			}
		}
		
		return true;
	}

	/// <summary>
	/// restoreSave_ngsData helper 2
	/// </summary>
	private bool restoreSave_charLevels( string raw, List< Database.Job > jobs )
	{
		string[] splitStar = raw.Split( new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries );
		
		int lengthStar = 0;
		if ( splitStar != null )
		{
			lengthStar = splitStar.Length;
		}
		
		for ( int i = 0 ; i < lengthStar ; i++ )
		{
			// Entries are type_level pairs, as getSave_characterLevels writes them; for example,
			// "5_2" sets character type 5 to level 2.
			string[] stringNums = splitStar[ i ].Split( new char[] { '_' }, StringSplitOptions.RemoveEmptyEntries );
			
			if ( stringNums.Length != 2 )
			{
				return false;
			}
			
			int GLOBTYPE = 0;
			int level = 0;
			byte parsed = 0; // just a good practice, overkill
			
			if ( Int32.TryParse( stringNums[0], out GLOBTYPE ) == true )
			{
				parsed += 1;
			}
			if ( Int32.TryParse( stringNums[1], out level ) == true )
			{
				parsed += 1;
			}

			if ( parsed == 2 )
			{
				Database.Job job = DatabaseEscape.instance.updateCharacterLevel( Settings.instance.currentUserID, (Gval.GLOBALTYPE) GLOBTYPE, level );
				jobs.Add( job );
			}
			else
			{
				return false;
			}
		}
		
		return true;
	}

	private Dictionary< Int16, ThemeInfo.Challenge[] > gather_characterID_to_ChallengeArr()
	{
		// Maps each character type to its challenge array across all themes. Dictionary.Add throws
		// if the same type appears in two themes.
		Dictionary< Int16, ThemeInfo.Challenge[] > dictionary = new Dictionary< short, ThemeInfo.Challenge[] >( 15 );
		ThemeInfo[] infoArr = ResLoad.instance.themeInfos;
		for ( int i = 0, si = infoArr.Length ; i < si ; i++ )
		{
			CharacterInfoAsset[] charsInTheme = infoArr[ i ].characters;
			for ( int j = 0, sj = charsInTheme.Length ; j < sj ; j++ )
			{
				ThemeInfo.Challenge[] achievements = charsInTheme[ j ].challenges;
				dictionary.Add( (Int16) charsInTheme[ j ].myType, achievements );
			}
		}
		
		return dictionary;
	}
	
	private void restoreSave_achievements( byte[] arr )
	{
		// Decodes the array from getSave_achievements. 255 means completed at full score; any
		// other byte b scales to b/255 of the max, so with a max of 100, byte 51 gives a score of
		// 20. Bytes beyond the local achievement count are ignored, and claimed is recomputed from
		// the restored score.
		ThemeInfo.Challenge[] levelGoals = ScoreCounter.instance.achievements;
		
		// short check for bad cases
		int len1 = levelGoals.Length;
		int len2 = arr.Length;
		if ( len2 > len1 )
		{
			len2 = len1;
		}
		
		List< Database.Job > jobs = new List< Database.Job >(10);
		for( int i = 0 ; i < len2 ; i++ )
		{
			// empty achievements are 0 score and default type
			if ( levelGoals[ i ].challengeType == Gval.CHALLENGETYPE.NONE )
			{
				continue;
			}

			byte serverScore = arr[ i ]; // [0..255]
			if ( serverScore == 255 )
			{
				levelGoals[ i ].score = levelGoals[ i ].getCompletionMax_achievement( 3 );
				levelGoals[ i ].completed = true;
			}
			else
			{
				float max = levelGoals[ i ].getCompletionMax_achievement( 3 );
				float normalized = max / 255.0f;
				levelGoals[ i ].score = normalized * serverScore;
			}
			levelGoals[ i ].claimed = (byte)levelGoals[ i ].getPossibleLevel_achievement();
			Database.Job job = DatabaseEscape.instance.updateAchievementClaimed( Settings.instance.currentUserID, (Int16) levelGoals[ i ].challengeType, levelGoals[ i ].claimed );
			jobs.Add( job );
		}
		
		DatabaseEscape.instance.executeAsync( jobs.ToArray() );
		
		ScoreCounter.instance.saveAchievements();
	}
	
	public void getSave_unlockedChars( System.Text.StringBuilder builder )
	{
		List< Gval.GLOBALTYPE > listChars = DatabaseEscape.instance.listUnlockedCharacters;

		int size = 0;
		if ( listChars != null )
		{
			size = listChars.Count;
		}
		
		// Every ID is followed by a comma, so the text ends with one; the restorer's
		// RemoveEmptyEntries drops the empty tail.
		for( int i = 0 ; i < size ; i++ )
		{
			int GLOBTYPE = (int) listChars[ i ];

			builder.Append( GLOBTYPE );
			builder.Append( ',' );
		}
	} // getSave_unlockedChars
	
	public void getSave_unlockedLevels( System.Text.StringBuilder builder )
	{
		List< KeyValuePair< ThemeInfo.THEME, short > > listLevels = DatabaseEscape.instance.listUnlockedLevels;

		int size = 0;
		if ( listLevels != null )
		{
			size = listLevels.Count;
		}
		
		for( int i = 0 ; i < size ; i++ )
		{
			KeyValuePair< ThemeInfo.THEME, short > kvp = listLevels[ i ];
			int theme = (int) kvp.Key;
			int id = kvp.Value;
			
			builder.Append( theme );
			builder.Append( '_' );
			builder.Append( id );
			builder.Append( ',' );
		}
	} // getSave_unlockedLevels

	public void getSave_boostsLevels( System.Text.StringBuilder builder )
	{
		if ( DatabaseEscape.instance.dictBoostUsesLeft == null ) return;
		
		Dictionary< int, List< DatabaseEscape.BoostData > >.KeyCollection keyCollection=DatabaseEscape.instance.dictUnlockedBoosts.Keys;
		// Writes character_boost_level for each unlocked boost, for example "7_12_3,".
		foreach ( int characterInt in keyCollection )
		{
			List< DatabaseEscape.BoostData > listBD = null;
			if ( DatabaseEscape.instance.dictUnlockedBoosts.TryGetValue( characterInt, out listBD ) == false )
			{
				listBD = null;
			}
			int size = 0;
			if ( listBD != null )
			{
				size = listBD.Count;
			}
			
			for( int i = 0 ; i < size ; i++ )
			{
				DatabaseEscape.BoostData bd = listBD[ i ];
				int globType = (int) bd.id;
				int level = bd.level;
				builder.Append( characterInt );
				builder.Append( '_' );
				builder.Append( globType );
				builder.Append( '_' );
				builder.Append( level );
				builder.Append( ',' );
			}
		}
	} // getSave_boostsLevels
	
	public void getSave_accessorys( System.Text.StringBuilder builder )
	{
		List< Loc.ID > listAccs = DatabaseEscape.instance.listUnlockedAccessorys;

		int size = 0;
		if ( listAccs != null )
		{
			size = listAccs.Count;
		}
		
		for( int i = 0 ; i < size ; i++ )
		{
			int locInt = (int) listAccs[ i ];
			builder.Append( locInt );
			builder.Append( ',' );
		}
	} // getSave_accessorys
	
	/// <summary>
	/// 
	/// Json format:
	/// 
	/// list [
	/// 	key = "chal_sets",	value = "id0_id1_id2,id3_id4_id5"
	/// 	key = "char_levels",value = "id0_id1,id2_id3"
	/// ]
	/// 
	/// </summary>
	public string getSave_ngsData()
	{
		// Version 1 and the two fixed keys match what restoreSave_ngsData looks up.
		JSONDict json = new JSONDict();
		json.version = 1;
		json.list = new List< JSONDict.JSONKeyValue >( 2 );
		
		string content1 = this.getSave_challengeSets();
		string content2 = this.getSave_characterLevels();
		json.list.Add( new JSONDict.JSONKeyValue( "chal_sets", content1 ) );
		json.list.Add( new JSONDict.JSONKeyValue( "char_levels", content2 ) );
		
		string save = JsonUtility.ToJson( json );

		if ( string.IsNullOrEmpty( save ) )
		{
			save = string.Empty;
		}
		
		return save;
	}

	private string getSave_challengeSets()
	{
		var sb = new System.Text.StringBuilder( 75 );
		
		List< ResLoad.MapLevelChallengeSet > listChallengeSets = DatabaseEscape.instance.listChallengeSets;

		int count = listChallengeSets.Count;
		for ( int i=0 ; i<count ; i++ )
		{
			sb.Append( DataUtils.intToString( listChallengeSets[i].themeId ) );
			sb.Append( '_' );
			sb.Append( DataUtils.intToString( listChallengeSets[i].levelId ) );
			sb.Append( '_' );
			sb.Append( DataUtils.intToString( listChallengeSets[i].challengeId ) );
			sb.Append( ',' );
		}
		
		string result = sb.ToString();

		return result;
	}
	
	private string getSave_characterLevels()
	{
		var characters = ResLoad.instance.CharacterAssets.characters;

		int count = characters.Length;
		// Writes only unlocked characters, using currLevelIndex as the level. The capacity of 4
		// characters per entry is only the initial size.
		var sb = new System.Text.StringBuilder( 4 * count );
		for ( int i=0 ; i<count ; i++ )
		{
			if ( DatabaseEscape.instance.listUnlockedCharacters.Contains( characters[ i ].myType ) == false )
			{
				continue;
			}
			
			sb.Append( DataUtils.intToString( (int)characters[i].myType ) );
			sb.Append( '_' );
			sb.Append( DataUtils.intToString( characters[i].currLevelIndex ) );
			sb.Append( ',' );
		}

		string result = sb.ToString();
		
		return result;
	}
	
	/// <returns> scores [0..255]
	/// </returns>
	public byte[] getSave_achievements()
	{
		ThemeInfo.Challenge[] levelGoals = ScoreCounter.instance.achievements;
		int arrLen = levelGoals.Length;
		
		byte[] arrAchievementScores = new byte[ arrLen ];
		
		for ( int i = 0 ; i < arrLen ; i++ )
		{
			byte normalized = 0;
			// Completed goals encode as 255. Otherwise the byte is score divided by max, times
			// 255, truncated by the cast: 50 of 100 gives 127. A score equal to the max that is
			// not marked completed also gives 255, and that restores as completed.
			if ( levelGoals[ i ].completed == true )
			{
				normalized = 255;
			}
			else if ( levelGoals[ i ].score != 0.0f )
			{
				float normFloat = levelGoals[ i ].score / levelGoals[ i ].getCompletionMax_achievement( 3 );
				normFloat *= 255;
				normalized = (byte) normFloat;
			}
			arrAchievementScores[ i ] = normalized;
		}
		
		return arrAchievementScores;
	}
	
	public void handleUpdateMedals( Network.PacketUpdateMedals packet )
	{
		// Action 1 is sent when a match is found. Action 2 stores the medals after a win. Action 3
		// carries the player's ranking in scoreMe.
		if ( packet.data.action == 1 ) // match found
		{
			ScoreCounter.instance.playerMedals = packet.data.medalsMe;
			Settings.setSettingUser( DatabaseEscape.KeyValueUser.medals, DataUtils.intToString( ScoreCounter.instance.playerMedals ) );
			
			// no need to parse this ( calculated in client ), but useful for debugging, and if we start disabling the server side calculations
			int opponentMedals = packet.data.medalsOpponent;
			int scoreDifference = packet.data.scoreMe;
			
			if ( ScoreCounter.instance.onlineBattleData.loadingData == true )
			{
				// Only while battle data is loading: scoreMe is used as the medal gain on a win,
				// so medalsMe 100 and scoreMe 12 give 112 if won and 100 if lost.
				ScoreCounter.instance.onlineBattleData.medalsIfWon = packet.data.medalsMe + scoreDifference;
				ScoreCounter.instance.onlineBattleData.medalsIfLost = packet.data.medalsMe;
				ScoreCounter.instance.onlineBattleData.medalsBeforeBattle = ScoreCounter.instance.playerMedals + opponentMedals;
			}
		}
		else if ( packet.data.action == 2 ) // match won
		{
			ScoreCounter.instance.playerMedals = packet.data.medalsMe;
			Settings.setSettingUser( DatabaseEscape.KeyValueUser.medals, DataUtils.intToString( ScoreCounter.instance.playerMedals ) );
		}
		else if ( packet.data.action == 3 ) // medal top list received
		{
			// For the top list, scoreMe holds the player's ranking rather than a score.
			ScoreCounter.instance.playerMedals = packet.data.medalsMe;
			Settings.setSettingUser( DatabaseEscape.KeyValueUser.medals, DataUtils.intToString( ScoreCounter.instance.playerMedals ) );
			ScoreCounter.instance.playerMedalsRanking = packet.data.scoreMe;
		}
		else
		{
			// crap parse
		}
	}
	
	public void handleConfigList( Network.PacketConfigList packet )
	{
		// markClientConfigsRemoval and removeClientConfigsNotMarked bracket the loop. In between,
		// configs the server lists with an id above 0 get existsOnServer set.
		DatabaseEscape.instance.markClientConfigsRemoval();
		
		Network.PacketConfigList.ConfigInfo[] arrConfigs = packet.data.arrConfigInfos;
		
		int count = 0;
		if ( arrConfigs != null )
		{
			count = arrConfigs.Length;
		}
		
		for ( int i=0 ; i<count ; i++ )
		{
			ClientConfig cf = DatabaseEscape.instance.getConfig( arrConfigs[ i ].name );

			// A config is fetched when the server has it (id above 0) and it is missing locally or
			// its local id differs; for example, local id 4 against server id 5 triggers a fetch.
			// Only sends that succeeded are tracked as waiting.
			bool requestData = false;
			if ( cf == null )
			{
				if ( arrConfigs[ i ].id > 0 ) // they dont yet have this config
				{
					requestData = true;
				}
			}
			else
			{
				// we have this config now, therefore mark that in the db
				if ( arrConfigs[ i ].id > 0 )
				{
					cf.existsOnServer = 1;
				}
				
				if ( arrConfigs[ i ].id > 0 && cf.id != arrConfigs[ i ].id )
				{
					requestData = true;
				}
			}

			// request
			if ( requestData == true )
			{
				Network.PacketGetConfig.Data data = new Network.PacketGetConfig.Data();
				data.info = arrConfigs[ i ];
				data.dataLen = 0; // server doesnt care
				Network.PacketGetConfig packetToSend = new Network.PacketGetConfig( data );
				
				bool okSend = Network.NetworkClient.instance.sendPacket( packetToSend );
				
				if ( okSend == true )
				{
					packetToSend.timestampSent = Tools.getTicks();
					getConfigsWaiting.Add( packetToSend );
				}
			}
		}

		DatabaseEscape.instance.removeClientConfigsNotMarked(null);
		
		// The null entry makes changedConfigsList non-empty, so checkNotifyClientSettingsChanged
		// reports a finished list check even when nothing changed.
		this.changedConfigsList.Add( null );
	}
	
	public void handleGetConfig( Network.PacketGetConfig packet )
	{
		bool itWasWaiting = false;
		int numWaiting = this.getConfigsWaiting.Count;
		string name = packet.data.info.name;
		// Removes every waiting request with the same name, walking backwards so RemoveAt doesn't
		// shift entries not yet visited. The length check is a cheap filter before the ordinal
		// compare.
		for ( int i = numWaiting-1 ; i >= 0 ; i-- )
		{
			Network.PacketGetConfig req = this.getConfigsWaiting[ i ];
			string requestingName = req.data.info.name;
			if ( requestingName.Length == name.Length && string.CompareOrdinal( requestingName, name ) == 0 )
			{
				this.getConfigsWaiting.RemoveAt( i );
				itWasWaiting = true;
			}
		}
		
		// config received from server
		ClientConfig config = DatabaseEscape.instance.getConfig( packet.data.info.name );
		if ( config == null )
		{
			config = new ClientConfig();
			config.data = packet.data.data;
			config.id = packet.data.info.id;
			config.name = packet.data.info.name;
			config.version = packet.data.info.version;
		}
		else
		{
			config.data = packet.data.data;
			config.id = packet.data.info.id;
			config.version = packet.data.info.version;
		}

		// Only configs with a positive id are adjusted and stored; others are still added to the
		// changed list.
		if ( packet.data.info.id > 0 )
		{
			this.adjustClientConfigData( config );
			DatabaseEscape.instance.updateClientConfig( config, true );
		}

		this.changedConfigsList.Add( config );

		if ( itWasWaiting == false )
		{
		}
	}
	
	private void handleSessionToken( Network.PacketSessionToken pa )
	{
		this.currentSessionToken = pa.data.val1;
		// val2 carries server time in the same Unix-based ticks as the ping packet.
		handleServerDateTime( pa.data.val2 );
	}
	
	private void adjustClientConfigData( ClientConfig cf )
	{
		// Only the special-event config at the expected version is parsed. A parse exception
		// leaves events null, which the next step ignores.
		if ( cf.name.Length == ClientConfig.specialEvent.Length && string.CompareOrdinal( cf.name, ClientConfig.specialEvent ) == 0 && cf.version == ClientConfig.specialEventVersion )
		{
			ClientSideEventCreatorAsset.Events events = null;
			try
			{
				events = JsonUtility.FromJson< ClientSideEventCreatorAsset.Events >( cf.data );
			}
			catch ( Exception )
			{
			}
			this.adjustClientConfigData_SpecialEvent( events, cf );
		}
	}
	
	/// <summary> Moves events of type 3 to start at the current server date and last three days
	/// </summary>
	private void adjustClientConfigData_SpecialEvent( ClientSideEventCreatorAsset.Events evs, ClientConfig cf )
	{
		if ( evs == null )
		{
			return;
		}
		
		bool changed = false;
		int count = 0;
		if ( evs.events != null )
		{
			count = evs.events.Length;
		}
		
		for ( int i = 0 ; i < count ; i++ )
		{
			// Each type-3 event gets timestamp1 from getAdjustedServerDate and timestamp2 three
			// days later, both as yyyy-MM-dd; a server date on the 10th of a month gives the 10th
			// and the 13th. The data is serialized again only if something changed.
			if ( evs.events[ i ].eventType == 3 )
			{
				DateTime date = this.getAdjustedServerDate();
				evs.events[ i ].timestamp1 = date.ToString( "yyyy-MM-dd" );
				date = date.AddDays( 3.0 );
				evs.events[ i ].timestamp2 = date.ToString( "yyyy-MM-dd" );
				changed = true;
			}
		}
		
		if ( changed == true )
		{
			try
			{
				cf.data = JsonUtility.ToJson( evs );
			}
			catch ( Exception )
			{
			}
		}
	}
	
	public override void sendPing()
	{
		Message msg;
		sendPing( out msg );
	}
	
	public void sendPing( out Message msg )
	{
		msg = new Message();
		// Pings go out only while idle in None; during any login step none are sent.
		if ( this.currentLoginStatus != LoginStatus.None )
		{
			return;
		}
		
		Network.PacketPing.Data data = new Network.PacketPing.Data();
		data.ticks = System.DateTime.UtcNow.Ticks;
		msg = new Message( MessageType.Ping, data.ticks );
		Network.PacketPing packet = new Network.PacketPing( data, 16 );
		Network.NetworkClient.instance.sendPacket( packet );
	}
	
	public void sendVersion()
	{
		Network.PacketVersion packet = new Network.PacketVersion();
		Network.NetworkClient.instance.sendPacket( packet );
	}
	
	/// <summary> call to sync medals
	/// </summary>
	/// <param name="myScore"> calculate medals in App.cs, so need my score </param>
	public void sendWonBattle( int myScore )
	{
		// Builds the medal update without sending it. It waits in currentUpdateMedals until
		// trySendUnsentWonBattle succeeds, either after a save is sent or when checkUnsentPackets
		// runs.
		Network.PacketUpdateMedals.Data data = new Network.PacketUpdateMedals.Data();
		data.action = (int) Network.enums.UpdateMedalAction.BattleWon;
		data.medalsMe = ScoreCounter.instance.playerMedals;
		data.medalsOpponent = ScoreCounter.instance.onlineBattleData.getData.medalCount;
		data.id = 0; // not used
		data.scoreMe = myScore;
		data.scoreOpponent = (int) ScoreCounter.instance.onlineBattleData.getData.score;
		data.levelOpponent = ScoreCounter.instance.onlineBattleData.getData.playerLevel;
		data.levelMe = (byte) ScoreCounter.instance.playerLevel.level;
		Network.PacketUpdateMedals packet = new Network.PacketUpdateMedals( data );
		
		currentUpdateMedals = packet;
	}
	
	/// <summary> Tries to send the WonBattle that we have left in the hang limbo
	/// </summary>
	public void trySendUnsentWonBattle()
	{
		if ( currentUpdateMedals == null )
		{
			return;
		}
		
		bool ok = Network.NetworkClient.instance.sendPacket( currentUpdateMedals );
		
		if ( ok == true )
		{
			currentUpdateMedals = null;
		}
	}
	
	public void sendGetHighscores( ThemeInfo.THEME theme, short levelID, int page )
	{
		// Themes outside FOREST to ORIENTAL and levels outside 1 to 5 are dropped silently; page is
		// 0-based.
		if ( (short) theme < (short) ThemeInfo.THEME.FOREST || (short) theme > (short) ThemeInfo.THEME.ORIENTAL )
		{
			return;
		}

		if ( levelID < 1 || levelID > 5 )
		{
			return;
		}
		
		Network.PacketGetHighscores.Data data = new Network.PacketGetHighscores.Data();
		data.themeID = (short) theme;
		data.levelID = levelID;
		data.pagenum = page; // 0-based
		Network.PacketGetHighscores packet = new Network.PacketGetHighscores( data, 8 );

		Network.NetworkClient.instance.sendPacket( packet );
	}
	
	public bool startCreatingNewAccount()
	{
		if ( this.networkRegisteringTo != Network.enums.SoMeNetworks.None )
		{
			return false;
		}
		
		// Claims the registration slot. SelectingNick moves straight to NickCheckOK on the next
		// checkLoginStatus pass, and that state requests the puzzle.
		this.networkRegisteringTo = Network.enums.SoMeNetworks.Prirarix;
		this.currentLoginStatus = LoginStatus.SelectingNick;
		
		return true;
	}
	
	private void checkAccount()
	{
		// Users 0 and 1 mean no registered account, so a new one is created unless a registration
		// is already running. A registered user who is not logged in first needs a session token.
		if( Settings.instance.currentUserID == 0 || Settings.instance.currentUserID == 1 )
		{
			if ( this.networkRegisteringTo != Network.enums.SoMeNetworks.None )
			{
				return;
			}
			
			this.startCreatingNewAccount();
		}
		else
		{
			if ( Settings.instance.currentAccount.logged_in == false )
			{
				if ( this.currentSessionToken == 0 )
				{
					// If no token has arrived within 10 seconds of entering the state, the socket
					// is dropped and the timer restarts.
					float dt = Time.time - this.timeEnterLoginState;
					if ( dt >= 10.0f )
					{
						this.timeEnterLoginState = Time.time;
						Network.NetworkClient.instance.shutdownSocket( Network.NetworkClient.State.Disconnected );
					}
				}
				else
				{
					bool start = this.startLoggingIn( Settings.instance.currentUserID );
					if ( start == true )
					{
					}
				}
			}
		}
	}
	
	private void checkLoginStatus()
	{
		switch( this.currentLoginStatus )
		{
		case LoginStatus.None:
		{
			// Idle polling runs every 5 seconds. When connected it runs checkAccount. When not
			// connected, the load balancer has never answered, no balancer connection exists and
			// loading is over, the main menu's load-balancer check is restarted once 5 seconds
			// have passed since the last try.
			if ( Time.time > this.timeWait )
			{
				this.timeWait = Time.time + 5.0f;

				if ( Settings.instance.features.network == false )
				{
					return;
				}
				
				if ( Network.NetworkClient.instance.connected == true )
				{
					checkAccount();
				}
				else
				{
					if ( Network.LoadBalancerConnection.receivedSomething == false )
					{
						if ( Network.LoadBalancerConnection.instance == null )
						{
							if ( Init.instance == null ) // initialized already for mainmenu
							{
								int ms = GloFu.timeSince( Network.LoadBalancerConnection.ticksLastTry );
								if ( ms >= 5000 )
								{
									MainMenu.instance.StartCoroutine( MainMenu.instance.Startup_CheckLoadBalancer( false ) );
								}
							}
						}
					}
				}
			}
		}
			break;
		case LoginStatus.OldVersion:
		{
		}
			break;
		case LoginStatus.SelectingNick:
		{
			// Nick selection is passed straight through to NickCheckOK.
			this.currentLoginStatus = LoginStatus.NickCheckOK;
			// notify UI somehow that the nick selection has begun
		}
			break;
		case LoginStatus.NickCheckRequested:
		{
			// notify UI of animation? somehow
			// we unlockStuff = false here, so no need
		}
			break;
		case LoginStatus.NickCheckFailed:
		{
			this.currentLoginStatus = LoginStatus.None;
			this.timeWait = Time.time + 5.0f;
			// notify UI somehow that the nickname was not okay
		}
			break;
		case LoginStatus.NickCheckOK:
		{
			// A failed puzzle request resets the whole machine.
			if ( this.requestPuzzle() )
			{
				this.currentLoginStatus = LoginStatus.PuzzleRequested;
			}
			else
			{
				this.reset();
			}
		}
			break;
		case LoginStatus.PuzzleRequested:
		{
			// notify UI of animation? somehow
			// we unlockStuff = false here, so no need
		}
			break;
		case LoginStatus.SolvingPuzzle:
		{
			// notify UI of animation? somehow
			// we unlockStuff = false here, so no need
		}
			break;
		case LoginStatus.RegisterRequested:
		{
			// Registration waits at most 20 seconds for the server, counted from entering the
			// state, then fails and resets.
			if ( Time.time - timeEnterLoginState > 20.0f )
			{
				this.currentLoginStatus = LoginStatus.RegisterFailed;
				this.reset();
			}
		}
			break;
		case LoginStatus.RegisterFailed:
		{
			this.reset();
			this.timeWait = Time.time + 5.0f;
		}
			break;
		case LoginStatus.RegisterOK:
		{
			// After 10 seconds in RegisterOK the machine resets and drops the socket.
			if ( Time.time - timeEnterLoginState > 10.0f )
			{
				this.reset();
				Network.NetworkClient.instance.shutdownSocket();
			}
		}
			break;
		case LoginStatus.LoginRequested:
		{
			if ( Time.time - timeEnterLoginState > 10.0f )
			{
				this.reset();
				Network.NetworkClient.instance.shutdownSocket();
			}
		}
			break;
		case LoginStatus.LoginOK:
		{
			// Goes back to None first. A pending social auth is sent now that login has succeeded,
			// and the machine enters RegisterRequested for that network. Otherwise unsent packets
			// are loaded and GlobalController is told the user logged in.
			this.currentLoginStatus = LoginStatus.None;
			
			if ( this.networkRegisteringTo == Network.enums.SoMeNetworks.Prirarix )
			{
				this.networkRegisteringTo = Network.enums.SoMeNetworks.None;
			}
			else
			{
				this.networkRegisteringTo = Network.enums.SoMeNetworks.None;
			}
			
			if ( currentSomeAuth != null ) // they were not logged in already, so send loginToken
			{
				bool ok = Network.NetworkClient.instance.sendPacket( this.currentSomeAuth );
				if ( ok == true )
				{
					this.currentLoginStatus = LoginStatus.RegisterRequested;
					this.networkRegisteringTo = (Network.enums.SoMeNetworks) this.currentSomeAuth.data.network;
				}
			}
			else
			{
				Database.Job job = DatabaseEscape.instance.loadUnsendPackets();
				DatabaseEscape.instance.executeAsync( job );
				
				GlobalController.instance.userLoggedIn();
			}
		}
			break;
		case LoginStatus.LoginFailed:
		{
			// A failed login resets, drops the socket and waits 5 seconds before idle polling
			// resumes.
			this.reset();
			Network.NetworkClient.instance.shutdownSocket();
			this.timeWait = Time.time + 5.0f;
		}
			break;
		default:
		{
			// Reached only by a value outside the named states.
			this.reset();
			this.timeWait = Time.time + 5.0f;
		}
			break;
		}
	}

	private bool requestPuzzle()
	{
		Network.PacketLogin.Data data = new Network.PacketLogin.Data();
		data.action = (short) Network.enums.Login.RequestPuzzle;
		Network.PacketLogin packet = new Network.PacketLogin( data, 20 );
		
		return Network.NetworkClient.instance.sendPacket( packet );
	}
	
	public bool startLoggingIn( long userID )
	{
		// Refuses unless the machine is idle and the user has a local account. It sends the stored
		// login token with the user ID and session token and enters LoginRequested, which times
		// out after 10 seconds.
		if ( this.currentLoginStatus != LoginStatus.None )
		{
			return false;
		}
		
		DatabaseEscape.Account account = null;
		if ( DatabaseEscape.instance.dictAccounts.TryGetValue( userID, out account ) == false )
		{
			return false;
		}
		if ( account == null )
		{
			return false;
		}
		
		Network.PacketLogin.Data data = new Network.PacketLogin.Data();
		data.action = (short) Network.enums.Login.TryLogin;
		data.text = account.loginToken;
		data.textLen = (short) data.text.Length;
		data.val1 = account.userID;
		data.val2 = this.currentSessionToken;
		Network.PacketLogin packet = new Network.PacketLogin( data, 80 );
		
		bool ok = Network.NetworkClient.instance.sendPacket( packet );
		
		if ( ok == true )
		{
			this.currentLoginStatus = LoginStatus.LoginRequested;
			return true;
		}
		
		this.currentLoginStatus = LoginStatus.None;
		return false;
	}
	
	public bool sendChangeNick( string nick )
	{
		// The nick is upper-cased before every check. A logged-out account, an unchanged name, a
		// pending rename or a nick under 4 characters is refused.
		nick = nick.ToUpper();
		
		if ( Settings.instance.currentAccount.logged_in == false )
		{
			return false;
		}
		
		if ( Settings.instance.currentAccount.name == nick )
		{
			return false;
		}
		
		if ( this.nickChangeSend != null ) // change in process? or something fucked
		{
			return false;
		}
		
		if ( nick.Length < 4 )
		{
			return false;
		}
		
		Network.PacketLogin.Data data = new Network.PacketLogin.Data();
		data.text = nick;
		// textLen is the UTF-8 byte count, not the character count, so a non-ASCII nick gets its
		// encoded length.
		data.textLen = (short) System.Text.Encoding.UTF8.GetByteCount( data.text );
		data.action = (short) Network.enums.Login.TryChangeNick;
		data.val1 = DateTime.UtcNow.Ticks;
		Network.PacketLogin packet = new Network.PacketLogin( data, 30 );

		bool ok = Network.NetworkClient.instance.sendPacket( packet );
		
		if ( ok == true )
		{
			this.nickChangeSend = packet;
		}

		return ok;
	}
	
	public bool someAuth( Network.enums.SoMeNetworks network, string id, string accessToken )
	{
		if ( this.networkRegisteringTo != Network.enums.SoMeNetworks.None )
		{
			return false;
		}
		// Builds the auth with a fresh 32-character password, which becomes the login token if the
		// server links the account.
		Network.PacketSoMeAuth.Data data = new Network.PacketSoMeAuth.Data();
		data.network = (short) network;
		data.action = 0; // login
		data.id = id; // facebook app specific id
		data.idLen = (short) id.Length;
		data.token = accessToken;
		data.tokenLen = (short) accessToken.Length;
		data.expiry = 0;
		data.newPass = DataUtils.randomString( 32 ); // <= this is only used when not logged in
		data.newPassLen = (short) data.newPass.Length;
		Network.PacketSoMeAuth packet = new Network.PacketSoMeAuth( data, 90 );

		this.currentSomeAuth = packet;
		
		// The packet stays in currentSomeAuth even when it is not sent now, so a later LoginOK
		// sends it. It goes out immediately only when the version matches and the user is already
		// logged in.
		if ( this.versionCheckOK == true && Settings.instance.currentAccount.logged_in == true && Network.NetworkClient.instance.sendPacket( packet ) == true )
		{
			this.currentLoginStatus = LoginStatus.RegisterRequested;
			this.networkRegisteringTo = network;
			return true;
		}
		
		return false;
	}
	
	public bool canSendPackets()
	{
		// Sending needs a matching version, the logged-in flag, and a registered user, meaning any
		// ID other than 0 and 1.
		if ( this.versionCheckOK == false )
		{
			return false;
		}
		
		if ( Settings.instance.currentAccount.logged_in == false )
		{
			return false;
		}
		
		if( Settings.instance.currentUserID == 0 || Settings.instance.currentUserID == 1 )
		{
			return false;
		}
		
		return true;
	}
	
	public DateTime getAdjustedServerDate()
	{
		// Server UTC time shifted by the local timezone offset. timezoneDiff stays 0 until
		// sendSettingsToServer computes it, which gives plain UTC.
		DateTime serverTime = this.dateTimeServer.AddTicks( this.timezoneDiff );
		return serverTime;
	}
	
	public void sendHighscore( Network.PacketSubmitHighscore packet )
	{
		bool ok = false; // temporary off
		
		// Every highscore is stored as an unsent packet in the database. sendAnyUnsentPackets
		// sends it later, once packets can be sent.
		byte[] arr = packet.pack().ToArray();
		if ( ok == false )
		{
			Database.Job job = DatabaseEscape.instance.addUnsentPacket( arr );
			DatabaseEscape.instance.executeAsync( job );
		}
		
		this.sendPing();
	}
	
	private void sendAnyUnsentPackets()
	{
		// Sends at most 10 per call, always taking the head of listUnsentPackets, and stops at the
		// first failed send so the order is kept. Each success queues an asynchronous delete by
		// its ticks.
		int num = DatabaseEscape.instance.listUnsentPackets.Count;
		if ( num > 10 )
		{
			num = 10; // try to send at max 10 highscores at a time (in case table is corrupt)
		}
		for ( int i = 0 ; i < num ; i++ )
		{
			DatabaseEscape.UnsentPacket up = DatabaseEscape.instance.listUnsentPackets[ 0 ];
			IAsyncResult ar = null;
			bool ok = Network.NetworkClient.instance.sendData( up.data, ref ar, null );
			if ( ok == true )
			{
				Database.Job job = DatabaseEscape.instance.deleteUnsendPacket( up.ticks );
				DatabaseEscape.instance.executeAsync( job );
			}
			else
			{
				break;
			}
		}
	}
	
	public IAsyncResult sendSettingsToServer( long ticks )
	{
		Network.PacketSaveData.Data data = new Network.PacketSaveData.Data();
		data.koins = ScoreCounter.instance.playerCoins;
		data.timeStamp = ticks;
		data.energy = ScoreCounter.instance.playerEnergy;
		data.pass = Settings.instance.currentAccount.loginToken;
		data.passLen = (short) data.pass.Length;
		data.rowid_user = Settings.instance.currentAccount.userID;
		data.numPlays = ScoreCounter.instance.numPlays;
		data.diamonds = ScoreCounter.instance.playerDiamonds;

		int claimedLevel = 0;
		string claimedLevelStr = Settings.getSettingUser( DatabaseEscape.KeyValueUser.claimedLevel );
		if ( Int32.TryParse( claimedLevelStr, out claimedLevel ) == false )
		{
			claimedLevel = 0;
		}
		
		long savedTimezoneTicks;
		bool calcTimezoneAndSave = false;
		if ( Int64.TryParse( Settings.getSettingDevice( DatabaseEscape.KeyValueDevice.timezoneSave ), out savedTimezoneTicks ) == false )
		{
			calcTimezoneAndSave = true;
			savedTimezoneTicks = 0;
		}
		// Elapsed time in milliseconds since the timezone was last saved; 2*24*3600*1000 is two
		// days. The offset is therefore recomputed after two days of server time, or when nothing
		// valid was saved.
		long minutesDiff = ( dateTimeServer.Ticks - savedTimezoneTicks ) / TimeSpan.TicksPerMillisecond;
		if ( minutesDiff >= 2 * 24 * 3600 * 1000 || savedTimezoneTicks == 0 )
		{
			calcTimezoneAndSave = true;
		}
		if ( calcTimezoneAndSave == true )
		{
			// they have changed timezone or never saved duh
			long tzDiff = DateTime.Now.Ticks - DateTime.UtcNow.Ticks;
			
			timezoneDiff = tzDiff;
			savedTimezoneTicks = dateTimeServer.Ticks;
			
			Settings.setSettingDevice( DatabaseEscape.KeyValueDevice.timezone, tzDiff.ToString() );
			Settings.setSettingDevice( DatabaseEscape.KeyValueDevice.timezoneSave, savedTimezoneTicks.ToString() );
			Settings.saveSettingsDeviceBlocking();
		}
		
		
		data.claimedLevel = claimedLevel;
		
		// Sections are joined with '|' in the order handleSaveData splits them, and each section
		// ends with a trailing comma.
		var sb = new System.Text.StringBuilder( 200 );
		getSave_unlockedChars( sb );
		sb.Append( '|' );
		getSave_unlockedLevels( sb );
		sb.Append( '|' );
		getSave_boostsLevels( sb );
		sb.Append( '|' );
		getSave_accessorys( sb );
		data.unlocks = sb.ToString();
		data.unlocksLen = (short) data.unlocks.Length;
		
		data.achievements = this.getSave_achievements();
		data.achievementsLen = (short) data.achievements.Length;
		
		data.ngsData = this.getSave_ngsData(); // json
		
		data.ngsDataLen = (short) data.ngsData.Length;
		
		Network.PacketSaveData packet = new Network.PacketSaveData( data, 100 );
		
		IAsyncResult result = null;
		// A successful save send also flushes a pending won-battle medal update. The IAsyncResult
		// from the send is returned for the caller to wait on.
		bool ok = Network.NetworkClient.instance.sendPacket( packet, ref result );
		if ( ok == true )
		{
			this.trySendUnsentWonBattle();
		}
		
		return result;
	}
	
	private void checkUnsentPackets()
	{
		int time = Network.NetworkClient.instance.timeSinceLastAlive;
		// Flushes only when the connection showed life within the last second and canSendPackets
		// allows it.
		if ( time < 1000 && time > 0 && this.canSendPackets() == true )
		{
			this.trySendUnsentWonBattle();
			this.sendAnyUnsentPackets();
		}
	}
	
	private void checkNotifyClientSettingsChanged()
	{
		if ( ProgressPanelsV2.instance == null )
		{
			// not initialized still
			return;
		}
		
		// Waits until no config fetch is pending, no level is loading and a session token exists.
		// It then hands the whole list, null markers included, to GlobalController and clears it.
		if ( changedConfigsList.Count > 0 && getConfigsWaiting.Count == 0 )
		{
			if ( MainMenu.instance.isLoadingLevel == true || this.currentSessionToken == 0 )
			{
				// try again later
				return;
			}
			
			
			GlobalController.instance.configsChanged( this.changedConfigsList );
			
			this.changedConfigsList.Clear();
		}
	}
	
	public bool checkMessageReceived( Message msg, out bool timeout )
	{
		// Three outcomes. If the message is in the received list, it is removed and the result is
		// true with timeout false. If it is still waiting, the result is false. If it is in
		// neither list, for example after reset cleared them, the result is true with timeout
		// true.
		if ( this.m_unhandledMessages.Remove( msg ) == true )
		{
			timeout = false;
			return true;
		}
		
		if ( this.m_waitForMessages.Contains( msg ) == true )
		{
			timeout = false;
			return false;
		}

		timeout = true;
		return true;
	}
	
	public void waitForMessage( Message msg )
	{
		this.m_waitForMessages.Add( msg );
	}
	
	public bool removeMessageFromWait( Message msg )
	{
		bool remove1 = this.m_waitForMessages.Remove( msg );
		bool remove2 = this.m_unhandledMessages.Remove( msg );
		
		return remove1 || remove2;
	}
	
	public IEnumerator waitForPingOK( SendDataWaiter.WaitHandle wh )
	{
		Message msg;
		// Coroutine that checks the connection with a ping round trip. msg.data of 0 means a ping
		// must be sent, and sendPing( out msg ) supplies the message to register and wait for.
		msg = new Message();
		msg.data = 0;

		float timeoutWaitPing = 5.0f;
		float timeoutNoConnection = 5.0f;
		float timeWaitedPing = 0.0f;
		while ( timeoutWaitPing > 0.0f && timeoutNoConnection > 0.0f )
		{
			if ( this.canSendPackets() )
			{
				timeoutWaitPing -= Time.deltaTime;
				if( msg.data == 0 )
				{
					wh.sendState = SendDataWaiter.SendState.Sending;
					instance.sendPing( out msg );
					this.waitForMessage( msg );
					timeWaitedPing = 0.0f;
				}
				else
				{
					bool timeout;
					// A received reply ends with SendOK. A timeout result means the message was
					// lost, so data is zeroed to send a new ping on the next frame.
					if ( instance.checkMessageReceived( msg, out timeout ) )
					{
						if ( timeout )
						{
							msg.data = 0; // let's try again
						}
						else
						{
							wh.sendState = SendDataWaiter.SendState.SendOK;
							wh.finished = true;
							yield break;
						}
					}
					else
					{
						timeWaitedPing += Time.deltaTime;
						// No reply within 2.5 seconds shuts the socket, after which canSendPackets
						// fails and the no-connection countdown runs.
						if ( timeWaitedPing > 2.5f )
						{
							Network.NetworkClient.instance.shutdownSocket( Network.NetworkClient.State.NotConnected );
							timeWaitedPing = 0.0f;
						}
					}
				}
			}
			else
			{
				timeoutNoConnection -= Time.deltaTime;
			}
			
			yield return null;
		}

		// SendError is only a fallback. The loop ends only when one of the 5-second countdowns
		// runs out, so a specific timeout or no-network error replaces it.
		wh.sendState = SendDataWaiter.SendState.SendError;
		if ( timeoutWaitPing <= 0.0f )
		{
			wh.sendState = SendDataWaiter.SendState.SendErrorTimeout;
		}
		else if ( timeoutNoConnection <= 0.0f )
		{
			wh.sendState = SendDataWaiter.SendState.SendErrorNoNet;
		}
		
		wh.finished = true;
	}
}
