// Stand-in for the game's server, written from the client's code: the console entry point. It runs until
// Ctrl-C (SIGINT), SIGTERM or the end of standard input.
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        private const string Usage =
            "GameServer [options]\n" +
            "  --tcp-port N               game port (default 9051)\n" +
            "  --udp-port N               load balancer port (default game port + 1)\n" +
            "  --state PATH               state file (default <temp>/GameServer/state.json)\n" +
            "  --cert PATH                PFX certificate: loaded if present, else made and saved there (default: made in memory)\n" +
            "  --cert-pem PATH            where the certificate PEM goes, for SSL_CERT_FILE (default <temp>/GameServer/server-cert.pem)\n" +
            "  --write-openssl-conf PATH  copy openssl-tls1.cnf there, for OPENSSL_CONF\n" +
            "  --configs DIR              client configs, one file per config (name = file name without extension)\n" +
            "  --plain                    no TLS (the client's encrypted == 0 path)\n" +
            "  --no-stdin                 don't stop when standard input ends\n";

        public static int Main(string[] args)
        {
            ServerOptions o = new ServerOptions();
            bool watchStdin = true;
            try
            {
                for (int i = 0; i < args.Length; i++)
                {
                    switch (args[i])
                    {
                        case "--tcp-port": o.TcpPort = int.Parse(args[++i]); break;
                        case "--udp-port": o.UdpPort = int.Parse(args[++i]); break;
                        case "--state": o.StatePath = args[++i]; break;
                        case "--cert": o.CertPath = args[++i]; break;
                        case "--cert-pem": o.CertPemPath = args[++i]; break;
                        case "--write-openssl-conf": o.OpensslConfPath = args[++i]; break;
                        case "--configs": o.ConfigDir = args[++i]; break;
                        case "--plain": o.Tls = false; break;
                        case "--no-stdin": watchStdin = false; break;
                        default: Console.Error.Write(Usage); return args[i] == "--help" ? 0 : 2;
                    }
                }
            }
            catch (Exception)
            {
                Console.Error.Write(Usage);
                return 2;
            }

            if (o.Tls && Environment.GetEnvironmentVariable("OPENSSL_CONF") == null)
                Console.WriteLine("note: OPENSSL_CONF is not set; OpenSSL's defaults refuse the TLS 1.0 the client offers (see openssl-tls1.cnf)");

            Server server = new Server(o);
            server.Start();
            ManualResetEventSlim done = new ManualResetEventSlim();
            using PosixSignalRegistration sigint = PosixSignalRegistration.Create(PosixSignal.SIGINT, c => { c.Cancel = true; done.Set(); });
            using PosixSignalRegistration sigterm = PosixSignalRegistration.Create(PosixSignal.SIGTERM, c => { c.Cancel = true; done.Set(); });
            if (watchStdin)
            {
                new Thread(() => { while (Console.In.ReadLine() != null) { } done.Set(); }) { IsBackground = true }.Start();
            }
            done.Wait();
            server.Stop();
            return 0;
        }
    }
}
