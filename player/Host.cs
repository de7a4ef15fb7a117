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
        private bool chained;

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

        // Digits are left out of the texts: a clock counting down on screen is no work going on. Run every frame, it
        // builds the paths of the shown objects alone, without the numbering.
        private string Snapshot()
        {
            var shown = AllObjects().Where(go => go.activeInHierarchy && (ControlOf(go) != null || TextOf(go) != null));
            return EngineHost.PendingWork + "|" + string.Join(",", Scenes()) + "|" + string.Join(",", shown.Select(go => PathOf(go) + (ControlOf(go) != null ? "!" : "") + ": " + System.Text.RegularExpressions.Regex.Replace(TextOf(go)?.text ?? "", "[0-9]", "")));
        }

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

        /// <summary>The active objects by path, the second and later ones of one path as PATH#2, PATH#3, ….</summary>
        public static IEnumerable<KeyValuePair<string, GameObject>> ActiveObjects()
        {
            var seen = new Dictionary<string, int>();
            foreach (var go in AllObjects().Where(go => go.activeInHierarchy))
            {
                var path = PathOf(go);
                int n;
                seen[path] = n = seen.TryGetValue(path, out n) ? n + 1 : 1;
                yield return new KeyValuePair<string, GameObject>(n == 1 ? path : path + "#" + n, go);
            }
        }

        public static GameObject Find(string path)
        {
            return ActiveObjects().FirstOrDefault(p => p.Key == path).Value
                ?? AllObjects().FirstOrDefault(go => PathOf(go) == path);
        }

        public static IEnumerable<string> Scenes()
        {
            for (int i = 0; i < SceneManager.sceneCount; i++) yield return SceneManager.GetSceneAt(i).name;
        }

        /// <summary>The button, toggle or slider of the object that a user can use, if any.</summary>
        private static Selectable ControlOf(GameObject go)
        {
            var control = go.GetComponents<Selectable>().FirstOrDefault(c => c is Button || c is Toggle || c is Slider);
            return control != null && control.enabled && control.IsInteractable() ? control : null;
        }

        private static Text TextOf(GameObject go)
        {
            var text = go.GetComponents<Text>().FirstOrDefault();
            return text != null && text.enabled && !string.IsNullOrEmpty(text.text) ? text : null;
        }

        /// <summary>The buttons, toggles and sliders a user can use, by path.</summary>
        private static IEnumerable<KeyValuePair<string, Selectable>> Controls()
        {
            return ActiveObjects()
                .Select(p => new KeyValuePair<string, Selectable>(p.Key, ControlOf(p.Value)))
                .Where(p => p.Value != null);
        }

        public static IEnumerable<string> Buttons() { return Controls().Select(p => p.Key); }

        public static IEnumerable<string> Texts()
        {
            return ActiveObjects()
                .Select(p => new KeyValuePair<string, Text>(p.Key, TextOf(p.Value)))
                .Where(p => p.Value != null)
                .Select(p => p.Key + ": " + p.Value.text);
        }

        /// <summary>Carries out one command line; false when the user quits.</summary>
        public bool Execute(string line)
        {
            // Commands joined by ';' follow one another without the idle wait, as input timed to the game
            // (a tap on a note) needs; the wait comes after the last.
            var steps = line.Split(';');
            if (steps.Length > 1)
            {
                chained = true;
                try { foreach (var step in steps.Take(steps.Length - 1)) Execute(step); }
                finally { chained = false; }
                return Execute(steps[steps.Length - 1]);
            }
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
                    // A slider shows its value, as texts show theirs.
                    foreach (var b in Controls()) output.WriteLine(b.Value is Slider ? b.Key + ": " + ((Slider)b.Value).value.ToString(CultureInfo.InvariantCulture) : b.Key);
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
                case "drag":
                    var path = parts.Length > 1 ? parts[1] : "";
                    var target = Find(path);
                    if (target == null) { output.WriteLine("no such object: " + path); break; }
                    if (parts[0] == "click") PointerInput.Click(target);
                    else if (parts[0] == "tap") { PointerInput.PointerDown(target); EngineHost.Step(); PointerInput.PointerUp(target); }
                    else if (parts[0] == "drag") Drag(target, parts.Length > 2 ? parts[2] : "");
                    else Type(target, parts.Length > 2 ? parts[2] : "");
                    if (!chained) WaitIdle();
                    break;
                default:
                    output.WriteLine("commands: scenes, buttons, click PATH, tap PATH, type PATH TEXT, drag PATH DX DY, texts, wait SECONDS, quit; several joined by ; run without the idle wait between");
                    break;
            }
            return true;
        }

        /// <summary>
        /// Presses the object (a slider where its value stands, as a user takes its handle), moves the pointer by DX, DY
        /// screen pixels over a few frames and releases it there.
        /// </summary>
        private void Drag(GameObject target, string by)
        {
            var d = by.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(v => float.Parse(v, CultureInfo.InvariantCulture)).ToArray();
            if (d.Length != 2) { output.WriteLine("drag PATH DX DY"); return; }
            var from = PointerInput.ScreenPosition(target);
            var slider = target.GetComponents<Slider>().FirstOrDefault();
            if (slider != null)
            {
                var rect = ((RectTransform)target.transform).rect;
                int axis = slider.direction <= Slider.Direction.RightToLeft ? 0 : 1;
                var at = rect.center;
                at[axis] = rect.min[axis] + rect.size[axis] * (slider.direction == Slider.Direction.RightToLeft || slider.direction == Slider.Direction.TopToBottom ? 1f - slider.normalizedValue : slider.normalizedValue);
                from = target.transform.TransformPoint(at);
            }
            const int Moves = 5;
            PointerInput.PointerDown(target, from);
            for (int i = 1; i <= Moves; i++)
            {
                EngineHost.Step();
                PointerInput.PointerMove(target, from + new Vector2(d[0], d[1]) * i / Moves);
            }
            EngineHost.Step();
            PointerInput.PointerUp(target, from + new Vector2(d[0], d[1]));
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
