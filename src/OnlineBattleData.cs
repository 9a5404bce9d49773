/*
 * Records a battle as periodic score snapshots and timed events in fixed arrays and sends them to
 * the server. update_write and update_writeForced append snapshots read from
 * ScoreCounter.instance, and addEvent stamps events with the last clocked time. sendToServer packs
 * both into a PacketAddBattle and calls reset_write after a successful send. __getFromServer is a
 * coroutine that sends a PacketGetBattle and waits on a SendDataWaiter handle whose state is set
 * elsewhere.
 */
using UnityEngine;
using System.Collections;
using Network;
using System;
using System.Collections.Generic;

using System.Threading;
using System.Net.Sockets;
using System.Security.Cryptography;

public class OnlineBattleData
{
	public const float timeUntilSnapshot = 5f;
	
	
	Network.PacketGetBattle.Snapshot[] arrSnaps;
	Network.PacketGetBattle.SnapShotBattleEvent[] arrEvents;
	
	[NonSerialized]
	public short currSnapIndex = 0;
	[NonSerialized]
	public short currEventIndex = 0;
	[NonSerialized]
	public short maxSnaps = 0;
	[NonSerialized]
	public float currClockedTime = 0;
	
	[NonSerialized]
	public float timeLastSnapshot = 0;
	
	[NonSerialized]
	public bool gameWon = false;
	[NonSerialized]
	public int playerScoreAtEnd = 0;
	
	[NonSerialized]
	public Network.PacketGetBattle.Data getData;
	
	[NonSerialized]
	public bool loadingData= false;
	
	[NonSerialized]
	public int medalsBeforeBattle;
	
	[NonSerialized]
	public int medalsIfLost;

	[NonSerialized]
	public int medalsIfWon;
	
	[NonSerialized]
	public int searchMedalTolerance = 100;
	
	/// <summary>
	/// Both arrays get max slots; reset_write then writes a zero snapshot into slot 0 and starts
	/// writing at index 1.
	/// </summary>
	public OnlineBattleData(short max)
	{
		arrSnaps = new Network.PacketGetBattle.Snapshot[max];
		arrEvents = new Network.PacketGetBattle.SnapShotBattleEvent[max];
		
		maxSnaps = max;
		
		reset_write();
	}
	public void update_write(float time)
	{
		currClockedTime = time;
		
		// timeLastSnapshot advances by exactly 5 instead of jumping to time, keeping a 5-second
		// grid: calls at 5.3 and 10.1 both add a snapshot, moving it to 5 and then 10. Each call
		// adds at most one snapshot, however far behind.
		float diff = time - timeLastSnapshot;
		if(diff >= timeUntilSnapshot)
		{
			timeLastSnapshot += timeUntilSnapshot;
			addSnap(time);
		}
	}
	public void update_writeForced(float time)
	{
		addSnap(time);
		// Restarts the 5-second interval from this moment.
		timeLastSnapshot = time;
	}
	void addSnap(float time)
	{
		int max = arrSnaps.Length;
		// Once the array is full, further snapshots are silently dropped.
		if(currSnapIndex >= max)
			return;
		
		
		arrSnaps[currSnapIndex].score = ScoreCounter.instance.getCurrentScoreF();
		arrSnaps[currSnapIndex].t = time;
		arrSnaps[currSnapIndex].knockouts = ScoreCounter.instance.enemyKOs;
		
		currSnapIndex++;
	}
	public void reset_write()
	{
		currSnapIndex = 1;
		
		timeLastSnapshot = 0;
		
		currEventIndex = 0;
		
		
		arrSnaps[0].score = 0;
		arrSnaps[0].t = 0;
		arrSnaps[0].knockouts = 0;
	}
	
	
	public void addEvent(Gval.BATTLEEVENTTYPE eventType, Gval.GLOBALTYPE globalType, float value)
	{
		// Events stop one slot early, so at most maxSnaps - 1 are stored.
		if( currEventIndex+1 >= maxSnaps)
			return;
		
		arrEvents[currEventIndex].battleEventType = eventType;
		arrEvents[currEventIndex].globalType = globalType;
		arrEvents[currEventIndex].time = currClockedTime;
		arrEvents[currEventIndex].value = value;
		
		
		currEventIndex++;
	}
	
