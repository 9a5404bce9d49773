/*
 * Holds one connection to a server: a socket, optionally wrapped in an SslStream, plus its read
 * buffer, async operation handles and tick timestamps. State changes go through setState, which
 * stamps ticksEnterState. close tears down the stream and socket. If the connection had reached
 * Encrypted, it posts a Disconnected message to the packet handler, then moves to Disconnected or
 * NotConnected.
 */
using System.Net.Sockets;
using System.Net.Security;
using System;

namespace Network {
  public class ServerConnection {
    public Socket socket;
    public SslStream sslStream;
    public byte[] buffer;
    public int dataInBuffer;
    private NetworkClient.State m_state = NetworkClient.State.Stopped;
    public string ip;
    public ushort port;
    public long ticksLastAlive;
    public int lastPing;
    public long ticksEnterState;
    public long ticksLastPing;
    public bool closing;
    public IAsyncResult resultRead;
    public IAsyncResult resultConnect;
    public IAsyncResult resultAuthenticate;
    public IAsyncResult resultWrite;

    public ServerConnection() {
      this.ticksEnterState = Tools.getTicks();
      this.ticksLastPing = this.ticksEnterState;
    }

    /// <summary>
    /// The finalizer calls close, so a dropped connection still shuts its socket and updates its
    /// state.
    /// </summary>
    ~ServerConnection() {
      this.close();
    }

    // to avoid crashing the app if close is called by multiple threads, we close it in the opposite order
    public void close() {
      this.closing = true;
      bool sslClosed = false;
      try {
        if (this.sslStream != null) {
          Socket tempSocket = this.socket;
          // The fields are cleared before closing so a second caller finds null and skips this
          // teardown; the locals keep the objects to close.
          this.socket = null;

          SslStream tempStream = this.sslStream;
          this.sslStream = null;

          sslClosed = true;
          try {
            // Shutdown can throw on a socket that is not connected; the exception is swallowed so
            // Close still runs.
            tempSocket.Shutdown(SocketShutdown.Both);
          }
          catch (Exception) {
          }
          tempSocket.Close(0);
          tempStream.Close();
        }
        else if (this.socket != null) {
          sslClosed = true;
          this.socket.Close();
          this.socket = null;
        }
      }
      catch (Exception) {
      }
      if (m_state == NetworkClient.State.Encrypted) {
        lock (NetworkClient.instance.packetHandler.listMessages) {
          NetworkClient.instance.packetHandler.listMessages.Add(new NetworkPacketHandler.Message(NetworkPacketHandler.MessageType.Disconnected));
        }
      }
      // Connections that reached Handshake or Encrypted become Disconnected; any earlier state
      // becomes NotConnected.
      if (m_state == NetworkClient.State.Encrypted || m_state == NetworkClient.State.Handshake) {
        setState(NetworkClient.State.Disconnected);
      }
      else {
        setState(NetworkClient.State.NotConnected);
      }
    }

    public void encrypted() {
      // The 102400-byte buffer is allocated once and kept across reconnects; only dataInBuffer is
      // reset.
      if (buffer == null) {
        this.buffer = new byte[102400];

      }
      this.dataInBuffer = 0;
      this.setState(NetworkClient.State.Encrypted);
    }

    public void setState(NetworkClient.State state) {
      this.m_state = state;
      ticksEnterState = Tools.getTicks();
    }

    public NetworkClient.State getState() {
      return m_state;
    }
  }
}
