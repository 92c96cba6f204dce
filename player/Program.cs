using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Player
{
    /// <summary>
    /// Starts the game: points PlayerPrefs at a data folder, registers the scenes, loads the boot scene, steps frames
    /// and reads typed commands for the input devices from standard input.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length > 0 && args[0] == "debug-server") return DebugServer.TesterServer.Run(args);
            Scenes.TesterTool = args.Contains("--tester");
            int r = Array.IndexOf(args, "--remote-version");
            if (r >= 0 && r + 1 < args.Length) Scenes.RemoteVersion = int.Parse(args[r + 1]);
            int i = Array.IndexOf(args, "--data");
            string data = i >= 0 && i + 1 < args.Length ? args[i + 1] : Path.Combine(Directory.GetCurrentDirectory(), "player-data");
            // --server DIR keeps the game server's data between runs (by default beside the data folder); --device ID is the device's id.
            int server = Array.IndexOf(args, "--server");
            PlayFab.PlayFabServer.KeepIn(server >= 0 && server + 1 < args.Length ? args[server + 1] : data.TrimEnd('/', '\\') + "-server");
            int device = Array.IndexOf(args, "--device");
            if (device >= 0 && device + 1 < args.Length) SystemInfo.deviceUniqueIdentifier = args[device + 1];
            // --facebook USER: that Facebook user is signed in on the device (the Facebook app's session).
            int facebook = Array.IndexOf(args, "--facebook");
            if (facebook >= 0 && facebook + 1 < args.Length) Facebook.Unity.FB.SignInForTest(args[facebook + 1]);
            // --coupon CODE=ITEM (repeatable) puts a code in the coupon catalogue of the game server.
            for (int c = 0; c + 1 < args.Length; c++)
            {
                var coupon = args[c + 1].Split('=');
                if (args[c] == "--coupon") PlayFab.PlayFabServer.AddCoupon(coupon[0], coupon.Last(), coupon.Last());
            }
            Start(data);
            Console.WriteLine("scene: " + SceneManager.GetActiveScene().name);
            string line;
            while (!Engine.QuitRequested && !Commands.Ended && (line = Console.ReadLine()) != null)
            {
                var words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0) continue;
                try { Commands.Run(words); }
                catch (Exception e) { Console.WriteLine("! " + e.Message); }
            }
            if (!Engine.QuitRequested && !Commands.Ended) Commands.Quit();
            return 0;
        }

        /// <summary>A start of the game with its data in the given folder; runs until the first scene after boot is there.</summary>
        public static void Start(string dataFolder)
        {
            Engine.Reset();
            Application.persistentDataPath = dataFolder;
            PlayerPrefs.Reload();
            Scenes.RegisterAll();
            SceneManager.activeSceneChanged += (from, to) => Console.WriteLine("scene: " + from.name + " -> " + to.name);
            SceneManager.LoadNow(Scenes.Boot);
            Engine.Step(1);
        }
    }
}
