using System;
using System.IO;
using System.Threading;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// Starts the game as Unity would: the shipped streaming assets (unless UNITY_STREAMING_ASSETS_PATH
    /// names others), the main scene, then frames at 60 per second until Application.Quit (the menu's
    /// quit button, or Ctrl+C as closing the window).
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("UNITY_STREAMING_ASSETS_PATH")))
                Application.streamingAssetsPath = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
            HostLoop.install();
            var loop = SynchronizationContext.Current;
            Console.CancelKeyPress += (sender, e) =>
            {
                e.Cancel = true;
                loop.Post(_ => Application.Quit(), null);
            };
            HostLoop.paced = true;
            MainScene.build();
            while (!HostLoop.quitRequested)
                HostLoop.runFrame();
        }
    }
}
