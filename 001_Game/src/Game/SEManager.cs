/*
 * Plays sound effects by cloning SESource templates, converts AudioClips to and from Ogg-wrapped
 * Opus bytes, and draws waveforms into textures. Playback puts each clone under a root or a given
 * parent and tracks every live one in _seSourceList. _frameSECache lets repeated plays of one clip
 * within a frame reuse a single source, and Update empties that cache each frame. Encoding writes
 * an Opus header page, a comment page, then one Ogg page per encoded frame. Decoding reads that
 * layout back and uses granule positions to know how many samples each page adds, with frame sizes
 * on both sides taken from frameSizeLevel.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BJSYGameCore;
using Libopus;
using UnityEngine;

namespace Game
{
    public class SEManager : Manager
    {
        /// <summary>
        /// Maps a clip to the source created for it during the current frame; createSource checks
        /// it before cloning.
        /// </summary>
        private Dictionary<AudioClip, SESource> _frameSECache = new Dictionary<AudioClip, SESource>();

        /// <summary>
        /// An opus bitrate in range [500, 512000]
        /// </summary>
        [Header("Opus Compression")]
        [SerializeField]
        private int bitrate = 96000;
        /// <summary>
        /// Frame length is 2.5 ms times 2^frameSizeLevel, so 0 gives 2.5 ms and 3 gives 20 ms;
        /// getSampleBufferSize turns this into a sample count for both encoding and decoding.
        /// </summary>
        [SerializeField]
        [Range(0, 3)]
        private int frameSizeLevel = 3;

        [SerializeField]
        private Transform _seSourceRoot;
        [SerializeField]
        private SESource _seSourceTemplate;
        [SerializeField]
        private SESource _customSourceTemplate;
        /// <summary>
        /// Holds every source spawned by createSource; entries destroyed elsewhere compare equal to
        /// null in Unity and are pruned by the loops that walk the list, each stepping the index
        /// back so the next entry is not skipped.
        /// </summary>
        [SerializeField]
        private List<SESource> _seSourceList;
        /// <summary>
        /// Named clips looked up by GetSE; with duplicate names the first entry in the array wins.
        /// </summary>
        [SerializeField]
        private SEItem[] se;

        /// <summary>
        /// Resolves the name through GetSE and plays it with the default template under the root;
        /// an unknown name only logs a warning.
        /// </summary>
        public void PlaySE(string name, float pitch = 1f)
        {
            var audio = GetSE(name);
            if (audio != null)
            {
                playSE(audio, pitch: pitch);
            }
            else
            {
                Debug.LogWarning("Unable to find audio: " + name);
            }
        }

        #region BJSY

        /// <summary>
        /// A duration above zero schedules a newly created source's object for destruction after
        /// that many seconds, whether or not it is still playing or looping.
        /// </summary>
        public void playSE(AudioClip clip, Transform parent = null, float pitch = 1f, bool loop = false, float duration = 0f)
        {
            createSource(_seSourceTemplate, clip, parent, pitch, loop, duration);
        }

        /// <summary>
        /// Same path as playSE but cloned from the custom template, always placed under the root
        /// and never given a timed destruction.
        /// </summary>
        public void playCustomSE(AudioClip clip, float pitch = 1f, bool loop = false)
        {
            createSource(_customSourceTemplate, clip, null, pitch, loop);
        }

        /// <summary>
        /// Destroys every source playing this clip and drops the clip from the per-frame cache, so
        /// a later play in the same frame creates a fresh source instead of reusing a destroyed
        /// one.
        /// </summary>
        public void stopSE(AudioClip clip)
        {
            if (clip == null)
                return;
            for (var i = 0; i < _seSourceList.Count; i++)
            {
                var source = _seSourceList[i];
                if (source == null) { _seSourceList.RemoveAt(i); i--; continue; }
                if (source.clip == clip)
                {
                    Destroy(source.gameObject);
                    _frameSECache.Remove(clip);
                    source.onFinished -= onSourceFinished;
                    _seSourceList.RemoveAt(i);
                    i--;
                }
            }
        }

        /// <summary>
        /// Starts a fade on every source of the clip but leaves them in the list and still
        /// subscribed to onSourceFinished.
        /// </summary>
        public void fadeoutSE(AudioClip clip, float time)
        {
            if (clip == null)
                return;
            for (var i = 0; i < _seSourceList.Count; i++)
            {
                var source = _seSourceList[i];
                if (source == null) { _seSourceList.RemoveAt(i); i--; continue; }
                if (source.clip == clip)
                {
                    source.fadeOut(time);
                }
            }
        }

        /// <summary>
        /// Destroys only sources whose loop flag is set; unlike stopSE it leaves _frameSECache
        /// alone, and the null check in createSource then makes a fresh source if the same clip is
        /// played again this frame.
        /// </summary>
        public void stopAllLoopingSE()
        {
            for (var i = 0; i < _seSourceList.Count; i++)
            {
                var source = _seSourceList[i];
                if (source == null) { _seSourceList.RemoveAt(i); i--; continue; }
                if (source.loop)
                {
                    source.onFinished -= onSourceFinished;
                    Destroy(source.gameObject);
                    _seSourceList.RemoveAt(i);
                    i--;
                }
            }
        }

        /// <summary>
        /// Linear scan by name; returns null when the array is unassigned or no entry matches.
        /// </summary>
        public AudioClip GetSE(string name)
        {
            if (se == null)
                return null;
            foreach (var item in se)
            {
                if (item.name == name)
                    return item.audio;
            }
            return null;
        }

        #endregion

        #region OPUS

        /// <summary>
        /// Opus requires a specific set of sampling rates
        /// </summary>
        private static readonly int[] supportedFrequencies = new[]
        {
            8000,
            12000,
            16000,
            24000,
            48000
        };

        /// <summary>
        /// Used when the clip's rate is above every supported rate, so for example 96000 Hz audio
        /// is resampled down to 48000.
        /// </summary>
        private const int defaultFrequency = 48000;

        /// <summary>
        /// Compress and Decompress are thin aliases for EncodeOpus and DecodeOpus.
        /// </summary>
        public byte[] Compress(AudioClip clip) => EncodeOpus(clip);

        public AudioClip Decompress(byte[] bytes, string audioName = null) => DecodeOpus(bytes, audioName);

        #endregion

        /// <summary>
        /// A second play of the same clip in a later frame therefore spawns another source
        /// alongside the first.
        /// </summary>
        private void Update()
        {
            _frameSECache.Clear();
        }

        /// <summary>
        /// Handler for a source's onFinished event: it unsubscribes, destroys the object and drops
        /// the source from the list; a null source is ignored.
        /// </summary>
        private void onSourceFinished(SESource source)
        {
            if (source == null) return;
            source.onFinished -= onSourceFinished;
            Destroy(source.gameObject);
            _seSourceList.Remove(source);
        }

        /// <summary>
        /// A null clip plays nothing. If a live source for the clip was already made this frame, it
        /// is restarted with the new pitch and loop instead of being cloned again, and the
        /// template, parent and duration arguments are then ignored.
        /// </summary>
        public void createSource(SESource template, AudioClip clip, Transform parent = null, float pitch = 1f, bool loop = false, float duration = 0f)
        {
            if (clip == null) return;
            if (!_frameSECache.TryGetValue(clip, out var source) || source == null)
            {
                // The clone is activated explicitly, so the template object can stay inactive in
                // the scene; a null parent puts it under _seSourceRoot.
                source = Instantiate(template.gameObject, parent != null ? parent : _seSourceRoot)
                                .GetComponent<SESource>();
                source.gameObject.SetActive(true);
                source.onFinished += onSourceFinished;
                source.name = clip.name;
                source.clip = clip;
                _seSourceList.Add(source);
                _frameSECache[clip] = source;
                if (duration > 0f)
                {
                    Destroy(source.gameObject, duration);
                }
            }
            source.loop = loop;
            source.pitch = pitch;
            source.play();
        }

        #region OPUS

        /// <summary>
        /// Encodes into a memory stream and returns the whole Ogg byte sequence.
        /// </summary>
        public byte[] EncodeOpus(AudioClip clip)
        {
            using (var ms = new MemoryStream())
            {
                EncodeOpusToStream(clip, ms);
                return ms.ToArray();
            }
        }

        /// <summary>
        /// Reads the clip's interleaved PCM, resamples it when Opus cannot take its rate, then
        /// writes the two header pages and one page per encoded frame; the caller's stream is not
        /// closed here.
        /// </summary>
        public void EncodeOpusToStream(AudioClip clip, Stream stream)
        {
            var sampleRate = clip.frequency;

            var channels = clip.channels;

            var pcmSamples = new float[clip.samples * channels];
            clip.GetData(pcmSamples, 0);

            // Picks the lowest supported rate above the clip's rate: 44100 Hz becomes 48000, 22050
            // becomes 24000 and 11025 becomes 12000; above 48000 nothing matches, FirstOrDefault
            // yields 0 and the default is used.
            if (!supportedFrequencies.Contains(sampleRate))
            {
                var newRate = supportedFrequencies.FirstOrDefault(f => f > sampleRate);
                if (newRate == 0)
                {
                    newRate = defaultFrequency;
                }
                pcmSamples = ConvertFrequency(pcmSamples, channels, sampleRate, newRate);
                sampleRate = newRate;
            }

            // The encoder is built only after resampling, so its rate is always one of the five
            // supported values; complexity 10 and the music hint are fixed and only bitrate is
            // configurable.
            var encoder = new Libopus.Encoder((SamplingRate)sampleRate, channels,
                Libopus.Application.AUDIO)
            {
                Bitrate = bitrate,
                Complexity = 10,
                Signal = Libopus.Signal.MUSIC
            };

            // The finally disposes the encoder even when writing to the stream throws.
            try
            {
                writeOpusHeaderPage(sampleRate, channels, stream);
                writeOpusCommentPage(stream);

                // At 48000 Hz stereo with frameSizeLevel 3 this is 48000*2*8/400 = 1920 floats per
                // frame (960 per channel, 20 ms), with a 7680-byte output buffer.
                var sampleSize = getSampleBufferSize(sampleRate, channels, frameSizeLevel);

                var byteEncodingBufferSize = getByteBufferSize(sampleSize);

                var readBuffer = new float[sampleSize];
                var encodedBuffer = new byte[byteEncodingBufferSize];
                var progress = 0;
                //page sequence numbers 0 and 1 are taken by the opus header and opus tags pages
                var pageIndex = 2u;

                // Each pass copies one frame of interleaved samples starting at progress;
                // positions past the end are filled with zeros, so the last frame is padded to
                // full size.
                while (progress < pcmSamples.Length)
                {
                    for (var i = 0; i < sampleSize; i++)
                    {
                        var temp = i + progress;
                        readBuffer[i] = temp >= pcmSamples.Length ? 0 : pcmSamples[temp];
                    }
                    progress += sampleSize;

                    var byteCount = encoder.Encode(readBuffer, encodedBuffer);

                    // Ogg lacing splits a packet into 255-byte segments plus a final segment
                    // holding the remainder: 600 bytes give 255, 255, 90, while 510 bytes give
                    // 255, 255, 0, the trailing zero marking that the packet ends exactly there.
                    var pageSegmentCount = Mathf.FloorToInt(byteCount / (float)0xFF) + 1;
                    var lastPageSegmentSize = (byte)(byteCount % 0xFF);
                    var pageSegmentTable = new byte[pageSegmentCount];

                    for (var i = 0; i < pageSegmentCount; i++)
                    {
                        pageSegmentTable[i] = i == pageSegmentCount - 1 ? lastPageSegmentSize : (byte)0xFF;
                    }

                    // Each page carries exactly one packet. The granule position counts samples
                    // per channel written so far, capped at the real length, so stereo PCM of 5000
                    // floats ends on granule 2500 instead of the padded 2880, and that page is
                    // flagged as the last.
                    var pageData = new OggPageData()
                    {
                        firstPacketInStream = false,
                        continuedPacket = false,
                        lastPacketInStream = progress >= pcmSamples.Length,
                        bitstreamSerialNumber = 0,
                        granulePosition = Mathf.Min(progress, pcmSamples.Length) / channels,
                        pageSequenceNumber = pageIndex,
                        pageSegments = (byte)pageSegmentCount,
                        segmentTable = pageSegmentTable,
                        content = encodedBuffer.Take(byteCount).ToArray()
                    };

                    stream.Write(pageData.getBytes());

                    pageIndex++;
                }
            }
            finally
            {
                encoder?.Dispose();
            }
        }

        /// <summary>
        /// Wraps the bytes in a memory stream and decodes them as one Ogg Opus stream.
        /// </summary>
        public AudioClip DecodeOpus(byte[] data, string audioName = null)
        {
            using (var ms = new MemoryStream(data))
            {
                return DecodeOpusFromStream(ms, audioName);
            }
        }

        /// <summary>
        /// Expects the layout EncodeOpusToStream writes: an OpusHead page, a tags page that is read
        /// and skipped, then audio pages until the stream ends.
        /// </summary>
        public AudioClip DecodeOpusFromStream(Stream stream, string audioName = null)
        {
            var serialPage = OggPageData.read(stream);
            var serialStream = new MemoryStream(serialPage.content);
            var opusHeader = OpusHeader.read(serialStream);
            // A first page without the OpusHead signature, or a rate outside the supported five or
            // a channel count other than 1 or 2, is rejected as InvalidDataException.
            if (opusHeader == null)
                throw new InvalidDataException();
            var sampleRate = (int)opusHeader.inputSampleRate;
            var channels = opusHeader.channels;
            if (!supportedFrequencies.Contains(sampleRate) || channels < 1 || channels > 2)
                throw new InvalidDataException();

            var tagPage = OggPageData.read(stream);

            var pcmSamplesList = new List<float>();

            using (var decoder = new Libopus.Decoder((SamplingRate)sampleRate, (int)channels))
            {
                // Both buffers are sized from this instance's frameSizeLevel, so they match the
                // encoded frame size only when encoder and decoder share that setting.
                var sampleSize = getSampleBufferSize(sampleRate, channels, frameSizeLevel);

                var pcmBufferSize = getSampleBufferSize(sampleRate, channels, frameSizeLevel);
                var byteEncodingBufferSize = getByteBufferSize(sampleSize);

                var pcmBuffer = new float[pcmBufferSize];
                var byteBuffer = new byte[byteEncodingBufferSize];
                long pcmLastRead = 0;

                // Granule positions are cumulative, so a page adds its granule times channels
                // minus the previous value, capped at the buffer; in the 5000-float example the
                // last page adds 5000 - 3840 = 1160 of its 1920 decoded floats, dropping the
                // padding.
                while (stream.Position < stream.Length)
                {
                    var pageData = OggPageData.read(stream);
                    var pcmCurrentRead = pageData.granulePosition * channels;
                    decoder.Decode(pageData.content, pcmBuffer);
                    var readCount = Math.Min(pcmCurrentRead - pcmLastRead, (long)pcmBuffer.Length);
                    for (int i = 0; i < readCount; i++)
                    {
                        pcmSamplesList.Add(pcmBuffer[i]);
                    }
                    pcmLastRead = pcmCurrentRead;
                }

                // The clip length is samples per channel, and the name falls back to DecodedAudio
                // when none is given.
                var clip = AudioClip.Create(audioName ?? "DecodedAudio", pcmSamplesList.Count / channels, (int)channels, sampleRate, false);
                clip.SetData(pcmSamplesList.ToArray(), 0);

                return clip;
            }
        }

        /// <summary>
        /// Floats per frame across all channels, 2.5 ms scaled by 2^level: at 8000 Hz mono, level 0
        /// gives 8000*1*1/400 = 20.
        /// </summary>
        static int getSampleBufferSize(int frequency, int channels, int frameSizeLevel) => frequency * channels * (int)Mathf.Pow(2, frameSizeLevel) / 400;
        /// <summary>
        /// Four bytes per input float, used as the size limit for one encoded packet.
        /// </summary>
        static int getByteBufferSize(int sampleSize) => sampleSize * 4;

        /// <summary>
        /// Ogg page content: opus header section
        /// </summary>
        static void writeOpusHeaderPage(int frequency, int channels, Stream stream)
        {
            // Only channels and rate are set, so preskip, output gain and mapping family stay
            // zero; the ushort cast holds every supported rate up to 48000.
            var opusHeader = new OpusHeader()
            {
                channels = (byte)channels,
                inputSampleRate = (ushort)frequency,
            };

            var opusHeaderBytes = opusHeader.getBytes();
            // The serialized header is 19 bytes (8-byte signature, version, channels, preskip,
            // rate, gain, family), so one segment entry covers it, and the page is flagged as the
            // first of the stream with sequence number 0.
            var headerPageData = new OggPageData()
            {
                firstPacketInStream = true,
                continuedPacket = false,
                lastPacketInStream = false,
                bitstreamSerialNumber = 0,
                granulePosition = 0,
                pageSequenceNumber = 0,
                pageSegments = (byte)1,
                segmentTable = new byte[] { (byte)opusHeaderBytes.Length },
                content = opusHeaderBytes
            };

            stream.Write(headerPageData.getBytes());
        }

        /// <summary>
        /// Ogg page content: user comment section
        /// </summary>
        static void writeOpusCommentPage(Stream stream)
        {
            // With an empty vendor string and no comments the packet is 16 bytes: the signature, a
            // zero vendor length and a zero comment count, fitting one segment.
            var opusComment = new OpusComment()
            {
                ventorString = string.Empty,
                userComments = new string[0],
            };

            var opusCommentBytes = opusComment.getBytes();
            var commentPageData = new OggPageData()
            {
                firstPacketInStream = false,
                continuedPacket = false,
                lastPacketInStream = false,
                bitstreamSerialNumber = 0,
                granulePosition = 0,
                pageSequenceNumber = 1,
                pageSegments = (byte)1,
                segmentTable = new byte[] { (byte)opusCommentBytes.Length },
                content = opusCommentBytes
            };

            stream.Write(commentPageData.getBytes());
        }

        /// <summary>
        /// Parse data within table of content
        /// </summary>
        static void parseConfigBits(byte configBits, out bool isCELT, out int frequency, out int frameSizeLevel)
        {
            // Any set bit among the top four selects the CELT branch, bits 2 and 3 form
            // modeConfig, and the low two bits give the frame level; in the CELT branch modeConfig
            // 0 to 3 maps to 8, 16, 24 and 48 kHz with the level unchanged.
            isCELT = (configBits >> 4) > 0;
            var modeConfig = (configBits >> 2) & 0b_11;

            if (isCELT)
            {
                switch (modeConfig)
                {
                    default:
                        frequency = 8000; break;
                    case 1:
                        frequency = 16000; break;
                    case 2:
                        frequency = 24000; break;
                    case 3:
                        frequency = 48000; break;
                }
                frameSizeLevel = configBits & 0b_11;
            }
            else
            {
                // Outside CELT the level is the low bits plus 2, except that modeConfig 3 with low
                // bits 2 or 3 switches to 48000 Hz and keeps them: low bits 1 give 24000 Hz at
                // level 3, low bits 2 give 48000 Hz at level 2.
                var frameSizeLevelTemp = configBits & 0b_11;
                switch (modeConfig)
                {
                    default:
                        frequency = 8000; frameSizeLevel = frameSizeLevelTemp + 2;
                        break;
                    case 1:
                        frequency = 12000; frameSizeLevel = frameSizeLevelTemp + 2;
                        break;
                    case 2:
                        frequency = 16000; frameSizeLevel = frameSizeLevelTemp + 2;
                        break;
                    case 3:
                        if (frameSizeLevelTemp < 2)
                        {
                            frequency = 24000;
                            frameSizeLevel = frameSizeLevelTemp + 2;
                        }
                        else
                        {
                            frequency = 48000;
                            frameSizeLevel = frameSizeLevelTemp;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Parse TOC byte in an ogg stream, 1 byte
        /// </summary>
        /// <param name="channels">1 or 2</param>
        static void parseTOCByte(byte tocByte, out bool isCELT, out int frequency, out int frameSizeLevel, out int channels)
        {
            parseConfigBits(tocByte, out isCELT, out frequency, out frameSizeLevel);
            // Bit 2 (0b100) set means stereo, otherwise mono.
            channels = (tocByte & 0b_100) > 0 ? 2 : 1;
        }

        /// <summary>
        /// Linear interpolation of audio PCM samples
        /// </summary>
        public static float[] ConvertFrequency(float[] samples, int channels, int sourceFrequency, int destFrequency)
        {
            // Works on whole frames: output frame i reads source position i / ratio and blends the
            // two neighbouring frames linearly. From 44100 to 48000 Hz the ratio is about 1.088,
            // so frame 100 reads position 91.875, seven eighths of the way from frame 91 to 92.
            var ratio = destFrequency / (float)sourceFrequency;
            var newLength = Mathf.CeilToInt((samples.Length * ratio) / channels);
            var newSamples = new float[newLength * channels];
            for (int index = 0; index < newLength; index++)
            {
                var originalIndex = index / ratio;
                var lowerIndex = Mathf.FloorToInt(originalIndex);
                var higherIndex = lowerIndex + 1;
                var t = originalIndex - lowerIndex;
                for (int channel = 0; channel < channels; channel++)
                {
                    var newSampleIndex = index * channels + channel;
                    var oldLowerSampleIndex = lowerIndex * channels + channel;
                    var oldHigherSampleIndex = higherIndex * channels + channel;
                    // Past the end the lower sample reads as 0 and the higher one repeats the
                    // lower, so the final frame is held rather than blended toward zero.
                    var lowerSample = oldLowerSampleIndex < samples.Length ? samples[oldLowerSampleIndex] : 0;
                    var higherSample = oldHigherSampleIndex < samples.Length ? samples[oldHigherSampleIndex] : lowerSample;
                    newSamples[newSampleIndex] = Mathf.Lerp(lowerSample, higherSample, t);
                }
            }
            return newSamples;
        }

        #endregion

        #region Wave Visualizer

        /// <summary>
        /// Copies the clip's interleaved samples and draws them at the requested size.
        /// </summary>
        public static Texture2D GenerateWaveTexture(AudioClip clip, int width = 1024, int height = 256, int lineWeight = 4)
        {
            var pcmSamples = new float[clip.samples * clip.channels];
            clip.GetData(pcmSamples, 0);
            var channels = clip.channels;
            return GenerateWaveTexture(pcmSamples, channels, width, height, lineWeight);
        }

        /// <summary>
        /// Starts from a fully transparent texture and draws the wave in white; DrawWave applies
        /// the pixels.
        /// </summary>
        public static Texture2D GenerateWaveTexture(float[] samples, int channels, int width = 1024, int height = 256, int lineWeight = 4)
        {
            var result = new Texture2D(width, height);
            var pixels = new Color32[width * height];
            System.Array.Fill(pixels, Color.clear);
            result.SetPixels32(pixels);
            DrawWave(result, samples, channels, lineWeight);
            return result;
        }

        /// <summary>
        /// Draw Wave onto a texture with pcm samples
        /// </summary>
        public static void DrawWave(Texture2D texture, float[] samples, int channels, int lineWeight = 1)
        {
            // Each channel gets its own band of height / channels rows, and each pixel column
            // reads the frame at i times frames-per-column. Stereo at 256 rows gives bands of 128
            // with channel 1 centred on row 192, so a sample of 0.5 lands on row 160.
            var sampleIndexStep = (samples.Length / channels) / (float)texture.width;
            var channelHeight = texture.height / channels;
            var channelCenter = channelHeight / 2;
            for (var channel = 0; channel < channels; channel++)
            {
                var channelBegin = channel * channelHeight;
                var channelMain = channelBegin + channelCenter;
                var lastPoint = channelMain;
                for (var i = 0; i < texture.width; i++)
                {
                    var sampleIndex = Mathf.FloorToInt(i * sampleIndexStep) * channels + channel;
                    var sample = samples[sampleIndex];
                    var even = -Mathf.FloorToInt(channelCenter * sample);
                    var point = channelMain + (even);
                    var rangeMin = point - lineWeight / 2;
                    // Each column fills a vertical run from the previous point to the current one,
                    // thickened by lineWeight and clamped to the band, so steep changes stay
                    // connected; the run is at least one pixel tall.
                    var y0 = Mathf.Clamp(System.Math.Min(lastPoint, rangeMin), channelBegin, channelBegin + channelHeight - 1);
                    var y1 = Mathf.Clamp(System.Math.Max(lastPoint, rangeMin) + lineWeight, channelBegin, channelBegin + channelHeight - 1);
                    var height = Mathf.Max(1, y1 - y0);
                    var pixels = new Color32[height];
                    System.Array.Fill(pixels, new Color32(byte.MaxValue, byte.MaxValue, byte.MaxValue, byte.MaxValue));
                    texture.SetPixels32(i, y0, 1, height, pixels);
                    lastPoint = point;
                }
            }
            texture.Apply();
        }

        #endregion

        #region OGG
        /// <summary>
        /// One Ogg page in memory: getBytes serializes header, segment table and content with the
        /// checksum filled in, and read parses one page from a stream.
        /// </summary>
        private class OggPageData
        {
            public bool continuedPacket;
            public bool firstPacketInStream;
            public bool lastPacketInStream;
            public long granulePosition;
            public uint bitstreamSerialNumber;
            public uint pageSequenceNumber;
            public byte pageSegments;
            public byte[] segmentTable;
            public byte[] content;

            public byte[] getBytes()
            {
                // Multi-byte header fields are written little-endian on any platform by reversing
                // BitConverter output on big-endian machines.
                var isLittleEnding = System.BitConverter.IsLittleEndian;

                var list = new List<byte>()
                {
                    (byte)'O',
                    (byte)'g',
                    (byte)'g',
                    (byte)'S',
                    (byte)0x00
                };
                // Header type bits: 0x01 continued packet, 0x02 first page of the stream, 0x04
                // last page.
                byte headFlag = 0x00;
                headFlag |= (byte)(continuedPacket ? 0x01 : 0);
                headFlag |= (byte)(firstPacketInStream ? 0x02 : 0);
                headFlag |= (byte)(lastPacketInStream ? 0x04 : 0);
                list.Add(headFlag);

                var granuleBytes = BitConverter.GetBytes(granulePosition);
                list.AddRange(isLittleEnding ? granuleBytes : granuleBytes.Reverse());

                var serialBytes = BitConverter.GetBytes(bitstreamSerialNumber);
                list.AddRange(isLittleEnding ? serialBytes : serialBytes.Reverse());

                var sequenceBytes = BitConverter.GetBytes(pageSequenceNumber);
                list.AddRange(isLittleEnding ? sequenceBytes : sequenceBytes.Reverse());

                // Four zero bytes reserve the checksum field, so the checksum is computed over the
                // page with that field zeroed.
                list.AddRange(BitConverter.GetBytes(0));

                list.Add(pageSegments);

                list.AddRange(segmentTable);

                list.AddRange(content);

                var bytes = list.ToArray();
                // The checksum lands at offset 22, after 4 signature bytes, version, flags, 8
                // granule, 4 serial and 4 sequence bytes, in BitConverter's native byte order.
                var crc32Check = Crc23(bytes);
                for (int i = 0; i < crc32Check.Length; i++)
                {
                    bytes[22 + i] = crc32Check[i];
                }

                return bytes;
            }
            public static OggPageData read(Stream stream)
            {
                // The reader leaves the caller's stream open and reads little-endian, matching
                // getBytes; a page without the OggS signature returns null, and the stored version
                // and checksum are read past without being checked.
                var reader = new BinaryReader(stream, System.Text.Encoding.ASCII, true);

                var capturePatternString = reader.ReadBytes(4);
                if (System.Text.Encoding.ASCII.GetString(capturePatternString) != "OggS")
                    return null;

                var streamStructureRevision0x00 = reader.ReadByte();

                var headerTypeFlag = reader.ReadByte();

                bool continuedPacket = (headerTypeFlag & 0x01) > 0;

                bool firstPacketInStream = (headerTypeFlag & 0x02) > 0;

                bool lastPacketInStream = (headerTypeFlag & 0x04) > 0;

                var granulePosition = reader.ReadInt64();

                var bitstreamSerialNumber = reader.ReadUInt32();

                var pageSequenceNumber = reader.ReadUInt32();

                var pageChecksum = reader.ReadUInt32();

                var pageSegments = reader.ReadByte();

                var segmentTable = reader.ReadBytes(pageSegments);

                // The content length is the sum of all lacing values, so 255, 255, 90 reads 600
                // bytes.
                int countSegments = segmentTable.Sum(b => b);

                var content = reader.ReadBytes(countSegments);

                return new OggPageData()
                {
                    continuedPacket = continuedPacket,
                    firstPacketInStream = firstPacketInStream,
                    lastPacketInStream = lastPacketInStream,
                    bitstreamSerialNumber = bitstreamSerialNumber,
                    granulePosition = granulePosition,
                    pageSequenceNumber = pageSequenceNumber,
                    pageSegments = pageSegments,
                    segmentTable = segmentTable,
                    content = content,
                };
            }

            /// <summary>
            /// Bitwise CRC-32, most significant bit first, with polynomial 0x04c11db7, zero initial
            /// value and no final XOR, the form Ogg page checksums use; len 0 means to the end of
            /// the buffer, and a null or empty buffer, a negative start or a range past the end
            /// returns null.
            /// </summary>
            public static byte[] Crc23(byte[] buffer, int start = 0, int len = 0)
            {
                if (buffer == null || buffer.Length == 0)
                {
                    return (null);
                }
                if (start < 0)
                {
                    return (null);
                }
                if (len == 0)
                {
                    len = buffer.Length - start;
                }
                int end = start + len;
                if (end > buffer.Length)
                {
                    return (null);
                }
                int init_rem = 0x00;
                uint poly = 0x04c11db7;

                uint rem = (uint)init_rem;
                for (int i = start; i < end; i++)
                {
                    rem ^= (((uint)buffer[i]) << 24);

                    for (int j = 0; j < 8; j++)
                    {
                        if ((rem & 0x80000000) > 0)
                        {
                            rem = (rem << 1) ^ poly;
                        }
                        else
                        {
                            rem = rem << 1;
                        }
                    }
                }

                return (BitConverter.GetBytes(rem));
            }
        }
        #endregion

        #region OPUS
        /// <summary>
        /// The OpusHead packet: write emits the signature, version 1 and the fields in order,
        /// little-endian through BinaryWriter, and read returns null on a wrong signature; both
        /// leave the stream open.
        /// </summary>
        private class OpusHeader
        {
            /// <summary>
            /// 1 to 255
            /// </summary>
            public byte channels;
            public ushort preskip;
            /// <summary>
            /// The original sample rate.
            /// </summary>
            public uint inputSampleRate;
            /// <summary>
            /// Usually 0
            /// </summary>
            public ushort outputGain;
            /// <summary>
            /// If 0, the stream is mono or stereo. If 1 or more, the channel map will be followed
            /// </summary>
            public byte mappingFamily;

            public byte[] getBytes()
            {
                using (var ms = new MemoryStream())
                {
                    write(ms);
                    return ms.ToArray();
                }
            }

            public void write(Stream stream)
            {
                var encoding = System.Text.Encoding.ASCII;
                using (var writer = new BinaryWriter(stream, encoding, true))
                {
                    writer.Write(encoding.GetBytes("OpusHead"));
                    writer.Write((byte)0x01);
                    writer.Write(channels);
                    writer.Write(preskip);
                    writer.Write(inputSampleRate);
                    writer.Write(outputGain);
                    writer.Write(mappingFamily);
                }
            }
            public static OpusHeader read(Stream stream)
            {
                var encoding = System.Text.Encoding.ASCII;
                using (var reader = new BinaryReader(stream, encoding, true))
                {
                    var capturePatternString = reader.ReadBytes(8);//"OpusHead", `OpusHead` (64 bits)
                    if (encoding.GetString(capturePatternString) != "OpusHead")
                        return null;
                    var versionByte = reader.ReadByte();//0000 0001
                    var channels = reader.ReadByte();
                    var preskip = reader.ReadUInt16();
                    var inputSampleRate = reader.ReadUInt32();
                    var outputGain = reader.ReadUInt16();
                    var mappingFamily = reader.ReadByte();
                    return new OpusHeader()
                    {
                        channels = channels,
                        inputSampleRate = inputSampleRate,
                        preskip = preskip,
                        mappingFamily = mappingFamily,
                        outputGain = outputGain,
                    };
                }
            }
        }

        /// <summary>
        /// The OpusTags packet: after the signature, the vendor string and then each comment are
        /// written as a 4-byte ASCII byte count followed by the bytes, with a 4-byte comment count
        /// in between; read reverses this and returns null on a wrong signature.
        /// </summary>
        private class OpusComment
        {
            /// <summary>
            /// Encoder version
            /// </summary>
            public string ventorString;
            public string[] userComments;

            public byte[] getBytes()
            {
                using (var ms = new MemoryStream())
                {
                    write(ms);
                    return ms.ToArray();
                }
            }
            public void write(Stream stream)
            {
                var encoding = System.Text.Encoding.ASCII;
                using (var writer = new BinaryWriter(stream, encoding, true))
                {
                    writer.Write(encoding.GetBytes("OpusTags"));
                    writer.Write(encoding.GetByteCount(ventorString));
                    writer.Write(encoding.GetBytes(ventorString));
                    writer.Write(userComments.Length);
                    foreach (var item in userComments)
                    {
                        writer.Write(encoding.GetByteCount(item));
                        writer.Write(encoding.GetBytes(item));
                    }
                }
            }
            public static OpusComment read(Stream stream)
            {
                var encoding = System.Text.Encoding.ASCII;
                using (var reader = new BinaryReader(stream, encoding, true))
                {
                    var capturePatternString = reader.ReadBytes(8);//"OpusTags", `OpusTags` (64 bits)
                    if (encoding.GetString(capturePatternString) != "OpusTags")
                        return null;
                    var ventorStringLength = reader.ReadInt32();
                    var ventorStringBytes = reader.ReadBytes(ventorStringLength);
                    var ventorString = encoding.GetString(ventorStringBytes);
                    var userCommentListLength = reader.ReadInt32();
                    var userComments = new string[userCommentListLength];
                    for (int i = 0; i < userCommentListLength; i++)
                    {
                        var commentLength = reader.ReadInt32();
                        var commentStringBytes = reader.ReadBytes(commentLength);
                        var commentString = encoding.GetString(commentStringBytes);
                        userComments[i] = commentString;
                    }
                    return new OpusComment()
                    {
                        ventorString = ventorString,
                        userComments = userComments
                    };
                }
            }
        }
        #endregion

        /// <summary>
        /// Serialized pair that links a lookup name to a clip for GetSE.
        /// </summary>
        [System.Serializable]
        public struct SEItem
        {
            public string name;
            public AudioClip audio;
        }
    }
}
