// The start: `dotnet run --project player` boots the game and reads the user's commands, one a line.
using System;

namespace Player
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var host = new Host(Console.Out);
            host.Start();
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                Console.Out.WriteLine("> " + line);
                if (!host.Execute(line)) break;
            }
            return 0;
        }
    }
}
