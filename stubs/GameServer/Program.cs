// A plain stand-in of the game's server: the program that runs it until it is stopped.
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        /// <summary>
        /// GameServer [--port N] [--data FILE]: the port defaults to the one of the client's network
        /// settings (Resources/VELBEVEX.Network.Config.json, found upward from here), the data to
        /// Data/GameData.json beside the program.
        /// </summary>
        public static int Main(string[] args)
        {
            string Arg(string name) => args.SkipWhile(a => a != name).Skip(1).FirstOrDefault();
            var port = Arg("--port") is string p ? int.Parse(p) : ConfiguredPort();
            var server = new Server(Arg("--data"), port);
            server.Start();
            Console.WriteLine("Game server stand-in at " + server.BaseUrl + " (" + server.Apis.Count() + " APIs); Ctrl+C stops it.");
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }

        /// <summary>The port of the client's current network setting (its hostName "host:port").</summary>
        public static int ConfiguredPort()
        {
            foreach (var start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
            {
                for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
                {
                    var file = Path.Combine(dir.FullName, "Resources", "VELBEVEX.Network.Config.json");
                    if (!File.Exists(file)) continue;
                    var config = JsonNode.Parse(File.ReadAllText(file));
                    var type = (int?)config["networkType"] ?? 0;
                    var host = (string)config["settingList"].AsArray().First(s => ((int?)s["networkType"] ?? 0) == type)["hostName"];
                    return int.Parse(host.Substring(host.LastIndexOf(':') + 1));
                }
            }
            throw new FileNotFoundException("Resources/VELBEVEX.Network.Config.json was not found; give --port.");
        }
    }
}
