using System;
using System.IO;
using Player;
using UnityEngine;

namespace Game.Tests
{
    /// <summary>A start of the game as the player does it, with its own data folder.</summary>
    public sealed class GameRun : IDisposable
    {
        public readonly string DataDir;
        public readonly StringWriter Output = new StringWriter();
        public readonly Host Host;

        public GameRun(string dataDir = null)
        {
            DataDir = dataDir ?? Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("GAME_DATA_DIR", DataDir);
            Host = new Host(Output);
        }

        /// <summary>Boots and runs until the game waits for the user.</summary>
        public GameRun Start()
        {
            Host.Start();
            return this;
        }

        public void Dispose()
        {
            EngineHost.Reset();
        }
    }
}
