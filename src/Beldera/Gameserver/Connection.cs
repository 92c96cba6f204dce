/*
 * Singleton kept across scene loads. It polls network reachability on a fixed unscaled period and
 * opens the login window on Start when asked to. It also loads web images into UI Images, caching
 * one sprite per URL. Downloads start only while the status is Connected, but a sprite that is
 * already cached is shown even when offline.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Beldera.Gameserver
{
    // Follows whether the device is online, starts the sign-in when the game starts, and loads pictures from the web
    // into UI images while online (cached by URL).
    public class Connection : Singleton<Connection, DontDestroyOnLoad>
    {
        public Status status;
        public bool signInOnStart = true;
        /// <summary>
        /// Period in seconds between reachability checks.
        /// </summary>
        public float checkPeriod = 1f;

        readonly Dictionary<string, Sprite> images = new Dictionary<string, Sprite>();
        float sinceCheck;

        void Awake()
        {
            CheckStatus();
        }

        void Start()
        {
            if (signInOnStart && LoginWindowManager.loginInstance != null)
                LoginWindowManager.loginInstance.ShowLogin(null, null);
        }

        void Update()
        {
            // Unscaled time, so the polling goes on while the game's time scale is zero.
            sinceCheck += Time.unscaledDeltaTime;
            if (sinceCheck >= checkPeriod)
            {
                sinceCheck = 0;
                CheckStatus();
            }
        }

        void CheckStatus()
        {
            // Reachability only reflects whether any network is available, not whether the game
            // server answers.
            status = Application.internetReachability == NetworkReachability.NotReachable ? Status.Disconnected : Status.Connected;
        }

        public void LoadImage(string url, Image image)
        {
            Sprite sprite;
            // A cached URL is shown at once; an uncached URL while offline leaves the image
            // unchanged.
            if (images.TryGetValue(url, out sprite))
                Show(image, sprite);
            else if (status == Status.Connected)
                StartCoroutine(Download(url, image));
        }

        IEnumerator Download(string url, Image image)
        {
            var www = new WWW(url);
            yield return www;
            if (!string.IsNullOrEmpty(www.error))
            {
                PridaVia.CLogger.LogWarningFormat("#gameserver# image {0} not loaded: {1}", url, www.error);
                yield break;
            }
            Sprite sprite;
            // A second download of the same URL may finish after the first one; the first sprite
            // is kept and shared.
            if (!images.TryGetValue(url, out sprite))
            {
                var texture = www.texture;
                sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                images[url] = sprite;
            }
            // The target Image may have been destroyed while the download ran.
            if (image != null)
                Show(image, sprite);
        }

        static void Show(Image image, Sprite sprite)
        {
            image.sprite = sprite;
            // Resets the tint so the loaded picture shows in its own colours.
            image.color = Color.white;
        }
    }
}
