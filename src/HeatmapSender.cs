/*
 * Samples positions into a fixed 500-slot buffer and sends them to the server in packets of up to
 * 100. Calling update repeatedly takes one player snapshot per second of ScoreCounter's clocked
 * time. addSnapshotMenu writes menu points directly, and sendToServer drains the buffer and then
 * calls reset. Once 500 samples are held, new ones are dropped rather than overwriting old ones.
 */
using System;
using Network;

using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class HeatmapSender{
    
    
    const float timeUntilSnap = 1f;
    
    //when we reach the max, we stop, don't push old ones out
    const int maxCountSendData = 500;



    [NonSerialized]
    public Vector3[] sendData = null;
    [NonSerialized]
    public int index = 0;
    [NonSerialized]
    public int count = 0;
    [NonSerialized]
    public float time = 0f;

    private float clockedTimeLast = 0f;



    public HeatmapSender()
    {
        //preAllocate


        if( sendData == null )
        {
            sendData = new Vector3[maxCountSendData];
        }


        reset();

    }


    public void update()
    {
        float cur = ScoreCounter.instance.clockedTime;
        float diff = cur - clockedTimeLast;
        clockedTimeLast = cur;

        time += diff;
        // Driven by deltas of ScoreCounter's clocked time: steps of 0.4 give 0.4, 0.8 and 1.2,
        // which takes a snapshot and leaves 0.2. At most one snapshot is taken per call.
        if( time >= timeUntilSnap )
        {
            time -= 1f;
            addSnapNow(cur);
        }
    }

    /// <summary>
    /// The time parameter hides the field of the same name, so the caller's value is what gets
    /// stored.
    /// </summary>
    public void addSnapNow(float time)
    {
        //update count
        
        if( count < maxCountSendData )
        {
            count++;
        }
        else
        {
            return;
        }
        //update position
        Vector3 pt = Vector3.zero;
        // With no player, the sample is written at the origin with time 0.
        if( Gval.player != null )
        {
            pt = Gval.player.position;
            sendData[index].z = time;
        }
        else
        {
            sendData[index].z = 0;
        }
        sendData[index].x = pt.x;
        sendData[index].y = pt.z;//use this for y value to save space in Data


        //update write index
        index++;
        //loop write index if needed
        if (index >= maxCountSendData)
        {
            index = 0;
        }


    }

    /// <summary>
    /// Menu variant: stores the given screen id in z instead of a time, with the same 500-sample
    /// cap.
    /// </summary>
    public void addSnapshotMenu( short screen, float x, float y)
    {
        if (count < maxCountSendData)
        {
            count++;
        }
        else
        {
            return;
        }

        sendData[index].x = x;
        sendData[index].y = y;
        sendData[index].z = screen;

        //update write index
        index++;
        //loop write index if needed
        if (index >= maxCountSendData)
        {
            index = 0;
        }
    }

    public void reset()
    {
        index = 0;
        time = 0f;
        count = 0;
        clockedTimeLast = 0f;
    }



    /// <summary>
    /// Does nothing when the buffer is empty.
    /// </summary>
    public void sendToServer(short sceneIndex)
    {
        if( count <= 0 )
        {
            return;
        }

        if (count > maxCountSendData)
        {
            count = maxCountSendData;
        }

        // Reading restarts at slot 0, and every send moves index forward by the batch it consumed,
        // whether or not that batch was sent.
        index = 0;
        // Each send lowers count by up to 100, so 250 samples go out as 100, 100 and 50.
        while (count > 0)
        {
            //send max 100 at a time
            send(100, sceneIndex);
        }
        reset();
    }
    void send(int max, short sceneIndex)
    {
        if( max > count )
        {
            max = count;
        }
        if( max <= 0 )
        {
            return;
        }
        count -= max;

        //dont try sending if we cant
        PacketHandlerEscape packIn = (PacketHandlerEscape)NetworkClient.instance.packetHandler;
        // When packets can't be sent, the batch still counts as consumed and is skipped.
        if (packIn.canSendPackets() == false)
        {
            index+=max;
            return;
        }


        PacketAddHeatmap.Data dt = new PacketAddHeatmap.Data();
        dt.scene = sceneIndex;
        dt.numSnapshots = (short)max;
        dt.arr = new PacketAddHeatmap.Snapshot[max];
        for (int i = 0; i < max; i++)
        {
            dt.arr[i].x = sendData[index].x;
            dt.arr[i].y = sendData[index].y;
            dt.arr[i].t = sendData[index].z;
            index ++;
        }

        // The size argument is max * 12 + 20, so a full batch of 100 gives 1220.
        PacketAddHeatmap pack = new PacketAddHeatmap(dt, max * 4*3+20);
        NetworkClient.instance.sendPacket(pack);
    }

}
