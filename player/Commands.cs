using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Player
{
    /// <summary>The typed commands: what a player's finger, keys and eyes do.</summary>
    public static class Commands
    {
        static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

        public static void Run(string[] w)
        {
            switch (w[0])
            {
                case "wait": Engine.Run(w.Length > 1 ? F(w[1]) : 1f); break;
                case "click": Click(string.Join(" ", w.Skip(1))); break;
                case "tap": Tap(new Vector3(F(w[1]), F(w[2]), 0f)); break;
                case "swipe": Swipe.Run(w[1]); break;
                case "key":
                    Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), w[1], true));
                    Engine.Step(1);
                    Input.ReleaseKey((KeyCode)Enum.Parse(typeof(KeyCode), w[1], true));
                    break;
                case "texts": foreach (var t in Texts()) Console.WriteLine(t); break;
                case "scene": Console.WriteLine("scene: " + SceneManager.GetActiveScene().name); break;
                case "focus": Engine.SendApplicationMessage("OnApplicationFocus", w.Length < 2 || w[1] != "off"); break;
                case "pause": Engine.SendApplicationMessage("OnApplicationPause", w.Length < 2 || w[1] != "off"); break;
                case "quit": Application.Quit(); break;
                default: Console.WriteLine("? commands: wait <s>, click <path>, swipe <gesture digits>, tap <x> <y>, key <name>, texts, scene, focus on|off, pause on|off, quit"); break;
            }
        }

        /// <summary>Invokes the Button at the object path, as a finger on it would.</summary>
        public static void Click(string path)
        {
            var go = GameObject.Find(path);
            var button = go == null ? null : go.GetComponent<Button>();
            if (button == null || !button.interactable) throw new InvalidOperationException("no active button at " + path);
            button.onClick.Invoke();
            Engine.Step(1);
        }

        public static void Tap(Vector3 position)
        {
            Input.SetMouse(position, true);
            Engine.Step(1);
            Input.SetMouse(position, false);
            Engine.Step(1);
        }

        /// <summary>The texts a player sees: every active TMP and UI text, with its object's name.</summary>
        public static string[] Texts()
        {
            return UnityEngine.Object.FindObjectsOfType<TMPro.TMP_Text>().Where(t => !string.IsNullOrEmpty(t.text)).Select(t => t.name + ": " + t.text)
                .Concat(UnityEngine.Object.FindObjectsOfType<Text>().Where(t => !string.IsNullOrEmpty(t.text)).Select(t => t.name + ": " + t.text)).ToArray();
        }
    }
}
