// Stand-in for the game's server, written from the client's code: the UDP load balancer that hands the client
// its gateway list (src/Network/LoadBalancerConnection.cs) and the TLS 1.0 game port (src/Network/NetworkClient.cs),
// both bound to 127.0.0.1 only. Start/Stop can be called from a test that references this project.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace GameServer
{
    public sealed class ServerOptions
    {
        /// <summary>The game port; the client's default is 9050+1 (NetworkClient.cs:58). 0 picks a free port.</summary>
        public int TcpPort = 9051;
        /// <summary>The load balancer port; the client asks at game port + 1 (MainMenu.cs:355). 0 means TcpPort + 1.</summary>
        public int UdpPort;
        public string StatePath = Path.Combine(Path.GetTempPath(), "GameServer", "state.json");
        /// <summary>A PFX file: loaded when it exists, otherwise the new certificate is saved there. Null: made anew in memory.</summary>
        public string CertPath;
        /// <summary>Where the certificate's PEM is written, for the client's SSL_CERT_FILE.</summary>
        public string CertPemPath = Path.Combine(Path.GetTempPath(), "GameServer", "server-cert.pem");
        /// <summary>When set, openssl-tls1.cnf is copied there at start, for OPENSSL_CONF.</summary>
        public string OpensslConfPath;
        /// <summary>Folder of client configs: one file per config, the name without extension is the config's name.</summary>
        public string ConfigDir;
        /// <summary>False serves the plaintext path the client keeps for encrypted == 0 (NetworkClient.cs:446).</summary>
        public bool Tls = true;
        public TextWriter Log = Console.Out;
    }

    public sealed class Server
    {
        /// <summary>Load balancer key, a protocol constant of the client (LoadBalancerConnection.cs:331).</summary>
        public const string LoadBalancerKey = "LOAD_BALANCER_KEY_PLACEHOLDER";

        public sealed class Config
        {
            public string Name, Data;
            public byte Version;
            public short Id;
        }

        private readonly ServerOptions options;
        private readonly ConcurrentDictionary<int, TcpClient> clients = new ConcurrentDictionary<int, TcpClient>();
        private TcpListener tcp;
        private UdpClient udp;
        private X509Certificate2 certificate;
        private CancellationTokenSource cts;
        private Task acceptTask, udpTask;
        private int connections;

        public Server(ServerOptions options) { this.options = options; }

        public Store Store { get; private set; }
        public int TcpPort { get; private set; }
        public int UdpPort { get; private set; }
        public string CertPemPath { get { return options.CertPemPath; } }

        public void Log(string line)
        {
            TextWriter w = options.Log;
            if (w != null) lock (w) w.WriteLine(line);
        }

        public void Start()
        {
            Store = new Store(options.StatePath);
            if (options.OpensslConfPath != null) File.Copy(Path.Combine(AppContext.BaseDirectory, "openssl-tls1.cnf"), options.OpensslConfPath, true);
            if (options.Tls)
            {
                certificate = LoadOrMakeCertificate(options.CertPath);
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(options.CertPemPath)));
                File.WriteAllText(options.CertPemPath, certificate.ExportCertificatePem() + "\n");
            }
            tcp = new TcpListener(IPAddress.Loopback, options.TcpPort);
            tcp.Start();
            TcpPort = ((IPEndPoint)tcp.LocalEndpoint).Port;
            udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, options.UdpPort != 0 ? options.UdpPort : TcpPort + 1));
            UdpPort = ((IPEndPoint)udp.Client.LocalEndPoint).Port;
            cts = new CancellationTokenSource();
            acceptTask = AcceptLoop(cts.Token);
            udpTask = UdpLoop(cts.Token);
            Log("state " + Path.GetFullPath(options.StatePath) + (options.Tls ? ", certificate PEM " + Path.GetFullPath(options.CertPemPath) : ", plaintext"));
            Log("listening udp 127.0.0.1:" + UdpPort + " tcp 127.0.0.1:" + TcpPort);
        }

        public void Stop()
        {
            lock (options)
            {
                if (cts == null) return;
                cts.Cancel();
                tcp.Stop();
                udp.Dispose();
                foreach (TcpClient c in clients.Values) c.Dispose();
                try { Task.WaitAll(new[] { acceptTask, udpTask }, 5000); } catch (AggregateException) { }
                Store.Save();
                cts = null;
                Log("stopped");
            }
        }

        // ---------------- load balancer ----------------

        private async Task UdpLoop(CancellationToken ct)
        {
            while (!ct.IsCancellationRequested)
            {
                UdpReceiveResult req;
                try { req = await udp.ReceiveAsync(ct); }
                catch (SocketException) { continue; }
                catch (Exception) { break; }
                byte[] reply = LoadBalancerReply(req.Buffer);
                if (reply == null) continue;
                Log("load balancer: gateway list sent to " + req.RemoteEndPoint);
                try { await udp.SendAsync(reply, req.RemoteEndPoint, ct); } catch (Exception) { }
            }
        }

        /// <summary>
        /// The answer LoadBalancerConnection.thread_handleReply accepts: MD5(P) | S | P, where S is 4 random bytes,
        /// P = (version 2 | gateway lines) XOR MD5(request | S | key), a line being ip TAB ipv6 TAB port TAB load TAB version.
        /// </summary>
        public byte[] LoadBalancerReply(byte[] request)
        {
            if (request.Length != 17) return null; // loadBalancerVersion 2 sends 17 random bytes
            byte[] nonce = RandomNumberGenerator.GetBytes(4);
            byte[] key = MD5.HashData(Concat(request, nonce, Encoding.ASCII.GetBytes(LoadBalancerKey)));
            string line = "127.0.0.1\t\t" + TcpPort + "\t" + clients.Count + "\t" + Session.NetworkVersion;
            byte[] p = Concat(new byte[] { 2 }, Encoding.ASCII.GetBytes(line));
            for (int i = 0; i < p.Length; i++) p[i] ^= key[i % key.Length];
            return Concat(MD5.HashData(p), nonce, p);
        }

        private static byte[] Concat(params byte[][] parts)
        {
            List<byte> all = new List<byte>();
            foreach (byte[] part in parts) all.AddRange(part);
            return all.ToArray();
        }

        // ---------------- game connections ----------------

        private async Task AcceptLoop(CancellationToken ct)
        {
            while (!ct.IsCancellationRequested)
            {
                TcpClient c;
                try { c = await tcp.AcceptTcpClientAsync(ct); }
                catch (Exception) { break; }
                _ = Task.Run(() => Serve(c, ct));
            }
        }

        private async Task Serve(TcpClient client, CancellationToken ct)
        {
            int n = Interlocked.Increment(ref connections);
            clients[n] = client;
            Log("conn " + n + ": open from " + client.Client.RemoteEndPoint);
            Stream stream = null;
            try
            {
                client.NoDelay = true;
                stream = client.GetStream();
                if (options.Tls)
                {
                    SslStream ssl = new SslStream(stream, false);
                    stream = ssl;
                    using (CancellationTokenSource handshake = CancellationTokenSource.CreateLinkedTokenSource(ct))
                    {
                        handshake.CancelAfter(10000);
                        await ssl.AuthenticateAsServerAsync(new SslServerAuthenticationOptions
                        {
                            ServerCertificate = certificate,
                            EnabledSslProtocols = SslProtocols.Tls | SslProtocols.Tls11 | SslProtocols.Tls12 | SslProtocols.Tls13,
                            ClientCertificateRequired = false,
                            CertificateRevocationCheckMode = X509RevocationMode.NoCheck
                        }, handshake.Token);
                    }
                    Log("conn " + n + ": " + ssl.SslProtocol + " " + ssl.NegotiatedCipherSuite);
                }
                await new Session(this, n, stream).Run(ct);
            }
            catch (Exception e)
            {
                if (!ct.IsCancellationRequested) Log("conn " + n + ": " + e.GetBaseException().Message);
            }
            finally
            {
                clients.TryRemove(n, out _);
                stream?.Dispose();
                client.Dispose();
                Log("conn " + n + ": closed");
            }
        }

        // ---------------- certificate and configs ----------------

        /// <summary>Self-signed, CN and SAN IP 127.0.0.1 plus SAN DNS localhost: the client checks the IP it dialled.</summary>
        private static X509Certificate2 LoadOrMakeCertificate(string pfxPath)
        {
            if (pfxPath != null && File.Exists(pfxPath)) return X509CertificateLoader.LoadPkcs12FromFile(pfxPath, null);
            using RSA rsa = RSA.Create(2048);
            CertificateRequest req = new CertificateRequest("CN=127.0.0.1", rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            SubjectAlternativeNameBuilder san = new SubjectAlternativeNameBuilder();
            san.AddIpAddress(IPAddress.Loopback);
            san.AddDnsName("localhost");
            req.CertificateExtensions.Add(san.Build());
            req.CertificateExtensions.Add(new X509BasicConstraintsExtension(false, false, 0, true));
            req.CertificateExtensions.Add(new X509KeyUsageExtension(X509KeyUsageFlags.DigitalSignature | X509KeyUsageFlags.KeyEncipherment, true));
            req.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension(new OidCollection { new Oid("1.3.6.1.5.5.7.3.1") }, false));
            using X509Certificate2 made = req.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(1));
            byte[] pfx = made.Export(X509ContentType.Pfx);
            if (pfxPath != null)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(pfxPath)));
                File.WriteAllBytes(pfxPath, pfx);
            }
            return X509CertificateLoader.LoadPkcs12(pfx, null);
        }

        /// <summary>
        /// Reads the config folder on every call, so edits show at the next login. Version 1 (the version of every
        /// config the client knows, ClientConfig.cs); the id is a revision derived from the content (1..32767).
        /// </summary>
        public List<Config> LoadConfigs()
        {
            List<Config> list = new List<Config>();
            if (options.ConfigDir == null || !Directory.Exists(options.ConfigDir)) return list;
            string[] files = Directory.GetFiles(options.ConfigDir);
            Array.Sort(files, StringComparer.Ordinal);
            foreach (string f in files)
            {
                Config c = new Config { Name = Path.GetFileNameWithoutExtension(f), Data = File.ReadAllText(f, Encoding.UTF8), Version = 1 };
                byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes(c.Data));
                c.Id = (short)(1 + (hash[0] << 8 | hash[1]) % 32767);
                // the client reads the name behind a byte count and the data behind an int16 count
                if (Encoding.UTF8.GetByteCount(c.Name) <= 255 && Encoding.UTF8.GetByteCount(c.Data) <= 32767) list.Add(c);
            }
            return list;
        }
    }
}
