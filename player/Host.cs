// The start: does the Unity player's part as host. Starts the engine stand-in with the Boot scene,
// runs frames until the game waits for the user, and carries out the user's commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Player
{
    public class Host
    {
        /// <summary>Scene names whose controller class has another name.</summary>
        private static readonly Dictionary<string, string> SceneControllerTable = new Dictionary<string, string>
        {
            { "DanceBattle", "ValdeNor.DanceBattle.DanceBattleMain" },
            { "field_001", "ValdeNor.Cutscene.CutsceneActorLocator" },
            { "field_002", "ValdeNor.Cutscene.CutsceneActorLocator" },
        };

        private const float IdleSeconds = 6f;
        private const float MaxWaitSeconds = 120f;
        private readonly TextWriter output;

        public Host(TextWriter output) { this.output = output; }

        public static Assembly GameAssembly { get { return Assembly.Load("Game"); } }

        /// <summary>Starts the game with the Boot scene and runs it until it waits for the user.</summary>
        public void Start()
        {
            var game = GameAssembly;
            EngineHost.SceneControllers.Clear();
            foreach (var pair in SceneControllerTable)
            {
                var type = game.GetType(pair.Value);
                if (type != null) EngineHost.SceneControllers[pair.Key] = type;
            }
            EngineHost.Start("Boot", game);
            WaitIdle();
        }

        /// <summary>Runs frames until the loaded scenes and the buttons on offer have stayed the same for a while.</summary>
        public void WaitIdle()
        {
            string last = Snapshot();
            float stableSince = Time.unscaledTime, end = Time.unscaledTime + MaxWaitSeconds;
            while (Time.unscaledTime < end)
            {
                EngineHost.Step();
                var now = Snapshot();
                if (now != last) { last = now; stableSince = Time.unscaledTime; }
                else if (Time.unscaledTime - stableSince >= IdleSeconds) return;
            }
        }

        // Digits are left out of the texts: a clock counting down on screen is no work going on.
        private string Snapshot() { return EngineHost.PendingWork + "|" + string.Join(",", Scenes()) + "|" + string.Join(",", Buttons()) + "|" + System.Text.RegularExpressions.Regex.Replace(string.Join(",", Texts()), "[0-9]", ""); }

        public static IEnumerable<GameObject> AllObjects()
        {
            var roots = new List<GameObject>();
            for (int i = 0; i < SceneManager.sceneCount; i++) roots.AddRange(SceneManager.GetSceneAt(i).GetRootGameObjects());
            roots.AddRange(UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.root.gameObject).Distinct().Where(r => !roots.Contains(r)));
            foreach (var root in roots)
                foreach (var t in root.GetComponentsInChildren<Transform>(true)) yield return t.gameObject;
        }

        public static string PathOf(GameObject go)
        {
            var parts = new List<string>();
            for (var t = go.transform; t != null; t = t.parent) parts.Insert(0, t.name);
            return string.Join("/", parts);
        }

        public static GameObject Find(string path)
        {
            return AllObjects().FirstOrDefault(go => go.activeInHierarchy && PathOf(go) == path)
                ?? AllObjects().FirstOrDefault(go => PathOf(go) == path);
        }

        public static IEnumerable<string> Scenes()
        {
            for (int i = 0; i < SceneManager.sceneCount; i++) yield return SceneManager.GetSceneAt(i).name;
        }

        public static IEnumerable<string> Buttons()
        {
            return AllObjects().Where(go => go.activeInHierarchy)
                .Select(go => go.GetComponents<Button>().FirstOrDefault())
                .Where(b => b != null && b.enabled && b.IsInteractable())
                .Select(b => PathOf(b.gameObject));
        }

        public static IEnumerable<string> Texts()
        {
            return AllObjects().Where(go => go.activeInHierarchy)
                .Select(go => go.GetComponents<Text>().FirstOrDefault())
                .Where(t => t != null && t.enabled && !string.IsNullOrEmpty(t.text))
                .Select(t => PathOf(t.gameObject) + ": " + t.text);
        }

        /// <summary>Carries out one command line; false when the user quits.</summary>
        public bool Execute(string line)
        {
            var parts = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0) return true;
            switch (parts[0])
            {
                case "quit":
                    return false;
                case "scenes":
                    foreach (var s in Scenes()) output.WriteLine(s);
                    break;
                case "buttons":
                    foreach (var b in Buttons()) output.WriteLine(b);
                    break;
                case "texts":
                    foreach (var t in Texts()) output.WriteLine(t);
                    break;
                case "wait":
                    EngineHost.RunFor(float.Parse(parts[1], CultureInfo.InvariantCulture));
                    break;
                case "click":
                case "tap":
                case "type":
                    var path = parts.Length > 1 ? parts[1] : "";
                    var target = Find(path);
                    if (target == null) { output.WriteLine("no such object: " + path); break; }
                    if (parts[0] == "click") PointerInput.Click(target);
                    else if (parts[0] == "tap") { PointerInput.PointerDown(target); EngineHost.Step(); PointerInput.PointerUp(target); }
                    else Type(target, parts.Length > 2 ? parts[2] : "");
                    WaitIdle();
                    break;
                default:
                    output.WriteLine("commands: scenes, buttons, click PATH, tap PATH, type PATH TEXT, texts, wait SECONDS, quit");
                    break;
            }
            return true;
        }

        private void Type(GameObject target, string text)
        {
            var field = target.GetComponents<InputField>().FirstOrDefault();
            if (field == null) { output.WriteLine("not an input field: " + PathOf(target)); return; }
            field.text = text;
            field.onEndEdit.Invoke(text);
        }
    }
}
