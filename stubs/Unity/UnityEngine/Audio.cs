// Stand-in for UnityEngine.AudioClip (an interleaved float sample buffer), AudioSource (stores what it plays; no sound), AudioType, and the WAV/Ogg/MP3 decoding behind UnityWebRequestMultimedia (NVorbis for Ogg, NLayer for MP3).
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public enum AudioType { UNKNOWN = 0, ACC = 1, AIFF = 2, IT = 10, MOD = 12, MPEG = 13, OGGVORBIS = 14, S3M = 17, WAV = 20, XM = 21, XMA = 22, VAG = 23, AUDIOQUEUE = 24 }
    public enum AudioDataLoadState { Unloaded = 0, Loading = 1, Loaded = 2, Failed = 3 }

    public sealed class AudioClip : Object
    {
        float[] _data;
        AudioClip() { }
        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public float length { get { return frequency == 0 ? 0f : (float)samples / frequency; } }
        /// <summary>
        /// loadState is always Loaded and LoadAudioData and UnloadAudioData do nothing, because
        /// every clip holds its whole sample buffer in memory, unlike Unity, where data can be
        /// unloaded.
        /// </summary>
        public AudioDataLoadState loadState { get { return AudioDataLoadState.Loaded; } }
        public bool LoadAudioData() { return true; }
        public bool UnloadAudioData() { return true; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            if (channels < 1) throw new ArgumentException("Number of channels must be greater than zero.");
            if (frequency < 1) throw new ArgumentException("Frequency must be greater than zero.");
            // The stream argument is ignored: every clip gets a full buffer of lengthSamples times
            // channels floats, as if stream were false.
            var clip = new AudioClip { samples = lengthSamples, channels = channels, frequency = frequency, _data = new float[lengthSamples * channels] };
            clip.name = name;
            return clip;
        }
        /// <summary>Copies samples (interleaved) from offsetSamples on, wrapping round as Unity does.</summary>
        public bool GetData(float[] data, int offsetSamples)
        {
            if (_data.Length == 0) return false;
            int start = offsetSamples * channels;
            for (int i = 0; i < data.Length; i++) data[i] = _data[(start + i) % _data.Length];
            return true;
        }
        public bool SetData(float[] data, int offsetSamples)
        {
            if (_data.Length == 0) return false;
            int start = offsetSamples * channels;
            for (int i = 0; i < data.Length; i++) _data[(start + i) % _data.Length] = data[i];
            return true;
        }

        /// <summary>Decodes a WAV (PCM 8/16/24/32-bit, float), Ogg Vorbis or MP3 file; null for other formats.</summary>
        internal static AudioClip decode(byte[] bytes, AudioType type, string name)
        {
            if (type == AudioType.WAV) return decodeWav(bytes, name);
            if (type == AudioType.OGGVORBIS) return decodeOgg(bytes, name);
            if (type == AudioType.MPEG) return decodeMp3(bytes, name);
            return null;
        }
        static AudioClip decodeMp3(byte[] bytes, string name)
        {
            using (var reader = new NLayer.MpegFile(new MemoryStream(bytes)))
            {
                int ch = reader.Channels;
                var all = new System.Collections.Generic.List<float>();
                var buf = new float[4096 * ch];
                int n;
                while ((n = reader.ReadSamples(buf, 0, buf.Length)) > 0)
                    for (int i = 0; i < n; i++) all.Add(buf[i]);
                AudioClip clip = Create(name, Math.Max(1, all.Count / ch), ch, reader.SampleRate, false);
                all.CopyTo(0, clip._data, 0, Math.Min(all.Count, clip._data.Length));
                return clip;
            }
        }
        static AudioClip decodeOgg(byte[] bytes, string name)
        {
            using (var reader = new NVorbis.VorbisReader(new MemoryStream(bytes), true))
            {
                int ch = reader.Channels;
                var all = new System.Collections.Generic.List<float>();
                var buf = new float[4096 * ch];
                int n;
                while ((n = reader.ReadSamples(buf, 0, buf.Length)) > 0)
                    for (int i = 0; i < n; i++) all.Add(buf[i]);
                AudioClip clip = Create(name, all.Count / ch, ch, reader.SampleRate, false);
                clip._data = all.ToArray();
                clip.samples = clip._data.Length / ch;
                return clip;
            }
        }
        static AudioClip decodeWav(byte[] bytes, string name)
        {
            using (var r = new BinaryReader(new MemoryStream(bytes)))
            {
                if (Encoding.ASCII.GetString(r.ReadBytes(4)) != "RIFF") return null;
                r.ReadInt32();
                if (Encoding.ASCII.GetString(r.ReadBytes(4)) != "WAVE") return null;
                int format = 0, ch = 0, rate = 0, bits = 0;
                byte[] data = null;
                while (r.BaseStream.Position + 8 <= r.BaseStream.Length)
                {
                    string id = Encoding.ASCII.GetString(r.ReadBytes(4));
                    int size = r.ReadInt32();
                    long next = r.BaseStream.Position + size + (size & 1);
                    if (id == "fmt ")
                    {
                        format = r.ReadInt16(); ch = r.ReadInt16(); rate = r.ReadInt32(); r.ReadInt32(); r.ReadInt16(); bits = r.ReadInt16();
                        if (format == -2 && size >= 40) { r.ReadInt16(); r.ReadInt16(); r.ReadInt32(); format = r.ReadInt16(); }
                    }
                    else if (id == "data") data = r.ReadBytes(Math.Min(size, (int)(r.BaseStream.Length - r.BaseStream.Position)));
                    if (next > r.BaseStream.Length) break;
                    r.BaseStream.Position = next;
                }
                if (data == null || ch < 1 || rate < 1 || (format != 1 && format != 3)) return null;
                int bps = bits / 8;
                int count = data.Length / bps;
                var samples = new float[count];
                for (int i = 0; i < count; i++)
                {
                    int o = i * bps;
                    if (format == 3 && bits == 32) samples[i] = BitConverter.ToSingle(data, o);
                    else if (bits == 8) samples[i] = (data[o] - 128) / 128f;
                    else if (bits == 16) samples[i] = BitConverter.ToInt16(data, o) / 32768f;
                    else if (bits == 24) samples[i] = ((data[o] << 8 | data[o + 1] << 16 | data[o + 2] << 24) >> 8) / 8388608f;
                    else if (bits == 32) samples[i] = BitConverter.ToInt32(data, o) / 2147483648f;
                }
                AudioClip clip = Create(name, count / ch, ch, rate, false);
                Array.Copy(samples, clip._data, Math.Min(samples.Length, clip._data.Length));
                return clip;
            }
        }
    }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        /// <summary>
        /// time is stored but never advanced during playback, unlike Unity, where it follows the
        /// play position.
        /// </summary>
        public float time { get; set; }
        public Audio.AudioMixerGroup outputAudioMixerGroup { get; set; }
        float _endsAt = -1f;
        /// <summary>No sound here: playing lasts the clip's length on the loop's clock (for ever when looping).</summary>
        public bool isPlaying
        {
            get { return _endsAt >= 0f && (loop || Time.time < _endsAt) && isActiveAndEnabled; }
        }
        public void Play() { time = 0f; _endsAt = Time.time + (clip == null ? 0f : clip.length / Math.Max(0.01f, Math.Abs(pitch))); if (clip == null) _endsAt = -1f; }
        /// <summary>
        /// The delay is ignored, so playback starts at once.
        /// </summary>
        public void Play(ulong delay) { Play(); }
        public void Stop() { _endsAt = -1f; }
        /// <summary>
        /// Pause is the same as Stop here, and UnPause does nothing, so a paused source does not
        /// resume as it would in Unity.
        /// </summary>
        public void Pause() { _endsAt = -1f; }
        public void UnPause() { }
        /// <summary>
        /// PlayOneShot neither records the clip nor changes isPlaying.
        /// </summary>
        public void PlayOneShot(AudioClip clip) { }
        public void PlayOneShot(AudioClip clip, float volumeScale) { }
    }
}
