// The start: `dotnet run --project player` boots the game and reads the user's commands, one a line.
using System;

namespace Player
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            // The server stand-in runs in this process unless GAME_SERVER_URL names another one.
            GameServer.Server server = null;
            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GAME_SERVER_URL")))
            {
                server = new GameServer.Server(null, GameServer.Program.ConfiguredPort());
                server.Start();
            }
            var host = new Host(Console.Out);
            host.Start();
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                Console.Out.WriteLine("> " + line);
                if (!host.Execute(line)) break;
            }
            if (server != null) server.Stop();
            return 0;
        }
    }
}
