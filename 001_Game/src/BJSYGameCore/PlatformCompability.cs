using System;
using UnityEngine;

namespace BJSYGameCore
{
    /// <summary>
    /// The platform the game runs on and whether the process is 64-bit.
    /// </summary>
    public class PlatformCompability
    {
        public RuntimePlatform Platform { get; }
        public bool Is64Bit { get; }

        public PlatformCompability(RuntimePlatform platform, bool is64Bit)
        {
            Platform = platform;
            Is64Bit = is64Bit;
        }

        public static PlatformCompability Current => new PlatformCompability(Application.platform, Environment.Is64BitProcess);
    }
}
