using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Player;
using UnityEngine;

namespace Game.Tests
{
    /// <summary>
    /// A start of the game as the player does it, with its own data folder and, when asked, its own
    /// server stand-in on a free port. The game's static state is set back as a new process would
    /// have it.
    /// </summary>
    public sealed class GameRun : IDisposable
    {
        /// <summary>Paths of the popups that many screens open.</summary>
        public const string Dialog = "defaultDialogPrefs(Clone)/", Custom = "popupAnimatorCustomPrefab(Clone)/popupAnim/", Next = "DownloadManager/downloadUI/nextButton";
        public const string Agreement = Custom + "titleAgreementPopupPrefab(Clone)/", Name = Custom + "resistUserNamePopupPref(Clone)/";

        public readonly string DataDir;
        public readonly StringWriter Output = new StringWriter();
        public readonly Host Host;
        public readonly GameServer.Server Server;

        public GameRun(string dataDir = null, bool withServer = false, GameServer.Server server = null)
        {
            EngineHost.Reset();
            ResetGameStatics();
            DataDir = dataDir ?? Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("GAME_DATA_DIR", DataDir);
            Server = server ?? (withServer ? new GameServer.Server(null, 0) : null);
            if (Server != null && server == null) Server.Start();
            Environment.SetEnvironmentVariable("GAME_SERVER_URL", Server == null ? "http://127.0.0.1:9/" : Server.BaseUrl);
            Host = new Host(Output);
        }

        /// <summary>Boots and runs until the game waits for the user.</summary>
        public GameRun Start()
        {
            Host.Start();
            return this;
        }

        /// <summary>Runs a player command and returns what it printed.</summary>
        public string Do(string command)
        {
            var before = Output.ToString().Length;
            Host.Execute(command);
            return Output.ToString().Substring(before);
        }

        public void Dispose()
        {
            EngineHost.Reset();
            if (Server != null) Server.Stop();
        }

        /// <summary>Runs every static initializer of the game's types again, as a new process would.</summary>
        private static void ResetGameStatics()
        {
            foreach (var type in Host.GameAssembly.GetTypes().Where(t => !t.IsGenericTypeDefinition))
            {
                foreach (var field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!field.IsLiteral && !field.IsInitOnly) field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
                }
                if (type.TypeInitializer == null) continue;
                // TypeInitializer.Invoke runs an initializer only once a process: call it from IL instead.
                var init = new System.Reflection.Emit.DynamicMethod("cctor", null, Type.EmptyTypes, type.Module, true);
                init.GetILGenerator().Emit(System.Reflection.Emit.OpCodes.Call, type.TypeInitializer);
                init.GetILGenerator().Emit(System.Reflection.Emit.OpCodes.Ret);
                init.Invoke(null, null);
            }
        }
    }
}
