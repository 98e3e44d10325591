// Stand-in for the Steamworks.NET plug-in: no Steam client here, so SteamAPI.Init() answers false; the rest are declarations.
using System;
using System.Text;

namespace Steamworks
{
    public struct AppId_t
    {
        public uint m_AppId;
        public AppId_t(uint value) { m_AppId = value; }
        public static explicit operator AppId_t(uint value) { return new AppId_t(value); }
        public static explicit operator uint(AppId_t that) { return that.m_AppId; }
    }

    public struct HAuthTicket
    {
        public uint m_HAuthTicket;
        public static readonly HAuthTicket Invalid = new HAuthTicket { m_HAuthTicket = 0 };
    }

    public enum EResult
    {
        k_EResultOK = 1,
    }

    public struct GetTicketForWebApiResponse_t
    {
        public EResult m_eResult;
        public byte[] m_rgubTicket;
        public int m_cubTicket;
    }

    public delegate void SteamAPIWarningMessageHook_t(int nSeverity, StringBuilder pchDebugText);

    public static class SteamAPI
    {
        /// <summary>No Steam client runs here.</summary>
        public static bool Init() { return false; }
        public static bool RestartAppIfNecessary(AppId_t unOwnAppID) { return false; }
        public static void Shutdown() { }
        public static void RunCallbacks() { }
    }

    public static class SteamClient
    {
        public static void SetWarningMessageHook(SteamAPIWarningMessageHook_t pFunction) { }
    }

    public static class SteamUser
    {
        /// <summary>No Steam client: the request is never answered.</summary>
        public static HAuthTicket GetAuthTicketForWebApi(string pchIdentity) { return HAuthTicket.Invalid; }
    }

    public static class Packsize
    {
        public static bool Test() { return true; }
    }

    public static class DllCheck
    {
        public static bool Test() { return true; }
    }

    /// <summary>
    /// RunCallbacks here dispatches nothing, so the function given to Create is only stored and
    /// never called, unlike Steamworks.NET, whose RunCallbacks hands pending results to registered
    /// callbacks.
    /// </summary>
    public sealed class Callback<T> : IDisposable where T : struct
    {
        public delegate void DispatchDelegate(T param);
        readonly DispatchDelegate _func;
        bool _disposed;
        Callback(DispatchDelegate func) { _func = func; }
        public static Callback<T> Create(DispatchDelegate func) { return new Callback<T>(func); }
        public void Unregister() { _disposed = true; }
        public void Dispose() { _disposed = true; }
    }
}
