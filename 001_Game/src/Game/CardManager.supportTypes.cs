/*
 * Groups small support types used around card pools. ObsoleteNodeHintInfo carries one id of four
 * kinds. The path extensions recognise the "sa:" and "res:" prefixes and strip them.
 * CardPoolPackManifest is a MessagePack record describing a pack. The ZipArchive extensions write
 * entries from files or byte arrays and read them back as text, lines, bytes, a SHA-256 hash or a
 * file on disk. Every zip helper opens the entry stream and disposes it before returning, so
 * callers get finished data rather than open streams.
 */
using System;
using System.Collections.Generic;
using BJSYGameCore;
using System.IO;
using System.IO.Compression;
using System.Linq;
using TouhouCardEngine;
using UnityEngine;
using System.Text;
using System.Collections;
using TouhouCardEngine.Shared;
using System.Threading.Tasks;
using UnityEngine.Networking;

namespace Game
{
	/// <summary>
	/// Each factory sets exactly one of the four ids and leaves the other three at their default of
	/// 0.
	/// </summary>
	public struct ObsoleteNodeHintInfo
	{
		public int cardId;

		public int buffId;

		public int actionId;

		public int ruleId;

		public static ObsoleteNodeHintInfo card(int id)
		{
			return new ObsoleteNodeHintInfo()
			{
				cardId = id
			};
		}

		public static ObsoleteNodeHintInfo buff(int id)
		{
			return new ObsoleteNodeHintInfo()
			{
				buffId = id
			};
		}

		public static ObsoleteNodeHintInfo action(int id)
		{
			return new ObsoleteNodeHintInfo()
			{
				actionId = id
			};
		}

		public static ObsoleteNodeHintInfo rule(int id)
		{
			return new ObsoleteNodeHintInfo()
			{
				ruleId = id
			};
		}
	}

	public static class PathExtensions {
		/// <summary>
		/// Returns true and outputs everything after the three prefix characters when the path
		/// starts with "sa:", so "sa:cards/a.zip" yields "cards/a.zip". Otherwise it returns false
		/// with relativePath set to null.
		/// </summary>
		public static bool isStreamingAssetsPath(this string path, out string relativePath) {
			if (path.StartsWith("sa:")) {
				relativePath=path.Substring(3, path.Length - 3);
				return true;
			} else {
				relativePath = null;
			}
			return false;
		}

		/// <summary>
		/// Same pattern with the four-character "res:" prefix, so "res:icons/x" yields "icons/x".
		/// Any other string gives false and null.
		/// </summary>
		public static bool isResourcesPath(this string path, out string relativePath) {
			if (path.StartsWith("res:")) {
				relativePath = path.Substring(4, path.Length - 4);
				return true;
			} else {
				relativePath = null;
			}
			return false;
		}
	}


	/// <summary>
    /// Serializable类
    /// 描述一个卡池基本信息
    /// </summary>
    [MessagePack.MessagePackObject]
	public class CardPoolPackManifest {
		/// <summary>
		/// The integer keys 0 to 4 fix each field's position in the serialized data, so renumbering
		/// them changes how stored manifests are read.
		/// </summary>
		[MessagePack.Key(0)]
		public long CardPoolID;
		[MessagePack.Key(1)]
		public string Name;
		[MessagePack.Key(2)]
		public long Revision;

		// 卡池文件的结构版本，预留，方便后续组件更新时保证向后兼容
		[MessagePack.Key(3)]
		public int FileVersion;

		[MessagePack.Key(4)]
		public string Signature;

		/// <summary>
		/// 不包含CardPool对象，便于其他类加载这个Manifest
		/// </summary>
		public CardPoolPackManifest(Controllers.CardPoolInfo info, string signature)
		{
			// Name is not assigned here and stays null, and FileVersion is always written as 1 by
			// this constructor.
			CardPoolID = info.cardPoolId;
			Revision = info.editTime;
			FileVersion = 1;
			Signature = signature;
		}

		/// <summary>
		/// Leaves every field at its default value.
		/// </summary>
		protected CardPoolPackManifest()
		{
		}
	}

    internal static class ZipStreamExtension
    {
        /// <summary>
        /// 从文件创建压缩项目
        /// </summary>
        /// <param name="destination"></param>
        /// <param name="sourceFileName"></param>
        /// <param name="entryName"></param>
        /// <returns></returns>
        public static ZipArchiveEntry CreateEntryFromFile(this ZipArchive destination,
            string sourceFileName, string entryName)
        {
            // Streams the whole source file into the new entry. Both streams are disposed before
            // the entry is returned, which finishes writing its data.
            var entry = destination.CreateEntry(entryName);
            using (var zipStream = entry.Open())
            using (var fileStream = File.OpenRead(sourceFileName))
            {
                fileStream.CopyTo(zipStream);
            }
            return entry;
        }

