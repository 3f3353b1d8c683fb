// Stand-in for the game's centre and game servers: one console program on two loopback ports from
// server.json. It answers each request with the reply the client reads, computed from the request and
// a small in-memory player built from the data tables. Typed commands push messages to the clients.
using System;
using System.IO;
using System.Text.Json;

namespace Server
{
    public class Config
    {
        public string host { get; set; } = "localhost";
        public int centrePort { get; set; } = 18888;
        public int gamePort { get; set; } = 18889;
        public int logPort { get; set; } = 18890;
        public string resourcesPath { get; set; } = "";
        // Clients older than this get the forced update (1026), pointed at appUrl.
        public string minVersion { get; set; } = "0.0";
        public string appUrl { get; set; } = "http://localhost/app";
        // Commanders already on the server (their names are taken).
        public string[] commanders { get; set; } = { "Nova" };
    }

    public static class Program
    {
        public static int Main(string[] args)
        {
            string file = args.Length > 0 ? args[0] : Path.Combine(AppContext.BaseDirectory, "server.json");
            Config config = File.Exists(file) ? JsonSerializer.Deserialize<Config>(File.ReadAllText(file)) : new Config();
            ServerHost server = new ServerHost(config);
            server.Start();
            Console.WriteLine("server: centre " + config.host + ":" + config.centrePort + ", game " + config.host + ":" + config.gamePort + " (commands: push <id> <args...>, players, quit)");
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (line.Trim() == "quit") break;
                Console.WriteLine(server.Command(line));
            }
            server.Stop();
            return 0;
        }
    }
}
