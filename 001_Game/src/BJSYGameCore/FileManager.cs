using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;

namespace BJSYGameCore
{
    /// <summary>
    /// Files on disk, in the persistent data folder (paths relative to it; absolute paths pass
    /// through) and in the streaming assets (paths relative to them, optionally written "sa:path").
    /// Lists of files are full paths, streaming ones as "sa:dir/name". A missing folder lists no
    /// files. Text files are read by line.
    /// </summary>
    public class FileManager
    {
        private const string STREAMING_PREFIX = "sa:";

        #region Plain files
        public bool isFileExist(string path)
        {
            return File.Exists(path);
        }

        public void deleteFile(string path)
        {
            File.Delete(path);
        }

        public string[] getFiles(string dir, string searchPattern)
        {
            if (!Directory.Exists(dir))
                return new string[0];
            return Directory.GetFiles(dir, searchPattern);
        }

        public Task<Stream> getFileStreamAsync(string path)
        {
            return Task.FromResult<Stream>(File.OpenRead(path));
        }

        public Task<byte[]> readBinaryFile(string path)
        {
            return File.ReadAllBytesAsync(path);
        }

        /// <summary>
        /// lineCount lines from line startLine (0-based); fewer when the file ends first.
        /// </summary>
        public async Task<string[]> readTextFile(string path, int startLine, int lineCount)
        {
            string[] lines = await File.ReadAllLinesAsync(path);
            return lines.Skip(startLine).Take(lineCount).ToArray();
        }

        /// <summary>
        /// Writes the bytes, creating the folder if needed.
        /// </summary>
        public Task saveFile(string path, byte[] bytes)
        {
            createDirectoryOf(path);
            return File.WriteAllBytesAsync(path, bytes);
        }

        /// <summary>
        /// Writes each string as one line, creating the folder if needed.
        /// </summary>
        public Task saveFile(string path, params string[] lines)
        {
            createDirectoryOf(path);
            return File.WriteAllLinesAsync(path, lines, new UTF8Encoding(false));
        }
        #endregion

        #region Persistent data
        public bool isPersistentFileExist(string path)
        {
            return isFileExist(getPersistentPath(path));
        }

        public bool deletePersistentFile(string path)
        {
            string fullPath = getPersistentPath(path);
            if (!File.Exists(fullPath))
                return false;
            File.Delete(fullPath);
            return true;
        }

        /// <summary>
        /// Full paths of the matching files in the folder, and in its subfolders if
        /// allDirectories.
        /// </summary>
        public string[] getPersistentFiles(string dir, string searchPattern, bool allDirectories)
        {
            string fullDir = getPersistentPath(dir);
            if (!Directory.Exists(fullDir))
                return new string[0];
            return Directory.GetFiles(fullDir, searchPattern, allDirectories ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly);
        }

        public Stream getPersistentFileStream(string path)
        {
            return File.OpenRead(getPersistentPath(path));
        }

        public Task<byte[]> readPersistentBinaryFile(string path)
        {
            return readBinaryFile(getPersistentPath(path));
        }

        public Task<string[]> readPersistentTextFile(string path, int startLine, int lineCount)
        {
            return readTextFile(getPersistentPath(path), startLine, lineCount);
        }

        public Task savePersistentFile(string path, byte[] bytes)
        {
            return saveFile(getPersistentPath(path), bytes);
        }
        #endregion

        #region Streaming assets
        public bool isStreamingBinaryFileExist(string path)
        {
            return isFileExist(getStreamingPath(path));
        }

        /// <summary>
        /// "sa:dir/name" for each matching file of the streaming assets folder dir.
        /// </summary>
        public string[] getStreamingFiles(string dir, string searchPattern)
        {
            string root = Application.streamingAssetsPath;
            string fullDir = getStreamingPath(dir);
            if (!Directory.Exists(fullDir))
                return new string[0];
            return Directory.GetFiles(fullDir, searchPattern)
                .Select(f => STREAMING_PREFIX + Path.GetRelativePath(root, f).Replace('\\', '/'))
                .ToArray();
        }

        public Task<Stream> getStreamingFileStreamAsync(string path)
        {
            return getFileStreamAsync(getStreamingPath(path));
        }

        /// <summary>
        /// Throws FileNotFoundException when the file is missing.
        /// </summary>
        public Task<byte[]> readStreamingBinaryFile(string path)
        {
            string fullPath = getStreamingPath(path);
            if (!File.Exists(fullPath))
                return Task.FromException<byte[]>(new FileNotFoundException("Streaming asset not found: " + path, fullPath));
            return readBinaryFile(fullPath);
        }

        public Task<string[]> readStreamingTextFile(string path, int startLine, int lineCount)
        {
            return readTextFile(getStreamingPath(path), startLine, lineCount);
        }
        #endregion

        private static string getPersistentPath(string path)
        {
            return Path.Combine(Application.persistentDataPath, path);
        }

        private static string getStreamingPath(string path)
        {
            if (path.StartsWith(STREAMING_PREFIX))
                path = path.Substring(STREAMING_PREFIX.Length);
            return Path.Combine(Application.streamingAssetsPath, path);
        }

        private static void createDirectoryOf(string path)
        {
            string dir = Path.GetDirectoryName(Path.GetFullPath(path));
            if (!string.IsNullOrEmpty(dir))
                Directory.CreateDirectory(dir);
        }
    }
}
