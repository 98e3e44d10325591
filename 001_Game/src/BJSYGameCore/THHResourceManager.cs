/*
 * Picks the file by trying candidate paths in findFile, each turned into null by existing when
 * absent, then reads its bytes asynchronously and decodes them on the calling thread; platform is
 * not used.
 */
using System.IO;
using System.Threading.Tasks;
using UnityEngine;

namespace BJSYGameCore
{
    /// <summary>
    /// Loads textures by path: "res:path" from Resources, "sa:path" from the streaming assets,
    /// an absolute path from disk, and a relative one from curDir, else the persistent data, else
    /// the streaming assets. Gives null when nothing is found.
    /// </summary>
    public class THHResourceManager : Manager
    {
        private const string RESOURCES_PREFIX = "res:";
        private const string STREAMING_PREFIX = "sa:";

        public async Task<Texture2D> loadTexture(string path, string curDir, PlatformCompability platform)
        {
            if (string.IsNullOrEmpty(path))
                return null;
            if (path.StartsWith(RESOURCES_PREFIX))
                return Resources.Load<Texture2D>(path.Substring(RESOURCES_PREFIX.Length));

            string filePath = findFile(path, curDir);
            if (filePath == null)
            {
                Debug.LogWarning("Texture not found: " + path);
                return null;
            }
            byte[] bytes = await File.ReadAllBytesAsync(filePath);
            // LoadImage replaces the 2x2 size with the decoded image's own size.
            var texture = new Texture2D(2, 2);
            if (!texture.LoadImage(bytes))
            {
                Debug.LogWarning("Not an image: " + filePath);
                return null;
            }
            texture.name = Path.GetFileNameWithoutExtension(filePath);
            return texture;
        }

        private static string findFile(string path, string curDir)
        {
            // A "sa:" path is looked for only in the streaming assets, with no fallback.
            if (path.StartsWith(STREAMING_PREFIX))
                return existing(Path.Combine(Application.streamingAssetsPath, path.Substring(STREAMING_PREFIX.Length)));
            if (Path.IsPathRooted(path))
                return existing(path);
            // Each missing candidate yields null, so ?? tries the next: curDir "ui" and path
            // "a.png" check ui/a.png, then the persistent copy, then the streaming one.
            return (curDir != null ? existing(Path.Combine(curDir, path)) : null)
                ?? existing(Path.Combine(Application.persistentDataPath, path))
                ?? existing(Path.Combine(Application.streamingAssetsPath, path));
        }

        private static string existing(string path)
        {
            return File.Exists(path) ? path : null;
        }
    }
}
