using System.IO;
using UnityEngine;

namespace MukioI18n
{
    public static class FileLoader
    {
        /// <summary>
        /// Opens a file of the streaming assets for reading; path is relative to them.
        /// </summary>
        public static Stream ReadStreamingAsset(string path)
        {
            return File.OpenRead(Path.Combine(Application.streamingAssetsPath, path));
        }
    }
}
