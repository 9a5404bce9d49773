/*
 * Asks a load balancer over UDP for the gateway server list. beginSend connects a non-blocking
 * socket and sends a random challenge; the send callback starts one 512-byte receive, and the
 * receive callback checks, decodes and parses the reply into DatabaseEscape.instance.listGateways
 * and sets done. listWaiting is shared by the callback threads and Update under a lock. Update
 * destroys the component once the list is empty, so beginSend must run before the first Update.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Net.Sockets;
using System;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using GNET;

namespace Network {
	public class LoadBalancerConnection : MonoBehaviour {
		/// <summary>
		/// Above 1, the challenge is 17 bytes and the decoded reply starts with a version byte.
		/// </summary>
		static public byte loadBalancerVersion = 2;
	
		/// <summary>
		/// Per-request state passed as the async state object; lock_socket guards socket, which
		/// stop and the send callback swap to null before closing.
		/// </summary>
		private class Connection
		{
			public Socket socket = null;
			public object lock_socket = null;
			public LoadBalancerConnection me;
			public byte[] myRandom;

			public long ticks = -1;
			public string ip;
			public ushort port;
			private bool ticksSet = false;
			
			public bool isIPv6 = false;

			/// <summary>
			/// Exactly three dots select an IPv4 socket; any other string gets an IPv6 socket.
			/// </summary>
			public Connection(string ip, ushort port)
			{
				if (ip.CountMatch('.') == 3)
				{
					this.socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
					this.socket.Blocking = false;
				}
				else
				{
					isIPv6 = true;
					this.socket = new Socket(AddressFamily.InterNetworkV6, SocketType.Dgram, ProtocolType.Udp);
					this.socket.Blocking = false;
				}
				this.ip = ip;
				this.port = port;
				ticks = DateTime.UtcNow.Ticks;

				lock_socket = new object ();
			}
			public bool setTicks()
			{
				if (!ticksSet)
				{
					ticksSet = true;
					ticks = DateTime.UtcNow.Ticks;
					return true;
				}
				return false;
			}

			~Connection()
			{
				stop ();
			}
			/// <summary>
			/// Swapping socket to null under the lock lets only one caller close it; later calls
			/// return early, and all exceptions are swallowed.
			/// </summary>
			public void stop()
			{
				if(socket == null)
					return;
				try
				{
					Socket sock;
					
					lock (lock_socket)
					{
						sock = socket;
						socket = null;
					}
					
					if (sock == null)
						return;
					
					IntPtr hndl = sock.Handle;
					if(hndl.ToInt64() != -1)
					{
						try
						{
							sock.Shutdown(SocketShutdown.Both);
						}
						catch(Exception)
						{
						}
					}
					
					sock.Close();
				}
				catch(Exception)
				{
				}
			}

			public byte[] m_buff;
			public int bytesReceived = 0;
		}
		/// <summary>
		/// Static, so they outlive the component: done stops polling and further parsing, and
		/// ticksLastReceive stays 0 until a reply is parsed.
		/// </summary>
		public static bool done = false;
		public static long ticksLastTry = 0;
		public static long ticksLastReceive = 0;
		public static bool receivedSomething {get{ return ticksLastReceive != 0;}}
		public static LoadBalancerConnection instance;
		void Awake()
		{
			instance = this;
			done = false;
			ticksLastReceive = 0;
			ticksLastTry = GloFu.getTicks();
		}
		void OnDestroy()
		{
			lock(listWaiting)
			{
				int count = listWaiting.Count;
				
				for(int k=0;k<count;k++)
				{
					var c = listWaiting[k];
					c.stop();
				}
				listWaiting.Clear();
			}

			instance = null;
			
			ticksLastTry = GloFu.getTicks();
		}
		
		List<Connection> listWaiting = new List<Connection>(4);
		public void beginSend(string ip, ushort port)
		{
			int count = 16;
			if(loadBalancerVersion > 1)
			{
				count = 17;
			}
			byte[] rand = new byte[count];
			for(int i=0;i<count;++i)
			{
				rand[i] = (byte)UnityEngine.Random.Range(0, 255);
			}
			beginSend(ip, port, rand);
		}
		/// <summary>
		/// The connection joins listWaiting only if Connect and BeginSend both succeed; otherwise
		/// its socket is stopped.
		/// </summary>
		void beginSend(string ip, ushort port, byte[] arr)
		{			
			Connection con = new Connection(ip, port);
			con.me = this;
			bool setSendState = false;
			
			con.myRandom = arr;
			try{
				lock(con.lock_socket)
				{
					con.socket.Connect(con.ip, con.port);
					con.socket.BeginSend(con.myRandom, 0, con.myRandom.Length, 0, new System.AsyncCallback(thread_callbackSend), con);
				}
				
				setSendState = true;
			}
			catch(Exception)
			{
				con.stop();
			}
			if(setSendState)
			{
				lock(listWaiting)
				{
					listWaiting.Add(con);
				}
			}
		}
		void Update()
		{
			// Read before taking the lock: an empty list or a set done flag destroys this
			// component and ends the wait.
			int count = listWaiting.Count;
			if(count == 0 || done)
			{
				done = true;
				Destroy(this);
				return;
			}
			lock(listWaiting)
			{
				count = listWaiting.Count;
				long ticks = DateTime.UtcNow.Ticks;
				// Walks backwards so RemoveAt does not shift unvisited entries; an age of 2500 ms,
				// or below -2000 ms from a clock set back, drops the connection.
				for(int k=count-1;k>=0;k--)
				{
					var c = listWaiting[k];

					long ticksDiff = ticks - c.ticks;
					long ms = ticksDiff / TimeSpan.TicksPerMillisecond;
					if(ms >= 2000 || ms < -2000)
					{
						listWaiting.RemoveAt(k);
						c.stop();
					}
				}
			}
		}
		void thread_callbackSend(IAsyncResult ar)
		{
			if(ar == null)
				return;
			
			bool destroy = false;
			Connection con = (Connection)ar.AsyncState;
			if(con == null)
				return;

			
			// Only the first completion starts the receive and restarts the timeout clock, so the
			// two-second window counts from the send.
			if(con.setTicks())
			{
				try
				{
					lock(con.lock_socket)
					{
						con.m_buff = new byte[512];
						con.socket.BeginReceive(con.m_buff, 0, 512, 0, new System.AsyncCallback(con.me.thread_callbackReceive), con);
					}

				}
				catch(Exception)
				{
					destroy = true;
				}
			}
			
			try
			{
				lock(con.lock_socket)
				{
					con.socket.EndSend(ar);
				}
			}
			catch(Exception)
			{
				destroy = true;
			}
			
			// The socket is closed, but the connection stays in listWaiting until Update times it
			// out.
			if(destroy)
			{
				try
				{
					Socket so;
					lock(con.lock_socket)
					{
						so = con.socket;
						con.socket = null;
					}
					so.Close();
				}
				catch(Exception)
				{
				}
			}
		}


		
		public void thread_callbackReceive(IAsyncResult ar)
		{
			if(ar == null)
				return;

			var con = (Connection)ar.AsyncState;
			if(con == null)
				return;

		
			// EndReceive runs only while the socket is open; a stopped socket or an exception
			// leaves bytesReceived at 0, so the reply is ignored.
			con.bytesReceived = 0;
			lock(con.lock_socket)
			{
				if(con.socket !=null)
				{
					try
					{
						int count = con.socket.EndReceive(ar);
	
						con.bytesReceived = count;
					}
					catch(Exception)
					{
					}
				}
			}


			if(!done && con.bytesReceived >= 20)
			{

				thread_handleReply(con);
			}
	
			lock(listWaiting)
			{
				listWaiting.Remove(con);
				con.stop();
			}
		}
		/// <summary>
		/// Reply layout: 16-byte MD5 of the encoded payload, 4 bytes used in the key, then a
		/// payload of at least 5 bytes, so replies under 25 bytes are dropped.
		/// </summary>
		void thread_handleReply(Connection con)
		{
		
			if(con.bytesReceived < 20)
				return;
			
			ByteData bd = new ByteData();
			
			bd.m_valid = true;
			bd.m_readData = con.m_buff;
			bd.m_pos = 0;
			bd.m_length = con.bytesReceived;
	
			byte[] receivedHash = bd.readBytes(16);
			byte[] receivedBytes = bd.readBytes(4);
			
			int length = con.bytesReceived - 20;

			if(length < 5)
				return;
			
			byte[] data = bd.readBytes(length);
			
			if(!bd.m_valid)
				return;
				
			//check hash
			
			MD5 md5Hasher = new MD5CryptoServiceProvider();
			byte[] computedHash = md5Hasher.ComputeHash(data);
			
			
			if(!DataUtils.arraysMatch(receivedHash, computedHash))
				return;
			


			//decrypt
			
			string constString = "LOAD_BALANCER_KEY_PLACEHOLDER";
			
			byte[] constBytes = Encoding.ASCII.GetBytes(constString);
			
			// The key is the MD5 of the challenge, the 4 reply bytes and a constant ASCII string,
			// in that order, so it depends on this connection's own challenge.
			List<byte> passList = new List<byte>(constBytes.Length + 4 + con.myRandom.Length);
			
			passList.AddRange(con.myRandom);
			passList.AddRange(receivedBytes);
			passList.AddRange(constBytes);
			
			byte[] passBytes = passList.ToArray();
			
			byte[] passHash = md5Hasher.ComputeHash(passBytes);
			
			byte[] output = DataUtils.encrypt_XOR(data, passHash);
			
			byte version = 1;
			string procString;
			if(loadBalancerVersion > 1)
			{
				version = output[0];
				procString = Encoding.ASCII.GetString(output, 1, output.Length-1);
			}
			else
			{
				procString = Encoding.ASCII.GetString(output);
			}
			
			//get actual ips
			
			char[] splitOne = new char[]{'\n'};
			char[] splitTwo = new char[]{'\t'};
			
			// Each non-empty line is one gateway with tab-separated fields: ip, location (format
			// above 1 only), port, load, chance.
			string[] splitArr = procString.Split(splitOne, StringSplitOptions.RemoveEmptyEntries);
			
			List<PacketHandlerEscape.GatewayServerInfo> newList = new List<PacketHandlerEscape.GatewayServerInfo>(splitArr.Length);
			
			for(int i=0;i<splitArr.Length;++i)
			{
				string s = splitArr[i];
				
				string[] actual = s.Split(splitTwo, StringSplitOptions.None);
				
				int splitLeng = 4;
				if(version > 1)
				{
					splitLeng = 5;
				}
				// A wrong field count, a zero or unparsable port or chance, or an ip under 7
				// characters abandons the whole reply and keeps the previous list.
				if(actual.Length != splitLeng)
				{
	
	
					return;
				}
				int offset = 0;
				string ip = actual[offset++];
				string location = string.Empty;
				if(version > 1)
				{
					location = actual[offset++];
				}
				string portString = actual[offset++];
				string stringLoad = actual[offset++];
				string stringChance = actual[offset++];
				
				ushort intPort = 0;
				if(!ushort.TryParse(portString, out intPort))
				{
					intPort = 0;
				}
				int intLoad = 0;
				if(!int.TryParse(stringLoad, out intLoad))
				{
					intLoad = 0;
				}
				
				short intChance = 0;
				if(!short.TryParse(stringChance, out intChance))
				{
					intChance = 0;
				}
				
				// Load is read as a percentage: a load field of 75 gives 0.75.
				float floatChance = intLoad / 100.0f;
				
				if(intPort == 0 || intChance == 0 || ip.Length < 7)
				{
	
					return;
				}
				
				// Loopback and private IPv4 addresses become the address used to reach the
				// balancer on IPv4, or empty on IPv6.
				if(ip == "127.0.0.1" || ip.StartsWith("192.168.") || ip.StartsWith("10."))
				{
					if(con.isIPv6 == false)
						ip = con.ip;
					else
						ip = string.Empty;
				}
				
				PacketHandlerEscape.GatewayServerInfo gsi = new PacketHandlerEscape.GatewayServerInfo(ip, intPort, floatChance, intChance, location);
				newList.Add(gsi);
			}

			checkIPv4Embedded(newList);

			lock(DatabaseEscape.instance.listGateways)
			{
				DatabaseEscape.instance.listGateways.Clear();
				DatabaseEscape.instance.listGateways.AddRange(newList);
				DatabaseEscape.instance.currentGatewayIndex = 0;
			}
			
			done = true;
			ticksLastReceive = GloFu.getTicks();
		}
		/// <summary>
		/// Tests the parsed IPv4 gateways in order and stops at the first for which
		/// checkIPv4EmbeddedInIPv6 returns true; empty or non-IPv4 entries are skipped.
		/// </summary>
		void checkIPv4Embedded(List<PacketHandlerEscape.GatewayServerInfo> list)
		{
			if(NetworkClient.instance.possibleTranslatedIPv4 == null)
				return;
			lock (NetworkClient.instance.lockIPv6) {
				int count = list.Count;
				for(int k=0;k<count;k++)
				{
					var c = list[k];
					if(string.IsNullOrEmpty (c.ip))
						continue;
					IPAddress ip;
					if(IPAddress.TryParse(c.ip, out ip))
					{
						if(ip.AddressFamily == AddressFamily.InterNetwork)
						{
							byte[] ipBytes = ip.GetAddressBytes ();
							bool didIt = NetworkClient.instance.checkIPv4EmbeddedInIPv6 (ipBytes, NetworkClient.instance.possibleTranslatedIPv4);
							if(didIt) //first and only
								return;
						}
					}
				}
			}
		}

	}

}
