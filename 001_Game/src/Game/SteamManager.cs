/*
 * Connects the game to the Steam client through Steamworks.NET, gets Web API auth tickets and
 * defines an exception for platforms where Steam is not valid. initialize must succeed before
 * anything else runs: the static initialized flag gates the warning hook in OnEnable, the
 * per-frame RunCallbacks pump in Update and the Shutdown in OnDestroy. When Steam did not launch
 * the game, initialize shows a localized dialog that can ask Steam to relaunch it and then quits.
 * getAuthTicketForWebApi turns Steam's callback into an awaitable Task and depends on Update
 * pumping callbacks.
 */
using System.Threading.Tasks;
using Steamworks;
using MukioI18n;
using UnityEngine;
using System;
using AOT;
using System.Text;

namespace Game
{
    public class SteamManager : BJSYGameCore.Manager
    {
        public const string clientNormal = "zmcs";
        public const string clientPlaytest = "zmcs-test";

        [SerializeField] uint appIdNormal = 0;
        [SerializeField] uint appIdPlaytest = 0;

        /// <summary>
        /// The id cast to AppId_t and handed to RestartAppIfNecessary when the player picks the
        /// restart option; it reads appIdNormal.
        /// </summary>
        public uint appId { get { return appIdNormal; } }
        /// <summary>
        /// The identity string sent with every GetAuthTicketForWebApi request; it returns
        /// clientNormal.
        /// </summary>
        public static string client { get { return clientNormal; } }

        public static bool disableSteamWorks
        {
            get
            {
                return false;
            }
        }
        
        [TranslateMsg("steam弹窗")]
        public const string STEAM_NOT_STARTED_WITH_STEAM
            = "当前游戏没有通过Steam启动，Steam相关功能将被禁用。";

        protected Steamworks.SteamAPIWarningMessageHook_t SteamAPIWarningMessageHook;

        /// <summary>
        /// Holds the result of the last SteamAPI.Init call, so a failed init leaves it false and
        /// OnEnable, Update and OnDestroy do nothing.
        /// </summary>
        public static bool initialized { get; private set; }
        /// <summary>
        /// Set only after a successful Init, so a failed attempt can call initialize again without
        /// hitting the twice-in-one-session exception.
        /// </summary>
        protected static bool everInitialized = false;
        public static bool isValid { get { return initialized; } }
        
        public void initialize()
        {
            if (disableSteamWorks) return;
            if (everInitialized)
            {
                // This is almost always an error.
                // The most common case where this happens is when SteamManager gets destroyed because of Application.Quit(),
                // and then some Steamworks code in some other OnDestroy gets called afterwards, creating a new SteamManager.
                // You should never call Steamworks functions in OnDestroy.

                throw new System.Exception("Tried to Initialize the SteamAPI twice in one session!");
            }

            // Both version checks only log an error; initialization still goes on to
            // SteamAPI.Init.
            if (!Packsize.Test())
            {
                Debug.LogError("[Steamworks.NET] Packsize Test returned false, the wrong version of Steamworks.NET is being run in this platform.", this);
            }

            if (!DllCheck.Test())
            {
                Debug.LogError("[Steamworks.NET] DllCheck Test returned false, One or more of the Steamworks binaries seems to be the wrong version.", this);
            }

            
                initialized = SteamAPI.Init();
                if (!initialized)
                {
                    Debug.LogError("[Steamworks.NET] SteamAPI_Init() failed. Refer to Valve's documentation or the comment above this line for more information.", this);

                string title = main.lang._("提示");
                string message = main.lang._(STEAM_NOT_STARTED_WITH_STEAM);
                string[] options;
                options = new string[] {
                    main.lang._("重启游戏"),
                    main.lang._("继续游戏"),
                };
                // Option 0 relaunches through Steam; option 1 has no branch, so the game keeps
                // running with initialized false and Steam features off.
                main.ui.dialog.ShowOptions(title, message, options, (index) =>
                {
                    if (index == 0)
                    {
                        try
                        {
                            if (SteamAPI.RestartAppIfNecessary((AppId_t)appId))
                            {
                                Debug.LogError("[Steamworks.NET] Not valid appId, restarting.", this);
                            }
                            return;
                        }
                        catch (System.DllNotFoundException)
                        {
                            Debug.LogError("[Steamworks.NET] Could not find steam dll.", this);
                            return;
                        }
                        finally
                        {
                            // Runs after either return and after a missing DLL, so choosing
                            // restart always quits this process whether or not Steam relaunches
                            // it.
                            Application.Quit();
                        }
                    }
                });
                return;
                }
                else 
                {
                    Debug.Log("[Steamworks.NET] SteamAPI is successfully initialized.", this);
                    everInitialized = true;
                    return;
                }
        }

