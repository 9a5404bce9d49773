/*
 * Keeps one TLS or plain TCP connection to a game server and hands received packets to the main
 * thread. Update drives a polling loop: checkConnections times out, redials or pings connections,
 * and tryConnecting starts IPv4 and/or IPv6 attempts, at most every 5 s, while none is pending.
 * Socket callbacks run on other threads: OnConnectCallback and then OnAuthenticateCallback promote
 * the first attempt to reach Encrypted into con under conLock. OnReceiveCallback splits the byte
 * stream into packets that Update moves to packetHandler. IPv6 targets can be built by embedding
 * the IPv4 address between a learned or fixed prefix and suffix.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Net.Security;
using System.Runtime;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Authentication;

namespace Network
{
	public class NetworkClient : MonoBehaviour
	{
		public static NetworkClient instance = null;
		/// <summary>
		/// Selects the mode: 1 reads and writes through an SslStream after a TLS handshake, 0 uses
		/// the raw socket and marks a connected socket Encrypted at once.
		/// </summary>
		private byte encrypted = 1;
		private byte noDNSCheck = 1;
		/// <summary>
		/// Packets decoded on callback threads wait here, guarded by a lock on the list itself,
		/// until Update moves them to packetHandler.unhandledPackets.
		/// </summary>
		private List<Packet> listPackets = new List<Packet>(10);
		
		public NetworkPacketHandler packetHandler;
		[NonSerialized]
		public bool quitting;
		/// <summary>
		/// Twelve bytes that createIPv6_EmbeddedIPv4 puts before the four IPv4 bytes when no
		/// learned prefix exists; isIPv6WellKnownIPv4Translation tests addresses against the same
		/// values.
		/// </summary>
		public static byte[] WellKnownIPv6Prefix = {
			0,
			100,
			255,
			155,
			0,
			0,
			0,
			0,
			0,
			0,
			0,
			0
		};
		[NonSerialized]
		public byte tryIPv6First = 0;
		[NonSerialized]
		public byte tryIPv4andIPv6Simultaneous = 0;
		/// <summary>
		/// Attempts started per family since the last setNewServer; tryConnecting compares them to
		/// alternate between families.
		/// </summary>
		[NonSerialized]
		public int tried_ipv4 = 0;
		[NonSerialized]
		public int tried_ipv6 = 0;
		
		/// <summary>
		/// Must be a literal address, because addConnection only uses IPAddress.TryParse, so a host
		/// name yields no attempt.
		/// </summary>
		public string hostDNS;
		[NonSerialized]
		public string hostDNS6;
		[NonSerialized]
		public IPAddress hostIP;
		[NonSerialized]
		public byte[] possibleTranslatedIPv4;
		/// <summary>
		/// Prefix and suffix learned by checkIPv4EmbeddedInIPv6 and read by setNewServer under
		/// lockIPv6; the prefix stays null until a match is found.
		/// </summary>
		[NonSerialized]
		public byte[] networkIPv6Prefix = null;
		[NonSerialized]
		public byte[] networkIPv6Suffix = null;
		public ushort hostGamePort = 9050 + 1;
		public ushort hostGamePort6 = 9050 + 3;
		public int hostPolicyPort = 5550;
		[NonSerialized]
		public object lockIPv6 = new object();
		public bool onHold = false;
		private bool havePolicy;
		private bool checkingNetworkStatus;
		private int connectingToNetwork = 0;
		private const int timeUntilPing = 25000;
		private const int TimeoutHandshake = 10000;
		private const int TimeoutConnecting = 10000;
		private const int TimeoutEncrypted = 60000;
		/// <summary>
		/// Ticks of the last successful connect or received data on any connection;
		/// timeSinceLastAlive turns its age into milliseconds.
		/// </summary>
		private long ticksLastAlive = 0;
		/// <summary>
		/// Lifecycle of a ServerConnection; Encrypted also marks a plain connection that is ready
		/// for traffic when encrypted is 0.
		/// </summary>
		public enum State
		{
			NotConnected,
			Stopped,
			ResolvingDNS,
			NoPolicy,
			GotPolicy,
			Connecting,
			Handshake,
			Encrypted,
			Disconnected
		}

		/// <summary>
		/// The one connection used for traffic, assigned only under conLock by the connect or
		/// authenticate callback and cleared by checkConnections once it is NotConnected or
		/// Stopped.
		/// </summary>
		[NonSerialized]
		public ServerConnection con;
		private object conLock = new object();
		private float timeLastConnectTry = 0f;
		/// <summary>
		/// Attempts still dialing or in handshake; changes lock the list because callbacks on other
		/// threads remove entries.
		/// </summary>
		private List<ServerConnection> listConnectionAttempts = new List<ServerConnection>();
		private int receiveCallsUntilRead = 0;
		
		public bool connected {
			get {
				if (con != null && con.getState() == State.Encrypted) {
					return true;
				}
				return false;
			}
		}

		public int timeSinceLastAlive {
			get {
				// DateTime ticks are 100 ns, so 30,000,000 ticks give 3000 ms; the cap keeps the
				// cast to int from wrapping.
				long milliseconds = (DateTime.UtcNow.Ticks - ticksLastAlive) / TimeSpan.TicksPerMillisecond;
				if (milliseconds > int.MaxValue) {
					milliseconds = int.MaxValue;
				}
				return (int)milliseconds;
			}
		}

		private void Awake ()
		{
			// The first instance becomes the shared instance; any later copy destroys its own
			// GameObject and skips the rest of Awake.
			if (instance == null) {
				instance = this;
			} else {
				UnityEngine.Object.Destroy (base.gameObject);
				return;
			}
			ticksLastAlive = DateTime.UtcNow.Ticks;
			havePolicy = true;
		}

		private void Start ()
		{
		}
		
		public void startCheckingNetwork ()
		{
			// The flag makes repeated calls harmless; the first call tries to connect at once
			// instead of waiting for Update.
			if (!checkingNetworkStatus) {
				checkingNetworkStatus = true;
				tryConnecting ();
			}
		}

		public void stopCheckingNetwork ()
		{
			checkingNetworkStatus = false;
		}

		private void Update ()
		{
			// Count is read without the lock only as a cheap check; the copy and clear happen
			// under the lock the receive callback uses, so no packet slips in between them.
			if (listPackets.Count > 0) {
				lock (listPackets) {
					packetHandler.unhandledPackets.AddRange (listPackets);
					listPackets.Clear ();
				}
			}
			// onHold pauses polling without ending it. A new round starts only when nothing is
			// pending and no connection exists, at most every 5 s; a timeLastConnectTry of 0 means
			// no try yet.
			if (checkingNetworkStatus && !onHold) {
				checkConnections ();
				if (listConnectionAttempts.Count <= 0 && con == null &&
					(timeLastConnectTry == 0f || Time.time - timeLastConnectTry > 5f)) {
					timeLastConnectTry = Time.time;
					tryConnecting ();
				}
			}
		}

		public bool sendPacket (Packet packet)
		{
			IAsyncResult result = null;
			return sendPacket (packet, ref result);
		}

		public bool sendPacket (Packet packet, ref IAsyncResult result)
		{
			// Invalid packets are refused before packing; the packed bytes go through sendData
			// with no state object.
			if (!packet.isValid ()) {
				return false;
			}
			List<byte> list = packet.pack ();
			byte[] data = list.ToArray ();
			return sendData (data, ref result, null);
		}

		public bool sendData (byte[] data, ref IAsyncResult result, object asyncStateObj)
		{
			// Copied to a local because a callback thread may replace or clear con while the
			// checks run.
			ServerConnection serverConnection = con;
			if (serverConnection == null) {
				return false;
			}
			// Sends only on a ready connection: in plain mode a socket in Encrypted state, in TLS
			// mode also a signed, encrypted, writable SslStream. A false return here means nothing
			// was queued.
			if (encrypted == 0) {
				if (serverConnection.socket == null) {
					return false;
				}
				if (serverConnection.getState () != State.Encrypted) {
					return false;
				}
			} else {
				if (serverConnection.sslStream == null || serverConnection.socket == null) {
					return false;
				}
				if (!serverConnection.sslStream.IsSigned) {
					return false;
				}
				if (!serverConnection.sslStream.IsEncrypted) {
					return false;
				}
				if (!serverConnection.sslStream.CanWrite) {
					return false;
				}
				if (serverConnection.getState () != State.Encrypted) {
					return false;
				}
			}
			// A SendDataState is recorded in completedSends, under that list's own lock, before
			// the write is started.
			if (asyncStateObj is NetworkPacketHandler.SendDataState) {
				NetworkPacketHandler.SendDataState state = (NetworkPacketHandler.SendDataState)asyncStateObj;
				lock (packetHandler.completedSends) {
					packetHandler.completedSends.Add (state);
				}
			}
			try {
				IAsyncResult asyncResult = null;
				if (encrypted == 0) {
					asyncResult = serverConnection.socket.BeginSend (data, 0, data.Length, 
					                                               SocketFlags.None, 
					                                               new AsyncCallback (OnSendCallback), 
					                                               serverConnection);
				} else {
					// SslStream takes one write at a time, so a send waits for the one before it, at most the 10 s that a connection may hang while it connects
					lock (serverConnection) {
						if (serverConnection.resultWrite != null) {
							serverConnection.resultWrite.AsyncWaitHandle.WaitOne (10000);
						}
						asyncResult = serverConnection.sslStream.BeginWrite (data, 0, data.Length, 
						                                                   new AsyncCallback (OnSendCallback), 
						                                                   serverConnection);
						serverConnection.resultWrite = asyncResult;
					}
				}
				// result receives the pending write so a caller can wait on it; true means only
				// that the write was started.
				result = asyncResult;
				return true;
			} catch (Exception) {
				return false;
			}
		}
		
		public void OnApplicationQuit ()
		{
			quitting = true;
			stopCheckingNetwork ();
			shutdownSocket (State.Stopped);
		}

		private void closeAllConnectionAttempts (State nextState)
		{
			lock (listConnectionAttempts) {
				int num = listConnectionAttempts.Count;
				for (int i = num - 1; i > -1; i--) {
					ServerConnection serverConnection = listConnectionAttempts [i];
					serverConnection.close ();
					serverConnection.setState (nextState);
				}
				listConnectionAttempts.Clear ();
			}
		}

		private void checkConnections ()
		{
			// Works on a snapshot because checkConnection removes attempts from the list while it
			// runs.
			ServerConnection[] attempts;
			lock (listConnectionAttempts) {
				attempts = listConnectionAttempts.ToArray ();
			}
			for (int i = attempts.Length - 1; i > -1; i--) {
				checkConnection (attempts [i]);
			}
			// con is checked after the attempts; once it is NotConnected or Stopped it is dropped
			// so Update may start a new round.
			if (con != null) {
				checkConnection (con);
				State state = con.getState ();
				if (state == State.NotConnected || state == State.Stopped) {
					con = null;
				}
			}
		}

		private void checkConnection (ServerConnection sc)
		{
			State state = sc.getState ();
			// Time in the current state, compared below against 10000 for Connecting and
			// Handshake, 60000 for Encrypted and 1000 for Disconnected.
			int msInState = Tools.timeSince (sc.ticksEnterState);
			switch (state) {
			case State.NotConnected:
				break;
			case State.Stopped:
				break;
			case State.ResolvingDNS:
				break;
			case State.NoPolicy:
				break;
			case State.GotPolicy:
				break;
			case State.Connecting:
				if (msInState >= 10000) {
					sc.close ();
					lock (listConnectionAttempts) { listConnectionAttempts.Remove (sc); }
				}
				break;
			case State.Handshake:
				// A handshake that runs out its time is closed; it leaves the attempt list and
				// becomes Stopped here only when another connection is already Encrypted.
				if (msInState >= 10000) {
					sc.close ();
					if (connected) {
						lock (listConnectionAttempts) { listConnectionAttempts.Remove (sc); }
						sc.setState (State.Stopped);
					}
				}
				break;
			case State.Encrypted:
				// Past 60 s in Encrypted the connection is closed; from 25 s on, a ping goes out
				// at most once per 25 s, tracked by ticksLastPing. OnReceiveCallback calls
				// setState(Encrypted) for each chunk of data received.
				if (msInState >= 60000) {
					sc.close ();
				} else if (msInState >= 25000 && Tools.timeSince(sc.ticksLastPing) >= 25000) {
					sc.ticksLastPing = Tools.getTicks ();
					packetHandler.sendPing ();
				}
				break;
			case State.Disconnected:
				// After 1 s the same ServerConnection is redialed at its old address and port and
				// rejoins the attempt list.
				if (msInState >= 1000) {
					addConnection (sc.ip, sc.port, sc);
				}
				break;
			default:
				break;
			}
		}

		private bool tryConnecting ()
		{
			// Pending attempts count as success, so rounds never overlap; otherwise the old
			// connection and attempts are shut down before a new round.
			if (listConnectionAttempts.Count > 0) {
				return true;
			}
			shutdownSocket (State.Stopped);
			this.connectingToNetwork++;
			bool ipv6Available = NetworkClient.isIPv6Available ();
			bool ipv4Available = NetworkClient.isIPv4Available ();
			// A family counts only if the host has an address of it, from the cached scan, and a
			// target address is set.
			if (string.IsNullOrEmpty (hostDNS)) {
				ipv4Available = false;
			}
			if (string.IsNullOrEmpty (hostDNS6)) {
				ipv6Available = false;
			}
			bool tryIPv6 = false;
			bool tryIPv4 = false;
			// With both families usable: with simultaneous tries and tryIPv6First, IPv6 goes alone
			// while tried_ipv6 <= tried_ipv4, and both go after that; otherwise the family tried
			// less goes, with ties going to IPv4 unless tryIPv6First is set. With both flags 0,
			// counts (0,0) pick IPv4, (0,1) IPv6, (1,1) IPv4 again.
			if (this.noDNSCheck == 1) {
				if (ipv4Available && ipv6Available) {
					if (tryIPv4andIPv6Simultaneous == 1) {
						if (tryIPv6First == 1 && tried_ipv6 <= tried_ipv4) {
							tryIPv6 = true;
						} else {
							tryIPv4 = true;
							tryIPv6 = true;
						}
					} else if (tryIPv6First == 1 && tried_ipv6 <= tried_ipv4) {
						tryIPv6 = true;
					} else if (tried_ipv6 < tried_ipv4) {
						tryIPv6 = true;
					} else {
						tryIPv4 = true;
					}
				} else if (ipv6Available) {
					tryIPv6 = true;
				} else if (ipv4Available) {
					tryIPv4 = true;
				}
			}
			else {
				return false;
			}
			// A chosen family bumps its counter even if its address fails to parse; the result is
			// true only if at least one dial started.
			int attemptsAdded = 0;
			if (tryIPv6) {
				tried_ipv6++;
				if (addConnection (hostDNS6, hostGamePort6, null)) {
					attemptsAdded++;
				}
			}
			if (tryIPv4) {
				tried_ipv4++;
				if (addConnection (hostDNS, hostGamePort, null)) {
					attemptsAdded++;
				}
			}
			return attemptsAdded > 0;
		}

		private bool addConnection (string ip, ushort port, ServerConnection reuse)
		{
			IPAddress iPAddress;
			// Only literal IPv4 or IPv6 addresses are accepted; anything else, or a socket that
			// cannot be created, returns false with nothing added.
			if (!IPAddress.TryParse (ip, out iPAddress)) {
				return false;
			}
			Socket socket;
			try {
				if (iPAddress.AddressFamily == AddressFamily.InterNetwork) {
					socket = new Socket (AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
				}
				else {
					if (iPAddress.AddressFamily != AddressFamily.InterNetworkV6) {
						return false;
					}
					socket = new Socket (AddressFamily.InterNetworkV6, SocketType.Stream, ProtocolType.Tcp);
				}
				// NoDelay turns off Nagle buffering so small packets leave without delay.
				socket.SetSocketOption(SocketOptionLevel.Tcp, SocketOptionName.NoDelay, true);
			} catch (Exception) {
				return false;
			}
			ServerConnection serverConnection;
			// reuse lets checkConnection redial a Disconnected connection with the same object;
			// closing is cleared so callbacks act on it again, and lastPing of -1 means no ping
			// measured yet.
			if (reuse == null) {
				serverConnection = new ServerConnection ();
			}
			else {
				serverConnection = reuse;
			}
			serverConnection.closing = false;
			serverConnection.socket = socket;
			serverConnection.ip = ip;
			serverConnection.port = port;
			serverConnection.lastPing = -1;
			try {
				serverConnection.resultConnect = socket.BeginConnect (iPAddress, port, 
				                                                    new AsyncCallback (OnConnectCallback), 
				                                                    serverConnection);
			} catch (Exception) {
				socket.Close ();
				return false;
			}
			// The attempt is listed only after BeginConnect succeeded; a throwing BeginConnect
			// closes the socket and adds nothing.
			serverConnection.setState (State.Connecting);
			lock (listConnectionAttempts) { listConnectionAttempts.Add (serverConnection); }
			return true;
		}

		public void OnConnectCallback (IAsyncResult ar)
		{
			if (ar == null) {
				return;
			}
			ServerConnection serverConnection = (ServerConnection)ar.AsyncState;
			if (serverConnection == null) {
				return;
			}
			// Callbacks for a connection being closed are ignored.
			if (serverConnection.closing) {
				return;
			}
			try {
				serverConnection.resultConnect = null;
				serverConnection.socket.EndConnect (ar);
				// In TLS mode a connect that lands after another connection is already Encrypted
				// is dropped, which settles the race between parallel IPv4 and IPv6 attempts.
				if (encrypted == 1) {
					lock (conLock) {
						if (this.con != null && this.con.getState () == State.Encrypted) {
							serverConnection.close ();
							lock (listConnectionAttempts) { listConnectionAttempts.Remove (serverConnection); }
							return;
						}
					}
				}

				if (this.quitting) {
					serverConnection.close ();
					lock (listConnectionAttempts) { listConnectionAttempts.Remove (serverConnection); }
					return;
				}
				if (serverConnection.socket != null &&  serverConnection.socket.Connected) {
					serverConnection.ticksLastAlive = Tools.getTicks ();
					ticksLastAlive = serverConnection.ticksLastAlive;
					// Plain mode: the first connected socket becomes con at once under conLock,
					// starts reading and posts a Connected message for the packet handler.
					if (encrypted == 0) {
						lock (conLock) {
							if (this.con != null && this.con.getState () == State.Encrypted) {
								serverConnection.close ();
								lock (listConnectionAttempts) { listConnectionAttempts.Remove (serverConnection); }
								return;
							}
							connectingToNetwork = 0;
							serverConnection.encrypted ();
							con = serverConnection;
						}
						setupReceiveCallback (serverConnection);
						lock (packetHandler.listMessages) {
							packetHandler.listMessages.Add (new NetworkPacketHandler.Message (NetworkPacketHandler.MessageType.Connected));
						}
					} else {
						// TLS mode: the SslStream owns the socket through a NetworkStream created
						// with ownsSocket true, and authenticates against the address string with
						// TLS, no client certificates and no revocation check;
						// ValidateServerCertificate judges the certificate.
						serverConnection.setState (State.Handshake);
						serverConnection.sslStream = new SslStream (
							new NetworkStream (serverConnection.socket, true),
							false,
							new RemoteCertificateValidationCallback (ValidateServerCertificate),
							null
						);
						serverConnection.resultAuthenticate = serverConnection.sslStream.BeginAuthenticateAsClient (
							serverConnection.ip,
							null,
							SslProtocols.Tls,
							false,
							new AsyncCallback (OnAuthenticateCallback),
							serverConnection
						);
					}
				} else {
					serverConnection.close ();
					lock (listConnectionAttempts) { listConnectionAttempts.Remove (serverConnection); }
				}
			} catch (Exception) {
				serverConnection.close ();
				lock (listConnectionAttempts) { listConnectionAttempts.Remove (serverConnection); }
			}
		}

		public void OnAuthenticateCallback (IAsyncResult ar)
		{
			if (ar == null) {
				return;
			}
			ServerConnection serverConnection = (ServerConnection)ar.AsyncState;
			if (serverConnection == null) {
				return;
			}
			// The attempt leaves the list whatever the outcome; from here it either becomes con or
			// is closed.
			serverConnection.resultAuthenticate = null;
			lock (listConnectionAttempts) { listConnectionAttempts.Remove (serverConnection); }
			if (serverConnection.closing) {
				return;
			}
			try {
				serverConnection.sslStream.EndAuthenticateAsClient (ar);
			} catch (Exception) {
				serverConnection.close ();
				return;
			}
			if (this.quitting) {
				serverConnection.close ();
				return;
			}
			// Kept only if authenticated, still connected and using a cipher of at least 128 bits;
			// under conLock the first connection to get here wins and later ones are closed.
			if (serverConnection.sslStream.IsAuthenticated &&
				serverConnection.socket.Connected &&
				serverConnection.sslStream.CipherStrength >= 128) {
				
				lock (conLock) {
					if (this.con != null && this.con.getState () == State.Encrypted) {
						serverConnection.close ();
						return;
					}
					serverConnection.encrypted ();
					con = serverConnection;
				}
				serverConnection.ticksLastAlive = Tools.getTicks ();
				ticksLastAlive = serverConnection.ticksLastAlive;
				connectingToNetwork = 0;
				setupReceiveCallback (serverConnection);
				
				lock (packetHandler.listMessages) {
					packetHandler.listMessages.Add (new NetworkPacketHandler.Message (NetworkPacketHandler.MessageType.Connected));
				}
			} else {
				serverConnection.close ();
			}
		}

		public void OnSendCallback (IAsyncResult ar)
		{
			if (ar == null) {
				return;
			}
			ServerConnection serverConnection = (ServerConnection)ar.AsyncState;
			if (serverConnection == null) {
				return;
			}
			// Completes the write started in sendData; a failed write closes the connection.
			try {
				if (encrypted == 0) {
					if (serverConnection.socket != null) {
						serverConnection.socket.EndSend (ar);
					}
				} else {
					if (serverConnection.socket != null && serverConnection.sslStream != null) {
						serverConnection.sslStream.EndWrite (ar);
					}
				}
			} catch (Exception) {
				serverConnection.close ();
			}
		}
		
		public bool setupReceiveCallback(ServerConnection sc)
		{
			if (sc == null) {
				return false;
			}
			if (encrypted == 0) {
				if (sc.socket == null) {
					return false;
				}
				if (sc.getState () != State.Encrypted) {
					return false;
				}
			}
			else {
				if (sc.sslStream == null) {
					return false;
				}
				// In TLS mode a stream without encryption or signing is closed instead of read.
				if (!sc.sslStream.IsEncrypted || !sc.sslStream.IsSigned) {
					sc.close ();
					return false;
				}
				if (sc.getState () != State.Encrypted) {
					return false;
				}
			}
			// Reads into the free tail of buffer after dataInBuffer, so a partial packet left by
			// the last read stays at the front and this read completes it; a failure to start
			// closes the connection.
			try {
				if (encrypted == 0) {
					sc.resultRead = sc.socket.BeginReceive (sc.buffer, sc.dataInBuffer, sc.buffer.Length - sc.dataInBuffer,
					                                      SocketFlags.None, 
					                                      new AsyncCallback (OnReceiveCallback), 
					                                      sc);
				} else {
					sc.resultRead = sc.sslStream.BeginRead (sc.buffer, sc.dataInBuffer, sc.buffer.Length - sc.dataInBuffer, 
					                                      new AsyncCallback (OnReceiveCallback), 
					                                      sc);
				}
				return true;
			} catch (Exception) {
				sc.close ();
				return false;
			}
		}

		public void shutdownSocket ()
		{
			shutdownSocket (State.Stopped);
		}

		public void shutdownSocket (State nextState)
		{
			// con is closed and given nextState but stays assigned until checkConnections clears
			// it.
			if (con != null) {
				con.close ();
				con.setState (nextState);
			}
			closeAllConnectionAttempts (nextState);
		}
		
		public void OnReceiveCallback (IAsyncResult ar)
		{
			ServerConnection serverConnection = (ServerConnection)ar.AsyncState;
			if (serverConnection == null) {
				return;
			}
			if (serverConnection.closing) {
				return;
			}
			int bytesRead = 0;
			this.receiveCallsUntilRead++;
			serverConnection.resultRead = null;
			try {
				if (ar != null) {
					if (encrypted == 0) {
						if (serverConnection.socket != null) {
							bytesRead = serverConnection.socket.EndReceive (ar);
						}
					} else {
						if (serverConnection.socket != null && serverConnection.sslStream != null) {
							bytesRead = serverConnection.sslStream.EndRead(ar);
						}
					}
				}
				// A read of 0 bytes means the peer ended the stream, so the connection is closed;
				// any exception does the same.
				if (bytesRead > 0) {
					serverConnection.dataInBuffer += bytesRead;
					serverConnection.ticksLastAlive = Tools.getTicks ();
					ticksLastAlive = serverConnection.ticksLastAlive;
					receiveCallsUntilRead = 0;
				} else {
					serverConnection.close ();
				}
			} catch (Exception) {
				serverConnection.close (); return;
			}
			if (bytesRead < 1) {
				return;
			}
			if (this.quitting) {
				return;
			}
			if (encrypted == 0) {
				if (!serverConnection.socket.Connected) {
					serverConnection.close ();
					return;
				}
			} else {
				if (!serverConnection.sslStream.IsSigned || !serverConnection.sslStream.IsEncrypted) {
					serverConnection.close ();
					return;
				}
			}
			// Received data renews the Encrypted state, which checkConnection uses for its ping
			// and 60 s timeouts.
			serverConnection.setState (State.Encrypted);
			// Each packet starts with a 4-byte length counting the whole packet and a 2-byte id,
			// both big-endian; on little-endian hosts the bytes are flipped in place to read them
			// and flipped back, so buildPacket sees the buffer unchanged.
			while (serverConnection.dataInBuffer >= Packet.minLen) {
				if (BitConverter.IsLittleEndian) {
					Array.Reverse (serverConnection.buffer, 0, 4);
					Array.Reverse (serverConnection.buffer, 4, 2);
				}
				int packetLength = BitConverter.ToInt32 (serverConnection.buffer, 0);
				short packetId = BitConverter.ToInt16 (serverConnection.buffer, 4);
				if (BitConverter.IsLittleEndian) {
					Array.Reverse (serverConnection.buffer, 0, 4);
					Array.Reverse (serverConnection.buffer, 4, 2);
				}
				// A length above 1 MiB or below the header size closes the connection; a length
				// beyond the bytes held waits for the next read.
				if (packetLength > 1048576 || packetLength < Packet.minLen) {
					serverConnection.close ();
					return;
				}
				if (packetLength > serverConnection.dataInBuffer) {
					break;
				}
				Packet packet = this.packetHandler.buildPacket (ref serverConnection.buffer, packetLength, packetId);
				// For packet id 1 the round trip is now minus the ticks it carries, e.g. 1,500,000
				// ticks give 150 ms; it is posted as a Ping message and queued like any other
				// packet.
				if (packetId == 1 && packet != null) {
					long pingTicks = DateTime.UtcNow.Ticks - ((PacketPing)packet).data.ticks;
					serverConnection.lastPing = (int)(pingTicks / TimeSpan.TicksPerMillisecond);
					lock (packetHandler.listMessages) {
						packetHandler.listMessages.Add (new NetworkPacketHandler.Message (
							NetworkPacketHandler.MessageType.Ping, 
							((PacketPing)packet).data.ticks)
						);
					}
					lock (listPackets) {
						listPackets.Add (packet);
					}
				} else if (packet != null) {
					lock (listPackets) {
						listPackets.Add (packet);
					}
				}
				// Consumed bytes are cut from the front: with 30 bytes held and a 20-byte packet,
				// 10 bytes move to index 0 for the next pass.
				serverConnection.dataInBuffer -= packetLength;
				DataUtils.cutDataFromArrayStart (ref serverConnection.buffer, packetLength, serverConnection.dataInBuffer);
			}
			// The next read is armed only while the connection stays Encrypted, and only after
			// parsing, so each pass works on a stable buffer.
			if (serverConnection.getState () == State.Encrypted) {
				setupReceiveCallback (serverConnection);
			}
		}

		public static bool ValidateServerCertificate (object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
		{
			// Accepts only when the platform reported no policy error at all; a missing
			// certificate or any chain or name error refuses the handshake.
			if ((sslPolicyErrors & SslPolicyErrors.RemoteCertificateNotAvailable) > SslPolicyErrors.None) {
				return false;
			}
			if (sslPolicyErrors == SslPolicyErrors.None) {
				return true;
			}
			return false;
		}

		public void setNewServer (string ipv4, ushort port_ipv4, string ipv6, ushort port_ipv6)
		{
			hostDNS = ipv4;
			hostDNS6 = ipv6;
			hostGamePort = port_ipv4;
			hostGamePort6 = port_ipv6;
			// Counters restart so the family choice for the new server starts fresh.
			tried_ipv4 = 0;
			tried_ipv6 = 0;
			lock (lockIPv6) {
				// A prefix learned by checkIPv4EmbeddedInIPv6 replaces any given IPv6 address with
				// one built from the IPv4 address; without one, an empty IPv6 address is built
				// from WellKnownIPv6Prefix. An unparsable IPv4 yields an empty hostDNS6, which
				// tryConnecting treats as no IPv6.
				if (networkIPv6Prefix != null && !string.IsNullOrEmpty (ipv4)) {
					hostDNS6 = createIPv6_EmbeddedIPv4 (networkIPv6Prefix, networkIPv6Suffix, ipv4);
				}
				else if (string.IsNullOrEmpty (ipv6)) {
					hostDNS6 = createIPv6_EmbeddedIPv4 (WellKnownIPv6Prefix, null, ipv4);
				}
			}
		}
		
		/// <summary>
		/// Shared by all instances and refreshed at most every 20 s by
		/// checkInternetAddressesAvailable.
		/// </summary>
		[NonSerialized]
		private static int possiblyInternetIPv6Addresses = 0;
		[NonSerialized]
		private static int possiblyInternetIPv4Addresses = 0;
		[NonSerialized]
		private static long ticksLastIPCheck = 0;

		public static bool isIPv4Available ()
		{
			NetworkClient.checkInternetAddressesAvailable ();
			// True when the last scan found any IPv4 address, loopback or private ones included.
			return possiblyInternetIPv4Addresses > 0;
		}

		public static bool isIPv6Available ()
		{
			NetworkClient.checkInternetAddressesAvailable ();
			possiblyInternetIPv6Addresses = 0;
			return possiblyInternetIPv6Addresses > 0;
		}

		public static void checkInternetAddressesAvailable ()
		{
			// A scan runs at most every 20 s; a failed lookup also restarts the wait and keeps the
			// old counts.
			if (Tools.timeSince (ticksLastIPCheck) < 20000) {
				return;
			}
			string hostName;
			IPHostEntry hostEntry;
			try {
				hostName = Dns.GetHostName ();
				hostEntry = Dns.GetHostEntry (hostName);
			} catch (Exception) {
				ticksLastIPCheck = Tools.getTicks ();
				return;
			}
			ticksLastIPCheck = Tools.getTicks ();
			possiblyInternetIPv6Addresses = 0;
			possiblyInternetIPv4Addresses = 0;
			if (hostEntry != null) {
				IPAddress[] addressList = hostEntry.AddressList;
				int addressCount = 0;
				if (addressList != null) {
					addressCount = addressList.Length;
				}
				for (int i = 0; i < addressCount; i++) {
					if (addressList [i].AddressFamily == AddressFamily.InterNetworkV6) {
						// IPv6 counts only outside link-local, site-local and multicast ranges;
						// every IPv4 address counts.
						if (!addressList [i].IsIPv6LinkLocal && !addressList [i].IsIPv6SiteLocal && !addressList [i].IsIPv6Multicast) {
							possiblyInternetIPv6Addresses++;
						}
					} else if (addressList [i].AddressFamily == AddressFamily.InterNetwork) {
						possiblyInternetIPv4Addresses++;
					}
				}
			}
		}

		public static bool isIPv6WellKnownIPv4Translation (byte[] addr)
		{
			// True when the first 12 bytes equal WellKnownIPv6Prefix; addr needs at least 12
			// bytes.
			if (addr [0] == 0 &&
			    addr [1] == 100 &&
			    addr [2] == 255 &&
			    addr [3] == 155) {
				for (int i = 4; i < 12; i++) {
					if (addr [i] != 0) {
						return false;
					}
				}
				return true;
			}
			return false;
		}

		public bool checkIPv4EmbeddedInIPv6 (byte[] ipv4, byte[] ipv6)
		{
			// Finds where the known IPv4 bytes sit inside an IPv6 address and stores the bytes
			// before them as networkIPv6Prefix and after them as networkIPv6Suffix, so
			// createIPv6_EmbeddedIPv4 can rebuild such addresses; byte 8 must be zero and never
			// holds IPv4 bytes.
			if (ipv6 [8] != 0) {
				return false;
			}
			if (isIPv6WellKnownIPv4Translation (ipv6)) {
				networkIPv6Suffix = new byte[0];
				int prefixLength = WellKnownIPv6Prefix.Length;
				networkIPv6Prefix = new byte[prefixLength];
				for (int i = 0; i < prefixLength; i++) {
					networkIPv6Prefix [i] = WellKnownIPv6Prefix [i];
				}
				return true;
			}
			// Start offsets tried in order, first full match winning; byte 8 is stepped over, so
			// from offset 6 the IPv4 bytes sit at 6, 7, 9 and 10, the prefix is bytes 0 to 5 and
			// the suffix bytes 11 to 15.
			byte[] ipv4Offsets = new byte[6] {
				4,
				5,
				6,
				7,
				8,
				12
			};
			int offsetCount = ipv4Offsets.Length;
			for (int j = 0; j < offsetCount; j++) {
				byte offset = ipv4Offsets [j];
				byte position = offset;
				byte matchingBytes = 0;
				for (int k = 0; k < 4; k++) {
					if (position == 8) {
						position++;
						k--;
						continue;
					}
					if (k < ipv4.Length && ipv6 [position] == ipv4 [k]) {
						matchingBytes++;
					}
					position++;
				}
				if (matchingBytes == 4) {
					// position is one past the last IPv4 byte; offset 12 ends at 16 and leaves an
					// empty suffix.
					int suffixLength = 16 - position;
					networkIPv6Prefix = new byte[offset];
					for (int l = 0; l < offset; l++) {
						networkIPv6Prefix [l] = ipv6 [l];
					}
					networkIPv6Suffix = new byte[suffixLength];
                    for (int m = position; m < 16; m++)
                    {
                        networkIPv6Suffix[m - position] = ipv6[m];
                    }
					return true;
				}
			}
			return false;
		}

		public string createIPv6_EmbeddedIPv4 (byte[] networkPrefix, byte[] networkSuffix, string ipv4)
		{
			IPAddress iPAddress;
			// Only an IPv4 literal is accepted; null or anything else returns an empty string.
			if (!IPAddress.TryParse (ipv4, out iPAddress) || iPAddress.AddressFamily != AddressFamily.InterNetwork) {
				return string.Empty;
			}
			byte[] address = new byte[16];
			int position = 0;
			for (int i = 0; i < networkPrefix.Length; i++) {
				address [position++] = networkPrefix [i];
			}
			byte[] addressBytes = iPAddress.GetAddressBytes ();
			// Byte 8 is set to zero and skipped, mirroring checkIPv4EmbeddedInIPv6; an 8-byte
			// prefix puts the IPv4 bytes at 9 to 12. Bytes not filled by prefix, IPv4 or suffix
			// stay zero.
			for (int j = 0; j < addressBytes.Length; j++) {
				if (position == 8) {
					address [position++] = 0;
				}
				address [position++] = addressBytes [j];
			}
			if (networkSuffix != null) {
				for (int k = 0; k < networkSuffix.Length; k++) {
					// The suffix is cut off at 16 bytes.
					if (position >= 16) {
						break;
					}
					address [position++] = networkSuffix [k];
				}
			}
			return new IPAddress (address).ToString ();
		}
	}
}
