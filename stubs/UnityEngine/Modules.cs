// Plain stand-in for Unity's UI, scene, networking and ads modules. The ads part is not an ad
// network: a video "plays" by printing a line and reports the stand-in's result.
using System;
using System.Collections.Generic;
using System.Net.Http;

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text;
    }

    public class Image : Component
    {
        public Sprite sprite;
    }

    public class Dropdown : Component
    {
        public int value;
        /// <summary>What the scene wired to a change of value.</summary>
        public Action onValueChanged;
    }

    public class Button : Component
    {
        /// <summary>What the scene wired to a tap.</summary>
        public Action onClick;
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>Host: the builder of each build index.</summary>
        public static readonly Dictionary<int, Action> builders = new Dictionary<int, Action>();
        static int? pending;

        /// <summary>Loads at the end of the frame.</summary>
        public static void LoadScene(int sceneBuildIndex)
        {
            pending = sceneBuildIndex;
        }

        internal static void Apply()
        {
            if (pending is int n)
            {
                pending = null;
                Engine.Load(n);
            }
        }
    }
}

namespace UnityEngine.Networking
{
    /// <summary>A real HTTP GET, done when made; text is the body, empty on failure.</summary>
    public class WWW
    {
        static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        public string text = string.Empty;
        public string error;

        public WWW(string url)
        {
            try
            {
                text = http.GetStringAsync(url).GetAwaiter().GetResult();
            }
            catch (Exception e)
            {
                error = e.Message;
            }
        }
    }
}

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        /// <summary>What a video reports: Finished unless a test sets another.</summary>
        public static ShowResult result = ShowResult.Finished;
        /// <summary>The frame of the first Initialize; null at a launch, which the host may begin again.</summary>
        public static long? initializedAt;
        /// <summary>Initialization finishes in the background, here on the next frame.</summary>
        public static bool isInitialized => initializedAt < Engine.frame;

        public static void Initialize(string gameId, bool testMode)
        {
            initializedAt ??= Engine.frame;
        }

        public static void Show()
        {
            Console.WriteLine("ad: interstitial played");
        }

        public static void Show(string placementId, ShowOptions options)
        {
            Console.WriteLine("ad: " + placementId + " " + result);
            options.resultCallback(result);
        }
    }
}
