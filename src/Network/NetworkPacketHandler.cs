/*
 * Defines the data the network thread and Unity's main thread exchange. Status Messages, completed
 * send records and unhandled Packets sit in public lists, next to abstract hooks for building
 * packets and sending pings. ServerConnection.close locks listMessages before adding to it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Network {
  // this class handles the communication between the Network Thread and the Unity Main Thread
  // when we want to send a packet, we call the function buildPacket
  public abstract class NetworkPacketHandler : MonoBehaviour {
    public List<Message> listMessages = new List<Message>(5);
    public List<SendDataState> completedSends = new List<SendDataState>(0);

    public List<Packet> unhandledPackets = new List<Packet>(10);

    public enum MessageType {
      None = 0,
      Connected = 1,
      Disconnected = 2,
      VersionOk = 3,
      Ping = 4,
    }


    public struct Message {
      public MessageType myType;
      public long data;

      public Message(MessageType myType, long data) {
        this.myType = myType;
        this.data = data;
      }

      /// <summary>
      /// Used for types that carry no value; data is set to 0.
      /// </summary>
      public Message(MessageType myType) {
        this.myType = myType;
        data = 0;
      }
    }

    /// <summary>
    /// Tracks one outgoing buffer: the begin time is stamped in UTC ticks at creation, done starts
    /// at 0, and result stays null until assigned.
    /// </summary>
    public sealed class SendDataState {
      public byte done;
      public long ticksUtcBegin;
      public long ticksUtcEnd;
      public byte[] data;
      public IAsyncResult result;

      public SendDataState(byte[] data) {
        this.done = 0;
        this.ticksUtcBegin = DateTime.UtcNow.Ticks;
        this.data = data;
        this.result = null;
      }
    }

    public abstract Packet buildPacket(ref byte[] buff, int len, short packetID);

    public abstract void sendPing();
  }
}
