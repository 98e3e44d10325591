using System;
using System.IO;
using System.Linq;
using Controllers;
using Game;
using UnityEngine;

namespace Tests.Editors
{
    /// <summary>
    /// The main scene's managers and the controllers a test asks for, with their views built as the
    /// scene holds them, over a data folder of its own.
    /// </summary>
    sealed class EditorScene : IDisposable
    {
        public readonly string dir = Path.Combine(Path.GetTempPath(), "editors-" + Guid.NewGuid().ToString("N"));
        public readonly GameObject root = new GameObject("Game");
        public readonly GameObject sceneRoot = new GameObject("MainScene");
        public readonly MainManager main;
        public readonly MainSceneCtrl scene;
        public readonly UI.UIDialog dialog;
        public readonly UI.Main mainUI;

        readonly Xunit.Abstractions.ITestOutputHelper _out;

        /// <param name="server">the game server the scene's networking talks to; none when null</param>
        /// <param name="shipped">whether the streaming assets are the game's shipped ones</param>
        public EditorScene(Xunit.Abstractions.ITestOutputHelper output = null, string server = null, bool shipped = false)
        {
            _out = output;
            Application.logMessageReceived += log;
            // the test's thread is the scene's main thread: async handlers come back through the loop
            HostLoop.install();
            Application.persistentDataPath = Path.Combine(dir, "persistent");
            Application.streamingAssetsPath = shipped ? Path.Combine(AppContext.BaseDirectory, "StreamingAssets") : Path.Combine(dir, "StreamingAssets");
            Directory.CreateDirectory(Application.persistentDataPath);
            root.SetActive(false);
            sceneRoot.SetActive(false);
            root.AddComponent<DatabaseManager>();
            root.AddComponent<CacheManager>();
            root.AddComponent<LangManager>();
            root.AddComponent<EventManager>();
            root.AddComponent<AnimationManager>();
            root.AddComponent<ConfigManager>();
            root.AddComponent<DeckManager>();
            root.AddComponent<Game.PVE.PVEManager>();
            if (server != null)
            {
                root.AddComponent<GameManager>();
                Views.set(root.AddComponent<NetworkingManager>(), "_accountServerBaseUri", server);
            }
            root.AddComponent<BJSYGameCore.THHResourceManager>();
            var card = root.AddComponent<CardManager>();
            main = root.AddComponent<MainManager>();
            card.game = main;
            var editor = root.AddComponent<EditorManager>();
            editor.game = main;
            Views.set(main, "_editor", editor);
            Views.set(root.GetComponent<CacheManager>(), "main", main);
            var ui = root.AddComponent<UIManager>();
            // the UI is a root of its own, woken after the managers
            dialog = Views.build<UI.UIDialog>(sceneRoot.transform);
            Views.set(ui, "_dialog", dialog);
            mainUI = Views.build<UI.Main>(sceneRoot.transform);
            Views.set(ui, "_main", mainUI);
            // the managers' references to the main manager, as the scene sets them
            foreach (var manager in root.GetComponents<BJSYGameCore.Manager>())
                if (manager.GetType().GetField("_game", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic) != null)
                    Views.set(manager, "_game", main);
            scene = sceneRoot.AddComponent<MainSceneCtrl>();
            Views.set(scene, "_game", main);
            Views.fill(scene, "_waitingBlocker", "_cardPopup", "_singleSelectCardPoolDialogObj", "_singleSelectCardPoolDialogTitle", "_singleSelectCardPoolDialog",
                "_singleSelectCardPoolCancelButton", "_multiSelectCardPoolDialogObj", "_multiSelectCardPoolDialogTitle", "_multiSelectCardPoolDialog",
                "_multiSelectCardPoolConfirmButton", "_multiSelectCardPoolCancelButton");
        }

        /// <summary>
        /// A controller of the scene with its views, held by the scene in field (if given);
        /// activate() wakes them.
        /// </summary>
        public T add<T>(string field = null) where T : Component
        {
            var ctrl = Views.build<T>(sceneRoot.transform);
            if (field != null)
                Views.set(scene, field, ctrl);
            return ctrl;
        }

        public void activate()
        {
            root.SetActive(true);
            sceneRoot.SetActive(true);
        }

        /// <summary>
        /// Runs frames until the condition holds; fails after the timeout.
        /// </summary>
        public static void waitUntil(Func<bool> condition, float seconds = 20, [System.Runtime.CompilerServices.CallerLineNumber] int line = 0)
        {
            if (!HostLoop.runUntil(condition, seconds))
                throw new TimeoutException("the scene did not get there, line " + line);
        }

        /// <summary>
        /// Runs frames until the task is done, as the scene's loop runs the work it awaits.
        /// </summary>
        public static T wait<T>(System.Threading.Tasks.Task<T> task, float seconds = 20, [System.Runtime.CompilerServices.CallerLineNumber] int line = 0)
        {
            wait((System.Threading.Tasks.Task)task, seconds, line);
            return task.GetAwaiter().GetResult();
        }

        public static void wait(System.Threading.Tasks.Task task, float seconds = 20, [System.Runtime.CompilerServices.CallerLineNumber] int line = 0)
        {
            waitUntil(() => task.IsCompleted, seconds, line);
            task.GetAwaiter().GetResult();
        }

        /// <summary>
        /// Answers the dialog's question with yes, as its button does.
        /// </summary>
        public void answerYes()
        {
            waitUntil(() => dialog.isDisplaying);
            Views.get<UnityEngine.UI.Button>(dialog, "_yesButton").onClick.Invoke();
        }

        /// <summary>
        /// Errors the scene logs go to the test's output, with their first frames in the game.
        /// </summary>
        void log(string message, string stack, LogType type)
        {
            if (_out != null && (type == LogType.Exception || type == LogType.Error))
                _out.WriteLine($"{type}: {message.Split('\n')[0]} " + string.Join(" | ", (message + stack).Split('\n')
                    .Where(l => l.Contains("001_Game")).Take(4).Select(l => l.Trim())));
        }

        public void Dispose()
        {
            // what the scene still has under way ends before it goes
            HostLoop.runFrames(10);
            Application.logMessageReceived -= log;
            Lan.close();
            UnityEngine.Object.DestroyImmediate(sceneRoot);
            UnityEngine.Object.DestroyImmediate(root);
            try { Directory.Delete(dir, true); } catch (IOException) { }
        }
    }
}
