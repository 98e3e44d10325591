using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Example;
using Game;
using StandInServer;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Tests.Start
{
    /// <summary>
    /// The main scene as example/ builds it, over the shipped streaming assets, a fresh persistent
    /// folder and the stand-in server, started once for the tests of the "Start" collection. Each
    /// test begins at the main menu (begin) and is driven as a user drives the game: clicks on the
    /// scene's views and text typed into them.
    /// </summary>
    public sealed class StartScene : IDisposable
    {
        const BindingFlags ALL = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        public readonly GameServer server = new GameServer(new ServerOptions());
        public readonly string dir = Path.Combine(Path.GetTempPath(), "start-" + Guid.NewGuid().ToString("N"));
        public readonly MainManager main;
        public readonly UI.Main ui;
        public readonly UI.UIDialog dialog;
        readonly List<string> _errors = new List<string>();
        readonly string _oldPersistent = Application.persistentDataPath, _oldStreaming = Application.streamingAssetsPath;

        public StartScene()
        {
            Application.persistentDataPath = Path.Combine(dir, "persistent");
            Directory.CreateDirectory(Application.persistentDataPath);
            Application.streamingAssetsPath = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
            HostLoop.install();
            // what earlier tests' scenes left queued on the loop runs first
            HostLoop.runFrame();
            Application.logMessageReceived += onLog;
            server.StartAsync().GetAwaiter().GetResult();
            main = MainScene.build(server.BaseUri);
            ui = main.ui.getObject<UI.Main>();
            dialog = get<UI.UIDialog>(main.ui, "_dialog");
            waitUntil(() => ui.MainMenu.isDisplaying && dialog.isDisplaying, 60);
        }

        public void Dispose()
        {
            Application.logMessageReceived -= onLog;
            Lan.close();
            foreach (var root in SceneManager.GetActiveScene().GetRootGameObjects())
                UnityEngine.Object.DestroyImmediate(root);
            server.Dispose();
            Application.persistentDataPath = _oldPersistent;
            Application.streamingAssetsPath = _oldStreaming;
            try { Directory.Delete(dir, true); } catch (IOException) { }
        }

        void onLog(string message, string stackTrace, LogType type)
        {
            // Steam is never running here: the game reports it and offers a restart through Steam.
            if ((type == LogType.Error || type == LogType.Exception || type == LogType.Assert) && !message.StartsWith("[Steamworks.NET] SteamAPI_Init() failed"))
                _errors.Add(message + "\n" + stackTrace);
        }

        /// <summary>
        /// A test's start: the main menu shown and no error logged before.
        /// </summary>
        public void begin()
        {
            if (dialog.isDisplaying)
                click(new[] { "_confirmButton", "_noButton" }.Select(b => get<Button>(dialog, b)).FirstOrDefault(b => b.isActiveAndEnabled) ?? get<List<Button>>(dialog, "_optionButtons").Last(b => b.isActiveAndEnabled));
            if (!HostLoop.runUntil(() => ui.MainMenu.isDisplaying, 5))
            {
                // a test that failed left another screen: the scene's panels as they start, the menu shown
                var scene = UnityEngine.Object.FindObjectOfType<Controllers.MainSceneCtrl>();
                typeof(Controllers.MainSceneCtrl).GetMethod("Start", ALL).Invoke(scene, null);
                ui.display(ui.MainMenu);
                scene.menu.display();
            }
            _errors.Clear();
        }

        /// <summary>
        /// No error was logged since the test began.
        /// </summary>
        public void noErrors()
        {
            HostLoop.runFrames(2);
            Assert.True(_errors.Count == 0, string.Join("\n", _errors));
        }

        /// <summary>
        /// A member of the view, public or not (the scene's references, read as the inspector shows them).
        /// </summary>
        public static T get<T>(object target, string member)
        {
            for (var t = target.GetType(); t != null; t = t.BaseType)
            {
                if (t.GetField(member, ALL | BindingFlags.DeclaredOnly) is FieldInfo field)
                    return (T)field.GetValue(target);
                if (t.GetProperty(member, ALL | BindingFlags.DeclaredOnly) is PropertyInfo property)
                    return (T)property.GetValue(target);
            }
            throw new MissingMemberException(target.GetType().Name, member);
        }

        /// <summary>
        /// Clicks the view's button (a field holding a Button, or a view holding one).
        /// </summary>
        public static void click(Component view, string button)
        {
            var value = get<object>(view, button);
            click(value as Button ?? ((Component)value).GetComponentInChildren<Button>());
        }

        public static void click(Component target)
        {
            Assert.True(target.gameObject.activeInHierarchy, target.name + " is not shown");
            var data = new PointerEventData(EventSystem.current);
            if (target is IPointerClickHandler handler)
                handler.OnPointerClick(data);
            else
                foreach (var h in target.GetComponents<IPointerClickHandler>())
                    h.OnPointerClick(data);
        }

        /// <summary>
        /// Types text into an input field and leaves it, as a user does.
        /// </summary>
        public static void type(InputField field, string text)
        {
            Assert.True(field.isActiveAndEnabled, field.name + " is not shown");
            // the event system sends a click's select and the click elsewhere's deselect to each handler on the field's object
            var data = new PointerEventData(EventSystem.current);
            foreach (var handler in field.GetComponents<ISelectHandler>())
                handler.OnSelect(data);
            field.text = text;
            foreach (var handler in field.GetComponents<IDeselectHandler>())
                handler.OnDeselect(data);
        }

        public static void type(Component view, string field, string text)
        {
            type(get<InputField>(view, field), text);
        }

        /// <summary>
        /// Runs frames until the condition holds; fails after the timeout.
        /// </summary>
        public static void waitUntil(Func<bool> condition, float seconds = 20, [CallerLineNumber] int line = 0, [CallerFilePath] string file = "")
        {
            if (!HostLoop.runUntil(condition, seconds))
                throw new TimeoutException($"the scene did not get there, {Path.GetFileName(file)} line {line}");
        }

        /// <summary>
        /// No one logged in: whoever is logs out with the player info's button.
        /// </summary>
        public void logOut()
        {
            var info = get<UI.PlayerInfoPanel>(ui.MainMenu, "_playerInfoPanel");
            // The menu asks the server for the account's Steam state as it logs in: that answer comes first.
            waitUntil(() => get<UnityEngine.UI.Text>(ui.MainMenu, "_playerEditSteamStateText").text != main.lang._("获取中..."));
            if (main.network.logic.Logined)
                click(info.logoutButton);
            waitUntil(() => !main.network.logic.Logined && info.loginButton.gameObject.activeSelf);
        }

        /// <summary>
        /// From the login panel shown: a new account registered on its register panel, then logged in with.
        /// </summary>
        public void registerAndLogIn(string mail, string name, string password)
        {
            var login = get<UI.LoginPanel>(ui.MainMenu, "_loginPanel");
            var register = get<UI.RegisterPanel>(ui.MainMenu, "_registerPanel");
            waitUntil(() => login.isActiveAndEnabled);
            click(login, "_registerButton");
            waitUntil(() => register.isActiveAndEnabled);
            type(register, "_emailInputField", mail);
            type(register, "_nickNameInputField", name);
            type(register, "_passwordInputField", password);
            type(register, "_repeatPasswordInputField", password);
            click(register, "_registerButton");
            waitUntil(() => login.isActiveAndEnabled);
            type(login, "_usernameInputField", mail);
            type(login, "_passwordInputField", password);
            click(login, "_loginButton");
            waitUntil(() => main.network.logic.Logined && !login.isActiveAndEnabled);
        }

        /// <summary>
        /// Runs frames into the next second of the clock. The game makes one id a second (a card
        /// pool's, the PVE run's pool's): a click that makes one comes in a second of its own.
        /// </summary>
        public static void nextSecond()
        {
            long second = DateTime.Now.Ticks / TimeSpan.TicksPerSecond;
            waitUntil(() => DateTime.Now.Ticks / TimeSpan.TicksPerSecond > second, 2);
        }

        /// <summary>
        /// Runs frames until the task is done, as the scene's loop runs the work it awaits.
        /// </summary>
        public static T wait<T>(Task<T> task, float seconds = 20, [CallerLineNumber] int line = 0, [CallerFilePath] string file = "")
        {
            wait((Task)task, seconds, line, file);
            return task.GetAwaiter().GetResult();
        }

        public static void wait(Task task, float seconds = 20, [CallerLineNumber] int line = 0, [CallerFilePath] string file = "")
        {
            waitUntil(() => task.IsCompleted, seconds, line, file);
            task.GetAwaiter().GetResult();
        }

        /// <summary>
        /// The dialog shown, answered with one of its buttons ("_confirmButton", "_yesButton", "_noButton"); returns its text.
        /// </summary>
        public string answer(string button, [CallerLineNumber] int line = 0, [CallerFilePath] string file = "")
        {
            waitUntil(() => dialog.isDisplaying, 20, line, file);
            string text = get<Text>(dialog, "_contentText").text;
            click(dialog, button);
            return text;
        }

        /// <summary>
        /// The options dialog shown, answered with its option of that index; returns its text.
        /// </summary>
        public string option(int index, [CallerLineNumber] int line = 0, [CallerFilePath] string file = "")
        {
            waitUntil(() => dialog.isDisplaying, 20, line, file);
            string text = get<Text>(dialog, "_contentText").text;
            click(get<List<Button>>(dialog, "_optionButtons")[index]);
            return text;
        }
    }

    [CollectionDefinition("Start")]
    public class StartCollection : ICollectionFixture<StartScene>
    {
    }
}
