/*
 * Forwards engine log messages to Unity's console, each prefixed with the logger's name in
 * brackets; plain and trace messages both go to Debug.Log, warnings and errors to their own
 * levels.
 */
using TouhouCardEngine.Shared;
using UnityEngine;

namespace TouhouHeartstone
{
    /// <summary>
    /// A logger that writes to Unity's log, each line starting with the logger's name.
    /// </summary>
    public class ULogger : ILogger
    {
        public ULogger(string name)
        {
            _name = name;
        }
        public void log(string msg)
        {
            Debug.Log(format(msg));
        }
        public void logTrace(string msg)
        {
            Debug.Log(format(msg));
        }
        public void logWarn(string msg)
        {
            Debug.LogWarning(format(msg));
        }
        public void logError(string msg)
        {
            Debug.LogError(format(msg));
        }
        string format(string msg)
        {
            // A null or empty name leaves the message as is; with name "Net", "hi" becomes
            // "[Net]hi", with no space added.
            return string.IsNullOrEmpty(_name) ? msg : $"[{_name}]{msg}";
        }

        private readonly string _name;
    }
}