	public void sendToServer()
	{
		if(!PacketHandlerEscape.instance.canSendPackets())
			return;
		
		// An index of 1 means only the zero snapshot exists, so there is nothing to send.
		if(currSnapIndex <= 1)
			return;
		
		Network.PacketGetBattle.Data sendData;
		
		sendData = new Network.PacketGetBattle.Data();
		
		long battleID = 0;
		
		if(GlobalController.currentGameMode == GlobalController.GAMEMODE.GAMEMODE_CHALLENGE_SINGLERUN)
		{
			battleID = 1;
		}
		
		sendData.battleID = battleID;
		sendData.battleTarget = 0;
		sendData.battleType = 1;
		
		// The index is sent 1-based; a character not found gives -1, sent as 0.
		sendData.charID = (short)(getCharacterIndex(GlobalController.selectedCharacter.myType) +1) ;
		
		
		sendData.score = ScoreCounter.instance.getCurrentScoreF();
		sendData.time =  ScoreCounter.instance.clockedTime;
		sendData.kos =  ScoreCounter.instance.enemyKOs;
		
		sendData.themeID = (byte)(ProgressPanelsV2.instance.selectedThemeIndex+1);
		sendData.levelID = (byte)(ProgressPanelsV2.instance.selectedLevelIndex+1);
		
		
		sendData.playerLevel = (byte)ScoreCounter.instance.playerLevel.level;
		
		sendData.medalCount = ScoreCounter.instance.playerMedals;
		
		short newBattleCounter = currSnapIndex;
		sendData.numSnapshots = newBattleCounter;
		sendData.arrSnaps = arrSnaps;
		
		sendData.numEvents = currEventIndex;
		
		sendData.arrSnapsEvents = arrEvents;
		
		
		// 12 bytes per snapshot, 40 fixed and 16 per event: 3 snapshots and 2 events give 36 + 40
		// + 32 = 108.
		int length = newBattleCounter * 12 + 40 +16 * currEventIndex; 
		
		PacketAddBattle packet = new PacketAddBattle(sendData, length);
		// Data is cleared only after a successful send; after a failed send it stays in place.
		if(NetworkClient.instance.sendPacket(packet))
		{
			reset_write();
		}
	}

	
	/// <summary>
	/// Returns the character's index within the first theme that contains it, not a position across
	/// all themes, or -1 if no theme does.
	/// </summary>
	public int getCharacterIndex(Gval.GLOBALTYPE globalType)
	{
		ThemeInfo[] arrThemes = ResLoad.instance.themeInfos;
		
		for(int h=0;h<arrThemes.Length;++h)
		{
			CharacterInfoAsset[] arrChars = arrThemes[h].characters;
			for(int k=0;k<arrChars.Length;++k)
			{
				if(arrChars[k].myType == globalType)
				{
					return k;
				}
			}		
		}
		return -1;
	}
	/// <summary>
	/// A theme or character index out of range gives GLOBALTYPE.None instead of throwing.
	/// </summary>
	public static Gval.GLOBALTYPE characterIndexToGlobalType(byte themeIndex, byte charIndex)
	{
		ThemeInfo[] arrThemes = ResLoad.instance.themeInfos;
		
		int themeLength = arrThemes.Length; 
		if(themeIndex >= themeLength)
			return Gval.GLOBALTYPE.None;
		
		CharacterInfoAsset[] arrChars = arrThemes[themeIndex].characters;
		int charLength = arrChars.Length;
		if( charIndex >= charLength)
			return Gval.GLOBALTYPE.None;
		
		return arrChars[charIndex].myType;
	}
	
	
	public bool getFromServer()
	{
		return SendDataWaiter.instance.send_getBattle();
	}
	public static IEnumerator __getFromServer(SendDataWaiter.WaitHandle wh)
	{
		
		
		Network.PacketGetBattle.Data sendData = new Network.PacketGetBattle.Data();
		
		sendData.battleID = 0;
		sendData.battleTarget = 0;
		sendData.battleType = 1;
		
		sendData.score = 0;
		sendData.time =  0;
		sendData.kos =  0;
		
		sendData.themeID = (byte)(ProgressPanelsV2.instance.selectedThemeIndex+1);
		sendData.levelID = (byte )(ProgressPanelsV2.instance.selectedLevelIndex+1);
		
		sendData.charID = (short)(ScoreCounter.instance.onlineBattleData.getCharacterIndex(GlobalController.selectedCharacter.myType) + 1);
		
		sendData.medalCount = ScoreCounter.instance.playerMedals;
		
		sendData.tolerance = ScoreCounter.instance.onlineBattleData.searchMedalTolerance;
		
		
		int length = 40;
		
		PacketGetBattle packet = new PacketGetBattle(sendData, length);
		if(NetworkClient.instance.sendPacket(packet))
		{
			wh.sendState = SendDataWaiter.SendState.Sending;
		}
		else
		{
			wh.sendState = SendDataWaiter.SendState.SendError;
		}
		// Yields one frame at a time until code outside this coroutine moves sendState off
		// Sending; SendError skips the wait.
		while(wh.sendState == SendDataWaiter.SendState.Sending)
		{
			yield return null;
		}
		if(wh.sendState == SendDataWaiter.SendState.SendOK)
		{
			if(ScoreCounter.instance.onlineBattleData != null)
			{
				if(ScoreCounter.instance.onlineBattleData.getData.battleID != 0)
				{
					Debug.LogError("received battle data. id "+ScoreCounter.instance.onlineBattleData.getData.battleID+" charID "+ScoreCounter.instance.onlineBattleData.getData.charID, null);
				}
			}
		}
		
		// Runs after success and failure alike, so the handle is always finished and loadingData
		// cleared.
		wh.finished = true;
		ScoreCounter.instance.onlineBattleData.loadingData = false;
		
		yield break;
	}
}