        /// <summary>
        /// Requests a Steam ticket for the client identity and completes with it as a hex string,
        /// or faults with the EResult when Steam reports failure.
        /// </summary>
        public static async Task<string> getAuthTicketForWebApi()
        {
            var tcs = new TaskCompletionSource<string>();
            Steamworks.Callback<GetTicketForWebApiResponse_t> callback = null;
            // The handler is registered before the request is sent so the response cannot arrive
            // unseen; it only fires while Update runs SteamAPI.RunCallbacks, so the Task stays
            // pending if Steam never initialized.
            callback = Steamworks.Callback<GetTicketForWebApiResponse_t>.Create((data) =>
            {
                if (data.m_eResult != EResult.k_EResultOK)
                {
                    tcs.SetException(new Exception("GetTicketForWebApi failed: " + data.m_eResult));
                }
                else
                {
                    // Only the first m_cubTicket bytes are used; for example bytes 0x0A, 0xFF
                    // become "0A-FF" and then "0AFF".
                    var ticket = BitConverter.ToString(data.m_rgubTicket, 0, data.m_cubTicket).Replace("-", string.Empty);
                    tcs.SetResult(ticket);
                }

                // Disposing after the first response makes each handler one-shot, so concurrent
                // calls each get their own registration.
                callback.Dispose();
                callback = null;
            });

            SteamUser.GetAuthTicketForWebApi(client);
            return await tcs.Task;
        }

        protected virtual void OnEnable()
        {
            if (!initialized)
                return;

            // Keeping the delegate in a field keeps it referenced while native code holds it, and
            // the null check registers the hook only once across repeated enables.
            if (SteamAPIWarningMessageHook == null)
            {
                SteamAPIWarningMessageHook = new Steamworks.SteamAPIWarningMessageHook_t(SteamAPIDebugTextHook);
                Steamworks.SteamClient.SetWarningMessageHook(SteamAPIWarningMessageHook);
            }
        }

        protected virtual void OnDestroy()
        {
            if (!initialized)
                return;

            Steamworks.SteamAPI.Shutdown();
        }

        protected virtual void Update()
        {
            if (!initialized)
                return;

            // Run Steam client callbacks
            Steamworks.SteamAPI.RunCallbacks();
        }

        /// <summary>
        /// Clears the static flag at the start of each play session, so entering play mode again in
        /// the editor without a domain reload does not trip the twice-initialized exception.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)] // 如果Unity版本不支持SubsystemRegistration 则用AfterSceneLoad
        static void InitOnPlayMode()
        {
            everInitialized = false;
        }

        /// <summary>
        /// Marks the method as a native callback target so IL2CPP/AOT builds can pass it to Steam
        /// as a function pointer.
        /// </summary>
        [MonoPInvokeCallback(typeof(SteamAPIWarningMessageHook_t))]
        protected static void SteamAPIDebugTextHook(int nSeverity, StringBuilder pchDebugText)
        {
            Debug.LogWarning(pchDebugText);
        }

        public MainManager main { get { return getManager<MainManager>(); } }
    }

    public class SteamworksNotValidException : System.Exception
    {
        public SteamworksNotValidException()
            : base("Steam is not valid on this platform.") { }
    }
}
