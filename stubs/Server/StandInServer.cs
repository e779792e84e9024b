// Plain stand-in for the game's two servers (its web service and its SmartFox game server), which
// can't be had; loopback only, players in memory; the example and the tests start it in-process.
// The web side is a tiny HTTP/1.1 server on a TcpListener bound to 127.0.0.1; the SmartFox side
// speaks the Sfs2X replacement's JSON lines on 127.0.0.1:9933.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace StandIn
{
    public partial class StandInServer
    {
        public const int SfsPort = 9933;

        /// <summary>The web methods and SmartFox commands received, in order (for tests to read).</summary>
        public readonly List<string> Requests = new List<string>();
        /// <summary>The players, kept in memory.</summary>
        public readonly List<Player> Players = new List<Player>();
        /// <summary>Decides the boards, the spin, the upgrade chance and the rival's moves; seedable.</summary>
        public Random Rng = new Random();
        public int WebPort { get; private set; }

        static readonly byte[] BlankPng = Convert.FromBase64String(
            "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==");
        static readonly byte[] BlankBundle = Encoding.ASCII.GetBytes("blank bundle");

        readonly object sync = new object();
        readonly string dataDir = Path.Combine(AppContext.BaseDirectory, "data");
        GameData data;
        TcpListener web;
        TcpListener sfs;

        /// <summary>
        /// Starts both sides on loopback and points the game's hosts at the web side through
        /// GAME_HOSTS (for this process).
        /// </summary>
        public static StandInServer Start()
        {
            StandInServer s = new StandInServer();
            s.data = new GameData(Path.Combine(s.dataDir, "config.json"));
            s.web = new TcpListener(IPAddress.Loopback, 0);
            s.web.Start();
            s.WebPort = ((IPEndPoint)s.web.LocalEndpoint).Port;
            s.sfs = new TcpListener(IPAddress.Loopback, SfsPort);
            s.sfs.Start();
            string to = "127.0.0.1:" + s.WebPort;
            Environment.SetEnvironmentVariable("GAME_HOSTS",
                "game.example:8081=" + to + ";assets-server.example=" + to + ";bundles.example:8081=" + to + ";google.com=" + to);
            new Thread(() => s.Accept(s.web, s.ServeHttp)) { IsBackground = true }.Start();
            new Thread(() => s.Accept(s.sfs, s.ServeSfs)) { IsBackground = true }.Start();
            return s;
        }

        public void Stop()
        {
            web.Stop();
            sfs.Stop();
            DropClients();
        }

        void Accept(TcpListener listener, Action<TcpClient> serve)
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;
                }
                new Thread(() => serve(client)) { IsBackground = true }.Start();
            }
        }

        void Log(string request)
        {
            lock (Requests)
            {
                Requests.Add(request);
            }
        }

        // One request a connection, answered with "Connection: close".
        void ServeHttp(TcpClient client)
        {
            using (client)
            {
                try
                {
                    NetworkStream stream = client.GetStream();
                    List<byte> head = new List<byte>();
                    while (head.Count < 4 || head[head.Count - 1] != '\n' || head[head.Count - 3] != '\n')
                    {
                        int b = stream.ReadByte();
                        if (b < 0) return;
                        head.Add((byte)b);
                    }
                    string[] lines = Encoding.ASCII.GetString(head.ToArray()).Split("\r\n");
                    int length = 0;
                    foreach (string line in lines)
                    {
                        if (line.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase))
                            length = int.Parse(line.Substring(15).Trim());
                    }
                    byte[] body = new byte[length];
                    for (int read = 0; read < length;)
                    {
                        int n = stream.Read(body, read, length - read);
                        if (n <= 0) return;
                        read += n;
                    }
                    string path = lines[0].Split(' ')[1].Split('?')[0];
                    int status = 200;
                    string type = "application/octet-stream";
                    byte[] answer = Route(path, Encoding.UTF8.GetString(body), ref status, ref type);
                    string top = "HTTP/1.1 " + status + (status == 200 ? " OK" : " Not Found") + "\r\nContent-Type: " + type +
                        "\r\nContent-Length: " + answer.Length + "\r\nConnection: close\r\n\r\n";
                    stream.Write(Encoding.ASCII.GetBytes(top));
                    stream.Write(answer);
                }
                catch (Exception e)
                {
                    Console.WriteLine("stand-in server: " + e.Message);
                }
            }
        }

        byte[] Route(string path, string body, ref int status, ref string type)
        {
            if (path.StartsWith("/index.php/"))
            {
                string method = path.Substring("/index.php/".Length);
                string request = string.Empty;
                foreach (string field in body.Split('&'))
                {
                    if (field.StartsWith("request=")) request = WebUtility.UrlDecode(field.Substring(8));
                }
                Log(method);
                type = "application/json";
                string json = request.Length > 0 ? Encoding.UTF8.GetString(Convert.FromBase64String(request)) : "{}";
                lock (sync)
                {
                    return Encoding.UTF8.GetBytes(Web(method, json));
                }
            }
            if (path == "/")
            {
                type = "text/plain";
                return Encoding.ASCII.GetBytes("OK");
            }
            if (path.EndsWith(".png"))
            {
                type = "image/png";
                return BlankPng;
            }
            if (path.StartsWith("/assetbundle/"))
            {
                return BlankBundle;
            }
            string file = Path.GetFullPath(Path.Combine(dataDir, path.TrimStart('/')));
            if (path.StartsWith("/assets/") && file.StartsWith(dataDir) && File.Exists(file))
            {
                type = "text/plain";
                return File.ReadAllBytes(file);
            }
            status = 404;
            type = "text/plain";
            return Encoding.ASCII.GetBytes("Not Found");
        }
    }
}
