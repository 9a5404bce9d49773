/*
 * Numbers the kinds of packets exchanged with the game server.
 */
namespace Network
{
    /// <summary>
    /// Values are implicit and count up from Invalid as 0, so inserting or reordering members
    /// renumbers every later packet.
    /// </summary>
    public enum PacketID : short
    {
        Invalid,
        Ping,
        Version,
        Login,
        SoMeAuth,
        SaveData,
        AdminCommand,
        SyncConnectionInfos,
        SyncServerInfos,
        ClientsAlive,
        SubmitHighscore,
        GetHighscores,
        ListHighscores,
        AddHeatmap,
        GetHeatmaps,
        BattleList,
        GetBattle,
        AddBattle,
        SessionToken,
        UpdateMedals,
        TopMedalList,
        ConfigList,
        GetConfig,
        BroadcastGW
    }
}
