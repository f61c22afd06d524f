using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Parse;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// Does the engine's part for one run: builds the scene, runs frames and turns typed commands
    /// into input.
    /// </summary>
    public sealed class Session
    {
        public Session(string dataPath, bool example = false)
        {
            GameScene.Build(dataPath, example);
        }

        public void Frames(int count)
        {
            for (var i = 0; i < count && !EngineHost.QuitRequested; i++)
            {
                EngineHost.Frame();
            }
        }

        public void Wait(float seconds)
        {
            Frames(Mathf.CeilToInt(seconds * Application.targetFrameRate));
        }

        /// <summary>Runs one command line; unknown commands are reported.</summary>
        public void Execute(string line)
        {
            var parts = line.Trim().Split(new[] { ' ' }, 2);
            var argument = parts.Length > 1 ? parts[1].Trim() : string.Empty;
            var numbers = argument.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            switch (parts[0])
            {
                case "":
                    break;
                case "wait":
                    Wait(Number(numbers, 0));
                    break;
                case "frames":
                    Frames((int)Number(numbers, 0));
                    break;
                case "click":
                    if (!Click(argument)) Console.WriteLine("No clickable object named " + argument);
                    break;
                case "swipe":
                    Swipe(new Vector2(Number(numbers, 0), Number(numbers, 1)), new Vector2(Number(numbers, 2), Number(numbers, 3)));
                    break;
                case "key":
                    EngineHost.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), argument, true));
                    Frames(2);
                    break;
                case "accel":
                    EngineHost.Acceleration = new Vector3(Number(numbers, 0), Number(numbers, 1), Number(numbers, 2));
                    break;
                case "net":
                    InternetReachabilityVerifier.Instance.status = argument == "off"
                        ? InternetReachabilityVerifier.Status.Offline
                        : InternetReachabilityVerifier.Status.NetVerified;
                    break;
                case "push":
                    ParsePush.Receive(argument);
                    Frames(1);
                    break;
                case "show":
                    Console.Write(Show());
                    break;
                case "quit":
                    Application.Quit();
                    break;
                default:
                    Console.WriteLine("Unknown command: " + parts[0]);
                    break;
            }
        }

        private static float Number(string[] numbers, int index)
        {
            return float.Parse(numbers[index], CultureInfo.InvariantCulture);
        }

        private static string CleanName(GameObject go)
        {
            return go.name.Replace("(Clone)", string.Empty);
        }

        private static UIPanel OwningPanel(GameObject go)
        {
            for (var t = go.transform; t != null; t = t.parent)
            {
                var panel = t.GetComponent<UIPanel>();
                if (panel != null) return panel;
            }
            return null;
        }

        private static int PanelDepth(GameObject go)
        {
            var panel = OwningPanel(go);
            return panel != null ? panel.depth : int.MinValue;
        }

        /// <summary>NGUI sends clicks only to objects whose collider, if they have one, is on.</summary>
        private static bool IsClickable(GameObject go)
        {
            var collider = go.GetComponent<Collider>();
            if (collider != null && !collider.enabled) return false;
            var listener = go.GetComponent<GUIEventListener>();
            return go.GetComponent<UIButton>() != null || go.GetComponent<UIToggle>() != null
                   || (listener != null && !string.IsNullOrEmpty(listener.OnClickMethodName));
        }

        /// <summary>Sends OnClick to the topmost active object of that name, then runs a frame.</summary>
        public bool Click(string name)
        {
            var target = EngineHost.SceneObjects
                .Where(go => go.activeInHierarchy && CleanName(go) == name && IsClickable(go))
                .OrderByDescending(go => PanelDepth(go))
                .FirstOrDefault();
            if (target == null) return false;
            try
            {
                target.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
            }
            catch (Exception exception)
            {
                Debug.LogException(exception);
            }
            Frames(1);
            return true;
        }

        /// <summary>One finger from a to b: Began, Moved and Ended on three frames.</summary>
        public void Swipe(Vector2 from, Vector2 to)
        {
            EngineHost.QueueTouches(new Touch { fingerId = 0, position = from, phase = TouchPhase.Began });
            EngineHost.QueueTouches(new Touch { fingerId = 0, position = to, phase = TouchPhase.Moved });
            EngineHost.QueueTouches(new Touch { fingerId = 0, position = to, phase = TouchPhase.Ended });
            Frames(3);
        }

        /// <summary>The active panels, topmost first, with their labels and clickable objects; then the world.</summary>
        public static string Show()
        {
            var text = new StringBuilder();
            var panels = EngineHost.SceneObjects
                .Where(go => go.activeInHierarchy && go.GetComponent<UIPanel>() != null)
                .Select(go => go.GetComponent<UIPanel>())
                .OrderByDescending(panel => panel.depth)
                .ToList();
            text.AppendLine("== Screen ==");
            foreach (var panel in panels)
            {
                var lines = new List<string>();
                Describe(panel.transform, panel, lines);
                if (lines.Count == 0) continue;
                text.AppendLine(string.Format("[{0}] depth {1}", CleanName(panel.gameObject), panel.depth));
                foreach (var line in lines) text.AppendLine("  " + line);
            }
            foreach (var hud in EngineHost.SceneObjects.Select(go => go.GetComponent<HUDText>()).Where(hud => hud != null))
            {
                foreach (var entry in hud.texts) text.AppendLine("  hud " + entry);
            }
            text.AppendLine("== World ==");
            foreach (var root in EngineHost.SceneObjects.Where(go => go.transform.parent == null && go.activeInHierarchy))
            {
                if (!root.GetComponentsInChildren<SpriteRenderer>().Any(sprite => sprite.enabled)) continue;
                var position = root.transform.position;
                text.AppendLine(string.Format(CultureInfo.InvariantCulture, "{0} ({1:0.00}, {2:0.00})", CleanName(root), position.x, position.y));
            }
            return text.ToString();
        }

        private static void Describe(Transform transform, UIPanel panel, List<string> lines)
        {
            var go = transform.gameObject;
            if (!go.activeInHierarchy) return;
            var label = go.GetComponent<UILabel>();
            var tween = go.GetComponent<TweenColor>();
            if (label != null && label.enabled && !string.IsNullOrEmpty(label.text))
                lines.Add(string.Format("label {0}: {1}{2}", CleanName(go), label.text, tween != null && tween.enabled ? " (blinking)" : string.Empty));
            var toggle = go.GetComponent<UIToggle>();
            var button = go.GetComponent<UIButton>();
            if (toggle != null)
                lines.Add(string.Format("toggle {0} [{1}]", CleanName(go), toggle.value ? "on" : "off"));
            else if (IsClickable(go) || button != null)
                lines.Add(string.Format("button {0}{1}", CleanName(go), IsClickable(go) ? string.Empty : " (disabled)"));
            for (var i = 0; i < transform.childCount; i++)
            {
                var child = transform.GetChild(i);
                if (child.GetComponent<UIPanel>() != null && child.GetComponent<UIPanel>() != panel) continue;
                Describe(child, panel, lines);
            }
        }
    }
}
