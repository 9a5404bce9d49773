// The online start's setting. The menu scene's "Network" object holds NetworkClient, its packet handler
// and SendDataWaiter, with the server's address as the scene would hold it; the host takes that address
// and the network feature from the environment, so that no address is named in code:
//   GAME_NETWORK=1         switches the feature "network" on (Data/FeatureOnOff has it off: the offline start), and
//                          with it "MultiPlayerEnabled" (the ghost battles), as FeatureOnOff.setFeatures_network does
//   GAME_SERVER_HOST=ip    NetworkClient.hostDNS (the load balancer is asked at the game port + 1)
//   GAME_SERVER_PORT=port  NetworkClient.hostGamePort (the client's default is 9051)
using System;
using UnityEngine;

namespace Start
{
    public static class Online
    {
        public static void Build(GameObject network, Settings settings)
        {
            // what GlobalController.ApplicationReload instantiates after a newer save came from the server
            Resources.RegisterPrefab("Prefabs/Menu/ApplicationReloader", () => new GameObject("ApplicationReloader", typeof(ApplicationReloader)));
            Network.NetworkClient client = network.GetComponent<Network.NetworkClient>();
            client.packetHandler = network.GetComponent<PacketHandlerEscape>();
            network.AddComponent<SendDataWaiter>();
            // without a setting: the production host's placeholder, which MainMenu.isDNSResolved recognises
            client.hostDNS = Environment.GetEnvironmentVariable("GAME_SERVER_HOST") ?? "gameserver.example";
            if (ushort.TryParse(Environment.GetEnvironmentVariable("GAME_SERVER_PORT"), out ushort port)) client.hostGamePort = port;
            if (Environment.GetEnvironmentVariable("GAME_NETWORK") == "1") settings.features.network = settings.features.MultiPlayerEnabled = true;
        }

        /// <summary>With the network feature on: runs frames until the account is logged in on the server (at most 15 s) and prints it.</summary>
        public static void WaitForLogin()
        {
            if (!Settings.instance.features.network) return;
            bool loggedIn = PlayerLoop.RunUntil(() => Settings.instance.currentAccount.logged_in, 750);
            Console.WriteLine((loggedIn ? "Logged in to " : "Not logged in to ") + Network.NetworkClient.instance.hostDNS + ":" + Network.NetworkClient.instance.hostGamePort);
        }
    }
}