        public static async Task<ZipArchiveEntry> CreateEntryFromFileAsync(this ZipArchive destination,
            string sourceFileName, string entryName)
        {
            // The existence check and the opening of the file both happen before CreateEntry, so a
            // missing or unreadable source throws before any entry is added.
            if (!File.Exists(sourceFileName)) {
                throw new FileNotFoundException("无法找到文件" +sourceFileName, sourceFileName);
            }
            using (var fileStream = File.OpenRead(sourceFileName))
            {
                var entry = destination.CreateEntry(entryName);
                using (var zipStream = entry.Open())
                {
                    await fileStream.CopyToAsync(zipStream);
                    return entry;
                }
            }
        }

        /// <summary>
        /// byte[]创建压缩项目
        /// </summary>
        /// <param name="destination"></param>
        /// <param name="content"></param>
        /// <param name="entryName"></param>
        /// <returns></returns>
        public static ZipArchiveEntry CreateEntryFromData(this ZipArchive destination,
            byte[] content, string entryName)
        {
            var entry = destination.CreateEntry(entryName);
            using (var zipStream = entry.Open())
            {
                // Writes the full array in one call, and the entry's data is complete once
                // zipStream is disposed.
                zipStream.Write(content, 0, content.Length);
            }
            return entry;
        }

        public static string ReadString(this ZipArchiveEntry entry, Encoding encoding)
        {
            using (var zipStream = entry.Open())
            using (var reader = new StreamReader(zipStream, encoding))
            {
                // Returns the entire decompressed content as one string decoded with the given
                // encoding.
                return reader.ReadToEnd();
            }
        }
        public static async Task<string> ReadStringAsync(this ZipArchiveEntry entry, Encoding encoding)
        {
            using (var zipStream = entry.Open())
            using (var reader = new StreamReader(zipStream, encoding))
            {
                return await reader.ReadToEndAsync();
            }
        }

        /// <summary>
        /// 按行从压缩项目中读取string[]
        /// </summary>
        /// <param name="entry"></param>
        /// <param name="encoding"></param>
        /// <returns></returns>
        public static string[] ReadLines(this ZipArchiveEntry entry, Encoding encoding)
        {
            // Calls ReadLine until EndOfStream, so each array element is one line without its
            // terminator, and an empty entry gives an empty array.
            List<string> lines = new List<string>();
            using (var zipStream = entry.Open())
            using (var reader = new StreamReader(zipStream, encoding))
            {
                while (!reader.EndOfStream)
                {
                    lines.Add(reader.ReadLine());
                }
            }
            return lines.ToArray();
        }
		public static async Task<string[]> ReadLinesAsync(this ZipArchiveEntry entry, Encoding encoding)
		{
			List<string> lines = new List<string>();
			using (var zipStream = entry.Open())
			using (var reader = new StreamReader(zipStream, encoding))
			{
				while (!reader.EndOfStream)
				{
					// Same loop as ReadLines, but each line is awaited, so the read does not block
					// the caller's thread.
					lines.Add(await reader.ReadLineAsync());
				}
			}
			return lines.ToArray();
		}

		/// <summary>
		/// 获取压缩文件的数据
		/// </summary>
		/// <param name="entry"></param>
		/// <returns></returns>
		public static byte[] Decompress(this ZipArchiveEntry entry)
        {
            // Copies the decompressed content into memory and returns a new array holding all of
            // it.
            using (var zipStream = entry.Open())
            using (var memoryStream = new MemoryStream())
            {
                zipStream.CopyTo(memoryStream);
                return memoryStream.ToArray();
            }
        }

        /// <summary>
        /// 获取文件的散列值
        /// </summary>
        /// <param name="entry"></param>
        /// <returns></returns>
        public static byte[] GetSHA256(this ZipArchiveEntry entry)
        {
            // Open yields the uncompressed bytes, so the 32-byte hash covers the file's content
            // rather than its compressed form.
            using (var zipStream = entry.Open())
            using (var hash = System.Security.Cryptography.SHA256.Create())
                return hash.ComputeHash(zipStream);
        }

        /// <summary>
        /// 将压缩项目保存到文件
        /// 相当于解压到制定文件
        /// </summary>
        /// <param name="entry"></param>
        /// <param name="path"></param>
        public static void SaveTo(this ZipArchiveEntry entry, string path)
        {
            // File.Create replaces any existing file at path, then the decompressed content is
            // copied into it.
            using (var zipStream = entry.Open())
            using (var fileStream = File.Create(path))
            {
                zipStream.CopyTo(fileStream);
            }
        }
        public static async Task SaveToAsync(this ZipArchiveEntry entry, string path)
        {
            using (var zipStream = entry.Open())
            using (var fileStream = File.Create(path))
            {
                await zipStream.CopyToAsync(fileStream);
            }
        }
    }

    /// <summary>
    /// Plain data holder pairing a keyword's display name and description with a translation key
    /// and a Type.
    /// </summary>
    public class KeywordInfo
    {
        public string name;

        public string desc;

        /// <summary>
        /// 关键字翻译属性
        /// </summary>
        public string key;
        public Type type;
    }
}
