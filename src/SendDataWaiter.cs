/*
 * Tracks outstanding server requests run as coroutines, one WaitHandle per request, in a list held
 * by the instance assigned in Awake. send_getBattle creates a handle and starts the fetch
 * coroutine, and sendFinished marks matching handles SendOK when a reply arrives. Update
 * periodically drops finished handles and flags those older than 10 seconds as timed out.
 */
using UnityEngine;
using System.Collections.Generic;

//----Handles function calls to send data to server in a coroutine,-----
//---- and when finished, gets called function to process returned data------


public class SendDataWaiter : MonoBehaviour 
{
    public static SendDataWaiter instance = null;
    private List<WaitHandle> listSend;
    
    public enum SendState : byte
    {
        None,
        Sending,
        SendOK,
        SendError,
        SendErrorTimeout,
        SendErrorNoNet
    }
    public class WaitHandle
    {
        public SendState sendState;
        public Coroutine coroutine;
        public float timeStart;

        public Network.PacketID packetID;
        public bool finished;
    }

	void Awake () 
	{
        instance = this;

        listSend = new List<WaitHandle>(2);
	}
    private byte frames = 0;
    void Update()
    {
        ++frames;
        // The sweep runs once every 31 frames: frames counts up to 31, exceeds 30 and resets to 0.
        if (frames > 30)
        {
            frames = 0;
            int ct = listSend.Count;
            // Walks backward so RemoveAt does not shift unvisited items; timed-out handles stay in
            // the list until they are marked finished.
            for (int i = ct - 1; i >= 0; --i)
            {
                WaitHandle wh = listSend[i];
                if (wh.finished)
                {
                    listSend.RemoveAt(i);
                    wh.coroutine = null;
                    continue;
                }
                float timePassedSend = Time.unscaledTime - wh.timeStart;
                if (timePassedSend > 10f)
                {
                    wh.sendState = SendState.SendErrorTimeout;
                    continue;
                }
            }
        }
    }

    public void sendFinished(Network.PacketID packetID, Network.Packet packet)
    {
        int ct = listSend.Count;
        for (int i = ct - 1; i >= 0; --i)
        {
            WaitHandle wh = listSend[i];
            // Every handle with this id is updated, not just the first.
            if (wh.packetID == packetID)
            {
                if (packetID == Network.PacketID.GetBattle)
                {
                    // Data is a struct, so pkt is a copy, and the charID remap below changes only
                    // the copy stored in getData.
                    Network.PacketGetBattle.Data pkt = ((Network.PacketGetBattle)packet).data;

                    // Both ids are reduced by 1 before the lookup, e.g. theme 1 and char 3 become
                    // indices 0 and 2.
                    pkt.charID = (short)OnlineBattleData.characterIndexToGlobalType((byte)(pkt.themeID - 1), (byte)(pkt.charID - 1));
                    ScoreCounter.instance.onlineBattleData.getData = pkt;
                }
                else if (packetID == Network.PacketID.AddBattle)
                {
                    wh.finished = true;
                }
                wh.sendState = SendState.SendOK;
            }
        }
    }

    public bool send_getBattle()
    {
        // loadingData is cleared first, so a refused send leaves it false.
        ScoreCounter.instance.onlineBattleData.loadingData = false;

        PacketHandlerEscape ph = (PacketHandlerEscape)Network.NetworkClient.instance.packetHandler;
        if (!ph.canSendPackets())
        {
            return false;
        }

        WaitHandle w = new WaitHandle();
        w.sendState = SendState.None;
        w.timeStart = Time.unscaledTime;
        w.packetID = Network.PacketID.GetBattle;
        w.finished = false;
        w.coroutine = StartCoroutine(OnlineBattleData.__getFromServer(w));
        listSend.Add(w);
        ScoreCounter.instance.onlineBattleData.loadingData = true;
        return true;
    }
}
