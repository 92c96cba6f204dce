using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using Beldera.Persist;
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
                case "set": Set(w[1], string.Join(" ", w.Skip(2))); break;
                case "key":
                    Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), w[1], true));
                    Engine.Step(1);
                    Input.ReleaseKey((KeyCode)Enum.Parse(typeof(KeyCode), w[1], true));
                    break;
                case "texts": foreach (var t in Texts()) Console.WriteLine(t); break;
                case "scene": Console.WriteLine("scene: " + SceneManager.GetActiveScene().name); break;
                case "focus": Engine.SendApplicationMessage("OnApplicationFocus", w.Length < 2 || w[1] != "off"); break;
                case "pause": Engine.SendApplicationMessage("OnApplicationPause", w.Length < 2 || w[1] != "off"); break;
                case "quit": Quit(); break;
                default: Console.WriteLine("? commands: wait <s>, click <path>, swipe <gesture digits>, set <path> <value>, tap <x> <y>, key <name>, texts, scene, focus on|off, pause on|off, quit"); break;
            }
        }

        /// <summary>Invokes the Button at the object path, as a finger on it would.</summary>
        public static void Click(string path)
        {
            if (GameObject.Find("PermanentContainer/LevelLoader/black") != null) throw new InvalidOperationException("the loader's black overlay is up: the click does not reach " + path);
            var go = GameObject.Find(path);
            var button = go == null ? null : go.GetComponent<Button>();
            if (button == null || !button.interactable) throw new InvalidOperationException("no active button at " + path);
            button.onClick.Invoke();
            Engine.Step(1);
        }

        /// <summary>Sets the slider, dropdown or text field at the object path, as dragging, choosing or typing would, and prints what it shows.</summary>
        public static void Set(string path, string value)
        {
            var go = GameObject.Find(path);
            var slider = go == null ? null : go.GetComponent<Slider>();
            var dropdown = go == null ? null : go.GetComponent<TMPro.TMP_Dropdown>();
            var field = go == null ? null : go.GetComponent<TMPro.TMP_InputField>();
            if (slider != null) slider.value = F(value);
            else if (dropdown != null) dropdown.value = int.Parse(value);
            else if (field != null) { field.text = value; field.onEndEdit.Invoke(value); }
            else throw new InvalidOperationException("no slider, dropdown or text field at " + path);
            Engine.Step(1);
            Console.WriteLine(go.name + ": " + (slider != null ? slider.value.ToString(CultureInfo.InvariantCulture) : dropdown != null ? dropdown.value.ToString() : field.text));
        }

        public static bool Ended;

        /// <summary>Quits as the device does: the quit message, then the frames until the save it starts is written.</summary>
        public static void Quit()
        {
            bool saved = !PersistData.Exists;
            if (!saved) PersistData.Instance.OnDataReadyToSave += (data, version) => saved = true;
            Engine.SendApplicationMessage("OnApplicationQuit");
            for (var until = DateTime.UtcNow.AddSeconds(10); !saved && !Engine.QuitRequested && DateTime.UtcNow < until; Thread.Sleep(1)) Engine.Step(1);
            Ended = true;
        }

        /// <summary>A finger down at the screen point, held there for a few frames, and up.</summary>
        public static void Tap(Vector3 position)
        {
            Input.SetMouse(position, true);
            Engine.Step(5);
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
