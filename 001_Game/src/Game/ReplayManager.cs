/*
 * Lists, loads, saves and deletes replay files under the persistent replay folder through
 * FileManager. Files written by saveReplay start with a five-byte header: z, r, a two-byte
 * metadata length and one format byte. The serialized metadata and then the replay data follow.
 * Older text files hold the metadata JSON on the first line and the replay data on the second.
 * loadMetas reads only the header and metadata for listing, while loadReplay uses the stored
 * length to skip the metadata and deserializes the rest.
 */
using BJSYGameCore;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using UI;
using UnityEngine;
using UnityEngine.UI;
using Controllers;
using Game.Replays;
using TouhouCardEngine;

namespace Game
{
    public class ReplayManager : Manager
    {
        /// <summary>
        /// Both bytes must match for a file to be read as binary; anything else is treated as the
        /// text format.
        /// </summary>
        public const byte REPLAY_HEADER_BYTE0 = (byte)'z';
        public const byte REPLAY_HEADER_BYTE1 = (byte)'r';

        public const string DIRECTORY = "replay";
        public const string EXTENSION = "ddrep";

        public string[] getPaths()
        {
            return fileManager.getPersistentFiles(DIRECTORY, "*.ddrep", true);
        }

        public async Task<ReplayMeta[]> loadMetas(string[] paths)
        {
            List<ReplayMeta> metas = new List<ReplayMeta>();
            foreach (string path in paths)
            {
                ReplayMeta meta;

                try
                {
                    using (var stream = fileManager.getPersistentFileStream(path))
                    {
                        // Reads the whole fixed header. Bytes 2-3 hold the metadata length that
                        // saveReplay wrote with BitConverter, and they are read back with
                        // BitConverter the same way.
                        byte[] buffer = new byte[5];
                        stream.Read(buffer, 0, buffer.Length);
                        //是新二进制格式
                        if(buffer[0] == REPLAY_HEADER_BYTE0 && buffer[1] == REPLAY_HEADER_BYTE1)
                        {
                            //读出大小
                            short valueSize = BitConverter.ToInt16(buffer, 2);
                            // The stream is already at offset 5, so the metadata bytes start here.
                            buffer = new byte[valueSize];
                            stream.Read(buffer, 0, buffer.Length);

                            meta = JsonHelper.fromBytes<SerializableReplayMeta>(buffer).toMeta();
                        }
                        //是旧文本格式
                        else
                            meta = JsonHelper.fromJson<SerializableReplayMeta>((await fileManager.readPersistentTextFile(path, 0, 1))[0]).toMeta();
                    }
                }
                catch
                {
                    // Any failure in either format yields an InvalidReplayMeta named after the
                    // file, so the result keeps one entry per input path.
                    meta = new InvalidReplayMeta()
                    {
                        name = Path.GetFileName(path)
                    };
                }

                // Set after the try/catch so that every entry, valid or not, carries its path.
                meta.path = path;

                metas.Add(meta);
            }

            return metas.ToArray();
        }

        public async Task<ReplayData> loadReplay(string path)
        {
            ReplayData replay;
            try
            {
                using(var stream = fileManager.getPersistentFileStream(path))
                {
                    byte[] buffer = new byte[5];
                    stream.Read(buffer, 0, buffer.Length);
                    //是二进制格式
                    if (buffer[0] == REPLAY_HEADER_BYTE0 && buffer[1] == REPLAY_HEADER_BYTE1)
                    {
                        //读出第一个数组的大小
                        short metaValue1Size = BitConverter.ToInt16(buffer, 2);

                        // The data size is whatever follows the header and metadata. For example,
                        // a 1000-byte file with a 200-byte metadata block gives 1000 − 200 − 5 =
                        // 795 bytes.
                        buffer = new byte[stream.Length - metaValue1Size - 5];
                        //单纯跳过第一个数组
                        stream.Position = stream.Position + metaValue1Size;
                        stream.Read(buffer, 0, buffer.Length);

                        replay = JsonHelper.fromBytes<SerializableReplayData>(buffer).toData();
                    }
                    //是文本格式
                    else
                        replay = JsonHelper.fromJson<SerializableReplayData>((await fileManager.readPersistentTextFile(path, 1, 1))[0]).toData();
                }
            }
            catch(Exception e)
            {
                // Errors are logged with the path and null is returned, so callers must handle a
                // null replay.
                Debug.LogError(string.Format("回放{0}加载错误：{1}",path, e));
                return null;
            }
            return replay;
        }

        public static string getReplayFolder()
        {
            return Path.Combine(Application.persistentDataPath, DIRECTORY);
        }

        public static string getNowReplayFileName()
        {
            // Uses local time to the second, so two saves within the same second get the same file
            // name.
            return DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss") + "." + EXTENSION;
        }

        public bool deleteReplay(string path)
        {
            return main.fileManager.deletePersistentFile(path);
        }

        public async Task saveReplay(ReplayMeta meta, ReplayData replay)
        {
            //存储文件头使用定宽方式，头长度为5：
            //0-1为标识字符 z 和 r
            //2-3为元数据的长度
            //4为MessagePack的二元数组头
            //之后依次为元数据和回放数据
            string path = Path.Combine(DIRECTORY, getNowReplayFileName());
            SerializableReplayMeta sMeta = new SerializableReplayMeta(meta);
            SerializableReplayData sData = new SerializableReplayData(replay);
            byte[] metaBytes = JsonHelper.toBytes(sMeta);
            byte[] dataBytes = JsonHelper.toBytes(sData);
            //先将内容根据大小大致规划一下
            byte[] totalBytes = new byte[5 + metaBytes.Length + dataBytes.Length];
            totalBytes[0] = REPLAY_HEADER_BYTE0;
            totalBytes[1] = REPLAY_HEADER_BYTE1;
            // Written with the same BitConverter byte layout that loadMetas and loadReplay read.
            BitConverter.GetBytes((short)metaBytes.Length).CopyTo(totalBytes, 2);
            totalBytes[4] = 0x92;
            metaBytes.CopyTo(totalBytes, 5);
            dataBytes.CopyTo(totalBytes, 5+ metaBytes.Length);

            await main.fileManager.savePersistentFile(path, totalBytes);
        }

        private FileManager fileManager => main.fileManager;
        public GameManager gm => main.game;
        /// <summary>
        /// MainManager is looked up through InstanceFinder on every access.
        /// </summary>
        private MainManager main => InstanceFinder.findInstance<MainManager>(this);

    }
}
